/*
 * Draws one heart as two fill images, one for the heart's share of current health and one for its
 * share of maximum health.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerHeartController : MonoBehaviour
{
    #region Variables

    [Header("References")]
    [SerializeField]
    private Image heartMaxFill;
    [SerializeField]
    private Image heartFill;

    private Image im;

    #endregion

    #region Setup

    private void Start()
    {
        im = GetComponent<Image>();
    }

    #endregion

    #region Heart Methods

    public void SetHeartSize(float _percent)
    {
        heartFill.fillAmount = _percent;
    }

    public void SetHeartMaxSize(float _percent)
    {
        heartMaxFill.fillAmount = _percent;
    }

    /// <summary>
    /// Changes the fill direction of the current-health image only.
    /// </summary>
    public void SetClockwise(bool _clockwise)
    {
        heartFill.fillClockwise = _clockwise;
    }

    #endregion
}
