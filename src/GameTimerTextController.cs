/*
 * Shows GameManager's game time each frame while the timer option is on and the game isn't paused,
 * and blanks it otherwise.
 */
using TMPro;
using UnityEngine;

public class GameTimerTextController : MonoBehaviour
{
    #region Variables

    private TMP_Text text;

    #endregion

    void Awake()
    {
        text = GetComponent<TMP_Text>();
    }

    void Update()
    {
        if (Singleton<OptionsManager>.Instance.GetDisplayTimer() && !Singleton<PauseManager>.Instance.Paused)
        {
            text.text = GameManager.Instance.GetGameTime();
        }
        else
        {
            text.text = "";
        }
    }
}
