using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using Torrolin.Works;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The hub jobs (JOBS.md section C and J13): co-op join/drop, ready and start, locker, info screen,
// boards and dialogue, cutscenes, practice and statue, festivals.
public class HubTests : GameTest
{
    static StatsManager Stats => Singleton<StatsManager>.Instance;

    static void TutorialsDone()
    {
        Stats.SetGameTutorialCompleted(true);
        Stats.SetHubTutorialCompleted(true);
    }

    static Joystick Join(int count)
    {
        Joystick pad = ReInput.ConnectJoystick();
        pad.SetButton("Confirm", true);
        Assert.True(FramesUntil(() => HubScene.Hub.GetHubPlayersCount() == count, 600));
        pad.SetButton("Confirm", false);
        return pad;
    }

    // J13: a second controller's button joins a local player, whose hub player drops from the well.
    [Fact]
    public void ASecondControllerJoinsAndItsHubPlayerDropsIn()
    {
        HubScene.Start(TutorialsDone);
        Join(2);
        Assert.True(HubScene.RoomPlayer.GetIsPlaying(1));
        Assert.Equal(1, HubScene.Player(1).GetLocalIndex());
    }

    // J13: holding cancel drops a local player; the higher slot shifts down and leaves no gap.
    [Fact]
    public void HoldingCancelDropsAPlayerAndHigherSlotsShiftDown()
    {
        HubScene.Start(TutorialsDone);
        Joystick second = Join(2);
        Join(3);
        HubPlayer third = HubScene.Player(2);

        second.SetButton("UICancel", true);

        Assert.True(FramesUntil(() => HubScene.Player(1) == third && !HubScene.RoomPlayer.GetIsPlaying(2), 900));
        Assert.Equal(1, third.GetLocalIndex());
        Assert.Equal(new[] { true, true, false, false }, Enumerable.Range(0, 4).Select(i => HubScene.RoomPlayer.GetIsPlaying(i)));
        Assert.Equal(2, Singleton<InputHandlerManager>.Instance.GetLocalPlayerCount());
    }

    // J13: a pad unplugged below the player who holds the menu drops its player; the menu's cancel check stays in range.
    [Fact]
    public void UnpluggingAPadBelowTheMenuPlayerKeepsMenuCancelInRange()
    {
        HubScene.Start(TutorialsDone);
        Joystick second = Join(2);
        Join(3);
        InputHandlerManager input = Singleton<InputHandlerManager>.Instance;
        input.SetMenuPlayerInControl(2); // as a hub NPC's menu does for the player who opens it

        ReInput.DisconnectJoystick(second);

        Assert.True(FramesUntil(() => input.GetLocalPlayerCount() == 2, 300));
        Assert.Equal(2, input.GetMenuPlayerInControl());
        Assert.False(input.GetInputPressed_MenuCancel());
    }

    // J13: until the game tutorial is done only player one may join; no one joins during the countdown.
    [Theory]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public void ASecondPlayerJoinsOnlyAfterTheTutorialAndOutsideTheCountdown(bool tutorialDone, bool countdown)
    {
        HubScene.Start(() => { if (tutorialDone) TutorialsDone(); });
        if (countdown)
        {
            Singleton<MainManager>.Instance.CallReadyUp(true, 0);
            Assert.True(FramesUntil(() => HubScene.Hub.GetHubReadyCountdown(), 120));
        }
        Joystick pad = ReInput.ConnectJoystick();
        pad.SetButton("Confirm", true);
        Frames(120);
        Assert.Equal(1, Singleton<InputHandlerManager>.Instance.GetLocalPlayerCount());
        Assert.Equal(1, HubScene.Hub.GetHubPlayersCount());
    }

