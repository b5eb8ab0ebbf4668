/*
 * Hub NPC that opens the modifier screen on a press. It plays a talk animation while an owned
 * player is in range and idle otherwise.
 */
using UnityEngine;

public class ModifierNPCController : InteractableBase
{
    Animator ani = null;
    int Ani_Idle = 0;
    int Ani_Talk = 0;

    protected override void Awake()
    {
        base.Awake();

        // The Animator is fetched and state hashes built in Awake, after the base setup, since
        // Update depends on both.
        ani = GetComponent<Animator>();
        CreateAniStates();
    }

    protected override void Update()
    {
        base.Update();

        ApperanceLogic();
    }

    /// <summary>
    /// When the players interact with the Modifier machine.
    /// </summary>
    /// <param name="_playerBase"></param>
    public override void PressInteract(PlayerBase _playerBase)
    {
        base.PressInteract(_playerBase);

        bool paused = Singleton<PauseManager>.Instance.Paused;

        // If the Modifier menu isn't already open.
        if (!HubManager.Instance.GetModifierScreenEnabled() && !paused)
        {
            // The presser gets menu control first. A press while the screen is already open or the
            // game is paused changes only the base press state.
            Singleton<InputHandlerManager>.Instance.SetMenuPlayerInControl(_playerBase.GetLocalIndex());
            HubManager.Instance.ToggleModifierScreen(true);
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
        // playerInRange is set and cleared by the base range callbacks, which only track owned
        // players.
        if (!playerInRange)
        {
            return Ani_Idle;
        }
        else
        {
            return Ani_Talk;
        }
    }
}
