/*
 * Runs the matchmaking menu. It shows one sub-screen at a time (offline, local multiplayer,
 * in-lobby, matchmaking, direct connect, host, lobby options, lobby list) inside a master canvas
 * group, and passes button presses on to QueueManager, the network room manager and an API handler
 * module fetched in Awake. While the master group is interactable, Update rebuilds button
 * interactability, labels and outline highlights from QueueManager state every frame, and checks
 * for a cancel press. Cancel backs out one level at a time: from the lobby list, host or options
 * screen to the matchmaking screen, and only otherwise closes the whole menu. Lobby list refreshes
 * are rate-limited by a countdown timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Mirror;
using DG.Tweening;
using I2.Loc;
using Torrolin.Works;

public class MatchmakerMenuController : MonoBehaviour
{
    /// <summary>
    /// Localization term keys passed to LocalizationManager.GetTermTranslation for the header and
    /// button labels.
    /// </summary>
    public const string TERM_QUEUE = "menu_queue";
    public const string TERM_QUEUE_STOP = "menu_queue_stop";
    public const string TERM_MATCHMAKING = "menu_matchmaking";
    public const string TERM_HOST = "menu_host";
    public const string TERM_HOST_STOP = "menu_host_stop";
    public const string TERM_PUBLIC_LOBBIES = "menu_public_lobbies";
    public const string TERM_HOSTING = "menu_hosting";
    public const string TERM_LOBBY_START = "menu_lobby_start";
    public const string TERM_LOBBY_END = "menu_lobby_end";
    public const string TERM_NO_LOBBIES_FOUND = "menu_lobby_none_found";
    public const string TERM_LOBBY_OPTIONS = "menu_lobby_options";

    //How Long The User Has To Wait To Spam The Refresh Button
    private const float LOBBY_REFRESH_LIMIT = 0.75f;

    #region References

    /// <summary>
    /// The master group's interactable flag is what GetMenuEnabled returns, so it also serves as
    /// the menu-open state; the other groups are sub-screens shown inside it.
    /// </summary>
    [Header("Canvas Group References")]
    [SerializeField] private CanvasGroup masterCanvasGroup = null;
    [SerializeField] private CanvasGroup hostCanvasGroup = null;
    [SerializeField] private CanvasGroup matchmakingCanvasGroup = null;
    [SerializeField] private CanvasGroup inLobbyCanvasGroup = null;
    [SerializeField] private CanvasGroup offlineCanvasGroup = null;
    [SerializeField] private CanvasGroup localMultiplayerCanvasGroup = null;
    [SerializeField] private CanvasGroup directConnectCanvasGroup = null;
    [SerializeField] private CanvasGroup lobbyOptionsCanvasGroup = null;

    /// <summary>
    /// Awake sets whether these buttons are visible, once, from what the API handler reports it can
    /// do; nothing shown here changes that later.
    /// </summary>
    [Header("Button References")]
    [SerializeField] private BasicButtonController lobbiesButton = null;
    [SerializeField] private BasicButtonController queueButton = null;
    [SerializeField] private BasicButtonController hostButton = null;
    [SerializeField] private BasicButtonController startHostButton = null;
    [SerializeField] private BasicButtonController inviteButton = null;

    /// <summary>
    /// These are made interactable only while hosting is active; ShowHostType switches them each
    /// frame.
    /// </summary>
    [Header("Host Type Button References")]
    [SerializeField] private BasicButtonController hostButtonPublic = null;
    [SerializeField] private BasicButtonController hostButtonPrivate = null;
    [SerializeField] private BasicButtonController hostButtonFriends = null;

    /// <summary>
    /// While hosting is active, ShowHostType enables the outline that matches the API handler's
    /// lobby type and disables the other two.
    /// </summary>
    [Header("Host Type References")]
    [SerializeField] private Image hostOutlinePublic = null;
    [SerializeField] private Image hostOutlinePrivate = null;
    [SerializeField] private Image hostOutlineFriends = null;

    /// <summary>
    /// Pressing these sets the filter on the API handler; the outlines below follow it on the next
    /// frame through ShowDistanceFilterType.
    /// </summary>
    [Header("Distance Filter References")]
    [SerializeField] private BasicButtonController closeDistanceButton = null;
    [SerializeField] private BasicButtonController farDistanceButton = null;
    [SerializeField] private BasicButtonController worldwideDistanceButton = null;

    [SerializeField] private Image distanceOutlineClose = null;
    [SerializeField] private Image distanceOutlineFar = null;
    [SerializeField] private Image distanceOutlineWorldwide = null;


    [Header("Text References")]
    [SerializeField] private TMP_Text headerText = null;
    [SerializeField] private TMP_Text hostLobbyButtonText = null;
    [SerializeField] private TMP_Text directHostLobbyButtonText = null;
    [SerializeField] private TMP_Text queueButtonText = null;
    [SerializeField] private TMP_Text noLobbiesFoundText = null;

    [Header("Direct Connection References")]
    [SerializeField] private TMP_InputField inputName = null;
    [SerializeField] private TMP_InputField inputConnectionAddress = null;
    [SerializeField] private BasicButtonController directJoinButton = null;

    [Header("Lobby List")]
    [SerializeField] private GameObject lobbiesMenu = null;
    /// <summary>
    /// Lobby entry objects. DestroyLobbies destroys and clears them, and GetListOfLobbies exposes
    /// the list itself rather than a copy.
    /// </summary>
    [SerializeField] private List<GameObject> listOfLobbies = new List<GameObject>();
    [SerializeField] private GameObject lobbyDataItemPrefab = null;
    [SerializeField] private Transform lobbyListContent = null;
    [SerializeField] private Image lobbyLoadingIcon = null;

    [Header("Prefabs")]
    [SerializeField] private GameObject invitePopupPrefab = null;

    #endregion

    #region Interface References

    /// <summary>
    /// Set in Awake. Every capability check and every lobby, invite and distance-filter call goes
    /// through it, so Update and the button handlers depend on Awake having run first.
    /// </summary>
    private SRBTAPIHandlerModuleBase srbtAPIHandler = null;

    #endregion

    #region Other Stuff

    /// <summary>
    /// Seconds left before RefreshLobbies will act again. Update counts it down to zero or below,
    /// and RefreshLobbies resets it.
    /// </summary>
    private float lobbyRefreshTimer = 0f;

    #endregion

    /// <summary>
    /// Passing false hides every canvas group but keeps this GameObject active, so Update keeps
    /// running and can react once the menu is opened.
    /// </summary>
    void Awake()
    {
        DisableAllScreens(false);

        inputName.SetTextWithoutNotify(MainManager.Instance.GetLocalPlayerName());
        srbtAPIHandler = APIManager.Instance.GetAPIHandlerModule().GetComponent<SRBTAPIHandlerModuleBase>();

        // Features the handler reports as unsupported lose their buttons entirely instead of being
        // greyed out.
        lobbiesButton.gameObject.SetActive(srbtAPIHandler.GetAbleToDisplayPublicLobbies());
        hostButton.gameObject.SetActive(srbtAPIHandler.GetAbleToHost());
        inviteButton.gameObject.SetActive(srbtAPIHandler.GetAbleToInvite());
        queueButton.gameObject.SetActive(srbtAPIHandler.GetAbleToQueue());
    }

    /// <summary>
    /// Display refresh and cancel checks run only while the menu is open, but the refresh cooldown
    /// ticks every frame, so it still expires while the menu is closed.
    /// </summary>
    void Update()
    {
        if (GetMenuEnabled())
        {
            RefreshMatchmakerDisplay();
            CheckForCancel();
        }

        if (lobbyRefreshTimer > 0)
        {
            lobbyRefreshTimer -= Time.deltaTime;
        }
    }

    #region Display Handling

    /// <summary>
    /// Cancel is ignored while the address input has focus, so the menu does not close while that
    /// field is being edited.
    /// </summary>
    private void CheckForCancel()
    {
        if (InputHandlerManager.Instance.GetInputPressed_MenuCancel())
        {
            if(!inputConnectionAddress.isFocused)
            {
                ToggleMatchmakerMenu(false);
            }
        }
    }

    /// <summary>
    /// Rebuilt every frame from QueueManager state. The lobbies button needs online single-player
    /// and neither active hosting nor a public room search in progress.
    /// </summary>
    private void RefreshMatchmakerDisplay()
    {
        //------Button Handling------
        lobbiesButton.SetInteractable(SRBTNetworkRoomManager.Instance.CheckIfOnlineSinglePlayer() && !QueueManager.Instance.GetActiveHosting() && !QueueManager.Instance.GetSearchingForPublicRooms());
        // The queue button stays usable during queue hosting so that the same button can stop it;
        // StartQueue ends queue hosting in that case.
        queueButton.SetInteractable(SRBTNetworkRoomManager.Instance.CheckIfOnlineSinglePlayer()&& (!QueueManager.Instance.GetActiveHosting() || QueueManager.Instance.GetQueueHosting()));
        // Shows the stop label while searching or queue hosting, the two states that StartQueue
        // switches off.
        queueButtonText.text = QueueManager.Instance.GetSearchingForPublicRooms() || QueueManager.Instance.GetQueueHosting()
                ? LocalizationManager.GetTermTranslation(TERM_QUEUE_STOP)
                : LocalizationManager.GetTermTranslation(TERM_QUEUE);
        // Hosting is blocked while a public search or queue hosting is running.
        hostButton.SetInteractable(!QueueManager.Instance.GetSearchingForPublicRooms() && !QueueManager.Instance.GetQueueHosting());

        //------Maintain Consistency Between Hosting Button Texts------
        hostLobbyButtonText.text = !QueueManager.Instance.GetActiveHosting()
                ? LocalizationManager.GetTermTranslation(TERM_LOBBY_START)
                : LocalizationManager.GetTermTranslation(TERM_LOBBY_END);
        // This label follows GetHostingLobby, while the lobby button above follows
        // GetActiveHosting, so the two can differ.
        directHostLobbyButtonText.text = !QueueManager.Instance.GetHostingLobby()
                ? LocalizationManager.GetTermTranslation(TERM_HOST)
                : LocalizationManager.GetTermTranslation(TERM_LOBBY_END);

        //------Dumb Hack-----
        directJoinButton.SetInteractable(SRBTNetworkRoomManager.Instance.CheckIfOnlineSinglePlayer() && !QueueManager.Instance.GetHostingLobby());

        // Outline highlights are updated only for features the handler supports; otherwise they
        // are left as they are.
        if(srbtAPIHandler.GetAbleToHost()) { ShowHostType(); }
        if(srbtAPIHandler.GetAbleToDistanceFilter()) { ShowDistanceFilterType(); }
    }

    //Open/Close Matchmaker Menu
    public void ToggleMatchmakerMenu(bool _on)
    {
        // When closing, the branches are checked in order: an open lobby list goes back to the
        // matchmaking screen, then an open host or options screen does the same, and only then is
        // the whole menu closed. This is why one cancel press undoes one level.
        if(lobbiesMenu.activeSelf && !_on)
        {
            MainManager.Instance.SetEventSystemButton(queueButton.gameObject, true);

            ToggleLobbies(false);
            headerText.text = LocalizationManager.GetTermTranslation(TERM_MATCHMAKING);
            CoolFunctions.DisplayCanvasGroup(matchmakingCanvasGroup, true);
        }
        else if((hostCanvasGroup.interactable || lobbyOptionsCanvasGroup.interactable) && !_on)
        {
            MainManager.Instance.SetEventSystemButton(queueButton.gameObject, true);

            ToggleHostScreen(false);
            ToggleLobbyOptionsScreen(false);
            headerText.text = LocalizationManager.GetTermTranslation(TERM_MATCHMAKING);
            CoolFunctions.DisplayCanvasGroup(matchmakingCanvasGroup, true);
        }
        else
        {
            // Focus returns to the queue button in every branch.
            MainManager.Instance.SetEventSystemButton(queueButton.gameObject, true);

            // The master group, background fade, blur and the global in-menu flag all follow _on
            // together.
            CoolFunctions.DisplayCanvasGroup(masterCanvasGroup, _on);
            UIEffectManager.Instance.ToggleFade(_on ? UIEffectActivate.On : UIEffectActivate.Off);
            UIEffectManager.Instance.ToggleBlur(_on ? UIEffectActivate.On : UIEffectActivate.Off);
            MainManager.Instance.SetInMenu(_on);

            // On opening, exactly one sub-screen is shown: offline when not online, local
            // multiplayer when that check passes, the in-lobby screen when QueueManager reports
            // this player is not host, and otherwise matchmaking or direct connect, depending on
            // the handler.
            if (_on)
            {
                headerText.text = LocalizationManager.GetTermTranslation(TERM_MATCHMAKING);
                // Opening the menu calls CallReadyUp with false for the player currently
                // controlling the menu.
                MainManager.Instance.CallReadyUp(false, InputHandlerManager.Instance.GetMenuPlayerInControl());
                MainManager.Instance.SetEventSystemButton(queueButton.gameObject, true);

                //Offline
                if(!OptionsManager.Instance.GetIsOnline())
                {
                    CoolFunctions.DisplayCanvasGroup(offlineCanvasGroup, _on);
                }
                //Local Multiplayer
                else if(MainManager.Instance.CheckIfLocalMultiplayer())
                {
                    CoolFunctions.DisplayCanvasGroup(localMultiplayerCanvasGroup, _on);
                }
                //Online
                else
                {
                    if(!QueueManager.Instance.GetIsHost())
                    {
                        CoolFunctions.DisplayCanvasGroup(inLobbyCanvasGroup, _on);
                    }
                    else
                    {
                        if(!srbtAPIHandler.GetUseDirectConnection())
                        {
                            CoolFunctions.DisplayCanvasGroup(matchmakingCanvasGroup, _on);
                        }
                        else
                        {
                            CoolFunctions.DisplayCanvasGroup(directConnectCanvasGroup, _on);
                        }
                    }
                }
            }
            else
            {
                // A full close also deactivates this GameObject, which stops Update until
                // something reactivates it.
                DisableAllScreens(true);
            }
        }
    }

    //Secondary Screen Handling

    public void ToggleHostScreen(bool _on)
    {
        // Hiding only hides the host group. The matchmaking screen is restored by the caller, as
        // ToggleMatchmakerMenu does.
        CoolFunctions.DisplayCanvasGroup(hostCanvasGroup, _on);

        if (_on)
        {
            headerText.text = LocalizationManager.GetTermTranslation(TERM_HOSTING);
            CoolFunctions.DisplayCanvasGroup(matchmakingCanvasGroup, false);

            MainManager.Instance.SetEventSystemButton(startHostButton.gameObject, true);
        }
    }

    /// <summary>
    /// Opening hides the matchmaking screen and puts focus on the button for the current distance
    /// filter. Any other filter value leaves focus where it was.
    /// </summary>
    public void ToggleLobbyOptionsScreen(bool _on)
    {
        CoolFunctions.DisplayCanvasGroup(lobbyOptionsCanvasGroup, _on);

        if(_on)
        {
            headerText.text = LocalizationManager.GetTermTranslation(TERM_LOBBY_OPTIONS);
            CoolFunctions.DisplayCanvasGroup(matchmakingCanvasGroup, false);

            switch(srbtAPIHandler.GetDistanceFilterType())
            {
                case DistanceFilterType.Close:
                    MainManager.Instance.SetEventSystemButton(closeDistanceButton.gameObject, true);
                    break;

                case DistanceFilterType.Far:
                    MainManager.Instance.SetEventSystemButton(farDistanceButton.gameObject, true);
                    break;

                case DistanceFilterType.Worldwide:
                    MainManager.Instance.SetEventSystemButton(worldwideDistanceButton.gameObject, true);
                    break;

                default:
                    break;
            }
        }
    }

    //Main Disable, And Disabling All CanvasGroups
    private void DisableAllScreens(bool _includeGameObject)
    {
        // Every sub-screen group is hidden here, but the lobby list object is not; ToggleLobbies
        // handles that.
        CoolFunctions.DisplayCanvasGroup(masterCanvasGroup, false);
        CoolFunctions.DisplayCanvasGroup(offlineCanvasGroup, false);
        CoolFunctions.DisplayCanvasGroup(localMultiplayerCanvasGroup, false);
        CoolFunctions.DisplayCanvasGroup(hostCanvasGroup, false);
        CoolFunctions.DisplayCanvasGroup(matchmakingCanvasGroup, false);
        CoolFunctions.DisplayCanvasGroup(inLobbyCanvasGroup, false);
        CoolFunctions.DisplayCanvasGroup(directConnectCanvasGroup, false);
        CoolFunctions.DisplayCanvasGroup(lobbyOptionsCanvasGroup, false);

        if (_includeGameObject) { this.gameObject.SetActive(false); }
    }

    #endregion

    #region Matchmaking Handling

    //Called When Hitting Queue Button
    public void StartQueue()
    {
        // The same button both starts and stops: during queue hosting it ends hosting, and
        // otherwise it flips the public room search on or off.
        if(srbtAPIHandler.GetAbleToQueue())
        {
            //Queue Hosting
            if(QueueManager.Instance.GetQueueHosting())
            {
                QueueManager.Instance.EndQueueHosting();
            }
            //Normal Queueing
            else
            {
                QueueManager.Instance.SetSearchForMatch(!QueueManager.Instance.GetSearchingForPublicRooms());
            }
        }
    }

    //Called When Hitting Host Button
    public void StartHosting()
    {
        // Flips lobby hosting on or off.
        if(srbtAPIHandler.GetAbleToHost())
        {
            QueueManager.Instance.SetIsHostingLobby(!QueueManager.Instance.GetHostingLobby());
        }
    }

    //Called When Hitting Invite Button
    public void CallInvite()
    {
        // An invite goes through the handler only while hosting is active; otherwise a popup is
        // shown instead.
        if(srbtAPIHandler.GetAbleToInvite())
        {
            //Countdown Already Active
            if(QueueManager.Instance.GetActiveHosting())
            {
                srbtAPIHandler.CallInvite();
            }
            //Countdown Not Active
            else
            {
                PopupInviteButNotHosting();
            }
        }
    }

    public void LeaveLobby()
    {
        // Leaves using the local room player as reported by MainManager.
        QueueManager.Instance.CallLeaveLobby(MainManager.Instance.GetLocalRoomPlayer());
    }

    //Invite But Not Hosting Popup
    private void PopupInviteButNotHosting()
    {
        // The popup is created under the master group, then fetched back as PopupManager's current
        // popup to call Setup.
        MainManager.Instance.CreatePopup(invitePopupPrefab, masterCanvasGroup);
        PopupManager.Instance.GetCurrentPopup().GetComponent<InviteMakeHostPopupController>().Setup();
    }

    //Toggle Lobby Screen
    public void ToggleLobbies(bool _on)
    {
        // Each toggle clears the joining flag. Showing generates entries and hiding destroys them.
        // If the handler cannot display public lobbies, nothing happens, and the list object keeps
        // its current state.
        if(srbtAPIHandler.GetAbleToDisplayPublicLobbies())
        {
            QueueManager.Instance.SetJoiningLobby(false);
            lobbiesMenu.SetActive(_on);

            if (_on)
            {
                CoolFunctions.DisplayCanvasGroup(matchmakingCanvasGroup, false);
                headerText.text = LocalizationManager.GetTermTranslation(TERM_PUBLIC_LOBBIES);
                GenerateLobbies();
            }
            else
            {
                DestroyLobbies();
            }
        }
    }

    //Generate Public Lobbies
    public void GenerateLobbies()
    {
        // Shows the loading icon, which also blanks the no-lobbies text, before asking the handler
        // for public lobbies. No entries are created here.
        ToggleLobbyLoadingIcon(true);

        srbtAPIHandler.CallDisplayPublicLobbies();
    }

    //Destroy Public Lobbies
    public void DestroyLobbies()
    {
        if(srbtAPIHandler.GetAbleToDisplayPublicLobbies())
        {
            Debug.Log("Destroyed all public lobbies.");
            for (int i = 0; i < listOfLobbies.Count; i++)
            {
                // The null check skips entries that were already destroyed elsewhere, because
                // Unity's equality treats destroyed objects as null.
                if (listOfLobbies[i] != null)
                {
                    Destroy(listOfLobbies[i].gameObject);
                }
            }
            listOfLobbies.Clear();
        }
    }

    //Refresh Public Lobbies
    public void RefreshLobbies()
    {
        // Ignored while the cooldown is running. For example, a press at 0 s sets 0.75 s, and
        // further presses do nothing until Update has counted the timer down to zero or below.
        if (lobbyRefreshTimer <= 0)
        {
            DestroyLobbies();
            GenerateLobbies();
            lobbyRefreshTimer = LOBBY_REFRESH_LIMIT;
        }
    }

    #endregion

    #region Getters

    //Check if in the matchmaker
    public bool GetMenuEnabled()
    {
        // Used by Update to decide whether to refresh the display and check for cancel.
        return masterCanvasGroup.interactable;
    }

    public List<GameObject> GetListOfLobbies()
    {
        return listOfLobbies;
    }

    public Transform GetLobbyListContentTrans()
    {
        return lobbyListContent;
    }

    /// <summary>
    /// Cleared by ToggleLobbyLoadingIcon(true) at the start of each lobby request.
    /// </summary>
    public void SetNoLobbiesFoundText(string _text)
    {
        noLobbiesFoundText.text = _text;
    }

    public GameObject GetLobbyDataEntryPrefab()
    {
        return lobbyDataItemPrefab;
    }

    #endregion

    #region Lobby Hosting Options - Buttons

    /// <summary>
    /// The lobby type is stored on QueueManager, while ShowHostType reads it back from the API
    /// handler.
    /// </summary>
    public void SetLobbyPublic()
    {
        QueueManager.Instance.SetHostLobbyType(HostLobbyType.Public);
    }

    public void SetLobbyPrivate()
    {
        QueueManager.Instance.SetHostLobbyType(HostLobbyType.Private);
    }

    public void SetLobbyFriends()
    {
        QueueManager.Instance.SetHostLobbyType(HostLobbyType.Friends);
    }

    #endregion

    #region Lobby Hosting Options - Buttons 2

    /// <summary>
    /// The distance filter is stored on the API handler, which both ShowDistanceFilterType and
    /// ToggleLobbyOptionsScreen read.
    /// </summary>
    public void SetDistanceClose()
    {
        srbtAPIHandler.SetDistanceFilterType(DistanceFilterType.Close);
    }

    public void SetDistanceFar()
    {
        srbtAPIHandler.SetDistanceFilterType(DistanceFilterType.Far);
    }

    public void SetDistanceWorldwide()
    {
        srbtAPIHandler.SetDistanceFilterType(DistanceFilterType.Worldwide);
    }

    #endregion

    #region Fancy Stuffs

    /// <summary>
    /// Turning the icon on clears the no-lobbies text; turning it off leaves the text as it is.
    /// </summary>
    public void ToggleLobbyLoadingIcon(bool _on)
    {
        if(_on)
        {
            SetNoLobbiesFoundText("");
        }

        lobbyLoadingIcon.enabled = _on;
    }

    #endregion

    #region Direct Connection Functionality

    /// <summary>
    /// Direct Host Lobby Handling
    /// </summary>
    public void DirectHost()
    {
        // The typed name is saved before hosting is flipped on or off.
        if(srbtAPIHandler.GetUseDirectConnection())
        {
            MainManager.Instance.SetLocalPlayerName(inputName.text);
            QueueManager.Instance.SetIsHostingLobby(!QueueManager.Instance.GetHostingLobby());
        }
    }

    public void DirectJoin()
    {
        if(srbtAPIHandler.GetUseDirectConnection())
        {
            // An empty address means localhost. Any other text must parse as a literal IP address,
            // or the method returns without doing anything; hostnames other than localhost are
            // rejected. A parsed address is replaced by its normalized text form.
            string desiredIP = "localhost";
            if (inputConnectionAddress.text != "") { desiredIP = inputConnectionAddress.text; }
            if (desiredIP != "localhost")
            { 
                if (System.Net.IPAddress.TryParse(desiredIP, out System.Net.IPAddress ipval)) //Evaluating IP 
                {
                    desiredIP = ipval.ToString();
                }
                else
                {
                    return; //Invalid IP address.
                }
            }
            // No connection is started here. This only stores the join flag, the address and the
            // name, then stops the current host and client.
            QueueManager.Instance.SetDirectJoining(true);
            QueueManager.Instance.SetDirectJoinAddress(desiredIP);
            MainManager.Instance.SetLocalPlayerName(inputName.text);
            SRBTNetworkRoomManager.Instance.StopHost();
            SRBTNetworkRoomManager.Instance.StopClient();
        }
    }

    #endregion

    #region Coloring

    /// <summary>
    /// While hosting is active, the outline for the handler's lobby type is enabled and all three
    /// buttons are interactable. A type that matches none of the three leaves the outlines
    /// unchanged. When not hosting, everything is turned off.
    /// </summary>
    private void ShowHostType()
    {
        if (QueueManager.Instance.GetActiveHosting())
        {

            //Friends
            if (srbtAPIHandler.GetHostLobbyType() == HostLobbyType.Friends)
            {
                hostOutlineFriends.enabled = true;
                hostOutlinePublic.enabled = false;
                hostOutlinePrivate.enabled = false;
            }
            //Private
            else if (srbtAPIHandler.GetHostLobbyType() == HostLobbyType.Private)
            {
                hostOutlineFriends.enabled = false;
                hostOutlinePublic.enabled = false;
                hostOutlinePrivate.enabled = true;
            }
            //Public
            else if (srbtAPIHandler.GetHostLobbyType() == HostLobbyType.Public)
            {
                hostOutlineFriends.enabled = false;
                hostOutlinePublic.enabled = true;
                hostOutlinePrivate.enabled = false;
            }
            hostButtonFriends.SetInteractable(true);
            hostButtonPublic.SetInteractable(true);
            hostButtonPrivate.SetInteractable(true);
        }
        else
        {
            hostOutlineFriends.enabled = false;
            hostOutlinePublic.enabled = false;
            hostOutlinePrivate.enabled = false;
            hostButtonFriends.SetInteractable(false);
            hostButtonPublic.SetInteractable(false);
            hostButtonPrivate.SetInteractable(false);
        }
    }

    /// <summary>
    /// There is no default case, so any other filter value leaves the outlines unchanged.
    /// </summary>
    private void ShowDistanceFilterType()
    {
        switch (srbtAPIHandler.GetDistanceFilterType())
        {
            //Close
            case DistanceFilterType.Close:
                distanceOutlineClose.enabled = true;
                distanceOutlineFar.enabled = false;
                distanceOutlineWorldwide.enabled = false;
                break;

            //Far
            case DistanceFilterType.Far:
                distanceOutlineClose.enabled = false;
                distanceOutlineFar.enabled = true;
                distanceOutlineWorldwide.enabled = false;
                break;

            //Worldwide
            case DistanceFilterType.Worldwide:
                distanceOutlineClose.enabled = false;
                distanceOutlineFar.enabled = false;
                distanceOutlineWorldwide.enabled = true;
                break;
        }
    }

    #endregion
}
