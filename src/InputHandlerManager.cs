/*
 * Tracks up to four local players, each an SRBTPlayerInput that wraps a Rewired player and its
 * controllers, in a list whose positions are meant to match each entry's index. Update polls for
 * button presses on joysticks or the keyboard and starts joins through a coroutine that waits out
 * a join/drop cooldown shared with drops. Controller disconnects and explicit calls drop players
 * the same way. Outside a game a dropped entry is removed and later entries are rebuilt at their
 * new positions. During a game the entry stays as a blank slot that a new controller can reclaim.
 * Gameplay and UI code read actions and axes by list position, getting false, zero or -1 for
 * missing entries, while the menu methods give one player exclusive UI control.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputHandlerManager : Singleton<InputHandlerManager>
{
    //Const
    private const int MAX_LOCAL_PLAYERS = 4;
    /// <summary>
    /// Not applied to any axis read below; callers fetch it through GetDeadZoneValue.
    /// </summary>
    private const float INPUT_DEADZONE = 0.2f;
    /// <summary>
    /// Seconds that any further join or drop must wait after a join attempt or a drop;
    /// ResetDropJoinCooldown loads it into joinDropCooldown.
    /// </summary>
    private const float DROP_JOIN_COOLDOWN = .4f;

    /// <summary>
    /// Every lookup below is by name, so these strings must match the action names in the Rewired
    /// input configuration exactly.
    /// </summary>
    public const string INPUT_MOVE_HORIZONTAL = "Move Horizontal";
    public const string INPUT_MOVE_VERTICAL = "Move Vertical";

    public const string INPUT_AIM_HORIZONTAL = "Aim Horizontal";
    public const string INPUT_AIM_VERTICAL = "Aim Vertical";

    public const string INPUT_CONFIRM = "Confirm";
    public const string INPUT_CANCEL = "Cancel";
    public const string INPUT_UI_CANCEL = "UICancel";

    public const string INPUT_1 = "Choice 1";
    public const string INPUT_2 = "Choice 2";
    public const string INPUT_3 = "Choice 3";

    public const string INPUT_EMOTE_1 = "Emote1";
    public const string INPUT_EMOTE_2 = "Emote2";
    public const string INPUT_EMOTE_3 = "Emote3";
    public const string INPUT_EMOTE_4 = "Emote4";
    public const string INPUT_EMOTE_5 = "Emote5";

    private const string INPUT_FIRE = "Fire";
    private const string INPUT_COMMAND_SWAP = "Command Swap";
    private const string INPUT_INTERACT = "Interact";
    private const string INPUT_ACTIVE_ABILITY = "Active Ability";

    private const string INPUT_PING = "Ping";
    private const string INPUT_EMOTE = "Emote";

    private const string INPUT_LOOK_BEYOND = "Look Beyond";

    private const string INPUT_PAUSE = "Pause";

    private const string INPUT_TOGGLE_INFO_SCREEN = "Info Screen";
    private const string INPUT_TOGGLE_TRINKET_SQUAD_SCREEN = "Trinket Squad Screen";

    private const string INPUT_QUICK_READY = "Quick Ready";

    //Values
    [Header("Values")]
    [SerializeField] private GamepadStyle xboxGamepadStyle = new GamepadStyle();

    /// <summary>
    /// Mirrors inputPlayers.Count and is refreshed each Update and after each join attempt. It also
    /// counts blank in-game entries, so it is not the number of active players.
    /// </summary>
    [SerializeField] private int localPlayerCount = 0;
    /// <summary>
    /// List position of the player who drives the UI; SetMenuPlayerInControl also hands it to the
    /// UI input module as a Rewired player id.
    /// </summary>
    [SerializeField] private int menuPlayerInControl = 0;
    /// <summary>
    /// Seconds left before the next join or drop may run; Update counts it down and the delay
    /// coroutines poll it.
    /// </summary>
    [SerializeField] private float joinDropCooldown = 0;

    /// <summary>
    /// Set true when SetMenuPlayerInControl disables every other player's maps, and false again
    /// after EndMenuPlayerControl re-enables them.
    /// </summary>
    private bool menuPlayerDisabledOtherControllers = false;

    //References
    [Header("References")]
    [SerializeField] private List<SRBTPlayerInput> inputPlayers = new List<SRBTPlayerInput>();

    #region Main

    private void Start()
    {
        // A controller about to disconnect drops its player. OnDestroy removes the same handler so
        // the static Rewired event stops calling this manager once it is gone.
        ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;
    }
    private void OnDestroy()
    {
        ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
    }
    private void Update()
    {
        // Refreshed every frame so the cap check below sees list changes made by the join and drop
        // coroutines.
        localPlayerCount = inputPlayers.Count;

        bool _isConnecting = Singleton<MainManager>.Instance.GetConnectingScreen().GetActive();

        // Auto-join polling runs only when no room connection is underway, the connecting screen
        // is hidden, MainManager allows local joining, the cooldown has run out and the list holds
        // fewer than MAX_LOCAL_PLAYERS entries. Blank in-game entries count toward that cap.
        if (!Singleton<MainManager>.Instance.GetGameRoomStateIsConnecting() && !_isConnecting && Singleton<MainManager>.Instance.CheckIfLocalJoinable() && DropJoinCooldownReady() && localPlayerCount < MAX_LOCAL_PLAYERS)
        {
            RefreshPlayers();
        }

        // Counts down only while positive. For example, at a step of 0.02 per frame, the 0.4 reset
        // clears after 20 frames.
        if (!DropJoinCooldownReady()) joinDropCooldown -= Time.fixedDeltaTime;
    }
    /// <summary>
    /// True if any set-up entry uses the keyboard or mouse, which stops RefreshPlayers from
    /// starting a second keyboard player.
    /// </summary>
    private bool CheckIfKeyboardJoined()
    {
        for (int i = 0; i < inputPlayers.Count; i++)
        {
            if (CheckIfInputExists(i))
            {
                if (inputPlayers[i].GetControllerType() == ControllerType.Keyboard || inputPlayers[i].GetControllerType() == ControllerType.Mouse) return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Runs after a player is destroyed. It waits .15, then lets MainManager rearrange its slots,
    /// then rebuilds mismatched local entries, and finally re-enables every player's maps through
    /// EndMenuPlayerControl.
    /// </summary>
    private IEnumerator DelayRearrangeLocalPlayers()
    {
        yield return CoolFunctions.GetWaitReal(.15f);

        Singleton<MainManager>.Instance.CheckToRearrangeLocalPlayerSlots();

        CheckToRearrangeLocalPlayerSlots();

        EndMenuPlayerControl();
    }
    /// <summary>
    /// Rebuilds any entry whose stored index no longer equals its list position, which happens
    /// after DropPlayer removes an earlier entry. For example, with entries at indexes 0, 1 and 2,
    /// dropping 1 leaves the old index-2 entry at position 1, so it is recreated on Rewired player
    /// 1 with the same controller.
    /// </summary>
    private void CheckToRearrangeLocalPlayerSlots()
    {

        for (int i = 0; i < inputPlayers.Count; i++)
        {
            if (inputPlayers[i] != null)
            {
                if (inputPlayers[i].GetIndex() != i)
                {
                    // Defaults to the keyboard, then takes the first joystick the old Rewired
                    // player still holds; a keyboard entry finds no joystick and keeps the
                    // keyboard.
                    Controller _controller = ReInput.controllers.Keyboard;
                    for (int c = 0; c < ReInput.controllers.joystickCount; c++)
                    {
                        if (inputPlayers[i].GetPlayerInput().controllers.ContainsController(ReInput.controllers.Joysticks[c]))
                        {
                            _controller = ReInput.controllers.Joysticks[c];
                            break;
                        }
                    }
                    // Passing false keeps the constructor from asking the room player to add
                    // another local player for this rebuilt entry.
                    inputPlayers[i] = new SRBTPlayerInput(_controller, i, false);
                }
            }
        }
    }

    #endregion

    #region Input Player
    /// <summary>
    /// Polled from Update. Each joystick with a button pressed this frame tries to join, and the
    /// keyboard tries only if no keyboard or mouse player exists yet.
    /// </summary>
    private void RefreshPlayers()
    {
        bool _isCountingDown = (HubManager.Instance != null && HubManager.Instance.GetHubReadyCountdown());
        bool _isTitle = Singleton<MainManager>.Instance.GetGameRoomStateIsTitle();

        // Joining is blocked while the hub ready countdown runs, except on the title screen.
        if (!_isCountingDown || _isTitle)
        {
            for (int j = 0; j < ReInput.controllers.joystickCount; j++)
            {
                if (ReInput.controllers.Joysticks[j] != null)
                {
                    if (ReInput.controllers.Joysticks[j].GetAnyButtonDown())
                    {
                        CallJoinPlayer(ReInput.controllers.Joysticks[j]);
                    }
                }
            }

            if (ReInput.controllers.Keyboard.GetAnyButtonDown() && !CheckIfKeyboardJoined())
            {
                CallJoinPlayer(ReInput.controllers.Keyboard);
            }
        }
    }
    /// <summary>
    /// Public entry point for joining, also used by SetPlayerOneTitle; it does not check
    /// MAX_LOCAL_PLAYERS itself.
    /// </summary>
    public void CallJoinPlayer(Controller _joiningController)
    {
        StartCoroutine(DelayJoinPlayer(_joiningController));
    }
    /// <summary>
    /// StartCoroutine runs the body up to its first yield at once, so with the cooldown already
    /// clear the join happens inside the call. Otherwise it rechecks every .05 until the cooldown
    /// ends, and later joins queued in the same frame wait behind the one that reset it.
    /// </summary>
    private IEnumerator DelayJoinPlayer(Controller _joiningController)
    {
        while (joinDropCooldown > 0){

            yield return CoolFunctions.GetWaitReal(.05f);
        }

        AttemptJoinPlayer(_joiningController);
    }
    /// <summary>
    /// Joins only if the controller is non-null and CanJoin allows it. The cooldown is reset before
    /// the duplicate check, so pressing an already joined controller still delays the next join or
    /// drop by DROP_JOIN_COOLDOWN.
    /// </summary>
    private void AttemptJoinPlayer(Controller _joiningController)
    {
        if (_joiningController != null && CanJoin())
        {
            ResetDropJoinCooldown();

            //Check if Player Has Already Joined
            for (int i = 0; i < inputPlayers.Count; i++)
            {
                // A controller already owned by a set-up entry makes the attempt a no-op, which
                // filters out repeated presses from a joined pad.
                if (CheckIfInputExists(i) && inputPlayers[i].GetPlayerInput().controllers.ContainsController(_joiningController)) {

                    return;
                }
            }

            // The first local player always gets a slot. Later players need the network room to
            // have fewer slots than maxConnections minus one.
            if(localPlayerCount == 0 || (SRBTNetworkRoomManager.Instance != null && SRBTNetworkRoomManager.Instance.roomSlots.Count < SRBTNetworkRoomManager.Instance.maxConnections - 1))
            {
                // The Rewired player id for the new entry is the count of entries with a player
                // reference, unless a blank slot left by an in-game drop exists, in which case its
                // old index is reused. For example, with players 0 and 2 active and slot 1 reset
                // during play, the count is 2, but the new player takes index 1 and replaces slot
                // 1.
                int _index = GetActiveLocalPlayerCount();

                int _blankPlayerIndex = GetFirstBlankPlayerIndex();
                if (_blankPlayerIndex != -1 && inputPlayers[_blankPlayerIndex].GetRemovedDuringGame())
                {
                    _index = inputPlayers[_blankPlayerIndex].GetIndex();
                }

                SRBTPlayerInput _player = new SRBTPlayerInput(_joiningController, _index, true);
                // GetSetup stays false when the constructor found no Rewired player for that id;
                // the entry is then discarded.
                if (_player.GetSetup())
                {
                    // A blank slot is replaced in place so its list position keeps matching the
                    // index; otherwise the player is appended.
                    if (_blankPlayerIndex == -1)
                    {
                        inputPlayers.Add(_player);
                    }
                    else
                    {
                        inputPlayers[_blankPlayerIndex] = _player;
                    }
                }
            }

            localPlayerCount = inputPlayers.Count;
        }
    }
    private void OnControllerDisconnected(ControllerStatusChangedEventArgs _args)
    {
        
    }
    /// <summary>
    /// Drops only the first entry whose Rewired player owns the disconnecting controller, and only
    /// while MainManager allows local joining.
    /// </summary>
    private void OnControllerPreDisconnect(ControllerStatusChangedEventArgs _args)
    {
        if (_args != null && Singleton<MainManager>.Instance.CheckIfLocalJoinable())
        {
            for (int i = 0; i < inputPlayers.Count; i++)
            {
                if (inputPlayers[i] != null && inputPlayers[i].GetPlayerInput() != null && inputPlayers[i].GetPlayerInput().controllers.ContainsController(_args.controllerType, _args.controllerId))
                {
                    CallDropPlayer(i);
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Public entry point for dropping by list position; _hubResetPlayers makes DestroyPlayer run
    /// even during a game.
    /// </summary>
    public void CallDropPlayer(int _index, bool _hubResetPlayers = false)
    {
        StartCoroutine(DelayDropPlayer(_index, _hubResetPlayers));
    }
    /// <summary>
    /// Uses the same cooldown wait as DelayJoinPlayer. _index is only used after the wait, so it
    /// refers to whatever entry sits at that position at that time.
    /// </summary>
    private IEnumerator DelayDropPlayer(int _index, bool _hubResetPlayers = false)
    {
        while (joinDropCooldown > 0)
        {
            yield return CoolFunctions.GetWaitReal(.05f);
        }

        DropPlayer(_index, _hubResetPlayers);
    }
    /// <summary>
    /// Does nothing unless MainManager allows local joining. Otherwise it clears the entry's
    /// controllers, then removes the entry outside a game, shifting later entries down. During a
    /// game it keeps the entry as a blank slot that AttemptJoinPlayer can reclaim.
    /// </summary>
    private void DropPlayer(int _index, bool _hubResetPlayers = false)
    {
        if (Singleton<MainManager>.Instance.CheckIfLocalJoinable())
        {
            ResetDropJoinCooldown();

            // The coroutine receives the entry itself before RemoveAt below takes it out of the
            // list, so it can still reach its player reference.
            if (!Singleton<MainManager>.Instance.GetGameRoomStateIsGame() || _hubResetPlayers) StartCoroutine(DestroyPlayer(inputPlayers[_index], _index, _hubResetPlayers));

            inputPlayers[_index].RemoveControllers();

            if (!Singleton<MainManager>.Instance.GetGameRoomStateIsGame())
            {
                inputPlayers.RemoveAt(_index);
            }
            else
            {
                inputPlayers[_index].ResetInGame();
            }

            // If the dropped entry had UI control, control returns to position 0.
            if (GetMenuPlayerInControl() == _index) SetMenuPlayerInControl(0);
        }
    }
    /// <summary>
    /// Waits .25, then drops the in-game player object if one exists. Otherwise, on a hub reset, it
    /// tells the server this index is no longer playing. Either way it ends by scheduling the slot
    /// rearrangement.
    /// </summary>
    protected IEnumerator DestroyPlayer(SRBTPlayerInput _player, int _index, bool _hubResetPlayers)
    {
        yield return CoolFunctions.GetWait(.25f);

        Debug.Log("PLAYER " + _index + " DESTROYED");

        if (_player != null && _player.GetPlayerRef() != null)
        {
            _player.GetPlayerRef().Dropout();
        }
        //When Leaving Hub, Destroy Players Not In Game That Aren't the Server
        else if (_hubResetPlayers)
        {
            // Polls up to 100 times, .1 apart, for the local room player, about ten seconds at
            // most; if it never appears, the server is not told.
            int _waitCount = 100;
            while (Singleton<MainManager>.Instance.GetLocalRoomPlayer() == null && _waitCount > 0)
            {
                _waitCount--;
                yield return CoolFunctions.GetWait(.1f);
            }

            if (Singleton<MainManager>.Instance.GetLocalRoomPlayer() != null)
            {
                Singleton<MainManager>.Instance.GetLocalRoomPlayer().CmdSetIsPlaying(_index, false);
            }
        }

        StartCoroutine(DelayRearrangeLocalPlayers());
    }

    /// <summary>
    /// Drops the first entry whose setup flag is false, with _hubResetPlayers set, then rescans
    /// from the start, because removing an entry shifts the positions after it.
    /// </summary>
    public void RemoveBlankPlayers()
    {
        if (Singleton<MainManager>.Instance.CheckIfLocalJoinable())
        {
            for (int i = 0; i < inputPlayers.Count; i++)
            {
                if (inputPlayers[i] != null)
                {
                    if (!inputPlayers[i].GetSetup())
                    {
                        DropPlayer(i, true);
                        RemoveBlankPlayers();
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Called on every join attempt that passes CanJoin and on every drop, so joins and drops share
    /// one cooldown.
    /// </summary>
    private void ResetDropJoinCooldown()
    {
        joinDropCooldown = DROP_JOIN_COOLDOWN;
        Debug.Log("PLAYER DROPPED");
    }
    private bool DropJoinCooldownReady()
    {
        return joinDropCooldown <= 0;
    }

    /// <summary>
    /// Includes blank entries; GetActiveLocalPlayerCount counts only entries with a player
    /// reference.
    /// </summary>
    public int GetLocalPlayerCount() { return localPlayerCount; }
    /// <summary>
    /// Counts set-up entries that also have a player reference; AttemptJoinPlayer uses the result
    /// as the next Rewired player id.
    /// </summary>
    public int GetActiveLocalPlayerCount()
    {
        int _local = 0;
        for (int i = 0; i < inputPlayers.Count; i++)
        {
            if (CheckIfInputExists(i) && inputPlayers[i].GetPlayerRef() != null)
            {
                _local++;
            }
        }
        return _local;
    }

    public int GetMenuPlayerInControl() { return menuPlayerInControl; }

    /// <summary>
    /// Returns null when the entry is out of range, null or not set up.
    /// </summary>
    public SRBTPlayerInput GetSRBTPlayerInput(int _index) 
    { 
        if(!CheckIfInputExists(_index)) return null;
        return inputPlayers[_index]; 
    }
    /// <summary>
    /// Returns null for out-of-range or not set-up entries.
    /// </summary>
    public Player GetInputPlayer(int _index) 
    {
        if (inputPlayers.Count <= _index || !CheckIfInputExists(_index)) return null;
        return inputPlayers[_index].GetPlayerInput();
    }
    /// <summary>
    /// True for any non-null entry, even one left blank by an in-game drop; use CheckIfInputExists
    /// to require a set-up player.
    /// </summary>
    public bool GetInputPlayerSetup(int _index) 
    {
        if (inputPlayers.Count <= _index) return false;
        return inputPlayers[_index] != null;
    }
    /// <summary>
    /// Expects a valid list position, since there is no range check before the list indexer.
    /// </summary>
    public ControllerType GetControllerType(int _index) { return inputPlayers[_index].GetControllerType(); }

    /// <summary>
    /// Returns true when the index is past the end of the list, so with no players the UI allows
    /// mouse input. A blank entry or a gamepad entry gives false.
    /// </summary>
    public bool GetKeyboardOrMouseActive(int _index = 0)
    {
        if (inputPlayers.Count <= _index) return true;
        if(CheckIfInputExists(_index)){
            if (inputPlayers[_index].GetControllerType() == ControllerType.Keyboard || inputPlayers[_index].GetControllerType() == ControllerType.Mouse) return true;
        }
        return false;
    }
    public bool GetKeyboardOrMouseActiveMenu()
    {
        return GetKeyboardOrMouseActive(GetMenuPlayerInControl());
    }

    /// <summary>
    /// Returns the first entry left not set up, such as one cleared by ResetInGame during a game,
    /// or -1 if there is none.
    /// </summary>
    public int GetFirstBlankPlayerIndex()
    {
        for (int i = 0; i < inputPlayers.Count; i++)
        {
            if (inputPlayers[i] != null && !inputPlayers[i].GetSetup()) return i;
        }
        return -1;
    }

    public float GetDeadZoneValue() { return INPUT_DEADZONE; }

    /// <summary>
    /// Returns the name of the first element bound to the action in that player's maps. It returns
    /// an empty string for a missing player or for an action type not handled here.
    /// </summary>
    public string GetInputActionBind(InputActionType _inputType, int _index)
    {
        string _bind = "";
        if (CheckIfInputExists(_index))
        {
            switch (_inputType)
            {
                case InputActionType.CommandSwap: 
                    _bind = inputPlayers[_index].GetPlayerInput().controllers.maps.GetFirstElementMapWithAction(INPUT_COMMAND_SWAP, true).elementIdentifierName;
                    break;
                case InputActionType.Fire:
                    _bind = inputPlayers[_index].GetPlayerInput().controllers.maps.GetFirstElementMapWithAction(INPUT_FIRE, true).elementIdentifierName;
                    break;
                case InputActionType.ActiveAbility:
                    _bind = inputPlayers[_index].GetPlayerInput().controllers.maps.GetFirstElementMapWithAction(INPUT_ACTIVE_ABILITY, true).elementIdentifierName;
                    break;
                case InputActionType.Interact:
                    _bind = inputPlayers[_index].GetPlayerInput().controllers.maps.GetFirstElementMapWithAction(INPUT_INTERACT, true).elementIdentifierName;
                    break;
            }
        }
        return _bind;
    }
    /// <summary>
    /// Always returns sprites from the Xbox-style set, whatever the player's controller type; other
    /// action types give null.
    /// </summary>
    public Sprite GetInputActionIcon(InputActionType _inputType)
    {
        Sprite _icon = null;
        switch (_inputType)
        {
            case InputActionType.CommandSwap:
                _icon = xboxGamepadStyle.LeftBumperIcon;
                break;
            case InputActionType.Fire:
                _icon = xboxGamepadStyle.RightTriggerIcon;
                break;
            case InputActionType.ActiveAbility:
                _icon = xboxGamepadStyle.LeftTriggerIcon;
                break;
            case InputActionType.Interact:
                _icon = xboxGamepadStyle.AButtonIcon;
                break;
        }
        return _icon;
    }

    /// <summary>
    /// The common guard for the readers below: the index is within the list and its entry is
    /// non-null and set up.
    /// </summary>
    public bool CheckIfInputExists(int _index)
    {
        if (inputPlayers.Count > _index && inputPlayers[_index] != null && inputPlayers[_index].GetSetup()) return true;
        return false;
    }

    public bool GetMenuPlayerDisabledOtherControllers() { return menuPlayerDisabledOtherControllers; }

    #endregion

    #region Input Actions
    /// <summary>
    /// True if any button on that player's Rewired player was pressed this frame.
    /// </summary>
    public bool GetInputPressed_Any(int _index)
    {
        if (!CheckIfInputExists(_index)) return false;
        return inputPlayers[_index].GetPlayerInput().GetAnyButtonDown();
    }
    /// <summary>
    /// Pressed means down this frame, Released means up this frame, and any other press type means
    /// held. The other InputPressType readers below follow the same pattern.
    /// </summary>
    public bool GetInputPressed_Cancel(InputPressType _pressType, int _index)
    {
        if (!CheckIfInputExists(_index)) return false;
        switch (_pressType)
        {
            case InputPressType.Pressed:
                return inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_CANCEL);
            case InputPressType.Released:
                return inputPlayers[_index].GetPlayerInput().GetButtonUp(INPUT_CANCEL);
        }
        return inputPlayers[_index].GetPlayerInput().GetButton(INPUT_CANCEL);
    }
    public bool GetInputPressed_UICancel(InputPressType _pressType, int _index)
    {
        if (!CheckIfInputExists(_index)) return false;
        switch (_pressType)
        {
            case InputPressType.Pressed:
                return inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_UI_CANCEL);
            case InputPressType.Released:
                return inputPlayers[_index].GetPlayerInput().GetButtonUp(INPUT_UI_CANCEL);
        }
        return inputPlayers[_index].GetPlayerInput().GetButton(INPUT_UI_CANCEL);
    }
    /// <summary>
    /// Reads Cancel, pressed this frame, from the player in menu control.
    /// </summary>
    public bool GetInputPressed_MenuCancel()
    {
        if (!CheckIfInputExists(GetMenuPlayerInControl())) return false;
        return inputPlayers[GetMenuPlayerInControl()].GetPlayerInput().GetButtonDown(INPUT_CANCEL);
    }
    /// <summary>
    /// Reports the held state, not just the frame of the press.
    /// </summary>
    public bool GetInput_LookBeyond(int _index)
    {
        if (!CheckIfInputExists(_index)) return false;
        return inputPlayers[_index].GetPlayerInput().GetButton(INPUT_LOOK_BEYOND);
    }
    public bool GetInputPressed_Ping(int _index)
    {
        if (!CheckIfInputExists(_index)) return false;
        return inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_PING);
    }
    /// <summary>
    /// Checks every entry with a Rewired player, set up or not, and returns true on the first Ping
    /// pressed this frame.
    /// </summary>
    public bool GetInputPressed_AnyPing()
    {
        for(int i = 0; i < inputPlayers.Count; i++)
        {
            if (inputPlayers[i] != null && inputPlayers[i].GetPlayerInput() != null && inputPlayers[i].GetPlayerInput().GetButtonDown(INPUT_PING)) return true;
        }
        return false;
    }
    public bool GetInputPressed_CommandSwap(int _index)
    {
        if (!CheckIfInputExists(_index)) return false;
        return inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_COMMAND_SWAP);
    }
    /// <summary>
    /// An index of -1 means any player: the loop checks each entry that has a Rewired player. Any
    /// other index must pass CheckIfInputExists.
    /// </summary>
    public bool GetInputPressed_Pause(int _index)
    {
        if (_index != -1 && !CheckIfInputExists(_index)) return false;

        if (_index == -1)
        {
            for (int i = 0; i < inputPlayers.Count; i++)
            {
                if (inputPlayers[i].GetPlayerInput() != null && inputPlayers[i].GetPlayerInput().GetButtonDown(INPUT_PAUSE)) return true;
            }
            return false;
        }

        return inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_PAUSE);
    }
    /// <summary>
    /// Returns the index of the first set-up entry with a player reference whose Pause went down
    /// this frame, or -1. Entries without a player object are never returned.
    /// </summary>
    public int GetInputPressed_PauseIndex()
    {
        for (int i = 0; i < inputPlayers.Count; i++)
        {
            if (CheckIfInputExists(i) && inputPlayers[i].GetPlayerInput() != null && inputPlayers[i].GetPlayerRef() != null && inputPlayers[i].GetPlayerInput().GetButtonDown(INPUT_PAUSE)) return i;
        }
        return -1;
    }
    public bool GetInputPressed_Confirm(int _index)
    {
        if (!CheckIfInputExists(_index)) return false;
        return inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_CONFIRM);
    }
    public bool GetInput_InfoScreen(InputPressType _pressType, int _index)
    {
        if (!CheckIfInputExists(_index)) return false;
        switch (_pressType)
        {
            case InputPressType.Pressed:
                return inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_TOGGLE_INFO_SCREEN);
            case InputPressType.Released:
                return inputPlayers[_index].GetPlayerInput().GetButtonUp(INPUT_TOGGLE_INFO_SCREEN);
        }
        return inputPlayers[_index].GetPlayerInput().GetButton(INPUT_TOGGLE_INFO_SCREEN);
    }
    public bool GetInput_TrinketSquadScreen(InputPressType _pressType, int _index)
    {
        if (!CheckIfInputExists(_index)) return false;
        switch (_pressType)
        {
            case InputPressType.Pressed:
                return inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_TOGGLE_TRINKET_SQUAD_SCREEN);
            case InputPressType.Released:
                return inputPlayers[_index].GetPlayerInput().GetButtonUp(INPUT_TOGGLE_TRINKET_SQUAD_SCREEN);
        }
        return inputPlayers[_index].GetPlayerInput().GetButton(INPUT_TOGGLE_TRINKET_SQUAD_SCREEN);
    }
    public bool GetInput_QuickReady(InputPressType _pressType, int _index)
    {
        if (!CheckIfInputExists(_index)) return false;
        switch (_pressType)
        {
            case InputPressType.Pressed:
                return inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_QUICK_READY);
            case InputPressType.Released:
                return inputPlayers[_index].GetPlayerInput().GetButtonUp(INPUT_QUICK_READY);
        }
        return inputPlayers[_index].GetPlayerInput().GetButton(INPUT_QUICK_READY);
    }

    public bool GetInput_Interact(InputPressType _pressType, int _index)
    {
        if (!CheckIfInputExists(_index)) return false;
        switch (_pressType)
        {
            case InputPressType.Pressed:
                return inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_INTERACT);
            case InputPressType.Released:
                return inputPlayers[_index].GetPlayerInput().GetButtonUp(INPUT_INTERACT);
        }
        return inputPlayers[_index].GetPlayerInput().GetButton(INPUT_INTERACT);
    }

    public bool GetInput_Emote(InputPressType _pressType, int _index)
    {
        if (!CheckIfInputExists(_index)) return false;
        switch (_pressType)
        {
            case InputPressType.Pressed:
                return inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_EMOTE);
            case InputPressType.Released:
                return inputPlayers[_index].GetPlayerInput().GetButtonUp(INPUT_EMOTE);
        }
        return inputPlayers[_index].GetPlayerInput().GetButton(INPUT_EMOTE);
    }
    public bool GetInput_Fire(InputPressType _pressType, int _index)
    {
        if (!CheckIfInputExists(_index)) return false;
        switch (_pressType)
        {
            case InputPressType.Pressed:
                return inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_FIRE);
            case InputPressType.Released:
                return inputPlayers[_index].GetPlayerInput().GetButtonUp(INPUT_FIRE);
        }
        return inputPlayers[_index].GetPlayerInput().GetButton(INPUT_FIRE);
    }
    public bool GetInput_ActiveAbility(InputPressType _pressType, int _index)
    {
        if (!CheckIfInputExists(_index)) return false;
        switch (_pressType)
        {
            case InputPressType.Pressed:
                return inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_ACTIVE_ABILITY);
            case InputPressType.Released:
                return inputPlayers[_index].GetPlayerInput().GetButtonUp(INPUT_ACTIVE_ABILITY);
        }
        return inputPlayers[_index].GetPlayerInput().GetButton(INPUT_ACTIVE_ABILITY);
    }
    /// <summary>
    /// _num values 0, 1 and 2 map to Choice 1, 2 and 3; any other value gives false.
    /// </summary>
    public bool GetInputPressed_Number(int _num, int _index)
    {
        if (!CheckIfInputExists(_index)) return false;
        switch (_num)
        {
            case 0:
                return inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_1);
            case 1:
                return inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_2);
            case 2:
                return inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_3);
        }
        return false;
    }
    /// <summary>
    /// Returns 0 to 4 for the first of Emote1 to Emote5 pressed this frame, checked in that order.
    /// It returns -1 when none is pressed or the player is missing.
    /// </summary>
    public int GetInputPressed_EmoteNumber(int _index)
    {
        if (!CheckIfInputExists(_index)) return -1;
        if (inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_EMOTE_1)) return 0;
        if (inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_EMOTE_2)) return 1;
        if (inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_EMOTE_3)) return 2;
        if (inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_EMOTE_4)) return 3;
        if (inputPlayers[_index].GetPlayerInput().GetButtonDown(INPUT_EMOTE_5)) return 4;
        return -1;
    }
    /// <summary>
    /// Checks only joysticks, joined or not; keyboard presses are not seen here.
    /// </summary>
    public bool GetInputPressed_AnyToStart()
    {
        for (int j = 0; j < ReInput.controllers.joystickCount; j++)
        {
            if (ReInput.controllers.Joysticks[j] != null && ReInput.controllers.Joysticks[j].GetAnyButtonDown()) return true;
        }
        return false;
    }
    /// <summary>
    /// The first local player can always join; more players can join only once the tutorial is
    /// completed.
    /// </summary>
    public bool CanJoin() 
    {
        return Singleton<StatsManager>.Instance.GetGameTutorialCompleted() || GetLocalPlayerCount() == 0;
    }
    #endregion

    #region Input Axis

    /// <summary>
    /// The axis readers return 0, or a zero vector, for a missing entry.
    /// </summary>
    public float GetAxisMoveHorizontal(int _index)
    {
        if (!CheckIfInputExists(_index)) return 0;
        return inputPlayers[_index].GetPlayerInput().GetAxis(INPUT_MOVE_HORIZONTAL);
    }
    public float GetAxisMoveVertical(int _index)
    {
        if (!CheckIfInputExists(_index)) return 0;
        return inputPlayers[_index].GetPlayerInput().GetAxis(INPUT_MOVE_VERTICAL);
    }
    /// <summary>
    /// GetAxis2D gives a Vector2, which is widened to a Vector3 with z at 0.
    /// </summary>
    public Vector3 GetAxisMove(int _index)
    {
        if (!CheckIfInputExists(_index)) return Vector3.zero;
        return inputPlayers[_index].GetPlayerInput().GetAxis2D(INPUT_MOVE_HORIZONTAL, INPUT_MOVE_VERTICAL);
    }
    public float GetAxisAimHorizontal(int _index)
    {
        if (!CheckIfInputExists(_index)) return 0;
        return inputPlayers[_index].GetPlayerInput().GetAxis(INPUT_AIM_HORIZONTAL);
    }
    public float GetAxisAimVertical(int _index)
    {
        if (!CheckIfInputExists(_index)) return 0;
        return inputPlayers[_index].GetPlayerInput().GetAxis(INPUT_AIM_VERTICAL);
    }
    public Vector3 GetAxisAim(int _index)
    {
        if (!CheckIfInputExists(_index)) return Vector3.zero;
        return inputPlayers[_index].GetPlayerInput().GetAxis2D(INPUT_AIM_HORIZONTAL, INPUT_AIM_VERTICAL);
    }

    #endregion

    #region Menu Player

    /// <summary>
    /// Points the UI input module at one Rewired player id. With _absoluteControl, only this
    /// player's maps stay enabled and every other set-up player's maps are disabled. Mouse input
    /// for the UI follows whether this player uses the keyboard or mouse.
    /// </summary>
    public void SetMenuPlayerInControl(int _index, bool _absoluteControl = true)
    {
        menuPlayerInControl = _index;

        // Expects the EventSystem's current module to be a RewiredStandaloneInputModule; any other
        // module makes this cast throw.
        RewiredStandaloneInputModule _inputModule = (RewiredStandaloneInputModule)Singleton<MainManager>.Instance.GetEventSystem().currentInputModule;
        _inputModule.RewiredPlayerIds = new int[] { menuPlayerInControl };

        if (inputPlayers.Count > 0 && _absoluteControl)
        {
            for (int i = 0; i < inputPlayers.Count; i++)
            {
                if (CheckIfInputExists(i))
                {
                    inputPlayers[i].GetPlayerInput().controllers.maps.SetAllMapsEnabled(_index == i);
                }
            }

            menuPlayerDisabledOtherControllers = true;
        }

        _inputModule.allowMouseInput = GetKeyboardOrMouseActiveMenu();
    }
    /// <summary>
    /// Re-enables every set-up player's maps; the flag is cleared only when the list is non-empty.
    /// </summary>
    public void EndMenuPlayerControl()
    {
        if (inputPlayers.Count > 0)
        {
            for (int i = 0; i < inputPlayers.Count; i++)
            {
                if (CheckIfInputExists(i))
                {
                    inputPlayers[i].GetPlayerInput().controllers.maps.SetAllMapsEnabled(true);
                }
            }

            menuPlayerDisabledOtherControllers = false;
        }
    }
    /// <summary>
    /// Runs only when there are no local players. The first controller with any button held joins,
    /// and if none is held, the keyboard joins.
    /// </summary>
    public void SetPlayerOneTitle()
    {
        //Regular Join
        if (localPlayerCount == 0)
        {
            bool _pressedPlayer = false;
            //Check if Only Controller Joined
            foreach (Controller _controller in ReInput.controllers.Controllers)
            {
                // Uses the held state rather than the press frame, so any button currently down
                // counts.
                if (_controller.GetAnyButton())
                {
                    CallJoinPlayer(_controller);
                    _pressedPlayer = true;
                    break;
                }
            }

            //Otherwise Join Keyboard
            if (!_pressedPlayer)
            {
                CallJoinPlayer(ReInput.controllers.Keyboard);
            }
        }
    }

    #endregion
}

/// <summary>
/// Sprite set read by GetInputActionIcon.
/// </summary>
[System.Serializable]
public class GamepadStyle
{
    [Header("Gamepad Style")]
    public string Name = "";
    public Sprite RightTriggerIcon;
    public Sprite LeftTriggerIcon;
    public Sprite LeftBumperIcon;
    public Sprite AButtonIcon;
}
/// <summary>
/// Wraps one local player: the Rewired player with id index, its controller type, its in-game
/// player reference, and the flags used for slot reuse.
/// </summary>
[System.Serializable]
public class SRBTPlayerInput
{
    [SerializeField] private ControllerType controllerType;
    /// <summary>
    /// Filled in through SetPlayerRef by other code; GetActiveLocalPlayerCount and
    /// GetInputPressed_PauseIndex require it.
    /// </summary>
    [SerializeField] private PlayerBase playerRef = null;

    /// <summary>
    /// True only after the constructor found a Rewired player for the index; ResetInGame sets it
    /// back to false.
    /// </summary>
    [SerializeField] private bool setup = false;
    [SerializeField] private int index = -1;
    /// <summary>
    /// Set by ResetInGame so that AttemptJoinPlayer reuses this entry's index for the next player.
    /// </summary>
    [SerializeField] private bool removedDuringGame = false;

    /// <summary>
    /// Not serialized; null until the constructor finds a Rewired player, and null again after
    /// ResetInGame.
    /// </summary>
    private Player playerInput = null;

    /// <summary>
    /// When Rewired has no player with id _index, only the index and controller type are stored,
    /// and setup stays false.
    /// </summary>
    public SRBTPlayerInput(Controller _controller, int _index, bool _createPlayer)
    {
        removedDuringGame = false;

        SetIndex(_index);

        SetControllerType(_controller.type);

        if (ReInput.players.GetPlayer(index) != null)
        {
            playerInput = ReInput.players.GetPlayer(index);
            // The true argument takes the controller away from any other Rewired player that holds
            // it.
            playerInput.controllers.AddController(_controller, true);

            // A keyboard or mouse player gets both devices, whichever one joined.
            if (controllerType == ControllerType.Keyboard || controllerType == ControllerType.Mouse)
            {
                playerInput.controllers.AddController(playerInput.controllers.Mouse, true);
                playerInput.controllers.AddController(playerInput.controllers.Keyboard, true);
            }

            // The network room player is asked to add a local player only in the room state, and
            // only when _createPlayer is true.
            if (Singleton<MainManager>.Instance.GetGameRoomStateIsRoom() && _createPlayer)
            {
                Singleton<MainManager>.Instance.GetLocalRoomPlayer().AddNewLocalPlayer();
            }

            playerInput.controllers.maps.SetAllMapsEnabled(true);

            SetSetup(true);
        }
    }

    /// <summary>
    /// Leaves the entry in the list as a blank slot: no Rewired player, no player reference, not
    /// set up, and marked for index reuse.
    /// </summary>
    public void ResetInGame()
    {
        SetPlayerInput(null);
        SetPlayerRef(null);
        SetSetup(false);
        removedDuringGame = true;
    }
    /// <summary>
    /// Clears every controller from the Rewired player but leaves the entry and its references in
    /// place.
    /// </summary>
    public void RemoveControllers()
    {
        if (playerInput != null)
        {
            playerInput.controllers.ClearAllControllers();
        }
    }

    public bool GetSetup() { return setup; }
    public int GetIndex() { return index; }
    public PlayerBase GetPlayerRef() { return playerRef; }
    public ControllerType GetControllerType() { return controllerType; }
    public Player GetPlayerInput() { return playerInput; }
    public bool GetRemovedDuringGame() { return removedDuringGame; }

    public void SetSetup(bool _on) { setup = _on; }
    public void SetIndex(int _index) { index = _index; }
    public void SetPlayerRef(PlayerBase _player) { playerRef = _player; }
    public void SetControllerType(ControllerType _controllerType) { controllerType = _controllerType; }
    public void SetPlayerInput(Player _playerInput) { playerInput = _playerInput; }

}
