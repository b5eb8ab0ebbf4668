/*
 * Drives a boss health bar. While active, it sets the fill image each frame to the boss's current
 * health over maximum health from GameManager, and each change in that fill starts a rotation
 * shake that FixedUpdate applies and decays. ToggleBossHealthBar turns the polling on or off, sets
 * the name text, and fades the canvas group in or out.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;


public class BossHealthBarController : MonoBehaviour
{
    [Header("Values")]

    [SerializeField] private float barShake = 4f;
    [SerializeField] private float barShakeDecay = 0.9f;
    [SerializeField] private float appearTime = 0.25f;
    [SerializeField] private float disappearTime = 0.25f;

    /// <summary>
    /// Last fill value seen; starting at 1 means a full bar on the first active frame does not
    /// shake.
    /// </summary>
    private float barFillValue = 1f;

    [Header("References")]

    [SerializeField] private CanvasGroup bossHealthBarCanvasGroup;
    [SerializeField] private TMP_Text nameText;
    [SerializeField] private RectTransform barRectTrans;
    [SerializeField] private Image fillImage;

    [Header("Tweens")]

    [SerializeField] private Ease appearEase;
    [SerializeField] private Ease disappearEase;

    private float barShakeAmount;

    private bool active;

    private void Start()
    {

    }

    private void Update()
    {
        if (active)
        {
            // Skips the division when the maximum is zero, leaving the last fill in place.
            if (GameManager.Instance.GetBossHealthMax() != 0)
            {
                float fillAmtNormal = GameManager.Instance.GetBossHealth() / GameManager.Instance.GetBossHealthMax();

                fillImage.fillAmount = fillAmtNormal;

                if (fillImage.fillAmount != barFillValue)
                {
                    // A change in fill resets the shake to full strength instead of adding to it.
                    barShakeAmount = barShake;
                    barFillValue = fillAmtNormal;
                }
            }
        }
    }

    private void FixedUpdate()
    {
        // Random tilt in degrees within plus or minus the current shake, applied whether or not
        // the bar is active.
        barRectTrans.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(-barShakeAmount, barShakeAmount));

        // Geometric decay per physics step, e.g. 4, 3.6, 3.24 with the defaults, so the bar
        // settles without a timer.
        barShakeAmount *= barShakeDecay;
    }

    public void ToggleBossHealthBar(bool _on, string _name)
    {
        active = _on;

        nameText.text = _name;

        if (_on)
        {
            bossHealthBarCanvasGroup.DOFade(1, appearTime).SetEase(appearEase);
        }
        else
        {
            bossHealthBarCanvasGroup.DOFade(0, disappearTime).SetEase(disappearEase);
        }
    }
}
