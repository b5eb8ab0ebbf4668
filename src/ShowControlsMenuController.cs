/*
 * Shows and hides a controls menu over a blurred and faded background. Toggling tells MainManager
 * whether a menu is open, then starts three coroutines. After DELAY_TURN_OFF_EFFECTS seconds they
 * switch the blur, the fade and the menu's CanvasGroup together. While the CanvasGroup is
 * interactable, Update polls for the menu cancel input and closes the menu.
 */
using UnityEngine;
using Torrolin.Works;
using UnityEngine.EventSystems;
using Rewired;

public class ShowControlsMenuController : MonoBehaviour
{
    /// <summary>
    /// The delay in seconds, used for both opening and closing.
    /// </summary>
    private const float DELAY_TURN_OFF_EFFECTS = 0.05f;

    [SerializeField]
    private GameObject firstSelectedButton = null;

    private CanvasGroup cg = null;

    private void Awake()
    {
        cg = GetComponent<CanvasGroup>();
    }

    private void Update()
    {
        if (GetMenuEnabled())
        {
            CheckForCancel();
        }
    }

    public void ToggleMenu(bool _on)
    {
        MainManager.Instance.SetInMenu(_on);
        if (!_on)
        {
            StartCoroutine(UIEffectManager.Instance.DelayToggleBlur(DELAY_TURN_OFF_EFFECTS, UIEffectActivate.Off, 10));
            StartCoroutine(UIEffectManager.Instance.DelayToggleFade(DELAY_TURN_OFF_EFFECTS, UIEffectActivate.Off));
            // Closing uses the full display helper for the CanvasGroup, while opening uses the
            // plain one.
            StartCoroutine(CoolFunctions.DelayFullDisplayCanvasGroup(DELAY_TURN_OFF_EFFECTS, cg, false, true));
        }
        else
        {
            StartCoroutine(UIEffectManager.Instance.DelayToggleBlur(DELAY_TURN_OFF_EFFECTS, UIEffectActivate.On, 10));
            StartCoroutine(UIEffectManager.Instance.DelayToggleFade(DELAY_TURN_OFF_EFFECTS, UIEffectActivate.On));
            StartCoroutine(CoolFunctions.DelayDisplayCanvasGroup(DELAY_TURN_OFF_EFFECTS, cg, true, true));

            // The first button is selected right away, before the delayed coroutine has shown the
            // menu.
            MainManager.Instance.SetEventSystemButton(firstSelectedButton, true);
        }
    }

    private void CheckForCancel()
    {
        if (InputHandlerManager.Instance.GetInputPressed_MenuCancel())
        {
            ToggleMenu(false);
        }
    }

    public bool GetMenuEnabled()
    {
        return cg.interactable;
    }
}
