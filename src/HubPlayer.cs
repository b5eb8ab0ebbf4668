/*
 * Runs a networked (Mirror) player in the hub area on top of PlayerBase. Until setup is done, the
 * slow update keeps looking for the matching room player. Binding one through
 * SetRoomPlayerReference runs SetupHubPlayer, which for owned players requests a spawn-well air
 * drop, sets the name and clears the room player's creating flag one second later. Update handles
 * hold-to-drop, making remote players exist, the server's spawn announcement and quick-ready
 * teleporting, while FixedUpdate walks the player along the tutorial path. spawnedLocalIndex keeps
 * the local index from creation so that flag is always cleared for the same slot.
 */
using UnityEngine;
using Mirror;
using System.Collections;

public class HubPlayer : PlayerBase
{
    [Header("Hub Player Values")]
    [SerializeField] private bool local;

    /// <summary>
    /// Seconds the cancel button has been held; reaching 1 triggers the drop and the value also
    /// drives the fill image.
    /// </summary>
    private float dropPlayerProgress;
    /// <summary>
    /// Latch so CallDropPlayer fires once, and stops the progress from decaying afterward.
    /// </summary>
    private bool dropping;
    /// <summary>
    /// Server-side latch so the spawn text log RPC is sent once per player.
    /// </summary>
    private bool announcedSpawn;

    /// <summary>
    /// Index of the tutorial point being walked to; it rises as each point is reached, and a null
    /// point ends the path.
    /// </summary>
    private int tutorialPathIndex;
    /// <summary>
    /// False until the player has been placed at the path start with a poof effect.
    /// </summary>
    private bool tutorialPathStarted;

    // This is set for certain circumstances 
    private int spawnedLocalIndex;

    //=================================================================================================

    #region FixedUpdate / Update

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Update()
    {
        base.Update();

        DropPlayerLogic();
        CheckToExist();
        CheckToAnnounceSpawn();
        TeleportToStartingRaft();
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        TutorialPathLogic();
    }

    protected override void SlowUpdateActions()
    {
        base.SlowUpdateActions();

        // Once SetupHubPlayer sets the setup flag, this search stops running.
        if (!GetPlayerSetup())
            CheckForRoomPlayer();
    }

    #endregion

    //====================================================================================================

    #region Check Player Functions

    // Checks for the player in room slot
    #region Check for Room Player

    private void CheckForRoomPlayer()
    {
        // Owned branch scans every room slot for a local room player whose entry at this
        // localIndex is playing; each match calls SetRoomPlayerReference, which in turn runs
        // setup.
        if (isOwned)
        {
            for (int i = 0; i < SRBTNetworkRoomManager.Instance.roomSlots.Count; i++)
            {
                SRBTNetworkRoomPlayer player = SRBTNetworkRoomManager.Instance.roomSlots[i].GetComponent<SRBTNetworkRoomPlayer>();

                if (player != null)
                {
                    if (player.isLocalPlayer && player.GetRoomPlayerProperties(localIndex).IsPlaying)
                        SetRoomPlayerReference(player, localIndex);
                }
            }
        }
        else
        {
            // Remote copies wait until playerIndex is not -1, then look up their room player by
            // roomIndex.
            if (playerIndex != -1)
            {
                SRBTNetworkRoomPlayer player = SRBTNetworkRoomManager.Instance.GetRoomPlayer(roomIndex);

                if (player != null)
                    SetRoomPlayerReference(player, localIndex);
            }
        }
    }

    #endregion

    public void SetupHubPlayer()
    {
        // Set whether the player is local or not
        SetIsLocal(GetIsOwned());

        // Entity and raft grid setup run before the hub distance limits are read.
        EntitySetup();
        SetupRaftGridPlayerRef();

        maxDistanceSize = HubManager.Instance.GetPlayerMaxDistanceSize();
        maxDistanceOffset = HubManager.Instance.GetPlayerMaxDistanceOffset();

        if (GetIsOwned())
        {
            // The spawn-well drop is requested only on the first setup, not when setup runs again
            // for an already set up player.
            if (!GetPlayerSetup())
                HubSpawnWellDropAction();

            SetPlayerName(GetRoomPlayerProperties().PlayerName);

            // Done last so the creating flag clears one second after the name and drop are sent.
            StartCoroutine(DoneCreatingHubPlayer());

            Singleton<CutsceneManager>.Instance.CheckForCutscenes();
        }

        // From here CheckToExist and CheckToAnnounceSpawn can act on this player.
        SetPlayerSetup(true);

        HubManager.Instance.CheckToStartTutorial();

        HubManager.Instance.SetLocalHubPlayerSetup(true);
    }

