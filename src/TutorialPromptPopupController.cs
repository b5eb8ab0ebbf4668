/*
 * Asks whether to play the tutorial: setup focuses the first button, and each choice is reported
 * to analytics (true for playing, false for skipping), passed to the cutscene manager, then
 * closes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class TutorialPromptPopupController : MessagePopupController
{
    public void Setup()
    {
        if (firstSelectedButton != null)
        {
            MainManager.Instance.SetEventSystemButton(firstSelectedButton);
        }
    }

    public void ChooseTutorial()
    {
        AnalyticsManager.Instance.TutorialPrompt(true);
        CutsceneManager.Instance.ProceedWithTutorial();
        Close();
    }

    public void SkipTutorial()
    {
        AnalyticsManager.Instance.TutorialPrompt(false);
        CutsceneManager.Instance.SkipTutorial();
        Close();
    }
}
