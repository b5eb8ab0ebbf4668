// Tests of the run jobs (J27-J31, J38-J41): a run brought up as the game does (RunScene) and driven
// through GameManager, PoolManager and the event ships.
using System.Collections.Generic;
using System.Linq;
using Torrolin.Works;
using UnityEngine;
using Xunit;

public class RunTests : GameTest
{
    static T Get<T>(object target, string field) => (T)RunScene.Field(target, field);

    // J27: hosting and starting the game spawns the player, starts the timer, sets up the run and the
    // trinket pool from the active, unlocked, single-player-valid trinkets.
    [Fact]
    public void RunStartSpawnsPlayersStartsTimerAndFillsTrinketPool()
    {
        GameManager game = RunScene.Start();
        string time = game.GetGameTime();
        Frames(120);

        GamePlayer player = RunScene.Player;
        Assert.NotNull(player);
        Assert.Equal(new[] { player }, game.GetGamePlayers().Where(p => p != null));
        Assert.True(player.GetPlayerSetup());
        Assert.Same(player, game.GetLocalGamePlayer());
        Assert.True(System.Guid.TryParse(game.GetRunID(), out _));
        Assert.True(Singleton<MainManager>.Instance.GetGameRoomStateIsGame());
        Assert.NotEqual(time, game.GetGameTime());
        Assert.Equal(1, game.WaveNumber);
        Assert.Equal(RunScene.TrinketContent.Take(20).Select(t => t.Trinket), RunScene.Trinkets.activeTrinkets);
        Assert.Equal(5, RunScene.Trinkets.cursedTrinkets.Count);
        // Nothing logged an error from the boot through the hub to here.
        AssertNoErrors();
    }

    // J27: a daily run ignores progression, so locked trinkets join the pool (multiplayer-only ones
    // still stay out of a single-player run).
    [Fact]
    public void DailyRunPoolsLockedTrinketsToo()
    {
        RunScene.Start(configureGame: g => Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Daily));

