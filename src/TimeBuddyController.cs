/*
 * Debug control that steps a time scale up or down by 0.25, between 0.25 and 4. It hands the value
 * to TimeManager as the default time scale and shows it in a label.
 */
using UnityEngine;
using TMPro;
using Torrolin.Works;

public class TimeBuddyController : MonoBehaviour
{
    #region Private Variables
    #region Constants
    private const float VAL_TIMESCALE = 0.25f;
    private const float MIN_TIMESCALE = 0.25f;
    private const float MAX_TIMESCALE = 4f;
    #endregion
    #region References
    [Header("References")]
    [SerializeField] private float internalTimeScale = 1f;
    #endregion
    #region Components
    [SerializeField] private TMP_Text timeScaleText = default;
    #endregion
    #endregion

    #region MonoBehaviour Functions
    private void Start()
    {
        // Shows the engine's current time scale at start, while internalTimeScale starts at its
        // serialized value.
        timeScaleText.text = Time.timeScale.ToString() ?? "";
    }
    #endregion

    #region Time Functions
    public void TimescaleAdjust(bool _up)
    {
        // Steps of 0.25 are exact in binary, so starting from 1 the scale reaches the cap of 4
        // after twelve presses. At the cap, the same value is still sent again.
        if (_up == true && internalTimeScale < MAX_TIMESCALE)
        {
            internalTimeScale += VAL_TIMESCALE;
        } 
        else if (_up == false && internalTimeScale > MIN_TIMESCALE)
        {
            internalTimeScale -= VAL_TIMESCALE;
        }

        Singleton<TimeManager>.Instance.SetDefaultTimeScale(internalTimeScale);
        timeScaleText.text = internalTimeScale.ToString() ?? "";
    }
    #endregion
}
