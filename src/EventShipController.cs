/*
 * Runs a visiting event ship that sails in beside the raft, waits while players board, and sails
 * away once they have left and its anchor is raised. The server drives the sequence:
 * CallShipSceneEnter waits, then ShipEnterActions tweens the ship in and ShipEventStart runs when
 * it arrives. Each frame, LeaveLogic tracks boarding and AnchorLogic moves anchorLiftValue.
 * Leaving goes through ShipSceneLeave, which calls ShipLeaveActions on the server and ResetValues
 * everywhere. SyncVar hooks keep colliders, splash and thud audio in step with the server's state
 * on each client.
 */
using UnityEngine;
using Mirror;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;


public class EventShipController : NetworkBehaviour
{
    /// <summary>
    /// Anchor speeds are in lift units per second, and the lift runs from 0 (anchor down) to
    /// ANCHOR_FULL_LIFT. With the value 3 this matches the inspector Range(0, 3) on
    /// anchorLiftValue.
    /// </summary>
    protected const float ANCHOR_FALL = -2.0f;
    protected const float ANCHOR_RISE = 0.25f;
    protected const float ANCHOR_SPEED_SCALE = 1.0f;
    protected const float ANCHOR_FULL_LIFT = 3.0f;
    /// <summary>
    /// Sets the splash threshold at 3 * 0.75 = 2.25 lift units, and this value on its own (0.75) is
    /// the thud threshold.
    /// </summary>
    protected const float ANCHOR_SHOW_ANCHOR_PERCENT = 0.75f;

    /// <summary>
    /// Seconds that must pass after the first boarding before the ship may leave on its own.
    /// </summary>
    protected const float MIN_LEAVE_TIME = 10.0f;
    /// <summary>
    /// The x coordinate where the ship is parked and where it starts its entry tween. It leaves
    /// towards the negative of this value.
    /// </summary>
    protected const float DISTANCE_AWAY = 70.0f;

    [Header("Ship Values")]
    [SerializeField] protected BiomeEventType biomeEventType = default;
    [SerializeField] protected float shipEnterTime = 0.25f;
    [SerializeField] protected float shipLeaveTime = 0.25f;

    [SyncVar] [SerializeField] protected bool playerHasBoardedShip = default;
    [SyncVar] [SerializeField] protected bool active = default;
    [SyncVar(hook = nameof(OnAirDropKickChange))] [SerializeField] protected bool airDropKickEnabled = default;
    [SyncVar(hook = nameof(OnEntranceBlockerChange))] [SerializeField] protected bool entranceBlockerEnabled = default;

    [Header("Ship Referenes")]
    [SerializeField] protected EventShipEnterController shipEnter = default;
    [SerializeField] protected EventShipEnterController shipExit = default;
    [SerializeField] protected Collider2D airDropKickCollider = default;
    [SerializeField] protected Collider2D entranceBlockerCollider = default;
    [SerializeField] protected Transform spotInFrontOfRaftGrid = default;
    [SerializeField] protected Transform rescueSpot = default;

    [SerializeField] protected GameRescueNPCController rescueNPC = default;

    [Header("Ship Audio")]
    [SerializeField] private FMODAudio audioSong = default;
    [SerializeField] private FMODAudio audioShipEntranceHorn = default;
    [SerializeField] private FMODAudio audioShipWaterEnter = default;
    [SerializeField] private FMODAudio audioShipWaterLeave = default;

    [Header("Dialogue")]
    [SerializeField] protected List<Dialogue> shipIntroDialogues = new List<Dialogue>();
    [SerializeField] protected List<Dialogue> shipDemoIntroDialogues = new List<Dialogue>();

    [Header("Tweening")]
    [SerializeField] protected Ease shipEnterEase = default;
    [SerializeField] protected Ease shipLeaveEase = default;

    // anchors
    [SerializeField] protected EventShipAnchorController anchorController = default;
    [SerializeField] protected EventShipCapstanController capstanController = default;
    [Header("Anchor")]
    [SerializeField] protected bool anchorVisualEnabled = true;

