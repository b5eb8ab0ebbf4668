// Helper class to animate Panels

using DG.Tweening;
using System;
using UnityEngine;

/// <summary>
/// Fades named CanvasGroup panels in and out so that only one named panel is open at a time; a
/// panel's interactable flag doubles as its open state.
/// </summary>
public class PanelHandlerController : MonoBehaviour
{
    [SerializeField] private PanelHandlerController.Panel[] panels = null;
    [Header("Panels")]
    [SerializeField] private string defaultPanelName = "";
    [Header("Animations")]
    [SerializeField] private float openPanelTime = 0.5f;
    [SerializeField] private float closePanelTime = 0.5f;
    [SerializeField] private Ease openPanelEase = Ease.Unset;
    [SerializeField] private Ease closePanelEase = Ease.Unset;

    [Serializable]
    private class Panel
    {
        public CanvasGroup CanvasGroup = null;
        public string Name = "";
    }

    // used for intial setup when scene has awoken
    private void Start()
    {
        // go through the panels
        foreach (Panel panel in panels)
        {
            // Make this panel hidden and not interactable
            panel.CanvasGroup.interactable = false;
            panel.CanvasGroup.blocksRaycasts = false;
            panel.CanvasGroup.alpha = 0;
        }

        // Display the default panel
        DisplayPanel(defaultPanelName);
    }

    // calling Display from buttons
    // need to call in the inspector, in the button's onClick
    public void DisplayPanel(string _name)
    {
        // go through the panels
        foreach (Panel panel in panels)
        {
            // if the panel is the one that is trying to open
            if (_name == panel.Name)
            {
                // if panel isn't already open
                if (panel.CanvasGroup.interactable == false)
                {
                    // Enable panel and have it fade into view
                    panel.CanvasGroup.interactable = true;
                    panel.CanvasGroup.blocksRaycasts = true;
                    // Killing the running fade first stops a half-finished close tween from
                    // fighting this open tween when panels are switched quickly.
                    panel.CanvasGroup.DOKill();
                    // SetUpdate(true) runs the fade on unscaled time, so panels still animate
                    // while time is paused.
                    panel.CanvasGroup.DOFade(1, openPanelTime).SetEase(openPanelEase).SetUpdate(true);
                }
            }
            // if the panels is open and not the one being called to close
            else if (panel.CanvasGroup.interactable == true)
            {
                // Close panel and have it fade out of view
                panel.CanvasGroup.interactable = false;
                panel.CanvasGroup.blocksRaycasts = false;
                panel.CanvasGroup.DOKill();
                // Any panel not named is closed, so a name that matches no panel closes every open
                // panel.
                panel.CanvasGroup.DOFade(0, closePanelTime).SetEase(closePanelEase).SetUpdate(true);
            }
        }
    }
}
