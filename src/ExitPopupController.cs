/*
 * Quit confirmation popup: confirming quits the application, and closing either returns to the
 * title screen or, when the game is paused, calls the pause manager's DontQuit.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class ExitPopupController : MessagePopupController
{
    public void ExitGame()
    {
        Application.Quit();
    }

    public override void Close()
    {
        // The title screen check comes first, so there the options screen is hidden before the
        // title is shown again.
        if (MainManager.Instance.GetTitleScreenController() != null)
        {
            MainManager.Instance.ToggleOptionsScreen(false);
            MainManager.Instance.GetTitleScreenController().ShowTitleScreen();
        }
        else if (PauseManager.Instance.Paused)
        {
            PauseManager.Instance.DontQuit();
        }

        base.Close();
    }
}
