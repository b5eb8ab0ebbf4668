// Jobs J32-J37, J42-J44 in a run (RunScene): combat, abilities and breath, rafts, pickups, death, trinkets,
// allies, emotes and pings, driven through the player's inputs, Physics2D contacts and the game's own calls.
using System.Linq;
using Torrolin.Works;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CombatTests : GameTest
{
    static GamePlayer P => RunScene.Player;
    static RaftManager Rafts => RaftManager.Instance;
    static Rewired.Player Input0 => Singleton<InputHandlerManager>.Instance.GetInputPlayer(0);

    // A run whose player rebuilds wood slowly (so a spent or gained plank shows), with the editor's layers, and
    // whose pool makes pickups (a body, a trigger, their drop type) and the effects that building and breaking show.
    static GamePlayer Run(System.Action content = null)
    {
        RunScene.Start(() =>
        {
            RunScene.Character.BuildCooldown = 60f;
            // The run's trinkets come after the content manager has indexed its lists: index them as its Start does.
            foreach (TrinketContentObject t in RunScene.TrinketContent)
                Singleton<ContentManager>.Instance.GetAllTrinketDictionary()[t.Trinket] = t;
            content?.Invoke();
        }, game =>
        {
            GameObject raft = (GameObject)RunScene.Field(RunScene.Rafts, "raft");
            raft.layer = Boot.GroundLayer;
            raft.tag = "Raft";
            Pickup<PickupHeartController>("heartPrefab", PickupDropType.Heart);
            Pickup<PickupRaftWoodController>("raftWoodPrefab", PickupDropType.RaftWood);
            Pickup<PickupMoneyController>("dollarPrefab", PickupDropType.Money);
            Pickup<PickupMoneyController>("coinPrefab", PickupDropType.Coin);
            foreach (string f in new[] { "buildPoofEffect", "bigBuildPoofEffect", "raftDestroyEffect", "rockShardParticle" })
                Boot.Set(RunScene.Pool, f, RunScene.Prefab<ParticleMaterialEditController>(f, typeof(ParticleSystem), typeof(ParticleSystemRenderer)));
            Drop("trinketBottlePrefab", PickupDropType.Bottle);
            Drop("trinketChestPrefab", PickupDropType.Chest);
            GameObject ping = RunScene.Prefab<PingPopupController>("pingPrefab");
            Boot.Masks(ping.GetComponent<PingPopupController>());
            Boot.Set(RunScene.Pool, "pingPrefab", ping);
            Boot.Set(RunScene.Pool, "deathPoof", RunScene.Prefab<EnemyDeathPoof>("deathPoof", typeof(SpriteRenderer)));
            Boot.Set(RunScene.Pool, "audioRaftDestroys", new System.Collections.Generic.List<FMODAudio> { new FMODAudio() });
            Boot.Set(RunScene.Pool, "raftBuildEffect", RunScene.Prefab<Animator>("raftBuildEffect", typeof(SpriteRenderer)));
        });
        RunScene.Frames(10);
        // The mouse rests over the sea, not over the game's screens.
        Input.mousePosition = new Vector3(Screen.width * 0.75f, Screen.height * 0.5f);
        return P;
    }

    // A bottle or chest: a trigger tagged "Chest" on the chest layer, landing on rafts.
    static void Drop(string field, PickupDropType type)
    {
        GameObject prefab = (GameObject)RunScene.Field(RunScene.Pool, field);
        prefab.tag = "Chest";
        prefab.layer = Boot.ChestLayer;
        prefab.GetComponent<CircleCollider2D>().isTrigger = true;
        Boot.Set(prefab.GetComponent<TrinketDropController>(), "dropType", type);
        Boot.Masks(prefab.GetComponent<TrinketDropController>());
        Boot.Masks((Component)RunScene.Field(prefab.GetComponent<TrinketDropController>(), "raftChecker"));
    }

    static void Pickup<T>(string field, PickupDropType type) where T : Component
    {
        GameObject prefab = RunScene.Prefab<T>(field, typeof(Rigidbody2D), typeof(CircleCollider2D));
        prefab.tag = "Pickup";
        prefab.layer = Boot.PickupLayer;
        CircleCollider2D c = prefab.GetComponent<CircleCollider2D>();
        c.isTrigger = true;
        c.radius = 0.25f;
        Boot.Set(prefab.GetComponent<T>(), "dropType", type);
        if (type == PickupDropType.Coin)
            Boot.Set(prefab.GetComponent<T>(), "moneyDropType", MoneyDropType.Coin);
        Boot.Masks(prefab.GetComponent<T>());
        Boot.Masks((Component)RunScene.Field(prefab.GetComponent<T>(), "raftChecker"));
        Boot.Set(RunScene.Pool, field, prefab);
    }

    static void Press(string action)
    {
        Input0.SetButton(action, true);
        RunScene.Frames(1);
        Input0.SetButton(action, false);
        RunScene.Frames(1);
    }

    // The grid's cell at a column and row.
    static int Cell(int column, int row) => column * Rafts.GetGridHeight() + row;

    // Leaves only the given cells built, as the server's grid and every raft's view of it.
    static void Grid(params int[] built)
    {
        for (int i = 0; i < Rafts.rafts.Length; i++)
            Rafts.ResetRaft(i, built.Contains(i) ? RaftType.Default : RaftType.Null);
        Rafts.CmdRaftsDirty();
        RunScene.Frames(3);
    }

    // J34: the player builds with the mouse and Fire next to the raft; the server verifies it and only then
    // takes the plank.
    [Fact]
    public void ABuildWithTheMouseNextToTheRaftIsVerifiedAndTakesOnePlank()
    {
        Run(() => RunScene.Character.BuildCooldown = 0.5f);
        int centre = Rafts.GetCenterRaftIndex(), target = centre + Rafts.GetGridHeight() * 2 + 3;
        Grid(centre, centre + Rafts.GetGridHeight(), target - 1);
        P.transform.position = Rafts.rafts[target].GetTransform().position;
        Assert.True(Rafts.rafts[target].CheckIfAbleToBuildOnBlank(P.GetLocalIndex()));
        Assert.True(FramesUntil(() => P.GetIfRaftsAreMaxed(), 120));
        int planks = P.GetRaftsAvailable();

        Input.mousePosition = Singleton<CursorManager>.Instance.GetCamera().WorldToScreenPoint(Rafts.rafts[target].GetTransform().position);
        Input0.SetButton("Fire", true);
        Assert.True(FramesUntil(() => Rafts.GetRaftType(target) == RaftType.Default, 30));
        Input0.SetButton("Fire", false);
        RunScene.Frames(3);
        Assert.Equal(RaftType.Default, Rafts.rafts[target].GetRaftType());
        Assert.Equal(planks - 1, P.GetRaftsAvailable());
        Assert.Equal(1, RunScene.Stats.GetRaftsBuilt(P.GetStatIndex()));

        // The same raft again is refused by the server: no plank goes, no build is counted.
        Rafts.CmdBuildNewRaft(RaftType.Default, target, P.GetPlayerIndex(), 1f, P.transform.position.x, SpecialRaftBuildType.Blank);
        RunScene.Frames(3);
        Assert.Equal(planks - 1, P.GetRaftsAvailable());
        Assert.Equal(1, RunScene.Stats.GetRaftsBuilt(P.GetStatIndex()));
    }

    // J34 rule: a blank cell takes a raft beside (not diagonal to) a built one in the same column or the next,
    // never across a column's top and the next column's bottom; on an empty grid only the corners and the
    // centre; and only within the player's build range.
    [Theory]
    [InlineData(5, 5, 5, 6, 0f, true)]    // above
    [InlineData(5, 5, 5, 4, 0f, true)]    // below
    [InlineData(5, 5, 4, 5, 0f, true)]    // left
    [InlineData(5, 5, 6, 5, 0f, true)]    // right
    [InlineData(5, 5, 6, 6, 0f, false)]   // diagonal
    [InlineData(5, 5, 5, 7, 0f, false)]   // two away
    [InlineData(4, 10, 5, 0, 0f, false)]  // top of a column, bottom of the next
    [InlineData(5, 5, 5, 6, 4f, false)]   // out of reach
    [InlineData(-1, -1, 0, 0, 0f, true)]  // empty grid: corner
    [InlineData(-1, -1, 5, 6, 0f, false)] // empty grid: elsewhere (the centre of 11 x 11 is 5, 5)
    public void BlankCellsAreBuildableOnlyBesideARaftAndInReach(int builtColumn, int builtRow, int column, int row, float away, bool buildable)
    {
        Run();
        Grid(builtColumn < 0 ? new int[0] : new[] { Cell(builtColumn, builtRow) });
        RaftController cell = Rafts.rafts[Cell(column, row)];
        P.transform.position = cell.GetTransform().position + new Vector3(away, 0f);

        Assert.Equal(buildable, cell.CheckIfAbleToBuildOnBlank(P.GetLocalIndex()));
        Assert.Equal(buildable, Rafts.CheckIfAbleToBuildOnBlank(P, Cell(column, row), 0, P.GetRaftBuildRange()));
    }

    // J34: enemies break rafts; a metal raft takes one hit per plate, the loss is counted.
    [Fact]
    public void MetalRaftsLoseAPlatePerHitAndLostRaftsAreCounted()
    {
        Run();
        int centre = Rafts.GetCenterRaftIndex();
        Rafts.SetRaftHealth(centre, 2);
        Rafts.SetRaftType(centre, RaftType.Metal);

        Rafts.CmdDestroyRaft(centre, EnemyType.Shark, Vector3.zero);
        Assert.Equal(RaftType.Metal, Rafts.GetRaftType(centre));
        Assert.Equal(1, Rafts.GetRaftHealth(centre));
        Rafts.CmdDestroyRaft(centre, EnemyType.Shark, Vector3.zero);
        Assert.Equal(RaftType.Null, Rafts.GetRaftType(centre));
        Assert.Equal(1, RunScene.Stats.GetRaftsLost());
    }

    // J35: a heart touching a hurt player heals one and goes; at full health it stays. Wood only goes to a
    // player short of planks; money goes to the squad's pool.
    [Fact]
    public void PickupsHealAHurtPlayerRefillPlanksAndFillTheSquadPurse()
    {
        Run();
        Vector3 at = P.GetCenterTransform().position;
        RunScene.Pool.SpawnHeart(new SpawnValues(at));
        RunScene.Frames(5);
        PickupHeartController heart = Object.FindAll<PickupHeartController>().Single(h => h.isActiveAndEnabled);
        Assert.Equal(3f, P.GetHealth());

        P.Damaged(EnemyType.Shark, EnemyName.Shark, 2f);
        Assert.Equal(1f, P.GetHealth());
        RunScene.Frames(5);
        Assert.Equal(2f, P.GetHealth());
        Assert.False(heart.isActiveAndEnabled);

        // Wood gives a player short of planks one a piece until the stock is full; then it stays, and
        // is taken once a plank is spent.
        int stock = RunScene.Character.RaftStock;
        for (int planks = P.GetRaftsAvailable(); planks < stock; planks++)
        {
            RunScene.Pool.SpawnRaftWood(new SpawnValues(P.GetCenterTransform().position));
            RunScene.Frames(5);
            Assert.Equal(planks + 1, P.GetRaftsAvailable());
        }
        RunScene.Pool.SpawnRaftWood(new SpawnValues(P.GetCenterTransform().position));
        RunScene.Frames(5);
        Assert.Equal(stock, P.GetRaftsAvailable());
        Assert.Contains(Object.FindAll<PickupRaftWoodController>(), w => w.isActiveAndEnabled);
        Rafts.CmdBuildNewRaft(RaftType.Default, Rafts.GetCenterRaftIndex() + 1, P.GetPlayerIndex(), 1f, 0f, SpecialRaftBuildType.Blank);
        RunScene.Frames(5);
        Assert.Equal(stock, P.GetRaftsAvailable());

        RunScene.Pool.RpcSpawnMoney(new SpawnValues(P.GetCenterTransform().position), 1);
        RunScene.Pool.RpcSpawnCoin(new SpawnValues(P.GetCenterTransform().position), 1);
        RunScene.Frames(5);
        Assert.Equal(1, RunScene.Stats.GetMoneyTotal());
        Assert.Equal(1, P.GetCurrentMoney());
    }

    // J32: the command swap button turns the hammer into the gun and back.
    [Fact]
    public void CommandSwapTogglesBuildAndShoot()
    {
        Run();
        CommandState first = P.GetCommandState();
        Press("Command Swap");
        Assert.NotEqual(first, P.GetCommandState());
        Press("Command Swap");
        Assert.Equal(first, P.GetCommandState());
    }

    // J37: a landed bottle in reach is taken with the interact button; its trinket is counted for the player
    // and its effect applies (a Romance Novel raises the maximum health by one).
    [Fact]
    public void ABottleInReachGivesItsTrinketAndItsEffect()
    {
        Run();
        PoolManager.Instance.CmdSpawnBottleTrinketAirDrop(TrinketType.RomanceNovel, new SpawnValues(P.GetCenterTransform().position));
        BottleTrinketController bottle = null;
        Assert.True(FramesUntil(() => (bottle = Object.FindAll<BottleTrinketController>().FirstOrDefault(b => b.isActiveAndEnabled && b.GetAvailable())) != null));
        bottle.transform.position = P.GetCenterTransform().position;
        RunScene.Frames(3);

        Press("Interact");
        RunScene.Frames(30);
        Assert.Equal(1, TrinketManager.Instance.GetTrinketCount(P.GetStatIndex(), TrinketType.RomanceNovel));
        Assert.False(bottle.isActiveAndEnabled);
        Assert.Equal(4f, P.GetHealthMax());
        Assert.Equal(4f, P.GetHealth());
    }

    // J43: an emote key shows that emote above the player; another key while it shows is not sent; nothing
    // logs an error.
    [Fact]
    public void AnEmoteKeyShowsThatEmoteAboveThePlayer()
    {
        Run(() => HubScene.Emotes.ForEach(e => e.EmoteSprite = Boot.Blank()));
        EmoteController shown = (EmoteController)RunScene.Field(P, "emoteController");
        EmoteContentObject[] slots = (EmoteContentObject[])RunScene.Field(P, "emoteContentObjects");
        Assert.Equal(HubScene.Emotes, slots);

        Press("Emote2");
        RunScene.Frames(20);
        Assert.Same(slots[1].EmoteSprite, shown.GetComponent<SpriteRenderer>().sprite);
        Assert.True(shown.transform.localScale.x > 0.5f);
        Press("Emote3");
        Assert.Same(slots[1].EmoteSprite, shown.GetComponent<SpriteRenderer>().sprite);
        RunScene.Frames(80);
        Press("Emote3");
        Assert.Same(slots[2].EmoteSprite, shown.GetComponent<SpriteRenderer>().sprite);
        AssertNoErrors();
    }

    // J44: a ping over a heart makes a heart marker that sticks to the heart.
    [Fact]
    public void APingOverAHeartSticksToIt()
    {
        Run();
        Vector3 at = P.GetCenterTransform().position + new Vector3(2f, 0f);
        PoolManager.Instance.SpawnHeart(new SpawnValues(at));
        RunScene.Frames(2);
        PickupHeartController heart = Object.FindAll<PickupHeartController>().Single(h => h.isActiveAndEnabled);
        Input.mousePosition = Singleton<CursorManager>.Instance.GetCamera().WorldToScreenPoint(heart.transform.position);

        Press("Ping");
        PingPopupController ping = Object.FindAll<PingPopupController>().Single(m => m.isActiveAndEnabled);
        Assert.Equal(PingPopupType.Heart, ping.PingType);
        Assert.Same(heart.GetTransform(), ping.followTrans);
        Color heartColor = Singleton<OptionsManager>.Instance.GetPingColor(PingPopupType.Heart);
        Assert.Equal(1f, heartColor.a);
        Assert.Equal(heartColor, ((SpriteRenderer)RunScene.Field(ping, "lensFlare")).color);
        RunScene.Frames(30);
        Assert.Equal(heart.transform.position, ping.transform.position);
    }

    // J44: a ping at a shark near the player (within its magnet's reach) is a target ping that sticks to the shark.
    [Fact]
    public void APingAtASharkNearThePlayerTargetsTheShark()
    {
        Run();
        EnemyController shark = RunScene.Spawner.SpawnEnemy(EnemyTokenType.Enemy, EnemyName.Shark, P.GetCenterTransform().position + new Vector3(4f, 0f));
        RunScene.Frames(2);
        Input.mousePosition = Singleton<CursorManager>.Instance.GetCamera().WorldToScreenPoint(shark.GetCenterTransform().position);

        Press("Ping");
        PingPopupController ping = Object.FindAll<PingPopupController>().Single(m => m.isActiveAndEnabled);
        Assert.Equal(PingPopupType.Target, ping.PingType);
        Assert.Same(shark.GetCenterTransform(), ping.followTrans);
    }

    // J33: the roll needs the cooldown: a second roll right after the first does nothing.
    [Fact]
    public void TheDodgeRollWaitsForItsCooldown()
    {
        Run();
        Press("Command Swap");
        Press("Active Ability");
        Assert.True(P.IsHelvetiRolling());
        RunScene.Frames(40);
        Assert.False(P.IsHelvetiRolling());
        Ashore();
        Press("Active Ability");
        Assert.False(P.IsHelvetiRolling());
        RunScene.Frames(3 * 60);
        Ashore();
        Press("Active Ability");
        Assert.True(P.IsHelvetiRolling());
    }

    // Back on the middle of the raft (a roll carries the player along).
    static void Ashore()
    {
        P.transform.position = Vector3.zero;
        RunScene.Frames(2);
        Assert.Equal(GroundState.Land, P.GetGroundState());
    }

    // J33 rule: the human rolls on land only, the shark submerges in water only.
    [Theory]
    [InlineData(CharacterType.Human, true, true)]
    [InlineData(CharacterType.Human, false, false)]
    [InlineData(CharacterType.Shark, false, true)]
    [InlineData(CharacterType.Shark, true, false)]
    public void AbilitiesNeedTheirGround(CharacterType character, bool onRaft, bool starts)
    {
        Run(() => RunScene.Character.Character = character);
        Press("Command Swap");
        P.transform.position = onRaft ? Vector3.zero : new Vector3(0f, -4f);
        RunScene.Frames(2);
        Assert.Equal(onRaft ? GroundState.Land : GroundState.Water, P.GetGroundState());
        Press("Active Ability");
        Assert.Equal(starts, P.GetActiveAbilityActive());
    }

    // J33: breath runs out in the water and comes back on the raft.
    [Fact]
    public void BreathDrainsInWaterAndReturnsOnTheRaft()
    {
        Run();
        P.transform.position = new Vector3(0f, -4f);
        RunScene.Frames(60);
        float left = P.GetBreathLeft();
        Assert.True(left < 6f);
        P.transform.position = Vector3.zero;
        RunScene.Frames(30);
        Assert.True(P.GetBreathLeft() > left);
    }

    // J36: a player out of health dies, the death is counted, its display's icon takes the ghost tint, and alone
    // there is no ghost to come back as.
    [Fact]
    public void APlayerOutOfHealthDiesAndTheDeathIsCounted()
    {
        Color ghost = new Color(0.5f, 0.8f, 1f, 0.5f);
        Run(() => RunScene.Character.GhostColor = ghost);
        P.Damaged(EnemyType.Shark, EnemyName.Shark, 5f);
        RunScene.Frames(2);
        Assert.Equal(LivingState.Dead, P.GetLivingState());
        Assert.Equal(1, RunScene.Stats.GetDeaths(P.GetStatIndex()));
        RunScene.Frames(60);
        Assert.Equal(LivingState.Dead, P.GetLivingState());
        GamePlayerDisplayController display = Object.FindAll<GamePlayerDisplayController>().First(d => (GamePlayer)RunScene.Field(d, "gamePlayerRef") == P);
        Assert.Equal(ghost, ((Image)RunScene.Field(display, "characterIcon")).material.GetColor("_ColorOveride"));
        AssertNoErrors();
    }

    // J32: swapped to the gun, the player fires at a shark under the cursor until it dies; its health,
    // the player's damage dealt and kills agree.
    [Fact]
    public void ShotsThatKillASharkCountAsThePlayersDamageAndKill()
    {
        Run(() => RunScene.Enemy.Health = 3f);
        Press("Command Swap");
        EnemyController shark = RunScene.Spawner.SpawnEnemy(EnemyTokenType.Enemy, EnemyName.Shark, new Vector3(3f, 0.5f));
        Input0.SetButton("Fire", true);
        Assert.True(FramesUntil(() =>
        {
            Input.mousePosition = Singleton<CursorManager>.Instance.GetCamera().WorldToScreenPoint(shark.GetCenterTransform().position);
            return shark.GetDead();
        }, 600));
        Input0.SetButton("Fire", false);

        Assert.Equal(3f, RunScene.Stats.GetDamageDealt(P.GetStatIndex()), 3);
        Assert.Equal(1, RunScene.Stats.GetKills(P.GetStatIndex()));
    }

    // J32: an attack that hurts players (friendly fire) takes half a heart from the player it touches.
    [Fact]
    public void FriendlyFireTakesHalfAHeart()
    {
        WeaponContentObject friendly = null;
        Run(() => { friendly = RunScene.Content<WeaponContentObject>("weapon_friendly_fire"); friendly.HurtPlayers = true; });
        PlayerAttackController blast = PoolManager.Instance.GetPlayerExplosionPool().Spawn(P.GetCenterTransform().position).GetComponent<PlayerAttackController>();
        blast.SetWeaponContent(friendly);
        blast.Activate(new PlayerAttackActivationValues(true, false, true, -1, 1));
        RunScene.Frames(3);
        Assert.Equal(2.5f, P.GetHealth());
    }

    // J42: an egg that floats onto the raft hatches after its time into an ally, counted as rescued (no
    // enemies come, so none knocks the egg about).
    [Fact]
    public void AnEggOnTheRaftHatchesIntoARescuedAlly()
    {
        Run(() =>
        {
            EggAnimalContentObject animal = RunScene.Content<EggAnimalContentObject>("egg_animal_dog");
            animal.EggHatchTime = 0.5f;
            animal.WeaponOptions = new[] { RunScene.Weapon };
            Boot.Set(Singleton<ContentManager>.Instance, "eggAnimals", new System.Collections.Generic.List<EggAnimalContentObject> { animal });
        });
        RunScene.Spawner.SetActive(false);
        PoolManager.Instance.CmdSpawnEgg(true);
        EggAnimalController egg = null;
        Assert.True(FramesUntil(() => (egg = Object.FindAll<EggAnimalController>().FirstOrDefault(e => e.isActiveAndEnabled)) != null, 60));
        Assert.Equal(GroundState.Water, egg.GetGroundState());
        RunScene.Frames(3 * 60);
        Assert.Equal(EggAnimalState.Egg, egg.GetEggAnimalState());

        // Onto the middle of the starting raft, so that the wind (random in each run) can't carry it off first.
        egg.transform.position = new Vector3(0f, 0.5f);
        Assert.True(FramesUntil(() => RunScene.Stats.GenerateSquadRunEntry().EggsRescued == 1, 600));
        Assert.True(egg.GetEggStateActive());
        Assert.Same(RunScene.Weapon, egg.GetCurrentWeaponContentObject());
    }

    // J42: a hatched egg on the raft walks about it, and shoots a shark in its reach until the shark's health
    // falls; the egg's damage is counted.
    [Fact]
    public void AHatchedEggShootsASharkInReach()
    {
        Run(() =>
        {
            RunScene.EggAnimal.EggHatchTime = 0.5f;
            RunScene.EggAnimal.MovementActionTime = new Vector2(0.1f, 0.1f);
            RunScene.EggAnimal.WeaponOptions = new[] { RunScene.Weapon };
            RunScene.Enemy.Health = 100f;
            RunScene.Enemy.Damage = 0f;
        });
        RunScene.Spawner.SetActive(false);
        PoolManager.Instance.CmdSpawnEgg(true);
        EggAnimalController egg = null;
        Assert.True(FramesUntil(() => (egg = Object.FindAll<EggAnimalController>().FirstOrDefault(e => e.isActiveAndEnabled)) != null, 60));
        egg.transform.position = new Vector3(0f, 0.5f);
        Assert.True(FramesUntil(egg.GetEggStateActive, 600));
        Vector3 hatched = egg.transform.position;
        Assert.True(FramesUntil(() => egg.transform.position != hatched, 300));

        EnemyController shark = RunScene.Spawner.SpawnEnemy(EnemyTokenType.Enemy, EnemyName.Shark, new Vector3(2f, 0.5f));
        Assert.True(FramesUntil(() => shark.GetHealth() < 100f, 600));
        Assert.True(RunScene.Stats.GetEggAnimalDamageDealt() > 0f);
    }

    // J42: a mercenary set up as the merchant ship does and then bought swims in the water at its swim speed.
    [Fact]
    public void ABoughtMercenarySwimsAtItsSwimSpeed()
    {
        Run(() => { RunScene.Mercenary.GroundSpeed = 6f; RunScene.Mercenary.SwimSpeed = 2f; });
        RunScene.Spawner.SetActive(false);
        MercenaryController merc = RunScene.Pool.GetMercenaryPool().Spawn(Vector3.zero).GetComponent<MercenaryController>();
        Mirror.NetworkServer.Spawn(merc.gameObject);
        merc.RpcSetMercenaryContentWithIndex(20, 0);
        merc.CmdBought(0);
        merc.transform.position = new Vector3(6f, 0.5f);
        Frames(30);
        Assert.Equal(GroundState.Water, merc.GetGroundState());
        Assert.Equal(0.02f, (float)RunScene.Field(merc, "currentSpeed"), 0.002f);
    }

    // J37: a chest in reach opens with the interact button; the player takes one of its trinkets, and only one.
    [Fact]
    public void APlayerTakesOneTrinketFromAChest()
    {
        Run();
        PoolManager.Instance.RpcSpawnChestTrinket();
        ChestTrinketController chest = Object.FindAll<ChestTrinketController>().Single(c => c.isActiveAndEnabled);
        chest.transform.position = P.GetCenterTransform().position;
        Assert.True(FramesUntil(chest.GetAvailable, 120));

        Assert.True(FramesUntil(P.PotentialTrinketPickupExists, 60));
        Press("Interact");
        Assert.True(FramesUntil(() => P.GetPlayerAniState() == PlayerAniState.InChest, 120));
        TrinketType offered = chest.GetTrinketContent(0).Trinket;
        P.CallChooseChestTrinket(0);
        RunScene.Frames(30);
        Assert.Equal(1, TrinketManager.Instance.GetTrinketTotalCount(P.GetStatIndex()));
        Assert.Equal(1, TrinketManager.Instance.GetTrinketCount(P.GetStatIndex(), offered));
        Assert.True(chest.GetLocalPlayerTrinketTaken(P.GetLocalIndex()));
        Assert.False(P.GetUsingChest());

        P.CallChooseChestTrinket(1);
        RunScene.Frames(30);
        Assert.Equal(1, TrinketManager.Instance.GetTrinketTotalCount(P.GetStatIndex()));
        AssertNoErrors();
    }
}
