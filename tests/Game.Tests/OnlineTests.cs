// Online jobs on the Steam platform module: matchmaking queue (J8), host lobby (J9), lobby browser,
// ghosts and invites (J10), lobby metadata and rich presence (J12), room player sync (J14).
using System;
using System.Collections.Generic;
using System.Reflection;
using I2.Loc;
using Mirror;
using Steamworks;
using Torrolin.Works;
using Torrolin.Works.Editor;
using Torrolin.Works.Spawnables;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OnlineTests : GameTest
{
    static readonly CSteamID Friend = (CSteamID)76561197960265730UL;
    static QueueManager Queue => Singleton<QueueManager>.Instance;
    static SRBTNetworkRoomManager Rooms => SRBTNetworkRoomManager.Instance;
    static SteamMatchmaking.Lobby OwnLobby => SteamMatchmaking.Find((CSteamID)Queue.GetLobbyID());

    // The Steam build's platform options: the Steam module (rich presence on) with the room manager.
    // Set as the boot's first "Loading" scene comes, after Telrifen has loaded the options and before
    // the managers start.
    static void UseSteam(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "Loading")
            return;
        SceneManager.sceneLoaded -= UseSteam;
        TelrifenPlatformOptionsObject platform = Telrifen.PlatformOptions;
        GameObject rooms = platform.APIHandling.APIHandlerModulePrefab.GetComponent<SRBTAPIHandlerModuleBase>().GetNetworkRoomManagerPrefab();
        GameObject steam = Boot.Prefab<SteamSRBTAPIHandlerModule>("Steam API Handler Module");
        Boot.Set(steam.GetComponent<SteamSRBTAPIHandlerModule>(), "networkRoomManager", rooms);
        Boot.Set(steam.GetComponent<SteamSRBTAPIHandlerModule>(), "richPresenceEnabled", true);
        platform.Platform = Telrifen.Platforms.Steam;
        platform.APIHandling.APIHandlerModulePrefab = steam;
    }

    // Starts the hub or a run (HubScene, RunScene) hosted through Steam.
    static void OnSteam(Action start)
    {
        SceneManager.sceneLoaded += UseSteam;
        try { start(); }
        finally { SceneManager.sceneLoaded -= UseSteam; }
        Assert.IsType<SteamSRBTAPIHandlerModule>(Singleton<APIManager>.Instance.GetAPIHandlerModule());
    }

    static void HostHub(Action booted = null) => OnSteam(() => HubScene.Start(booted));

    // The host's lobby banner as part of MainManager's live UI (awake, so it has its portrait's rect).
    static string Presence(string key) => SteamFriends.GetFriendRichPresence(SteamUser.GetSteamID(), key);

    // The Matchmaker NPC's interaction opens the menu (its prefab lists lobbies with entry rows).
    static MatchmakerMenuController OpenMatchmaker()
    {
        MatchmakerMenuController menu = HubScene.Hub.GetMatchmakerMenuController();
        Boot.Set(menu, "lobbyDataItemPrefab", Boot.Prefab<LobbyDataEntryController>("Lobby Data Entry"));
        HubScene.Hub.ToggleMatchmakerScreen(true);
        return menu;
    }

    // Another player's lobby as their game would have set it up; `key` = `value` spoils one entry.
    static ulong FriendLobby(ELobbyType type = ELobbyType.k_ELobbyTypePublic, string key = null, string value = null)
    {
        SteamMatchmaking.Lobby lobby = SteamMatchmaking.AddLobby(Friend, type, 4);
        lobby.Data["HostAddress"] = Friend.ToString();
        lobby.Data["name"] = "Friend";
        lobby.Data["Version_Number"] = Telrifen.GetCompiledVersion();
        lobby.Data["game_state"] = "ROOM";
        lobby.Data["local_state"] = "ONLINE";
        lobby.Data["Party_Size"] = "1";
        if (key != null)
            lobby.Data[key] = value;
        return lobby.Id.m_SteamID;
    }

    // Joined: our host is stopped and our client connects to the lobby owner's address.
    static void AssertJoined(ulong lobby)
    {
        Assert.True(FramesUntil(() => NetworkClient.active && !NetworkServer.active, 600));
        Assert.Equal(lobby, Queue.GetLobbyID());
        Assert.Equal(Friend.ToString(), Rooms.networkAddress);
        Assert.Contains(SteamUser.GetSteamID(), SteamMatchmaking.Find((CSteamID)lobby).Members);
        Assert.Equal("Offline", SceneManager.GetActiveScene().name);
    }

    // The message that the current popup shows, null without one.
    static string PopupText()
    {
        PopupBase popup = PopupManager.Instance.GetCurrentPopup();
        return popup == null ? null : ((TMPro.TMP_Text)typeof(MessagePopupController).GetField("text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popup)).text;
    }

    // J9: the host's lobby starts private; hosting opens it to friends, closing kicks them and makes it private.
    [Fact]
    public void HostingOpensTheLobbyToFriendsAndClosingItKicksThem()
    {
        HostHub();
        SteamMatchmaking.Lobby lobby = OwnLobby;
        Assert.Equal(ELobbyType.k_ELobbyTypePrivate, lobby.Type);
        Assert.Equal(SteamUser.GetSteamID().ToString(), lobby.Data["HostAddress"]);
        Assert.Equal(Telrifen.GetCompiledVersion(), lobby.Data["Version_Number"]);
        Assert.True(Queue.GetIsHost());

        MatchmakerMenuController menu = OpenMatchmaker();
        menu.StartHosting();
        menu.SetLobbyFriends();
        Assert.Equal(ELobbyType.k_ELobbyTypeFriendsOnly, lobby.Type);
        menu.CallInvite();
        Assert.Equal(lobby.Id, Assert.Single(SteamFriends.s_InviteDialogs));

        NetworkConnectionToClient friend = Rooms.ConnectRemoteClient();
        Frames(2);
        Assert.Equal(2, Rooms.roomSlots.Count);

        menu.StartHosting();
        Frames(2);
        Assert.Single(Rooms.roomSlots);
        Assert.True(HubScene.RoomPlayer.GetIsHost(0));
        Assert.False(NetworkServer.connections.ContainsKey(friend.connectionId));
        Assert.Equal(ELobbyType.k_ELobbyTypePrivate, lobby.Type);
        Assert.True(NetworkServer.active);
    }

    // J9: each visibility button gives the hosted lobby its Steam type.
    [Theory]
    [InlineData("SetLobbyPublic", ELobbyType.k_ELobbyTypePublic)]
    [InlineData("SetLobbyFriends", ELobbyType.k_ELobbyTypeFriendsOnly)]
    [InlineData("SetLobbyPrivate", ELobbyType.k_ELobbyTypePrivate)]
    public void EachVisibilityButtonSetsTheLobbyType(string button, ELobbyType type)
    {
        HostHub();
        MatchmakerMenuController menu = OpenMatchmaker();
        menu.StartHosting();
        if (type == ELobbyType.k_ELobbyTypePrivate)
            menu.SetLobbyPublic();
        typeof(MatchmakerMenuController).GetMethod(button).Invoke(menu, null);
        Assert.Equal(type, OwnLobby.Type);
    }

    // J9: inviting before hosting asks to host first; its StartHosting opens the lobby, then the invite goes out.
    [Fact]
    public void InvitingBeforeHostingOffersToHost()
    {
        HostHub();
        MatchmakerMenuController menu = OpenMatchmaker();
        Boot.Set(menu, "invitePopupPrefab", Boot.Prefab<InviteMakeHostPopupController>("Invite Popup"));
        menu.CallInvite();
        Assert.Empty(SteamFriends.s_InviteDialogs);
        PopupManager.Instance.GetCurrentPopup().GetComponent<InviteMakeHostPopupController>().StartHosting();
        Assert.True(Queue.GetActiveHosting());
        menu.CallInvite();
        Assert.Equal(OwnLobby.Id, Assert.Single(SteamFriends.s_InviteDialogs));
    }

    // J9: a friend is let in only while the lobby is hosted and the hub countdown is not running.
    [Theory]
    [InlineData(false, false, 1)]
    [InlineData(true, false, 2)]
    [InlineData(true, true, 1)]
    public void AFriendGetsInOnlyWhileTheLobbyIsOpen(bool hosting, bool countdown, int slots)
    {
        HostHub();
        Queue.SetIsHostingLobby(hosting);
        if (countdown)
            HubScene.Hub.CmdHubReadyCountdown(); // the ready host's hub starts it
        Rooms.ConnectRemoteClient();
        Frames(2);
        Assert.Equal(slots, Rooms.roomSlots.Count);
    }

    // J10: an invite to a lobby that can't be joined shows why, and the player stays in their own room.
    [Theory]
    [InlineData("Version_Number", "0.9s1", "menu_lobby_join_wrong_version")]
    [InlineData("game_state", "GAME", "menu_lobby_join_in_game")]
    [InlineData("local_state", "LOCAL", "menu_lobby_join_local")]
    [InlineData(null, null, "menu_matchmaking_local_message")]
    public void AnInviteToALobbyThatCantBeJoinedSaysWhy(string key, string value, string term)
    {
        HostHub();
        LanguageSourceData source = new LanguageSourceData();
        source.SetTranslation(term, "English", "message " + term);
        LocalizationManager.Sources.Add(source);
        if (key == null)
        {
            HubScene.RoomPlayer.CmdSetIsPlaying(1, true); // a second local player joined (J13)
            Assert.True(FramesUntil(() => Singleton<MainManager>.Instance.CheckIfLocalMultiplayer(), 300));
        }
        ulong lobby = FriendLobby(ELobbyType.k_ELobbyTypeFriendsOnly, key, value);
        ulong own = Queue.GetLobbyID();

        SteamFriends.RequestLobbyJoin((CSteamID)lobby);
        Assert.True(FramesUntil(() => PopupText() != null, 60));
        Assert.Equal("message " + term, PopupText());
        Frames(60);
        Assert.Equal(own, Queue.GetLobbyID());
        Assert.True(NetworkServer.active);
        Assert.Equal("Room", SceneManager.GetActiveScene().name);
        Assert.DoesNotContain(SteamUser.GetSteamID(), SteamMatchmaking.Find((CSteamID)lobby).Members);
    }

    // J10: an accepted invite joins the friend's lobby.
    [Fact]
    public void AnAcceptedInviteJoinsTheFriendsLobby()
    {
        HostHub();
        ulong lobby = FriendLobby(ELobbyType.k_ELobbyTypeFriendsOnly);
        SteamFriends.RequestLobbyJoin((CSteamID)lobby);
        AssertJoined(lobby);
    }

    // J8: the queue skips public lobbies on another version, in a game or local-only, and joins a compatible one.
    [Fact]
    public void TheQueueJoinsACompatiblePublicLobby()
    {
        HostHub();
        FriendLobby(key: "Version_Number", value: "0.9s1");
        FriendLobby(key: "game_state", value: "GAME");
        FriendLobby(key: "local_state", value: "LOCAL");
        ulong good = FriendLobby();
        OpenMatchmaker().StartQueue();
        Assert.True(Queue.GetSearchingForPublicRooms());
        AssertJoined(good);
        Assert.False(Queue.GetSearchingForPublicRooms());
    }

    // J8: with nothing to join the searching player becomes a public host after about ten seconds,
    // unless the game starts first, which ends the search.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WithNothingToJoinTheQueueHostsPubliclyUnlessTheGameStarts(bool gameStarts)
    {
        HostHub();
        FriendLobby(key: "game_state", value: "GAME");
        OpenMatchmaker().StartQueue();
        Frames(570); // 9.5 s: eight search attempts take at least ten
        Assert.True(Queue.GetSearchingForPublicRooms());
        Assert.Equal(ELobbyType.k_ELobbyTypePrivate, OwnLobby.Type);
        if (gameStarts)
            Singleton<MainManager>.Instance.CallStartGame();
        Frames(120);
        Assert.False(Queue.GetSearchingForPublicRooms());
        Assert.Equal(!gameStarts, Queue.GetQueueHosting());
        Assert.Equal(gameStarts ? ELobbyType.k_ELobbyTypePrivate : ELobbyType.k_ELobbyTypePublic, OwnLobby.Type);
    }

    // J10: the lobby browser lists the joinable public lobbies; choosing one joins it.
    [Fact]
    public void TheLobbyBrowserListsJoinableLobbiesAndJoinsTheChosenOne()
    {
        HostHub();
        FriendLobby(key: "game_state", value: "GAME");
        ulong good = FriendLobby();
        MatchmakerMenuController menu = OpenMatchmaker();
        menu.ToggleLobbies(true);
        Frames(2);
        GameObject entry = Assert.Single(menu.GetListOfLobbies());
        entry.GetComponent<LobbyDataEntryController>().JoinLobby();
        AssertJoined(good);
    }

    // J10: choosing a full lobby in the browser starts no client, keeps the lobby out of the queue and leaves it idle.
    [Fact]
    public void ChoosingAFullLobbyStartsNoClient()
    {
        HostHub();
        ulong full = FriendLobby();
        SteamMatchmaking.Find((CSteamID)full).MaxMembers = 1; // the friend alone fills it
        MatchmakerMenuController menu = OpenMatchmaker();
        menu.ToggleLobbies(true);
        Frames(2);
        Assert.Single(menu.GetListOfLobbies()).GetComponent<LobbyDataEntryController>().JoinLobby();
        Assert.True(FramesUntil(() => !NetworkServer.active && Queue.GetCurrentBehavior() == QueueBehaviorType.Idle, 600));
        Assert.False(NetworkClient.active);
        Assert.NotEqual(full, Queue.GetLobbyID());
        Assert.Equal(QueueBehaviorType.Idle, Queue.GetCurrentBehavior());
    }

    // J10: in the hub a lobby ghost stands for a public lobby (when the option allows ghosts);
    // walking up to it and releasing interact joins that lobby.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ALobbyGhostStandsForAPublicLobbyAndJoinsIt(bool ghostsOption)
    {
        HostHub();
        Singleton<StatsManager>.Instance.SetHubTutorialCompleted(true);
        Singleton<OptionsManager>.Instance.SetLobbyGhosts(ghostsOption);
        ulong lobby = FriendLobby();
        // The hub's ghost stand with its (hidden) ghosts and the ghost's display card.
        LobbyGhostHandlerController handler = HubScene.Hub.GetLobbyGhostHandler();
        GameObject prefab = Boot.Prefab<LobbyGhostController>("Lobby Ghost");
        prefab.SetActive(false);
        LobbyGhostController ghost = UnityEngine.Object.Instantiate(prefab, handler.transform).GetComponent<LobbyGhostController>();
        Boot.Set(handler, "lobbyGhosts", new List<LobbyGhostController> { ghost });
        LobbyGhostDisplayController display = HubScene.Hub.GetLobbyGhostDisplay();
        display.gameObject.AddComponent<CanvasGroup>();
        display.gameObject.SetActive(true);
        handler.gameObject.SetActive(true);
        Frames(3);

        Assert.Equal(ghostsOption, ghost.gameObject.activeSelf);
        if (!ghostsOption)
            return;
        Assert.Equal(lobby, ghost.GetLobbyID());
        ghost.PlayerInsideRangeAction(HubScene.Player());
        ghost.ReleaseInteract(HubScene.Player());
        AssertJoined(lobby);
    }

    // J12: friends see the host's area and the Join option; the lobby's data follows the party and the host's loadout.
    [Fact]
    public void RichPresenceAndLobbyDataFollowTheHost()
    {
        SteamApps.s_LaunchCommandLine = "+connect_lobby 7";
        HostHub();
        Assert.Equal("#Area_Raftport", Presence("steam_display"));
        Assert.Equal("Raftport", Presence("status"));
        Assert.Equal("+connect_lobby 7", Presence("connect"));
        Assert.Equal("LOBBY_" + Queue.GetLobbyID(), Presence("steam_player_group"));

        Singleton<MainManager>.Instance.GetLoadoutMenuController().SelectBanner(0, 1);
        Queue.SetIsHostingLobby(true);
        Rooms.ConnectRemoteClient();
        Frames(90); // the queue posts to the API every 1.25 s
        SteamMatchmaking.Lobby lobby = OwnLobby;
        Assert.Equal("2", lobby.Data["Party_Size"]);
        Assert.Equal("1", lobby.Data["HostBanner"]);
    }

    // J12: a second local player marks the lobby local, unless it is hosted online.
    [Theory]
    [InlineData(false, "LOCAL")]
    [InlineData(true, "ONLINE")]
    public void ASecondLocalPlayerMarksTheLobbyLocalUnlessHosted(bool hosting, string state)
    {
        HostHub();
        Queue.SetIsHostingLobby(hosting);
        Assert.Equal("ONLINE", OwnLobby.Data["local_state"]);
        HubScene.RoomPlayer.CmdSetIsPlaying(1, true);
        Frames(240);
        Assert.Equal(state, OwnLobby.Data["local_state"]);
    }

    // J14: the local room player carries the player's name, level, host flag and saved loadout to the network.
    [Fact]
    public void TheRoomPlayerCarriesTheSavedNameLevelAndLoadout()
    {
        HostHub();
        Singleton<MainManager>.Instance.GetLoadoutMenuController().SelectBanner(0, 1);
        Assert.Equal(1, HubScene.RoomPlayer.GetBannerIndex(0));

        // The game starts again with the saved loadout.
        Engine.Reset();
        Logs.Clear();
        SteamFriends.s_PersonaName = "Ahoy";
        HostHub();
        SRBTNetworkRoomPlayer player = HubScene.RoomPlayer;
        Assert.Equal(4, player.GetRoomPlayerPropertiesCount());
        Assert.Equal("Ahoy", player.GetRoomPlayerProperties(0).PlayerName);
        Assert.True(player.GetIsHost(0));
        Assert.Equal(Singleton<StatsManager>.Instance.GetAccountLevel(), player.GetAccountLevel());
        Assert.Equal(1, player.GetBannerIndex(0));
        Assert.True(player.GetIsPlaying(0));
        Assert.False(player.GetIsPlaying(1));
        Assert.Same(player, Singleton<MainManager>.Instance.GetLocalRoomPlayer());
        Assert.Contains(Logs, l => l.Text.Contains("Wrote save file \"save\""));
    }

    // J14: player indices count only playing slots, so they stay contiguous across a gap.
    [Fact]
    public void PlayerIndicesSkipSlotsThatAreNotPlaying()
    {
        HostHub();
        SRBTNetworkRoomPlayer player = HubScene.RoomPlayer;
        player.CmdSetIsPlaying(2, true);
        Frames(45);
        Assert.Equal(new[] { 0, 1 }, new[] { player.GetPlayerIndex(0), player.GetPlayerIndex(2) });
        Assert.Equal(1, player.GetLocalIndex(2));
        player.CmdSetIsPlaying(1, true);
        Frames(45);
        Assert.Equal(new[] { 0, 1, 2 }, new[] { player.GetPlayerIndex(0), player.GetPlayerIndex(1), player.GetPlayerIndex(2) });
    }

    // J12: in a run the lobby reads as in game, and friends see the biome without the Join option.
    [Fact]
    public void InARunTheLobbyIsInGameAndFriendsSeeTheBiomeWithoutJoin()
    {
        SteamApps.s_LaunchCommandLine = "+connect_lobby 7";
        OnSteam(() => RunScene.Start());
        Frames(90);
        Assert.Equal("GAME", OwnLobby.Data["game_state"]);
        Assert.Equal("#Area_" + RunScene.Biome.CodeName, Presence("steam_display"));
        Assert.Equal("", Presence("connect"));
    }

    // J9: closing the hosted lobby from the pause menu during a run takes everyone back to Raftport.
    [Fact]
    public void ClosingTheLobbyDuringARunReturnsToRaftport()
    {
        OnSteam(() => RunScene.Start());
        Singleton<PauseManager>.Instance.HostLeaveAction();
        Assert.True(FramesUntil(() => SceneManager.GetActiveScene().name == "Room" && HubScene.Hub != null, 600));
        Assert.True(NetworkServer.active);
    }
}