    // J26: inside a festival's month/day window the festival runs and tints the hub's water.
    [Fact]
    public void AFestivalWindowSetsTheFestivalAndTheHubWaterColour()
    {
        DateTime today = DateTime.Today;
        FestivalContentObject winter = HubScene.Content<FestivalContentObject>("festival_winter");
        Boot.Set(winter, "festivalType", FestivalType.Winter);
        Boot.Set(winter, "startMonth", today.Month);
        Boot.Set(winter, "endMonth", today.Month);
        Boot.Set(winter, "startDay", today.Day);
        Boot.Set(winter, "endDay", today.Day);
        Boot.Set(winter, "waterColor", new Color(1f, 0f, 1f, 1f));
        HubScene.Start(() => Boot.Set(Singleton<FestivalManager>.Instance, "festivalContentObjects", new List<FestivalContentObject> { winter }));

        Assert.Equal(FestivalType.Winter, Singleton<FestivalManager>.Instance.GetFestivalType());
        Assert.Equal(new Color(1f, 0f, 1f, 1f), Singleton<MainManager>.Instance.GetWaterColor());
    }

    [Fact]
    public void OutsideEveryWindowThereIsNoFestivalAndTheHubBiomeColours()
    {
        DateTime far = DateTime.Today.AddMonths(6);
        FestivalContentObject halloween = HubScene.Content<FestivalContentObject>("festival_halloween");
        Boot.Set(halloween, "festivalType", FestivalType.Halloween);
        Boot.Set(halloween, "startMonth", far.Month);
        Boot.Set(halloween, "endMonth", far.Month);
        Boot.Set(halloween, "startDay", 1);
        Boot.Set(halloween, "endDay", 31);
        HubScene.Start(() => Boot.Set(Singleton<FestivalManager>.Instance, "festivalContentObjects", new List<FestivalContentObject> { halloween }));

        Assert.False(Singleton<FestivalManager>.Instance.IsCurrentlyFestival());
        Assert.Equal(HubScene.HubBiome.GetWaterColor(), Singleton<MainManager>.Instance.GetWaterColor());
    }

    // J25: the kraken statue shows min(wins, 4), or its last stage after 5 wins with the Super Kraken beaten.
    [Theory]
    [InlineData(0, false, 0)]
    [InlineData(3, true, 3)]
    [InlineData(9, false, 4)]
    [InlineData(5, true, 5)]
    public void TheKrakenStatueStageFollowsTheWins(int wins, bool superBeaten, int stage)
    {
        Sprite[] stages = Enumerable.Range(0, 6).Select(_ => Boot.Blank()).ToArray();
        HubKrakenStatueController statue = null;
        HubScene.Start(() =>
        {
            Stats.SetKrakenSwarmWins(wins);
            Singleton<SavingManager>.Instance.SetData(Stats.GetGameSaveFile(), "stats_kraken_super_beat", superBeaten);
        }, hub =>
        {
            statue = HubScene.SceneObject<HubKrakenStatueController>("Kraken Statue");
            statue.gameObject.AddComponent<SpriteRenderer>();
            Boot.Set(statue, "statueSprites", stages);
        });

        Assert.Same(stages[stage], statue.GetComponent<SpriteRenderer>().sprite);
    }

    // An interactable of the Room scene: its trigger where a player can walk onto it.
    static T Interactable<T>(string name, Vector2 at) where T : InteractableBase
    {
        T it = HubScene.SceneObject<T>(name);
        it.gameObject.tag = "Interactable";
        it.transform.position = at;
        it.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        it.gameObject.AddComponent<UnityEngine.Rendering.SortingGroup>();
        return it;
    }

    static bool InGame => SceneManager.GetActiveScene().name == "Game";

    // J15: walking onto the ready raft readies the player; the countdown (5 s, all ready) starts the run.
    [Fact]
    public void WalkingOntoTheReadyRaftStartsTheRunAfterTheCountdown()
    {
        HubScene.Start(TutorialsDone, hub => Boot.Set(hub, "readyRaftController", Interactable<ReadyRaftController>("Ready Raft", new Vector2(30, 0))));
        HubPlayer player = Landed();
        player.transform.position = new Vector3(30, 0, 0);

        Assert.True(FramesUntil(() => HubScene.Hub.GetHubReadyCountdown(), 120));
        Assert.True(HubScene.RoomPlayer.readyToBegin);
        Assert.InRange(HubScene.Hub.GetHubReadyTimer(), 4.5f, 5f);
        Assert.False(FramesUntil(() => InGame, 4 * 60));
        Assert.True(FramesUntil(() => InGame, 5 * 60));
        Assert.True(HubScene.Hub == null);
    }

