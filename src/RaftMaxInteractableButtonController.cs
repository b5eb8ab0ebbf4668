using System.Collections;
using UnityEngine;

/// <summary>
/// Button that briefly shows a pressed sprite and enables all rafts.
/// </summary>
public class RaftMaxInteractableButtonController : InteractableBase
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

    // IEnumerator.
    protected IEnumerator ButtonAction()
    {
        sr.sprite = buttonPressed;
        audioInteract.PlayOneShot();

        // Enable all rafts.
        RaftManager.Instance.CmdEnableAllRafts();

        // Pressed sprite holds for 0.1 s before reverting.
        yield return CoolFunctions.GetWait(0.1f);

        sr.sprite = buttonIdle;
    }
}
