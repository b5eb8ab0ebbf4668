/*
 * An NPC that plays its talk animation while a player is in range and its idle animation
 * otherwise. On interact it shows a random quick dialogue with the Crecia portrait and gives menu
 * input to the interacting player, unless the matchmaker screen is open or the game is paused.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreciaNPCController : InteractableBase {
    [Header("Dialogue")]
    [SerializeField] private List<Dialogue> dialogues = new List<Dialogue>();
    [Header("References")]
    [SerializeField] private CreciaAniState aniState;
    [SerializeField] private NPCContentObject npcContentObject;

    private Animator ani;
    private int Ani_Idle;
    private int Ani_Talk;

    #region MonoBehaviour
    protected override void Awake() {
        base.Awake();
        ani = GetComponent<Animator>();
        // The state hashes are computed once here, so the per-frame lookup never rehashes the
        // state names.
        CreateAniStates();
    }

    protected override void Update() {
        base.Update();
        ApperanceLogic();
    }

    public override void PressInteract(PlayerBase _playerBase) {
        base.PressInteract(_playerBase);

        if (!HubManager.Instance.GetMatchmakerScreenEnabled() && !PauseManager.Instance.Paused) {
            InputHandlerManager.Instance.SetMenuPlayerInControl(_playerBase.GetLocalIndex());
            // Random.Range with int bounds excludes the maximum, so any index from 0 to Count-1
            // can be picked, and the list needs at least one dialogue.
            MainManager.Instance.QuickDialoguePopup(PortraitDialogueType.Crecia, dialogues[Random.Range(0, dialogues.Count)], npcContentObject);
        }
    }
    #endregion

    #region Animation/Apperance
    private void ApperanceLogic() {
        int nextState = GetAniState();
        // A zero-length crossfade on layer 0, run every frame, snaps straight to the chosen state.
        ani.CrossFade(nextState, 0f, 0);
    }
    private void CreateAniStates() {
        Ani_Idle = Animator.StringToHash("Base.Idle");
        Ani_Talk = Animator.StringToHash("Base.Talk");
    }
    #endregion

    #region Getters/Setters
    private int GetAniState() {
        if (!playerInRange) {
            return Ani_Idle;
        } else {
            return Ani_Talk;
        }
    }
    public void SetCreciaAniState(CreciaAniState _state) {
        aniState = _state;
    }
    #endregion
}