    // J15: the countdown cancels when the host un-readies, and nothing loads.
    [Fact]
    public void UnreadyingCancelsTheCountdown()
    {
        HubScene.Start(TutorialsDone);
        MainManager main = Singleton<MainManager>.Instance;
        main.CallReadyUp(true, 0);
        Assert.True(FramesUntil(() => HubScene.Hub.GetHubReadyCountdown(), 120));
        Frames(60);

        main.CallReadyUp(false, 0);

        Assert.True(FramesUntil(() => !HubScene.Hub.GetHubReadyCountdown(), 60));
        Frames(8 * 60);
        Assert.Equal("Room", SceneManager.GetActiveScene().name);
        Assert.False(HubScene.Hub.GetHubStartingGame());
    }

    static HubPlayer Landed(int localIndex = 0)
    {
        HubPlayer player = HubScene.Player(localIndex);
        // The well drop ends in a rough landing that holds the player for a second.
        Assert.True(FramesUntil(() => player.GetGroundState() == GroundState.Land && player.GetPlayerAniState() != PlayerAniState.Dead, 300));
        return player;
    }

    static List<int> InventoryShown() =>
        UnityEngine.Object.FindAll<LockerInventoryButtonController>().Where(b => b.gameObject.activeInHierarchy)
            .Select(b => (int)typeof(LockerInventoryButtonController).GetField("contentIndex", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(b)).OrderBy(i => i).ToList();

    static LockerInventoryButtonController Button(int index) =>
        UnityEngine.Object.FindAll<LockerInventoryButtonController>().Single(b => b.gameObject.activeInHierarchy
            && (int)typeof(LockerInventoryButtonController).GetField("contentIndex", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(b) == index);

    // J16: the locker opens the loadout, lists only unlocked characters, equips the pick (with its
    // default super raft) on the player, saves it, and the choice is back after a restart.
    [Fact]
    public void TheLockerEquipsAnUnlockedCharacterThatPersists()
    {
        LockerController locker = null;
        HubScene.Start(() =>
        {
            TutorialsDone();
            HubScene.Characters[2].UnlockedByDefault = false;
            HubScene.Characters[1].DefaultSuperRaft = HubScene.Rafts[3];
        }, hub => locker = Interactable<LockerController>("Locker", new Vector2(40, 0)));
        HubPlayer player = Landed();
        MainManager main = Singleton<MainManager>.Instance;
        player.transform.position = new Vector3(40, 0, 0);
        Frames(5);

        locker.PressInteract(player);
        Assert.True(FramesUntil(() => main.GetLoadoutScreenEnabled(), 30));
        main.GetLoadoutMenuController().ChangeLoadoutCategory(ContentCategoryType.Characters, true);
        Assert.Equal(new List<int> { -1, 0, 1, 3 }, InventoryShown());
        Button(1).EquipItem();
        Frames(30);

        Assert.Equal(1, main.GetCharacterIndex(0));
        Assert.Equal(3, main.GetRaftIndex(0));
        Assert.Equal(1, HubScene.RoomPlayer.GetCharacterIndex(0));
        Assert.Contains("\"LocalPlayer0_characterIndex\":1", System.IO.File.ReadAllText(System.IO.Path.Combine(DataPath, "save.json")));

        Engine.Reset();
        HubScene.Start(TutorialsDone);
        Assert.Equal(1, Singleton<MainManager>.Instance.GetCharacterIndex(0));
        Assert.Equal(1, HubScene.RoomPlayer.GetCharacterIndex(0));
    }

    static CharacterContentObject InfoCharacter() =>
        (CharacterContentObject)typeof(CharacterInfoScreenController).GetField("characterContent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .GetValue(Singleton<MainManager>.Instance.GetComponentInChildren<CharacterInfoScreenController>(true));

    // J17: holding the info key shows the menu player's character; while it shows, the player's
    // interact press does nothing (the locker stays shut).
    [Fact]
    public void TheInfoScreenShowsTheMenuPlayersCharacterAndBlocksActions()
    {
        LockerController locker = null;
        HubScene.Start(() =>
        {
            TutorialsDone();
            Singleton<SavingManager>.Instance.SetData(Stats.GetGameSaveFile(), "LocalPlayer0_characterIndex", 2);
            Singleton<MainManager>.Instance.ReadSaveLoadoutValues();
        }, hub => locker = Interactable<LockerController>("Locker", new Vector2(40, 0)));
        HubPlayer player = Landed();
        MainManager main = Singleton<MainManager>.Instance;
        player.transform.position = new Vector3(40, 0, 0);
        Frames(5);
        Keyboard keys = ReInput.controllers.Keyboard;

        keys.SetButton("Info Screen", true);
        Assert.True(FramesUntil(() => main.GetCharacterInfoScreenEnabled(), 10));
        Assert.Same(HubScene.Characters[2], InfoCharacter());
        keys.SetButton("Interact", true);
        Frames(10);
        Assert.False(main.GetLoadoutScreenEnabled());

        keys.SetButton("Interact", false);
        keys.SetButton("Info Screen", false);
        Assert.True(FramesUntil(() => !main.GetCharacterInfoScreenEnabled(), 10));
        keys.SetButton("Interact", true);
        Assert.True(FramesUntil(() => main.GetLoadoutScreenEnabled(), 30));
    }

    // J17: the info screen opened over the options leaves them shown; they take input again once it closes.
    [Fact]
    public void TheOptionsComeBackAfterTheInfoScreenCloses()
    {
        HubScene.Start(TutorialsDone);
        MainManager main = Singleton<MainManager>.Instance;
        main.ToggleOptionsScreen(true);
        CanvasGroup options = (CanvasGroup)Boot.Get(main.GetOptionsScreen(), "masterCanvasGroup");

        main.ToggleCharacterInfoScreen(true);
        Frames(5);
        Assert.Equal(1f, options.alpha);
        Assert.False(options.interactable);

        main.ToggleCharacterInfoScreen(false);
        Frames(5);
        Assert.Equal(1f, options.alpha);
        Assert.True(main.GetOptionsScreenEnabled());
    }

    // Walks the first player onto an interactable and presses Interact on the keyboard.
    static void Interact(Vector2 at)
    {
        HubPlayer player = Landed();
        player.transform.position = at;
        Frames(3);
        ReInput.controllers.Keyboard.SetButton("Interact", true);
        Frames(3);
        ReInput.controllers.Keyboard.SetButton("Interact", false);
        Frames(3);
    }

    // J23: the newsboard opens its menu, whose links open their pages; in Showcase mode none opens.
    [Theory]
    [InlineData(false, "https://twitter.com/example_studio")]
    [InlineData(true, null)]
    public void TheNewsboardLinksOpenTheirPagesOutsideShowcase(bool showcase, string opened)
    {
        HubScene.Start(() =>
        {
            if (showcase)
                Telrifen.Options.Configuration.ConfigMode = ConfigManager.ConfigMode.Showcase;
            TutorialsDone();
        }, hub => Interactable<NewsboardController>("Newsboard", new Vector2(20, 5)));

        Interact(new Vector2(20, 5));
        Assert.True(FramesUntil(() => HubScene.Hub.GetNewsboardScreenEnabled(), 60));
        HubScene.Hub.GetNewsboardMenuController().ClickTwitter();

        Assert.Equal(opened, Application.LastOpenedUrl);
    }

    // J23: Crecia answers with one of her lines in a dialogue popup.
    [Fact]
    public void CreciaShowsOneOfHerLinesInADialoguePopup()
    {
        List<Dialogue> lines = Enumerable.Range(0, 3).Select(i => HubScene.Line("crecia_line_" + i)).ToList();
        HubScene.Start(TutorialsDone, hub =>
        {
            CreciaNPCController crecia = Interactable<CreciaNPCController>("Crecia", new Vector2(-20, 5));
            crecia.gameObject.AddComponent<Animator>();
            Boot.Set(crecia, "dialogues", lines);
            Boot.Set(crecia, "npcContentObject", HubScene.Content<NPCContentObject>("npc_crecia"));
        });

        Interact(new Vector2(-20, 5));

        PortraitDialoguePopupController popup = Singleton<PopupManager>.Instance.GetCurrentPopup() as PortraitDialoguePopupController;
        Assert.NotNull(popup);
        Assert.Contains(typeof(PortraitDialoguePopupController).GetField("dialogue", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(popup), lines);
    }

    static PortraitDialoguePopupController Dialogue => Singleton<PopupManager>.Instance.GetCurrentPopup() as PortraitDialoguePopupController;
    static CutsceneManager Cutscenes => Singleton<CutsceneManager>.Instance;

    // Tutorials done, and the cutscenes the hub can play.
    static void Story()
    {
        TutorialsDone();
        HubScene.Cutscenes();
    }

    // Plays the cutscene that the hub queues, closing each of its dialogue popups; the type it played.
    static CutsceneType PlayQueuedCutscene()
    {
        if (!FramesUntil(() => Cutscenes.GetInCutscene(), 120))
            return CutsceneType.Blank;
        CutsceneType type = Cutscenes.GetCurrentCutsceneType();
        while (Cutscenes.GetInCutscene() || Dialogue != null)
        {
            Assert.True(FramesUntil(() => Dialogue != null || !Cutscenes.GetInCutscene(), 600));
            if (Dialogue != null)
                Dialogue.Nuke();
            Frames(2);
        }
        return type;
    }

    // J24: after enough kraken wins, the first-win cutscene plays, next time the last-win one, then none;
    // each is saved as shown.
    [Fact]
    public void TheKrakenCutscenesPlayOnceEachInOrder()
    {
        HubScene.Start(() => { Story(); Stats.SetKrakenSwarmWins(5); });
        Assert.Equal(CutsceneType.KrakenWinFirst, PlayQueuedCutscene());
        Assert.True(Stats.GetKrakenFirstWinDialogueShown());

        Engine.Reset();
        HubScene.Start(Story);
        Assert.Equal(CutsceneType.KrakenWinLast, PlayQueuedCutscene());

        Engine.Reset();
        HubScene.Start(Story);
        Assert.Equal(CutsceneType.Blank, PlayQueuedCutscene());
    }

    // J24: a cutscene's dialogue waits while another popup is open.
    [Fact]
    public void ACutsceneDialogueWaitsForAnOpenPopup()
    {
        HubScene.Start(() => { Story(); Stats.SetKrakenSwarmWins(1); });
        Assert.True(FramesUntil(() => Cutscenes.GetInCutscene(), 120));
        Assert.True(Singleton<MainManager>.Instance.QuickDialoguePopup(PortraitDialogueType.Crecia, HubScene.Line("crecia_line"), HubScene.Speaker));
        PortraitDialoguePopupController other = Dialogue;

        Frames(5 * 60);
        Assert.Same(other, Dialogue);
        Assert.False(Stats.GetKrakenFirstWinDialogueShown());

        other.Nuke();
        Assert.True(FramesUntil(() => Dialogue != null && Dialogue != other, 300));
    }

    // J24: the rescue announcement follows the tutorials once, and is saved as shown.
    [Fact]
    public void TheRescueAnnouncementPlaysOnceAfterTheTutorials()
    {
        HubScene.Start(() =>
        {
            Story();
            Singleton<SavingManager>.Instance.SetData(Stats.GetGameSaveFile(), "stats_hub_rescue_intro_shown", false);
        });
        Assert.Equal(CutsceneType.RescueAnnouncement, PlayQueuedCutscene());
        Assert.True(Stats.GetHubRescueIntroShown());

        Engine.Reset();
        HubScene.Start(Story);
        Assert.Equal(CutsceneType.Blank, PlayQueuedCutscene());
    }

    static int BuiltRafts() => Enumerable.Range(0, 25).Count(i => RaftManager.Instance.GetRaftType(i) != RaftType.Null);

    // J25: the practice buttons fill the hub's 5x5 raft grid and reset it to its starting rafts.
    [Fact]
    public void ThePracticeButtonsFillAndResetTheRaftGrid()
    {
        HubScene.Start(TutorialsDone, hub =>
        {
            Interactable<RaftMaxInteractableButtonController>("Raft Max Button", new Vector2(10, -10));
            Interactable<RaftResetInteractableButtonController>("Raft Reset Button", new Vector2(16, -10));
        });
        Assert.Equal(12, BuiltRafts());

        Interact(new Vector2(10, -10));
        Assert.Equal(25, BuiltRafts());
        Assert.All(Enumerable.Range(0, 25), i => Assert.Equal(RaftType.Default, RaftManager.Instance.GetRaftType(i)));

        Interact(new Vector2(16, -10));
        Assert.Equal(12, BuiltRafts());
    }

    // J15: with an online guest, the host's ready alone counts down 15 s; once the guest is ready too, 5 s.
    [Theory]
    [InlineData(false, 15f)]
    [InlineData(true, 5f)]
    public void TheCountdownIsFifteenSecondsUntilEveryoneIsReady(bool guestReady, float seconds)
    {
        HubScene.Start(TutorialsDone);
        Singleton<QueueManager>.Instance.SetIsHostingLobby(true);
        HubScene.RoomManager.ConnectRemoteClient();
        Assert.True(FramesUntil(() => HubScene.RoomManager.roomSlots.Count == 2, 10));
        SRBTNetworkRoomPlayer guest = (SRBTNetworkRoomPlayer)HubScene.RoomManager.roomSlots[1];
        if (guestReady)
            guest.CmdChangeReadyState(true);

        Singleton<MainManager>.Instance.CallReadyUp(true, 0);

        Assert.True(FramesUntil(() => HubScene.Hub.GetHubReadyCountdown(), 60));
        Assert.InRange(HubScene.Hub.GetHubReadyTimer(), seconds - 0.5f, seconds);
    }

    // J23: a sign's speech bubble (hidden in the scene) grows while a player stands at it and shrinks
    // away when they leave.
    [Fact]
    public void ASignShowsItsBubbleWhileAPlayerIsNear()
    {
        Transform bubble = null;
        HubScene.Start(TutorialsDone, hub =>
        {
            SignController sign = Interactable<SignController>("Sign", new Vector2(0, -15));
            bubble = (Transform)typeof(SignController).GetField("dialogueBubbleTrans", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(sign);
            bubble.localScale = Vector3.zero;
        });
        HubPlayer player = Landed();
        Assert.Equal(0f, bubble.localScale.x);

        player.transform.position = new Vector3(0, -15, 0);
        Assert.True(FramesUntil(() => bubble.localScale.x == 1f && bubble.localScale.y == 1f, 60));

        player.transform.position = new Vector3(0, 15, 0);
        Assert.True(FramesUntil(() => bubble.localScale.x == 0f && bubble.localScale.y == 0f, 60));
    }

    // J23: the controls board opens the controls screen.
    [Fact]
    public void TheControlsBoardOpensTheControlsScreen()
    {
        HubScene.Start(TutorialsDone, hub => Interactable<ControlsNPCController>("Controls Board", new Vector2(-10, -15)));
        Interact(new Vector2(-10, -15));
        Assert.True(FramesUntil(() => HubScene.Hub.GetShowControlsScreenEnabled(), 60));
    }

    // J43 in the hub: an emote key shows that emote above the hub player, and nothing logs an error.
    [Fact]
    public void AnEmoteKeyShowsThatEmoteAboveTheHubPlayer()
    {
        HubScene.Start(() => { TutorialsDone(); HubScene.Emotes.ForEach(e => e.EmoteSprite = Boot.Blank()); });
        HubPlayer player = Landed();
        Rewired.Player input = Singleton<InputHandlerManager>.Instance.GetInputPlayer(0);
        input.SetButton("Emote2", true);
        Frames(1);
        input.SetButton("Emote2", false);
        Frames(20);

        EmoteController shown = (EmoteController)Boot.Get(player, "emoteController");
        Assert.Same(HubScene.Emotes[1].EmoteSprite, shown.GetComponent<SpriteRenderer>().sprite);
        AssertNoErrors();
    }
}
