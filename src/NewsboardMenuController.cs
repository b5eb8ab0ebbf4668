/*
 * Runs a news board menu whose open state is its CanvasGroup's interactable flag. While that flag
 * is set, Update polls for the menu cancel input and closes the menu. Opening and closing go
 * through the MenuBase delayed toggle. The link buttons open external pages through MainManager,
 * except in showcase mode.
 */
using UnityEngine;
using Torrolin.Works;
using Rewired;

public class NewsboardMenuController : MenuBase
{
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
        DelayToggleMenu(_on, cg, firstSelectedButton, false);
    }

    private void CheckForCancel()
    {
        if (InputHandlerManager.Instance.GetInputPressed_MenuCancel())
        {
            // Cancel goes through the same delayed toggle as a normal close.
            ToggleMenu(false);
        }
    }

    public bool GetMenuEnabled()
    {
        // There is no separate flag, so the menu counts as enabled exactly when its CanvasGroup
        // accepts input.
        return cg.interactable;
    }

    public void ClickTwitter()
    {
        // Link clicks do nothing in Showcase mode. The same check guards each of the four link
        // handlers.
        if (ConfigManager.Instance.GetMode() != ConfigManager.ConfigMode.Showcase)
        {
            MainManager.Instance.OpenTwitter();
        }
    }

    public void ClickDiscord()
    {
        if (ConfigManager.Instance.GetMode() != ConfigManager.ConfigMode.Showcase)
        {
            MainManager.Instance.OpenDiscord();
        }
    }

    public void ClickSteam()
    {
        if (ConfigManager.Instance.GetMode() != ConfigManager.ConfigMode.Showcase)
        {
            MainManager.Instance.OpenSteam();
        }
    }

    public void ClickContactDevLink()
    {
        if (ConfigManager.Instance.GetMode() != ConfigManager.ConfigMode.Showcase)
        {
            MainManager.Instance.OpenContactDevLink();
        }
    }
}