    /// <summary>
    /// Starts at 1.0, so the initial drop at ANCHOR_FALL (-2/s) takes about 0.5 s to reach the
    /// bottom.
    /// </summary>
    [SyncVar(hook = nameof(SyncAnchorFalling))] [SerializeField] [Range(0, 3)] protected float anchorLiftValue = 1.0f;
    [SyncVar] [SerializeField] protected float anchorSpeed = default;
    [SyncVar] [SerializeField] [Range(0, 10)] protected int playersRaisingAnchor = 0;
    [SyncVar] [SerializeField] protected bool initialAnchorDropped = false;
    [SerializeField] protected bool doInitialAnchorDrop = false;
    /// <summary>
    /// Set by the SyncAnchorFalling hook; it is true when the latest value did not rise.
    /// </summary>
    [SerializeField] protected bool anchorFalling = false;

    protected bool canAnchorSplash = true;
    /// <summary>
    /// True once a thud has played for the current descent. It blocks repeats until the lift rises
    /// above the thud value again.
    /// </summary>
    protected bool canAnchorBottomShake = false;

    [Header("Anchor Audio")]
    [SerializeField] protected FMODAudio audioAnchorChainRise = default;
    [SerializeField] protected FMODAudio audioAnchorChainFall = default;
    [SerializeField] protected FMODAudio audioAnchorRelease = default;
    [SerializeField] protected FMODAudio audioAnchorWaterSplash = default;
    [SerializeField] protected FMODAudio audioAnchorThud = default;

    [Header("Ladders")]
    [SerializeField] protected Transform ladderParent = default;
    [SerializeField] protected Transform ladderDownTrans = default;
    [SerializeField] protected Transform ladderUpTrans = default;
    [SerializeField] protected float ladderUpTime = 0.25f;
    [SerializeField] protected float ladderDownTime = 0.25f;
    [SerializeField] protected Ease ladderUpEase = default;
    [SerializeField] protected Ease ladderDownEase = default;

    protected Transform trans = default;
    protected float leaveTime = default;
    /// <summary>
    /// Never cleared in ResetValues, so the intro dialogue plays only on the first arrival in this
    /// object's lifetime.
    /// </summary>
    protected bool firstIntroGiven = default;

    protected virtual void Awake()
    {
        AwakeSetup();
    }
    protected virtual void Update()
    {
        LeaveLogic();
        AnchorLogic();
    }

    protected virtual void AwakeSetup()
    {
        trans = transform;
        // Parks the ship off to the side at raft height so it is out of view until
        // ShipEnterActions tweens it in.
        trans.position = new Vector3(DISTANCE_AWAY, spotInFrontOfRaftGrid.position.y, 0);
    }
    /// <summary>
    /// With _on true, the entrance blocker turns off and the hook enables the enter and exit
    /// triggers. With false, the ship goes inactive and the blocker returns. Only the server writes
    /// the SyncVars active and entranceBlockerEnabled.
    /// </summary>
    protected virtual void ResetValues(bool _on)
    {
        playerHasBoardedShip = false;
        leaveTime = 0;
        initialAnchorDropped = false;
        doInitialAnchorDrop = false;
        playersRaisingAnchor = 0;
        if (isServer)
        {
            active = _on;
            entranceBlockerEnabled = !_on;
        }
    }

    [Server]
    protected virtual void SetupShipStart()
    {
        RpcSetupShipStart(ShopTableType.Default, ShopEventType.None, ShopEventType.None);
    }


    [ClientRpc]
    protected virtual void RpcSetupShipStart(ShopTableType _shopTableType, ShopEventType _shopEventType1, ShopEventType _shopEventType2)
    {
        audioShipWaterEnter.PlayOneShot();

        if (capstanController != null) {
            capstanController.Setup();
        }

        // Hides any rescue NPC shown on a previous visit. The scale is zeroed first so it
        // reappears from zero when SetupRescueNPC activates it.
        if (rescueNPC.gameObject.activeSelf) {
            rescueNPC.GetTransform().localScale = Vector3.zero;
            rescueNPC.gameObject.SetActive(false);
        }
    }

    public void StartMusic()
    {
        audioShipEntranceHorn.PlayOneShot();
        audioSong.PlayMusic();
    }

    // -------------------------------------------------------------
    // ship starting actions:
    [Server]
    public void CallShipSceneEnter()
    {
        StartCoroutine(ShipSceneEnter());
    }