    private IEnumerator DoneCreatingHubPlayer()
    {
        yield return CoolFunctions.GetWait(1f);

        // Uses spawnedLocalIndex rather than localIndex, so a later index change still clears the
        // slot this player was created in.
        roomPlayerRef.CmdSetCreatingHubPlayer(spawnedLocalIndex, false);
    }

    #endregion

    // Spawns a drop for the starting raft
    #region Starting Spawns

    // Handles the logic for the hub starting well drop
    protected void HubSpawnWellDropAction()
    {
        CmdHubSpawnWellDropAction(SpawnDropStyle.Point, SpawnDropObjectStyle.SpawnWell);
    }

    /// <summary>
    /// requiresAuthority false lets any client call it; the server bumps the spawn-well count, then
    /// tells every client to play the air drop toward the spawn well's destination.
    /// </summary>
    [Command(requiresAuthority = false)]
    protected void CmdHubSpawnWellDropAction(SpawnDropStyle _dropStyle, SpawnDropObjectStyle _airDropSpeedType)
    {
        HubManager.Instance.IncrementSpawnWellCount();

        RpcAirDrop(_dropStyle, HubManager.Instance.GetSpawnWellController().GetSpawnDestination(), _airDropSpeedType);
    }

    #endregion

    //=================================================================================================

    #region Overall

    protected void CheckToExist()
    {
        // Remote players still NonExistant are put on land once set up; owned players are left to
        // their own spawn drop.
        if (groundState == GroundState.NonExistant && !GetIsOwned() && GetPlayerSetup())
            SetGroundState(GroundState.Land);
    }

    protected void CheckToAnnounceSpawn()
    {
        if (isServer)
        {
            // Waits for the character to leave the Loading type before announcing, so the log is
            // not sent for a placeholder.
            if (!announcedSpawn && GetPlayerSetup() && characterContentObject.Character != CharacterType.Loading)
            {
                announcedSpawn = true;

                roomPlayerRef.RpcSpawnTextlog(localIndex);
            }
        }
    }

    #endregion

    //=================================================================================================

    // Drops the player from the game by holding the back button on the controller
    #region Drop Player

    protected void DropPlayerLogic()
    {
        if (isOwned)
        {
            if (IsActionable())
            {
                // Hold-to-drop works only when local joining and local multiplayer are both
                // active.
                if (Singleton<MainManager>.Instance.CheckIfLocalJoinable() && Singleton<MainManager>.Instance.CheckIfLocalMultiplayer())
                {
                    if (Singleton<InputHandlerManager>.Instance.GetInputPressed_UICancel(InputPressType.Hold, localIndex))
                    {
                        // At 60 frames per second, roughly 60 held frames add up to 1 second and
                        // trigger the drop.
                        dropPlayerProgress += Time.deltaTime;

                        if (dropPlayerProgress >= 1 && !dropping)
                        {
                            Singleton<InputHandlerManager>.Instance.CallDropPlayer(localIndex, false);
                            dropping = true;
                        }
                    }
                    else
                    {
                        // Releasing drains progress at the same rate; it can end slightly below
                        // zero, which hides the canvas because it is no longer above zero.
                        if (dropPlayerProgress > 0 && !dropping)
                            dropPlayerProgress -= Time.deltaTime;
                    }

                    CoolFunctions.DisplayCanvasGroup(dropCanvasGroup, dropPlayerProgress > 0f, false);
                    dropFillImage.fillAmount = dropPlayerProgress;
                }
            }
        }
    }

    #endregion

    //=================================================================================================

    #region Gets

    public override bool GetIsLocal()
    {
        return local;
    }

    public override bool GetInMenu()
    {
        // Also counts as in a menu while the hub is starting the game, which blocks menu-gated
        // behavior.
        return base.GetInMenu() || HubManager.Instance.GetHubStartingGame();
    }

    #endregion

    //=================================================================================================

    #region Sets


    public void SetIsLocal(bool _local)
    {
        local = _local;
    }

    public override void SetRoomPlayerReference(SRBTNetworkRoomPlayer _roomPlayer, int _localIndex)
    {
        base.SetRoomPlayerReference(_roomPlayer, _localIndex);

        if (roomPlayerRef != null)
        {
            // Registers this hub player back on the room player under the same local index before
            // the player index is read from it.
            roomPlayerRef.SetHubPlayerRef(_localIndex, this);

            SetPlayerIndex(roomPlayerRef.GetPlayerIndex(_localIndex));

            // Setup runs every time a non-null room player is bound.
            SetupHubPlayer();
        }
        else
            Debug.Log("room player given to hub player is null");
    }

