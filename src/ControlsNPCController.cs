/*
 * Interacting opens the hub controls screen and hands menu input to that player, unless the hub
 * reports a menu open or the game is paused.
 */
using UnityEngine;

public class ControlsNPCController : InteractableBase {
    public override void PressInteract(PlayerBase _playerBase) {
        base.PressInteract(_playerBase);

        if (!HubManager.Instance.GetMenuEnabled() && !PauseManager.Instance.Paused) {
            InputHandlerManager.Instance.SetMenuPlayerInControl(_playerBase.GetLocalIndex());
            HubManager.Instance.ToggleShowControlsScreen(true);
        }
    }
}