    /// <summary>
    /// Enables the air-drop kick collider at once, then waits 3 s in total (2 s, camera and ship
    /// display, then 1 s) before the ship starts moving.
    /// </summary>
    [Server]
    protected IEnumerator ShipSceneEnter()
    {
        airDropKickEnabled = true;
        float durationToWait = 2.0f;
        yield return CoolFunctions.GetWait(durationToWait);

        GameManager.Instance.SetCameraTargetType(CameraTargetType.TopSpot);
        GameManager.Instance.RpcShipDisplay(biomeEventType);

        durationToWait = 1.0f;
        yield return CoolFunctions.GetWait(durationToWait);

        ShipEnterActions();
    }

    // VIRTUAL:
    [Server]
    protected virtual void ShipEnterActions()
    {
        ResetValues(true);
        SetupShipStart();
        // Starts the timer that begins the initial anchor drop, which runs while the entry tween
        // is still in progress.
        StartCoroutine(DropInitialAnchor());

        // Snaps back to the parked x before tweening, so every entry starts from the same place
        // even if the ship was left elsewhere.
        trans.position = new Vector3(DISTANCE_AWAY, spotInFrontOfRaftGrid.position.y, 0);
        trans.DOMoveX(spotInFrontOfRaftGrid.position.x, shipEnterTime)
            .SetEase(shipEnterEase)
            .OnComplete(() => ShipEventStart());
    }
    // -------------------------------------------------------------

    protected virtual void LeaveLogic()
    {
        // Runs on every instance. leaveTime counts only after boarding, and the leave check needs
        // both the time condition and a fully lifted anchor.
        if (active)
        {
            if (!playerHasBoardedShip)
            {
                // The command may be sent on several frames until the synced playerHasBoardedShip
                // arrives back from the server.
                if (GameManager.Instance.GetGamePlayersOnEventShip() > 0)
                {
                    CmdPlayerHasBoardedShip();
                }
            }
            if (playerHasBoardedShip)
            {
                leaveTime += Time.deltaTime;
            }

            if (GetIfCanTryToLeave() && GetAnchorFullyLifted())
            {
                ShipSceneLeave();
            }
        }
    }

    // plane for ship leaving call
    public void ShipSceneLeave()
    {
        // Only the server moves the ship and kicks players. Every caller resets its local state,
        // which on the server also sets active to false so LeaveLogic stops calling this.
        if (isServer)
        {
            ShipLeaveActions();
        }
        ResetValues(false);
    }

    // -------------------------------------------------------------
    // ship leaving actions:
    [Server]
    protected virtual void ShipLeaveActions()
    {
        CmdKickOffPlayers();
        RpcClosePopups();
        audioShipWaterLeave.PlayOneShot();

        // The exit tween ends at -70 on x. ShipEventEnd then parks the ship at (70, 70) and starts
        // the next biome.
        trans.DOMoveX(-70, shipLeaveTime)
            .SetEase(shipLeaveEase)
            .OnComplete(() => ShipEventEnd());
    }

    [Server]
    protected virtual void ShipEventStart()
    {
        airDropKickEnabled = false;
        // If a barrel is waiting, the arrival is treated as its rescue, and the camera and
        // dialogue steps are skipped.
        if (PoolManager.Instance.GetCurrentBarrel() != null)
        {
            PoolManager.Instance.GetCurrentBarrel().Rescued();
            return;
        }

        if (!firstIntroGiven)
        {
            GameManager.Instance.SetCameraTargetType(CameraTargetType.Players);
            CallDialogue();
            firstIntroGiven = true;
        }
        else
        {
            GameManager.Instance.SetCameraTargetType(CameraTargetType.Players);
        }
    }

    [Server]
    void ShipEventEnd()
    {
        GameManager.Instance.NewBiome(false);
        trans.position = new Vector3(DISTANCE_AWAY, DISTANCE_AWAY, 0);
    }
    // -------------------------------------------------------------

    [Command(requiresAuthority = false)] // server
    public void CmdPlayerHasBoardedShip()
    {
        // Turning this on starts leaveTime counting in LeaveLogic and enables anchor raising in
        // AnchorServerLogic.
        playerHasBoardedShip = true;
        RpcPlayerBoardingShipActions();
    }
    [ClientRpc]
    public virtual void RpcPlayerBoardingShipActions()
    {
    }

    protected virtual void CallDialogue()
    {
    }

