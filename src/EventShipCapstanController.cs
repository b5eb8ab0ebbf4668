/*
 * Lets players hold interact on a capstan to raise the event ship's anchor. A press after the
 * initial anchor drop marks that player's local slot as turning, locks their movement and sends a
 * raise of +1. A release or leaving range undoes this with -1, unlocks movement and stops the
 * sweat. Each Update reads the ship's lift value and raiser count to choose Wind, Release or Idle,
 * then switches the animator to that state.
 */
using UnityEngine;

public class EventShipCapstanController : InteractableBase
{
    [Header("Values")]
    [SerializeField] private CapstanAniState aniState;
    /// <summary>
    /// Indexed by local player index, so indexes must be 0 to 3. It keeps each player's +1 and -1
    /// paired.
    /// </summary>
    private bool[] turningLocalIndexes = new bool[4];
    [SerializeField] private int sortingOffsetY;
    [Header("References")]
    [SerializeField] private EventShipController eventShipController = default;
    private Animator ani;
    private int Ani_Idle;
    private int Ani_Wind;
    private int Ani_Release;

    protected override void Awake()
    {
        base.Awake();

        ani = GetComponent<Animator>();

        // The hashes must exist before the first Update calls CrossFade.
        CreateAniStates();

        ResetTurningLocalIndexes();
    }
    protected override void Update()
    {
        base.Update();

        ApperanceLogic();
        CapstanLogic();

        CoolFunctions.SortingOrderUpdate(sr, trans.position.y, sortingOffsetY);
    }
    public override void PressInteract(PlayerBase _gamePlayer)
    {
        base.PressInteract(_gamePlayer);

        //Get local index of player first
        int localIndex = _gamePlayer.GetLocalIndex();

        //Check if anchor has been dropped before
        if (eventShipController.GetInitialAnchorDropped() && !_gamePlayer.GetLockMoveDirection() && turningLocalIndexes[localIndex] == false)
        {
            turningLocalIndexes[localIndex] = true;
            _gamePlayer.SetLockMoveDirection(true, true);
            // +1 adds one raiser, sent with the player index.
            eventShipController.CmdRaiseAnchor(1, _gamePlayer.GetPlayerIndex());
        }
    }
    public override void ReleaseInteract(PlayerBase _playerBase)
    {
        base.ReleaseInteract(_playerBase);

        // A release before the initial drop does nothing. Leaving range always calls StopTurning.
        if (eventShipController.GetInitialAnchorDropped())
        {
            //Get local index of player first
            int localIndex = _playerBase.GetLocalIndex();

            StopTurning(_playerBase, localIndex);
        }
    }
    public override void HoldInteract()
    {
        base.HoldInteract();

        //Make player sweat
        if(playerRef != null)
            playerRef.GetComponent<GamePlayer>().ToggleSweat(true);
    }
    public override void PlayerOutsideRangeAction(PlayerBase _playerBase)
    {
        //Get local index of player first
        int localIndex = _playerBase.GetLocalIndex();

        StopTurning(_playerBase, localIndex);

        base.PlayerOutsideRangeAction(_playerBase);
    }
    private void StopTurning(PlayerBase _playerBase, int _localIndex)
    {
        // Only a player who added +1 sends -1, so a release followed by leaving range does not
        // remove a raiser twice.
        if (turningLocalIndexes[_localIndex])
        {
            turningLocalIndexes[_localIndex] = false;
            // -1 removes one raiser. The player index sent is -1.
            eventShipController.CmdRaiseAnchor(-1, -1);
        }

        if(_playerBase != null)
        {
            if (_playerBase.GetLockMoveDirection())
                _playerBase.SetLockMoveDirection(false, false);

            //Make player not sweat anymore
            _playerBase.GetComponent<GamePlayer>().ToggleSweat(false);
        }
    }
    private void ApperanceLogic()
    {
        int desiredAniState = GetAniState();
        // A zero-length crossfade every frame switches states instantly.
        ani.CrossFade(desiredAniState, 0.0f, 0);
    }
    private void CreateAniStates()
    {
        Ani_Idle = Animator.StringToHash("Base.Idle");
        Ani_Wind = Animator.StringToHash("Base.Wind");
        Ani_Release = Animator.StringToHash("Base.Release");
    }
    private int GetAniState()
    {
        if (aniState == CapstanAniState.Wind)
        {
            return Ani_Wind;
        }
        else if (aniState == CapstanAniState.Release)
        {
            return Ani_Release;
        }
        else
        {
            return Ani_Idle;
        }
    }
    private void CapstanLogic()
    {
        float anchorLiftValue = eventShipController.GetAnchorLiftValue();
        if (eventShipController.GetPlayersRaisingAnchor() > 0 && anchorLiftValue < eventShipController.GetAnchorFullLift())
        {
            // Example: an anchor speed of 3 gives an animation speed of 1.5, and 0.6 is raised to
            // the 0.5 floor.
            ani.speed = Mathf.Max(eventShipController.GetAnchorSpeed() * 0.5f, 0.5f);
            SetCapstanAniState(CapstanAniState.Wind);
        }
        else if (eventShipController.GetPlayersRaisingAnchor() <= 0 && anchorLiftValue > 0.025f && anchorLiftValue < eventShipController.GetAnchorFullLift())
        {
            ani.speed = 1;
            SetCapstanAniState(CapstanAniState.Release);
        }
        else if (anchorLiftValue >= eventShipController.GetAnchorFullLift() || anchorLiftValue <= 0)
        {
            SetCapstanAniState(CapstanAniState.Idle);
        }
    }
    public void Setup()
    {
        // Marks the capstan available and sets the stored state to Idle. The next Update may
        // change it based on the anchor.
        SetAvailable(true);
        SetCapstanAniState(CapstanAniState.Idle);
    }
    public void SetCapstanAniState(CapstanAniState _state)
    {
        aniState = _state;
    }
    public void ResetTurningLocalIndexes()
    {
        // Clears every turning flag without sending -1 for any player.
        for (int i = 0; i < turningLocalIndexes.Length; i++)
        {
            turningLocalIndexes[i] = false;
        }
    }
}