    #endregion

    //=================================================================================================

    // Tutorial path when the player is first in the area
    #region Tutorial Path

    protected void TutorialPathLogic()
    {
        if (Singleton<CutsceneManager>.Instance.GetTutorialPlayerPath())
        {
            if (!tutorialPathStarted)
            {
                // Index -1 gives the path start; the player is teleported there with a poof before
                // any walking.
                Transform _pathPoint = HubManager.Instance.GetTutorialPathPoint(-1);

                trans.position = _pathPoint.position;
                PoolManager.Instance.SpawnDeathPoofEffect(_pathPoint.position, 2f, false, 1f, ExtraDestroyEffectType.None);

                tutorialPathStarted = true;
            }
            else
            {
                // Walking pauses while a popup is open or the game is paused.
                if (Singleton<Torrolin.Works.PopupManager>.Instance.GetCurrentPopup() == null && !Singleton<PauseManager>.Instance.Paused)
                {
                    Transform _pathPoint = HubManager.Instance.GetTutorialPathPoint(tutorialPathIndex);

                    // Any command state is cleared so it cannot act while the path drives
                    // movement.
                    if (commandState != CommandState.Blank)
                        SetCommandState(CommandState.Blank);

                    if (_pathPoint != null)
                    {
                        Vector2 _direction = (_pathPoint.position - trans.position).normalized;

                        float _speed = characterContentObject.GroundSpeed;

                        SetMovementSpeed(0.125f, _speed, _direction);
                        SetMoving(true);

                        // Facing follows the horizontal sign of the direction to the point.
                        facingRight = _direction.x > 0f;

                        // Within 0.5 units the index advances, so the next FixedUpdate steers to
                        // the following point.
                        if (CoolFunctions.SmartDistance(trans.position, _pathPoint.position) < 0.5f)
                            tutorialPathIndex++;
                    }
                    else
                    {
                        // A null point means the path is finished: movement and velocity are
                        // zeroed and the cutscene manager is told.
                        SetMoving(false);
                        rb.velocity = Vector2.zero;

                        Singleton<CutsceneManager>.Instance.TutorialPathCompleted();
                    }
                }
            }
        }
    }

    public void TutorialDockBlocked()
    {
        if (!Singleton<CutsceneManager>.Instance.GetTutorialPlayerPath())
        {
            // Only when no path is running, the index jumps to the last tutorial point, so the
            // next path run walks only to that final point.
            tutorialPathIndex = HubManager.Instance.GetGameTutorialPointLength() - 1;

            Singleton<CutsceneManager>.Instance.TutorialDockBlocked();
        }
    }

    #endregion

    //=================================================================================================

    protected override bool IsActionable()
    {
        // All input-driven actions, including hold-to-drop and quick-ready, are disabled while the
        // tutorial path runs.
        return base.IsActionable() && !Singleton<CutsceneManager>.Instance.GetTutorialPlayerPath();
    }

    protected override void GroundLogic()
    {
        base.GroundLogic();

        if (Singleton<CutsceneManager>.Instance.GetTutorialPlayerPath())
        {
            // Weapon and hammer sprites stay hidden each ground update during the tutorial path.
            weaponSprite.enabled = false;
            hammerSprite.enabled = false;
        }
    }

    //=================================================================================================

    protected override void LocalIndexChange(bool _creationSet)
    {
        base.LocalIndexChange(_creationSet);

        // Captured only on the creation change, so later index changes leave spawnedLocalIndex
        // untouched.
        if (_creationSet)
            spawnedLocalIndex = localIndex;
    }

    //=================================================================================================

    public override void Dropout()
    {
        // Clears the creating flag through the local room player before the base dropout runs, in
        // case the one-second coroutine never finishes.
        if (Singleton<MainManager>.Instance.GetLocalRoomPlayer() != null)
            Singleton<MainManager>.Instance.GetLocalRoomPlayer().CmdSetCreatingHubPlayer(spawnedLocalIndex, false);

        base.Dropout();
    }

    //=================================================================================================

    // Teleporting
    #region Teleporting

    // Quick ready on all local player
    private void TeleportToStartingRaft()
    {
        // Quick-ready teleports owned, actionable players straight to their playerIndex spot on
        // the ready raft.
        if (IsActionable() && GetIsOwned() && Singleton<InputHandlerManager>.Instance.GetInput_QuickReady(InputPressType.Pressed, localIndex))
            trans.position = HubManager.Instance.GetReadyRaftController().GetQuickReadyPosition(playerIndex).position;
    }

    #endregion

    //=================================================================================================
}
