/*
 * Shows a frames-per-second readout in the TMP_Text on this GameObject. A coroutine refreshes it
 * ten times a second, and it is blanked every frame whenever CantShow says it should be hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class FPSTextController : MonoBehaviour
{
    #region Private Variables
    #region References
    private TMP_Text text = default;
    #endregion
    #endregion

    #region MonoBehaviour Functions
    private void Awake()
    {
        text = GetComponent<TMP_Text>();
    }

    private void Start()
    {
        StartCoroutine(SlowUpdate());
    }

    private void Update()
    {
        if(CantShow() == true)
        {
            text.text = "";
        }
    }
    #endregion

    #region Coroutines
    private IEnumerator SlowUpdate()
    {
        while(true)
        {
            yield return CoolFunctions.GetWait(0.1f);

            if(CantShow() == false)
            {
                text.text = "FPS: " + GenerateFPS();
            }
        }
    }
    #endregion

    #region FPS Functions
    public static int GenerateFPS()
    {
        // Uses unscaled delta time, so slow motion or pause does not change the figure. A 0.016 s
        // frame gives 1/0.016 = 62.5, which is truncated to 62.
        return (int)(1f / Time.unscaledDeltaTime);
    }
    #endregion

    #region Getters
    private bool CantShow()
    {
        bool _cant = false;

        // Hidden when the option is off, during the splash, connecting or title states, or during
        // a game that is over or paused.
        if(Singleton<OptionsManager>.Instance.GetDisplayFPS() == false || Singleton<MainManager>.Instance.GetGameRoomStateIsSplash() == true ||
            Singleton<MainManager>.Instance.GetGameRoomStateIsConnecting() == true || Singleton<MainManager>.Instance.GetGameRoomStateIsTitle() == true
            || (GameManager.Instance != null && (GameManager.Instance.GetGameOver() == true || Singleton<PauseManager>.Instance.Paused == true)))
        {
            _cant = true;
        }

        return _cant;
    }
    #endregion
}
