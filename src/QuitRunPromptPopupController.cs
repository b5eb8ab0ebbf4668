/*
 * Confirmation popup for leaving a lobby, quitting a run early or heading back to the raftport.
 * Setup stores the quit type and picks the matching prompt text. QuitRun later reads that stored
 * type to choose the action, so Setup should run first. Every close, whether after confirming or
 * cancelling, calls the pause manager's DontQuit when the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class QuitRunPromptPopupController : MessagePopupController
{
    private const string TERM_LEAVE_LOBBY = "menu_prompt_leave_lobby";
    private const string TERM_QUIT_EARLY = "menu_prompt_quit_run";
    private const string TERM_BACK_TO_RAFTPORT = "menu_prompt_back_to_raftport";

    /// <summary>
    /// Set by Setup and read by QuitRun; because it is serialized, an inspector value is used if
    /// Setup is never called.
    /// </summary>
    [SerializeField] private QuitRunType quitRunType;

    public void Setup(QuitRunType _quitRunType)
    {
        quitRunType = _quitRunType;

        if (firstSelectedButton != null)
        {
            MainManager.Instance.SetEventSystemButton(firstSelectedButton);
        }

        string newText = "";
        switch (quitRunType)
        {
            case QuitRunType.LeaveLobby:
                {
                    newText = LocalizationManager.GetTermTranslation(TERM_LEAVE_LOBBY);
                    break;
                }
            case QuitRunType.EarlyQuit:
                {
                    newText = LocalizationManager.GetTermTranslation(TERM_QUIT_EARLY);
                    break;
                }
            // Any other quit type gets the back-to-raftport text, matching the HostLeaveAction
            // branch in QuitRun.
            default:
                {
                    newText = LocalizationManager.GetTermTranslation(TERM_BACK_TO_RAFTPORT);
                    break;
                }
        }

        SetText(newText);
    }

    public void QuitRun()
    {
        // Once the game is over, the stored type is ignored and the run is always quit through the
        // game canvas.
        if (GameManager.Instance != null && GameManager.Instance.GetGameOver())
        {
            GameManager.Instance.GetGameCanvas().QuitGame();
        }
        else
        {
            switch (quitRunType)
            {
                case QuitRunType.LeaveLobby:
                    {
                        PauseManager.Instance.LeaveLobbyAction();
                        break;
                    }
                case QuitRunType.EarlyQuit:
                    {
                        // With no game manager, an early quit does nothing here and the popup
                        // simply closes.
                        if (GameManager.Instance != null)
                        {
                            GameManager.Instance.GetGameCanvas().QuitGame();
                        }
                        break;
                    }
                default:
                    {
                        PauseManager.Instance.HostLeaveAction();
                        break;
                    }
            }
        }

        // Every path ends here, so the Close override also runs its pause check after any action.
        Close();
    }

    public override void Close()
    {
        if (PauseManager.Instance.Paused)
        {
            PauseManager.Instance.DontQuit();
        }

        base.Close();
    }
}