    [ClientRpc]
    protected void RpcShopDialogue(int _index)
    {
        PortraitDialogueType portraitDialoguetype = PortraitDialogueType.ShipOfDeals;
        // Defaults to the ShipOfDeals portrait, and only the ShipOfDreams biome switches it.
        if (biomeEventType == BiomeEventType.ShipOfDreams)
        {
            portraitDialoguetype = PortraitDialogueType.ShipOfDreams;
        }

        // The demo list is used only when it has entries. _index must be in range for whichever
        // list is chosen.
        if (Singleton<MainManager>.Instance.GetDemoOrShowcase() && shipDemoIntroDialogues.Count > 0)
        {
            Singleton<MainManager>.Instance.QuickDialoguePopup(portraitDialoguetype, shipDemoIntroDialogues[_index], GetLeftDialogueNPC(), GetRightDialogueNPC(), "");
        }
        else
        {
            Singleton<MainManager>.Instance.QuickDialoguePopup(portraitDialoguetype, shipIntroDialogues[_index], GetLeftDialogueNPC(), GetRightDialogueNPC(), "");
        }
    }
    [ClientRpc]
    protected void RpcRescueDialogue(NPCType _npcType)
    {
        NPCContentObject npc = Singleton<ContentManager>.Instance.GetNPC(_npcType);
        Singleton<MainManager>.Instance.QuickDialoguePopup(PortraitDialogueType.Rescue, npc.TermRescueInitial, npc, null, "");
    }
    [ClientRpc]
    protected void RpcClosePopups()
    {
        if (Singleton<Torrolin.Works.PopupManager>.Instance.GetCurrentPopup() != null)
        {
            Singleton<Torrolin.Works.PopupManager>.Instance.GetCurrentPopup().Nuke();
        }
    }

    public virtual NPCContentObject GetLeftDialogueNPC()
    {
        return null;
    }
    public virtual NPCContentObject GetRightDialogueNPC()
    {
        return null;
    }

    // ------------------------------------------
    // SYNCVAR OR COMMAND FUNCTIONS:
    protected void OnAirDropKickChange(bool _oldValue, bool _newValue)
    {
        airDropKickCollider.enabled = _newValue;
    }

    /// <summary>
    /// The blocker and the enter and exit triggers are always in opposite states, so players can
    /// either board or be blocked, never both.
    /// </summary>
    protected void OnEntranceBlockerChange(bool _oldValue, bool _newValue)
    {
        entranceBlockerCollider.enabled = _newValue;
        shipEnter.SetActive(!_newValue);
        shipExit.SetActive(!_newValue);
    }

    [Command(requiresAuthority = false)] // server
    protected void CmdKickOffPlayers()
    {
        // Only living players in the Normal state who are on the ship are air-dropped back to an
        // available raft spot. Null slots are skipped.
        for (int i = 0; i < GameManager.Instance.GetFullGamePlayersCount(); i++)
        {
            GamePlayer player = GameManager.Instance.TryGetGamePlayer(i);
            if (player != null)
            {
                if (player.GetLivingState() == LivingState.Normal)
                {
                    if (player.GetOnEventShip())
                    {
                        player.RpcAirDrop(SpawnDropStyle.AvailableRaft, Vector2.zero, SpawnDropObjectStyle.Entity);
                    }
                }
            }
        }
    }

    // getter functions
    protected bool GetIfCanTryToLeave()
    {
        // Example: after boarding at time t, this is true from t + 10 s, but only while nobody is
        // aboard. A player stepping back on makes it false again.
        return playerHasBoardedShip && leaveTime >= MIN_LEAVE_TIME && GameManager.Instance.GetGamePlayersOnEventShip() <= 0;
    }
    public bool GetPlayerHasBoardedShip()
    {
        return playerHasBoardedShip;
    }
    public virtual bool GetAnchorFullyLifted()
    {
        // Uses >=, since the lift is not clamped and can step past 3 in a single frame.
        return anchorLiftValue >= ANCHOR_FULL_LIFT;
    }
    public virtual float GetLeaveProgressValue()
    {
        return GetAnchorLiftValue();
    }
    public virtual float GetLeaveProgressMax()
    {
        return GetAnchorFullLift();
    }
    public bool GetActive()
    {
        return active;
    }
    /// <summary>
    /// In the base ship, the intro counts as done once the initial anchor drop has reached the
    /// bottom.
    /// </summary>
    public virtual bool IntroCompleted()
    {
        return GetInitialAnchorDropped();
    }