        Assert.Equal(RunScene.TrinketContent.Take(24).Select(t => t.Trinket), RunScene.Trinkets.activeTrinkets);
    }

    static List<EnemyController> WaveEnemies() =>
        Object.FindAll<EnemyController>().Where(e => e.gameObject.activeInHierarchy && RunScene.Spawner.GetEnemyExistsInDictionary(e)).ToList();

    // J28: a wave spawns enemies until its tokens are spent, stays on while any of them lives, and
    // the next wave starts once they are killed.
    [Fact]
    public void WaveSpawnsItsTokensAndEndsWhenItsEnemiesAreKilled()
    {
        GameManager game = RunScene.Start(content: () => RunScene.Enemy.Damage = 0);
        Frames(1);
        Assert.True(FramesUntil(() => game.GetTotalWaveTokensLeftToSpawn() == 0, 1200));
        Frames(60);
        List<EnemyController> enemies = WaveEnemies();
        Assert.Equal(3, enemies.Count);
        Assert.Equal(1, game.WaveNumber);

        enemies[0].Damaged(100, DamageNumberType.Default, 0);
        enemies[1].Damaged(100, DamageNumberType.Default, 0);
        Frames(30);
        Assert.Equal(1, game.WaveNumber);
        Assert.Equal(1, game.GetEnemyWaveTokensLeftToKill());

        enemies[2].Damaged(100, DamageNumberType.Default, 0);
        Assert.True(FramesUntil(() => game.WaveNumber == 2, 10));
        Assert.Equal(2, game.WaveNumberInBiome);
        Assert.Equal(3, game.GetEnemyWaveTokensLeftToKill());
        Assert.Equal(3, RunScene.Stats.GetKills(0));
        AssertNoErrors();
    }

    // J28: a wave's tokens: Manual = limit (+ per extra player), Equation = 35 + wave·(players·0.8)·6
    // (+40 a loop), Infinite = 10000; a wave with hazards gives them their share.
    [Theory]
    [InlineData(WaveTokenType.Manual, false, 3, 0)]
    [InlineData(WaveTokenType.Equation, false, 39, 0)]
    [InlineData(WaveTokenType.Equation, true, 26, 12)]
    [InlineData(WaveTokenType.Infinite, false, 10000, 0)]
    public void WaveTokensFollowTheWaveType(WaveTokenType type, bool hazards, int enemyTokens, int hazardTokens)
    {
        GameManager game = RunScene.Start(configureGame: g =>
        {
            RunScene.Waves[0].TokenType = type;
            if (hazards)
                RunScene.Waves[0].hazards.Add(RunScene.Enemy);
        });
        Frames(1);

        Assert.Equal(1, game.WaveNumber);
        Assert.Equal(enemyTokens, game.GetEnemyWaveTokensLeftToKill());
        Assert.Equal(hazardTokens, game.GetHazardWaveTokensLeftToKill());
    }

    // Steps frames of `dt` until the condition holds (false if it never does).
    static bool Until(System.Func<bool> condition, float seconds, float dt = 0.05f)
    {
        for (float t = 0; t < seconds && !condition(); t += dt)
            Engine.Step(dt);
        return condition();
    }

    // Kills the wave's enemies as they come until the biome's waves are over.
    static void ClearBiome(GameManager game)
    {
        int biome = game.BiomeIndex, loop = game.LoopCount;
        Assert.True(Until(() =>
        {
            WaveEnemies().ForEach(e => e.Damaged(1000, DamageNumberType.Default, 0));
            return game.GetCurrentBiomeEventType() != BiomeEventType.None || game.BiomeIndex != biome || game.LoopCount != loop || game.GetLeaveBeforeLoop();
        }, 120));
    }

    // J29, J39: after the biome's last wave an event ship comes; once the players have boarded and
    // stepped off, it leaves and the next biome starts (with one biome slot: the next loop, with up
    // to 3 more trinkets), shown as "L1 1-1".
    [Fact]
    public void AfterTheLastWaveTheShipLeadsToTheNextLoop()
    {
        GameManager game = RunScene.Start(content: () => { RunScene.Waves.RemoveRange(1, 2); RunScene.Enemy.Damage = 0; });
        Random.InitState(1);
        ClearBiome(game);
        BiomeEventType ship = game.GetCurrentBiomeEventType();
        Assert.Contains(ship, new[] { BiomeEventType.ShipOfDeals, BiomeEventType.ShipOfGear });
        EventShipController controller = game.GetEventShipController();
        Assert.True(Until(() => controller.GetActive() && controller.IntroCompleted(), 30));
        Assert.True(game.IsSafeBiome());

        RunScene.Player.SetOnEventShip(true);
        Assert.True(Until(() => controller.GetPlayerHasBoardedShip(), 1));
        RunScene.Player.SetOnEventShip(false);
        Assert.True(Until(() => game.LoopCount == 1, 40));

        Assert.Equal(0, game.BiomeIndex);
        Assert.False(controller.GetActive());
        Assert.True(Until(() => game.WaveNumber == 2, 1));
        Assert.Equal("L1 1-1", game.GetCurrentBiomeWaveCombo());
        Assert.True(Until(() => Singleton<AchievementManager>.Instance.HasAchievement("loop_1"), 1));
        int added = RunScene.Trinkets.activeTrinkets.Count - 20;
        Assert.InRange(added, 0, 3);
        AssertNoErrors();
    }

    // J30: a swarm wave's boss bar holds its tokens, each kill empties it by the enemy's tokens, and
    // the wave advances when it is empty.
    [Fact]
    public void SwarmBarEmptiesWithKillsAndTheWaveAdvances()
    {
        GameManager game = RunScene.Start(content: () => RunScene.Waves[0].waveType = WaveType.Swarm);
        Assert.True(Until(() => game.WaveNumber == 1, 1));
        Assert.Equal(3, game.GetBossHealthMax());

        Assert.True(Until(() => WaveEnemies().Count > 0, 10));
        WaveEnemies()[0].Damaged(1000, DamageNumberType.Default, 0);
        Assert.Equal(2, game.GetBossHealth());
        Assert.True(Until(() =>
        {
            WaveEnemies().ForEach(e => e.Damaged(1000, DamageNumberType.Default, 0));
            return game.WaveNumber == 2;
        }, 30));
        Assert.Equal(0, game.GetBossHealth());
        AssertNoErrors();
    }

    // J31: the hazard level is the Kraken swarm wins, capped at 5; a daily run plays at 5.
    [Theory]
    [InlineData(0, false, 0)]
    [InlineData(3, false, 3)]
    [InlineData(9, false, 5)]
    [InlineData(0, true, 5)]
    public void HazardLevelFollowsKrakenSwarmWins(int wins, bool daily, int hazard)
    {
        GameManager game = RunScene.Start(
            content: () => Singleton<StatsManager>.Instance.GainKrakenSwarmWins(wins),
            configureGame: g => { if (daily) Singleton<OptionsManager>.Instance.SetRunModType(RunModType.Daily); });

        Assert.Equal(hazard, game.GetHazardLevel());
    }

    // J31: clearing the Blood Sea before the Super Kraken is unlocked ends the run early ("to be
    // continued") with one more Kraken swarm win saved.
    [Fact]
    public void EarlyBloodSeaClearAddsAKrakenWinAndEndsTheRun()
    {
        GameManager game = RunScene.Start(content: () =>
        {
            RunScene.Biome.Biome = BiomeType.BloodSea;
            RunScene.Waves.RemoveRange(1, 2);
        });
        ClearBiome(game);
        Assert.True(game.GetLeaveBeforeLoop());
        Assert.True(Until(() => Singleton<StatsManager>.Instance.GetKrakenSwarmWins() == 1, 5));
        // The crew's closing words, then the early game over.
        if (Singleton<PopupManager>.Instance.GetCurrentPopup() != null)
            Singleton<PopupManager>.Instance.GetCurrentPopup().Nuke();
        Assert.True(Until(() => game.GetGameOver(), 5));
        Assert.Equal(BiomeEventType.None, game.GetCurrentBiomeEventType());
    }

    // J38: from the run's second wave, the first two waves of a biome roll for an event (a miss makes
    // the next roll likelier); a roll spawns one thing at most (never a barrel with no rescues left),
    // and the pity resets once something spawned.
    [Fact]
    public void WaveEventRollSpawnsOneThing()
    {
        // After four missed rolls the pity makes the roll certain; the pick itself is seeded.
        GameManager game = RunScene.Start(content: () => RunScene.Enemy.Damage = 0, configureGame: g => Boot.Set(g, "waveEventChanceModifier", 1f));
        Assert.True(Until(() => game.WaveNumber == 1, 1));
        Random.InitState(3);
        Assert.True(Until(() =>
        {
            WaveEnemies().ForEach(e => e.Damaged(1000, DamageNumberType.Default, 0));
            return game.WaveNumber == 2;
        }, 30));
        Frames(10);

        int events = RunScene.Pool.GetChestCount() + RunScene.Pool.GetEggAnimalCount() + RunScene.Pool.GetSailorCount();
        Assert.InRange(events, 0, 1);
        Assert.Null(RunScene.Pool.GetCurrentBarrel());
        // The pity resets only when the roll spawned something.
        Assert.Equal(events == 1 ? 0f : 1f, Get<float>(game, "waveEventChanceModifier"));
    }

    // J40: a barrel picked up at sea is rescued when the next ship arrives: the NPC in it climbs aboard,
    // is unlocked and saved.
    [Fact]
    public void BarrelRescueUnlocksItsNpc()
    {
        NPCContentObject npc = null;
        GameManager game = RunScene.Start(content: () =>
        {
            RunScene.Waves.RemoveRange(1, 2);
            RunScene.Enemy.Damage = 0;
            npc = RunScene.Content<NPCContentObject>("npc_hammer");
            npc.NpcType = NPCType.Hammer;
            npc.UnlockedByDefault = false;
            Boot.Set(Singleton<ContentManager>.Instance, "npcs", new List<NPCContentObject> { npc });
            Boot.Set(Singleton<ContentManager>.Instance, "rescueNpcs", new List<NPCContentObject> { npc });
        });
        Random.InitState(1);
        RunScene.Pool.CmdSpawnBarrel(true);
        Assert.True(Until(() => RunScene.Pool.GetCurrentBarrel() != null, 1));
        Assert.Equal(NPCType.Hammer, RunScene.Pool.GetCurrentBarrel().GetNPCType());
        Assert.False(npc.GetUnlocked());

        ClearBiome(game);
        Assert.True(Until(() => npc.GetUnlocked(), 30));
        Assert.Null(RunScene.Pool.GetCurrentBarrel());
        Assert.Contains("UNLOCKED_npc_hammer", System.IO.File.ReadAllText(System.IO.Directory.GetFiles(DataPath, "save*")[0]));
    }

    // J41: a sailor picked up at sea names a home biome a few biomes ahead, which becomes the run's
    // sailor choice, and the rescue ship is told whom to harpoon there.
    [Fact]
    public void SailorNamesItsHomeBiomeForTheRescueShip()
    {
        GameManager game = RunScene.Start();
        RunScene.Pool.CmdSpawnSailor(true);
        Assert.True(Until(() => RunScene.Pool.GetCurrentSailor() != null, 1));

        Assert.Equal(1, RunScene.Pool.GetSailorCount());
        Assert.Equal(BiomeType.ClearSkies, Get<BiomeType>(game, "sailorChoice"));
        Assert.Same(RunScene.Pool.GetCurrentSailor(), RunScene.SailorShip.GetSailorToRescue());
        RunScene.Pool.CmdSpawnSailor(true);
        Frames(2);
        Assert.Equal(1, RunScene.Pool.GetSailorCount());
    }

    // J41: once the run reaches the sailor's home biome, the rescue ship harpoons the sailor and secures it; a
    // reward chest drops and the sailor count returns to 0.
    [Fact]
    public void TheRescueShipHarpoonsTheSailorInItsHomeBiomeAndDropsAChest()
    {
        GameManager game = RunScene.Start(content: () => RunScene.Enemy.Damage = 0);
        RunScene.Pool.CmdSpawnSailor(true);
        Assert.True(Until(() => RunScene.Pool.GetCurrentSailor() != null, 1));
        SailorController sailor = RunScene.Pool.GetCurrentSailor();

        game.NewBiome();
        Assert.True(Until(() => RunScene.Pool.GetSailorCount() == 0, 15));
        Assert.Equal(1, RunScene.Stats.GenerateSquadRunEntry().SailorsRescued);
        Assert.False(sailor.isActiveAndEnabled);
        Assert.Contains(Object.FindAll<ChestTrinketController>(), c => c.isActiveAndEnabled);
        AssertNoErrors();
    }

    // J30: the boss pool draws a boss not yet met in this loop; a new loop lets them come again; a wave no
    // entry covers gets the default boss.
    [Fact]
    public void BossPoolDoesNotRepeatWithinALoop()
    {
        var bosses = new List<BossWaveContentHolder>();
        foreach (EnemyType type in new[] { EnemyType.Shark, EnemyType.Pirate })
        {
            WaveContentObject wave = RunScene.Content<WaveContentObject>("wave_boss_" + type);
            wave.waveType = WaveType.Boss;
            wave.MainEnemyType = type;
            var holder = new BossWaveContentHolder();
            Boot.Set(holder, "bossWave", wave);
            Boot.Set(holder, "waveSpawnRange", new Vector2(0, 99));
            Boot.Set(holder, "categorySpawnChance", 2);
            bosses.Add(holder);
        }
        GameManager game = RunScene.Start(configureGame: g => Boot.Set(RunScene.BossWaves, "bossWavesContent", bosses));
        BossWaveHolderController pool = RunScene.BossWaves;
        pool.CheckIfNewLoop();

        int first = pool.GetRandomBossWaveIndex(), second = pool.GetRandomBossWaveIndex();
        Assert.NotEqual(first, second);
        Assert.True(pool.GetBossIsInList(EnemyType.Shark) && pool.GetBossIsInList(EnemyType.Pirate));

        game.LoopCount = 1;
        pool.CheckIfNewLoop();
        Assert.False(pool.GetBossIsInList(EnemyType.Shark) || pool.GetBossIsInList(EnemyType.Pirate));

        // A wave outside every entry's range draws none: -1, the default boss.
        game.WaveNumber = 100;
        Assert.Equal(-1, pool.GetRandomBossWaveIndex());
    }

    // J31, J39: with four Kraken swarm wins the Super Kraken is unlocked, and clearing the Blood Sea
    // brings the Ship of Dreams (the way to the next loop) instead of the early end.
    [Fact]
    public void BloodSeaWithFourWinsBringsTheShipOfDreams()
    {
        GameManager game = RunScene.Start(content: () =>
        {
            Singleton<StatsManager>.Instance.GainKrakenSwarmWins(4);
            RunScene.Biome.Biome = BiomeType.BloodSea;
            RunScene.Waves.RemoveRange(1, 2);
            RunScene.Enemy.Damage = 0;
        });
        Assert.True(game.GetSuperKrakenUnlocked());
        ClearBiome(game);

        Assert.False(game.GetLeaveBeforeLoop());
        Assert.Equal(BiomeEventType.ShipOfDreams, game.GetCurrentBiomeEventType());
        Assert.Same(RunScene.LoopShip, game.GetEventShipController());
        Assert.True(Until(() => RunScene.LoopShip.GetActive(), 10));
        Assert.Equal(4, Singleton<StatsManager>.Instance.GetKrakenSwarmWins());
    }
}
