/*
 * Drives a locker that opens the loadout screen. A player index of -1 makes the locker public;
 * otherwise only that player passes ApproveUse. Pressing a Closed locker while the loadout screen
 * is shut and the game is unpaused does three things: it gives menu control to the presser, opens
 * the screen and sets the state to Open. Each frame the state goes to the animator, and once the
 * loadout screen closes again the locker steps through Close to Closed. A half-second loop shows
 * the bobbing pointer when the locker is public or its owner is a local player.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class LockerController : InteractableBase
{
    [Header("Locker References")]
    [SerializeField] LockerAnimatorController lockerAni = null;
    [SerializeField] SpriteRenderer bobbingPointerSR = null;

    [Header("Locker Values")]
    [SerializeField] LockerAniState aniState = LockerAniState.Closed;
    /// <summary>
    /// -1 means public. GroupLockerController sets this to the locker's array position at start.
    /// </summary>
    [SerializeField] int playerIndex = -1;

    [Header("Audio Values")]
    [SerializeField] FMODAudio audioOpen = new FMODAudio();
    [SerializeField] FMODAudio audioClose = new FMODAudio();

    SortingGroup sortingGroup = null;

    protected override void Awake()
    {
        base.Awake();

        sortingGroup = GetComponent<SortingGroup>();

        StartCoroutine(SlowUpdate());
    }

    protected override void Update()
    {
        base.Update();

        // Player interaction with locker.
        ApperanceLogic();

        // Update Sorting Group.
        CoolFunctions.SortingOrderUpdate(sortingGroup, trans.position.y);

        // If the loadout menu is closed, reset the locker.
        if (!Singleton<MainManager>.Instance.GetLoadoutScreenEnabled() && aniState != LockerAniState.Close && aniState != LockerAniState.Closed)
        {
            // The coroutine sets Close before its first yield, so this check fails on later
            // frames. The coroutine and the close sound therefore start once per closing.
            StartCoroutine(DelayCloseLocker());
            audioClose.PlayOneShot();
        }
    }

    IEnumerator SlowUpdate()
    {
        while (true)
        {
            // Loops for the object's lifetime, refreshing the pointer every half second instead of
            // every frame.
            yield return CoolFunctions.GetWait(0.5f);
            bobbingPointerSR.enabled = GetLocalUse(playerIndex);
        }
    }

    bool ApproveUse(int _playerIndex)
    {
        // If -1 then it's public use.
        if (playerIndex == -1) { return true; }

        // If equal then it's player ownership.
        if (playerIndex == _playerIndex) { return true; }

        return false;
    }

    /// <summary>
    /// Called with the locker's own playerIndex. A value of -1 shows the pointer; otherwise the
    /// pointer shows only when that player exists and is owned locally.
    /// </summary>
    bool GetLocalUse(int _playerIndex)
    {
        // If -1 then it's public use.
        if (_playerIndex == -1) { return true; }

        // Else if the owning player is local.
        else if (Singleton<MainManager>.Instance.TryGetPlayer(playerIndex) != null && 
            Singleton<MainManager>.Instance.TryGetPlayer(playerIndex).GetIsOwned()) 
        { 
            return true; 
        }

        return false;
    }

    public override bool GetAvailable(int _playerIndex)
    {
        // Both the base flag and ownership must pass. For example, locker 2 reports unavailable to
        // player 1 even while available is true.
        return available && ApproveUse(_playerIndex);
    }

    public override void PressInteract(PlayerBase _playerBase)
    {
        // If being used by anyone else, then return.
        if (!ApproveUse(_playerBase.GetPlayerIndex())) { return; }

        base.PressInteract(_playerBase);

        bool paused = Singleton<PauseManager>.Instance.Paused;

        // Only a fully Closed locker opens; during Open or Close a press does no more than the
        // base bookkeeping.
        if (aniState == LockerAniState.Closed && !Singleton<MainManager>.Instance.GetLoadoutScreenEnabled() && !paused)
        {
            Singleton<InputHandlerManager>.Instance.SetMenuPlayerInControl(_playerBase.GetLocalIndex());

            Singleton<MainManager>.Instance.ToggleLoadoutScreen(true);
            SetLockerAniState(LockerAniState.Open);
            audioOpen.PlayOneShot();
        }
    }

    void ApperanceLogic()
    {
        lockerAni.SetAniState(aniState);
    }

    public void SetLockerAniState(LockerAniState _state)
    {
        aniState = _state;
    }

    IEnumerator DelayCloseLocker()
    {
        SetLockerAniState(LockerAniState.Close);
        // The quarter-second Close state lets the closing animation play before the locker settles
        // on Closed.
        yield return CoolFunctions.GetWait(0.25f);
        SetLockerAniState(LockerAniState.Closed);
    }

    public void SetPlayerIndex(int _playerIndex)
    {
        playerIndex = _playerIndex;
    }

    public void SetLockerSpriteContent(LockerSpriteContentObject _locker)
    {
        lockerAni.SetLockerSpriteContent(_locker);
    }
}