    public int GetPlayersRaisingAnchor()
    {
        return playersRaisingAnchor;
    }
    public float GetAnchorLiftValue()
    {
        return anchorLiftValue;
    }
    public float GetAnchorSpeed()
    {
        return anchorSpeed;
    }
    public bool GetInitialAnchorDropped()
    {
        return initialAnchorDropped;
    }
    public float GetAnchorFullLift()
    {
        return ANCHOR_FULL_LIFT;
    }
    public float GetAnchorShowValue()
    {
        return ANCHOR_FULL_LIFT * ANCHOR_SHOW_ANCHOR_PERCENT;
    }
    public float GetAnchorDoThudValue()
    {
        return ANCHOR_SHOW_ANCHOR_PERCENT;
    }
    public float GetAnchorDoSplashValue()
    {
        return ANCHOR_FULL_LIFT * ANCHOR_SHOW_ANCHOR_PERCENT;
    }

    public Transform GetRescueSpot()
    {
        return rescueSpot;
    }

    // -------------------------------------------------------------
    // anchor logic
    [Server]
    protected IEnumerator DropInitialAnchor()
    {
        // The drop starts after 80% of shipLeaveTime.
        yield return CoolFunctions.GetWait(shipLeaveTime * 0.8f);
        doInitialAnchorDrop = true;
    }

    // re-usable functions for child classes
    protected void AnchorLogic()
    {
        if (isServer)
        {
            AnchorServerLogic();
        }
        AnchorSoundLogic();

        if (anchorController != null)
        {
            anchorController.SetAnchorLiftValue(anchorLiftValue);
        }
    }

    [Server]
    protected void AnchorServerLogic()
    {
        // Branch order sets priority. The initial drop wins, then the automatic rise once the ship
        // may leave, then players at the capstan, and otherwise the anchor stays still.
        if (doInitialAnchorDrop)
        {
            anchorSpeed = ANCHOR_FALL;
            if (anchorLiftValue <= 0)
            {
                doInitialAnchorDrop = false;
                initialAnchorDropped = true;
                anchorLiftValue = 0;
            }
        }
        else if (GetIfCanTryToLeave())
        {
            // The automatic rise speeds up as it climbs: 0.25/s at lift 0 and 0.75/s at lift 1.
            anchorSpeed = ANCHOR_RISE * (1 + anchorLiftValue*2);
        }
        else if (playerHasBoardedShip && initialAnchorDropped)
        {
            if (playersRaisingAnchor > 0)
            {
                // The extra factor applies only when every player is raising. Example: with all
                // players raising at lift 1.0, shipScale is 3. If the raisers equal the players
                // aboard, the last factor is 1 + 1 = 2, giving 0.25 * 3 * 2 = 1.5/s.
                float shipScale = playersRaisingAnchor == Singleton<MainManager>.Instance.GetPlayerCount() ? 1 + anchorLiftValue*2 : 1;
                anchorSpeed = ANCHOR_RISE * shipScale * ANCHOR_SPEED_SCALE * (1 + playersRaisingAnchor / Mathf.Max(1, GameManager.Instance.GetGamePlayersOnEventShip()));

                // If anchor is lifted, automatically call ShipSceneLeave.
                if (anchorLiftValue >= ANCHOR_FULL_LIFT) {
                    ShipSceneLeave();
                }
            }
            else if (anchorLiftValue > 0)
            {
                // With nobody at the capstan, a partly raised anchor sinks back at ANCHOR_FALL
                // until it reaches 0.
                anchorSpeed = ANCHOR_FALL;
            }
            else
            {
                anchorSpeed = 0;
            }
        }
        else
        {
            anchorSpeed = 0;
        }
        if (anchorSpeed != 0)
        {
            // Only the server integrates the lift, and the SyncVar sends the new value to clients,
            // where the SyncAnchorFalling hook runs.
            anchorLiftValue += Time.deltaTime * anchorSpeed * ANCHOR_SPEED_SCALE;
        }
    }

