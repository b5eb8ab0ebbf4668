using System.Collections;
using UnityEngine;

/// <summary>
/// Button that briefly shows a pressed sprite and resets the rafts.
/// </summary>
public class RaftResetInteractableButtonController : InteractableBase
{
    [Header("Sprites")]
    [SerializeField] Sprite buttonIdle = null;
    [SerializeField] Sprite buttonPressed = null;

    /// <summary>
    /// When the player interacts with the button.
    /// </summary>
    /// <param name="_playerBase">Player who pressed interact with the button.</param>
    public override void PressInteract(PlayerBase _playerBase)
    {
        // Fires on any press, with no check for menus, pause or range.
        base.PressInteract(_playerBase);
        StartCoroutine(ButtonAction());
    }

    protected IEnumerator ButtonAction()
    {
        sr.sprite = buttonPressed;
        audioInteract.PlayOneShot();

        // Reset the rafts.
        RaftManager.Instance.CmdResetRafts();

        // Pressed sprite holds for 0.1 s before reverting.
        yield return CoolFunctions.GetWait(0.1f);

        sr.sprite = buttonIdle;
    }
}
