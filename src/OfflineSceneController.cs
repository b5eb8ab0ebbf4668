/*
 * Runs the connecting screen. Awake spawns the network room manager prefab from the API handler
 * module if no instance exists. Start registers this controller with the queue manager, sets the
 * room state to Connecting, clears blur and fade, and arms a 15-second connection timeout. When a
 * direct join is queued, Start then starts a client at the queued address. Each frame, it waits
 * for loading to end and copies the player name into the main and options managers; after that it
 * hosts a lobby whenever the in-room connection flag turns up, and it refreshes the localized
 * status text.
 */
using UnityEngine;
using DG.Tweening;
using Rewired;
using TMPro;
using Mirror;
using I2.Loc;

public class OfflineSceneController : MonoBehaviour
{
    private const string TERM_CONNECTING = "menu_connecting";
    private const string TERM_DIRECTLY_JOINING = "menu_directly_joining";
    private const string TERM_JOINING = "menu_joining";

    [Header("References")]
    [SerializeField] private TMP_Text connectionText;

    protected bool ready;

    /// <summary>
    /// Awake runs before Start, so the room manager instance exists by the time Start writes its
    /// networkAddress and calls StartClient; an existing instance is left alone.
    /// </summary>
    protected void Awake() {
        if (SRBTNetworkRoomManager.Instance == null) {
            Instantiate(((SRBTAPIHandlerModuleBase)Singleton<Torrolin.Works.APIManager>.Instance.GetAPIHandlerModule()).GetNetworkRoomManagerPrefab(), Vector2.zero, Quaternion.identity);
        }
    }

    protected void Start() {
        Singleton<QueueManager>.Instance.ConnectOfflineSceneController(this);

        Singleton<MainManager>.Instance.SetGameRoomState(GameRoomState.Connecting);
        Singleton<UIEffectManager>.Instance.ToggleBlur(UIEffectActivate.OverrideOff, 10f);
        Singleton<UIEffectManager>.Instance.ToggleFade(UIEffectActivate.OverrideOff);
        Singleton<MainManager>.Instance.CallTimedOutConnection(15f);

        // A direct join skips the lobby queue: the address comes from the queue manager and the
        // client starts at once.
        if (Singleton<QueueManager>.Instance.GetDirectJoining()) {
            SRBTNetworkRoomManager.Instance.networkAddress = Singleton<QueueManager>.Instance.GetDirectJoinAddress();
            SRBTNetworkRoomManager.Instance.StartClient();
        }
    }

    protected void Update() {
        OfflineLogic();
        ConnectionTextLogic();
    }

    private void OfflineLogic() {
        // Until loading ends the player name is not read, ready stays false, and GetReady reports
        // false.
        if (!this.ready) {
            if (!Singleton<Torrolin.Works.LoadingManager>.Instance.GetLoading()) {
                string playerName = Singleton<Torrolin.Works.APIManager>.Instance.GetAPIHandlerModule().GetPlayerName();
                Singleton<MainManager>.Instance.SetLocalPlayerName(playerName);
                Singleton<OptionsManager>.Instance.SetPersonalName(playerName);
                this.ready = true;
            }
        }
        else {
            // The flag is cleared before hosting, so one set flag causes exactly one host attempt
            // rather than one per frame.
            if (Singleton<MainManager>.Instance.GetConnectionInRoom()) {
                Debug.Log("Attempting to host since I think you disconnected!");
                Singleton<MainManager>.Instance.SetConnectionInRoom(false);

                Singleton<QueueManager>.Instance.AttemptToHostLobby(QueueBehaviorType.Host);

                // The menu flag is only cleared when the game is not paused, so an open pause menu
                // keeps its menu state.
                if (!Singleton<PauseManager>.Instance.Paused)
                    Singleton<MainManager>.Instance.SetInMenu(false);
            }
        }
    }

    private void ConnectionTextLogic() {
        // The text is rebuilt every frame. Direct joining wins over joining a lobby when both are
        // set, and with neither the connecting term is shown.
        string connectingText = LocalizationManager.GetTermTranslation(TERM_CONNECTING);

        if (Singleton<QueueManager>.Instance.GetDirectJoining())
            connectingText = LocalizationManager.GetTermTranslation(TERM_DIRECTLY_JOINING);
        else if (Singleton<QueueManager>.Instance.GetJoiningLobby()) {
            connectingText = LocalizationManager.GetTermTranslation(TERM_JOINING);
        }

        this.connectionText.text = connectingText;
    }

    public bool GetReady() {
        return this.ready;
    }
}