    protected void AnchorSoundLogic()
    {
        // Runs on every instance from the synced anchorSpeed. At most one chain loop plays, chosen
        // by the sign of the speed, and both stop when the speed is 0 or looping sounds are
        // stopped globally.
        if (anchorSpeed != 0 && !Singleton<MainManager>.Instance.GetStopLoopingSounds())
        {
            if (anchorSpeed < 0 && !audioAnchorChainFall.IsInstancePlaying())
            {
                // The falling chain loop is skipped when the anchor visual is off, but the rising
                // loop still plays.
                if (anchorVisualEnabled)
                {
                    audioAnchorChainFall.PlayInstance(false);
                }
                if (audioAnchorChainRise.IsInstancePlaying())
                {
                    audioAnchorChainRise.StopInstance();
                }
            }
            else if (anchorSpeed > 0 && !audioAnchorChainRise.IsInstancePlaying())
            {
                audioAnchorChainRise.PlayInstance(false);
                if (audioAnchorChainFall.IsInstancePlaying())
                {
                    audioAnchorChainFall.StopInstance();
                }
            }
        }
        else
        {
            if (audioAnchorChainRise.IsInstancePlaying())
            {
                audioAnchorChainRise.StopInstance();
            } 
            if (audioAnchorChainFall.IsInstancePlaying())
            {
                audioAnchorChainFall.StopInstance();
            } 
        }
    }

    protected void SyncAnchorFalling(float _oldValue, float _newValue)
    {
        if (_oldValue >= _newValue)
        {
            anchorFalling = true;
        }
        else
        {
            anchorFalling = false;
        }

        if (anchorVisualEnabled)
        {
            if (_newValue > GetAnchorDoThudValue())
            {
                canAnchorBottomShake = false;
            }

            // The splash plays once each time the lift climbs past 2.25. It is re-armed only after
            // the lift drops back below 2.25.
            if (_newValue > GetAnchorDoSplashValue() && canAnchorSplash)
            {
                audioAnchorWaterSplash.PlayOneShot();
                canAnchorSplash = false;
            }
            else if (_newValue < GetAnchorDoSplashValue())
            {
                canAnchorSplash = true;
            }
        }
    }
    public void AnchorBottomShake()
    {
        // Plays the thud and camera shake once per descent, and only while the anchor is falling.
        // The flag is cleared in SyncAnchorFalling when the lift passes 0.75.
        if (anchorVisualEnabled && !canAnchorBottomShake && anchorFalling)
        {
            audioAnchorThud.PlayOneShot();
            canAnchorBottomShake = true;
            GameManager.Instance.GetMainCamera().CameraShake(1.5f);
        }
    }

    [Command(requiresAuthority = false)] // server
    public void CmdRaiseAnchor(int _playerAmount, int _playerIndex)
    {
        // The capstan log message is sent only when the first raiser joins, that is, when the
        // count goes up from zero.
        if (_playerAmount > 0 && playersRaisingAnchor < 1)
        {
            GameManager.Instance.RpcTextLogMessage(TextLogMessageType.Capstan, _playerIndex, TrinketType.BLANK);
        }

        // The count is clamped to the range from 0 to the player count. Example: with a count of 1
        // and _playerAmount -1, the count becomes 0 and the release sound follows.
        playersRaisingAnchor = Mathf.Clamp(playersRaisingAnchor + _playerAmount, 0, Singleton<MainManager>.Instance.GetPlayerCount());

        if (anchorVisualEnabled && playersRaisingAnchor <= 0)
        {
            RpcPlayAudioAnchorRelease();
        }
    }

    [ClientRpc]
    protected void RpcPlayAudioAnchorRelease()
    {
        // Stops the sound before playing it, so a repeated release restarts the sound and does not
        // overlap it.
        audioAnchorRelease.StopInstance();
        audioAnchorRelease.PlayInstance(false);
    }
    // -------------------------------------------------------------

    // ladder functions
    protected void LadderMove(bool _up)
    {
        if (_up)
        {
            // Kills any running ladder tween so a new move does not fight the old one, then snaps
            // to the start of the move.
            ladderParent.DOKill();
            ladderParent.position = ladderDownTrans.position;

            ladderParent.DOMoveY(ladderUpTrans.position.y, ladderUpTime)
                .SetEase(ladderUpEase);
        }
        else
        {
            ladderParent.DOKill();
            ladderParent.position = ladderUpTrans.position;

            ladderParent.DOMoveY(ladderDownTrans.position.y, ladderDownTime)
                .SetEase(ladderDownEase);
        }

        ladderParent.position = ladderDownTrans.position;
    }

    // NPC functions
    public void SetupRescueNPC(NPCType _npcType)
    {
        // Activates the NPC before Setup runs. RpcSetupShipStart hides it again at the start of
        // the next visit.
        rescueNPC.gameObject.SetActive(true);
        rescueNPC.Setup(_npcType);
    }
}
