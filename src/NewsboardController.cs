/*
 * Hub newsboard that opens the news screen for the pressing player. Each frame its sorting group
 * order is updated from its y position, so it layers correctly against nearby objects.
 */
using Torrolin.Works;
using UnityEngine;
using UnityEngine.Rendering;

public class NewsboardController : InteractableBase
{
    SortingGroup sortingGroup = null;

    protected override void Awake()
    {
        base.Awake();

        sortingGroup = GetComponent<SortingGroup>();
    }

    protected override void Update()
    {
        base.Update();

        // Update Sorting Group.
        CoolFunctions.SortingOrderUpdate(sortingGroup, trans.position.y);
    }

    public override void PressInteract(PlayerBase _playerBase)
    {
        // If the player presses and the menu is not open.
        base.PressInteract(_playerBase);

        bool paused = Singleton<PauseManager>.Instance.Paused;

        // The screen opens only when it is not already open and the game is unpaused.
        if (!HubManager.Instance.GetNewsboardScreenEnabled() && !paused)
        {
            Singleton<InputHandlerManager>.Instance.SetMenuPlayerInControl(_playerBase.GetLocalIndex());

            HubManager.Instance.ToggleNewsboardScreen(true);
            // The interact sound plays only when the screen actually opens, not on every press.
            audioInteract.PlayOneShot();
        }
    }
}
