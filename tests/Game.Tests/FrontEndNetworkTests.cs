using Mirror;
using Torrolin.Works;
using UnityEngine;
using Xunit;
using Mode = Torrolin.Works.ConfigManager.ConfigMode;

// J7 the connecting scene (host, join, time out, re-host) and J11 direct IP host/join on DRM-free.
public class FrontEndNetworkTests : FrontEndTest
{
    static SRBTNetworkRoomManager Room => SRBTNetworkRoomManager.Instance;

    static string ConnectionText => Field<TMPro.TMP_Text>(Object.FindAll<OfflineSceneController>()[0], "connectionText").text;

    static bool InOwnRoom() => Active == "Room" && Room.roomSlots.Count == 1 && NetworkServer.active && NetworkClient.active;

    // The hub as host (HubScene), the room manager's offline scene being the connecting scene.
    void StartInHub()
    {
        Scenes.Clear();
        Scenes["Offline"] = () => Offline(false);
        Translations();
        HubScene.Start(() => Telrifen.PlatformOptions.APIHandling.APIHandlerModulePrefab.GetComponent<SRBTAPIHandlerModuleBase>()
            .GetNetworkRoomManagerPrefab().GetComponent<SRBTNetworkRoomManager>().offlineScene = "Offline");
        Frames(30);
    }

    // J7: from the title, the connecting scene hosts and the player lands in the room as host,
    // named from the platform (J60: a showcase build is always "Player" and shows no Discord button).
    [Theory]
    [InlineData(Mode.Normal, "Ana")]
    [InlineData(Mode.Showcase, "Player")]
    public void ConnectingHostsAndLandsInTheRoom(Mode mode, string name)
    {
        TitleScreenController title = BootToTitle(mode: mode);
        Assert.Equal(mode != Mode.Showcase, DiscordButton(title).activeSelf);
        Singleton<OptionsManager>.Instance.SetPersonalName("Ana");
        title.AttemptStart();
        Assert.True(FramesUntil(() => Active == "Offline" && !Loading, 300));
        Assert.Equal(GameRoomState.Connecting, Main.GetGameRoomState());
        Frames(1);
        Assert.Equal("menu_connecting", ConnectionText);

        Assert.True(FramesUntil(InOwnRoom, 900));
        Assert.True(Queue.GetIsHost());
        Assert.Equal(name, Main.GetLocalPlayerName());
        Assert.True(Room.roomSlots[0].isOwned);
        Frames(20 * 60);
        Assert.Equal(GameRoomState.Room, Main.GetGameRoomState());
        Assert.True(Popup == null);
    }

    // J7: a join that nothing answers times out after 15 s with the timeout popup, and the player
    // falls back to a host of their own (lobby 0).
    [Fact]
    public void AJoinThatNeverConnectsFallsBackToAnOwnHost()
    {
        BootToTitle();
        Queue.RequestJoinLobbyFromList(12345);
        Assert.True(FramesUntil(() => Active == "Offline" && NetworkClient.active, 300));
        Assert.False(NetworkServer.active);
        Frames(13 * 60);
        Assert.True(Popup == null);

        Assert.True(FramesUntil(() => Popup != null, 3 * 60));
        Assert.Equal("menu_timeout_message", PopupText);
        Assert.False(NetworkClient.active);
        Assert.True(FramesUntil(InOwnRoom, 3 * 60));
        Assert.True(Queue.GetIsHost());
        Assert.Equal(0UL, Queue.GetLobbyID());
    }

    // J7: back in the connecting scene after being in the room (the connection dropped), the game
    // hosts again.
    [Fact]
    public void LosingTheRoomHostsAgain()
    {
        StartInHub();
        Room.StopHost();
        Assert.True(FramesUntil(() => Active == "Offline", 60));
        Assert.True(FramesUntil(InOwnRoom, 600));
        Assert.Contains(Logs, l => l.Text.Contains("Attempting to host since I think you disconnected!"));
        Assert.True(Queue.GetIsHost());
    }

    // J11: a direct join to a valid address (none typed: this machine) leaves the hub and connects
    // a client to it.
    [Theory]
    [InlineData("192.168.1.20", "192.168.1.20")]
    [InlineData("", "localhost")]
    public void DirectJoinConnectsToTheTypedAddress(string typed, string address)
    {
        StartInHub();
        MatchmakerMenuController menu = HubScene.Hub.GetMatchmakerMenuController();
        HubScene.Hub.ToggleMatchmakerScreen(true);
        Set(menu, "inputConnectionAddress", typed);
        menu.DirectJoin();

        Assert.True(FramesUntil(() => Active == "Offline" && NetworkClient.active, 300));
        Assert.False(NetworkServer.active);
        Assert.Equal(address, Room.networkAddress);
        Assert.Equal("menu_directly_joining", ConnectionText);

        // Nothing answers there: after the timeout the player hosts again and the join is over.
        Assert.True(FramesUntil(() => Popup != null, 16 * 60));
        Assert.True(FramesUntil(InOwnRoom, 3 * 60));
        Frames(1);
        Assert.False(Queue.GetDirectJoining());
    }

    static void Set(MatchmakerMenuController menu, string field, string text) =>
        Field<TMPro.TMP_InputField>(menu, field).text = text;

    // J11: an address that does not parse is ignored: the host keeps its room.
    [Theory]
    [InlineData("not an address")]
    [InlineData("300.1.1.1")]
    [InlineData("192.168.1.20:7777")]
    public void DirectJoinIgnoresAnInvalidAddress(string address)
    {
        StartInHub();
        MatchmakerMenuController menu = HubScene.Hub.GetMatchmakerMenuController();
        HubScene.Hub.ToggleMatchmakerScreen(true);
        Set(menu, "inputConnectionAddress", address);
        menu.DirectJoin();
        Frames(60);
        Assert.True(InOwnRoom());
        Assert.False(Queue.GetDirectJoining());
    }

    // J11: direct host opens the room to others under the typed name; until then a guest is refused.
    [Fact]
    public void DirectHostOpensTheRoomToGuests()
    {
        StartInHub();
        Assert.Null(Room.ConnectRemoteClient().identity);

        MatchmakerMenuController menu = HubScene.Hub.GetMatchmakerMenuController();
        HubScene.Hub.ToggleMatchmakerScreen(true);
        Set(menu, "inputName", "Bo");
        menu.DirectHost();
        Assert.True(Queue.GetActiveHosting());
        Assert.Equal("Bo", Main.GetLocalPlayerName());
        Assert.NotNull(Room.ConnectRemoteClient().identity);
        Frames(2);
        Assert.Equal(2, Room.roomSlots.Count);
    }

    // J11: the DRM-free player id is drawn once (0..9,999,999), kept in the options and reused.
    [Fact]
    public void ThePlayerIdIsDrawnOnceAndKept()
    {
        Boot.Start();
        Frames(2);
        string id = Singleton<APIManager>.Instance.GetPlayerIdentifier();
        Assert.InRange(int.Parse(id), 0, 9999999);
        Singleton<SavingManager>.Instance.Save("options");

        Engine.Reset();
        Boot.Start();
        Frames(2);
        Assert.Equal(id, Singleton<APIManager>.Instance.GetPlayerIdentifier());
    }
}
