/*
 * Hub NPC that opens the matchmaker screen when pressed. It switches between idle and talk
 * animations depending on whether an owned player is in range.
 */
using UnityEngine;

public class MatchmakerNPCController : InteractableBase
{
    Animator ani = null;
    int Ani_Idle = 0;
    int Ani_Talk = 0;

    protected override void Awake()
    {
        base.Awake();

        // State hashes are computed once here so Update can switch animations by hash each frame.
        ani = GetComponent<Animator>();
        CreateAniStates();
    }

    protected override void Update()
    {
        base.Update();

        ApperanceLogic();
    }

    /// <summary>
    /// When the players interact with the Matchmaker machine.
    /// </summary>
    /// <param name="_playerBase"></param>
    public override void PressInteract(PlayerBase _playerBase)
    {
        base.PressInteract(_playerBase);

        bool paused = Singleton<PauseManager>.Instance.Paused;

        // If the Matchmaker menu isn't already open.
        if (!HubManager.Instance.GetMatchmakerScreenEnabled() && !paused)
        {
            // Menu control goes to the presser's local index before the screen opens. This happens
            // only when the screen is not already open and the game is unpaused.
            Singleton<InputHandlerManager>.Instance.SetMenuPlayerInControl(_playerBase.GetLocalIndex());
            HubManager.Instance.ToggleMatchmakerScreen(true);
        }
    }

    void ApperanceLogic()
    {
        int aniState = GetAniState();

        ani.CrossFade(aniState, 0f, 0);
    }

    void CreateAniStates()
    {
        Ani_Idle = Animator.StringToHash("Base.Idle");
        Ani_Talk = Animator.StringToHash("Base.Talk");
    }

    int GetAniState()
    {
        // Follows the base class's playerInRange: Talk while an owned player is near, Idle
        // otherwise.
        if (!playerInRange)
        {
            return Ani_Idle;
        } else
        {
            return Ani_Talk;
        }
    }
}
