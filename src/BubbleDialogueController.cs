/*
 * Pops a speech bubble in with a biome or NPC icon, and shrinks it away later or when asked. Each
 * show method runs the same reset: it marks the bubble on, stops any pending timer coroutine,
 * kills running scale tweens and restarts the grow from zero, so a new show replaces an old one
 * mid-animation. The timed variants then start either a single hide timer or a two-stage timer
 * that swaps the icon to the rescue ship before hiding. ShowBiomeIcon starts no timer, so its
 * bubble stays until Disappear is called.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BubbleDialogueController : MonoBehaviour
{
    #region Variables

    [Header("Values")]
    [SerializeField] private Vector3 fullScale = Vector3.one * 5.0f;
    [SerializeField] private Vector3 iconScale = Vector3.one; 
    [SerializeField] private float growTime = 0.25f;
    [SerializeField] private float shrinkTime = 0.25f;

    [Header("References")]
    [SerializeField] private SpriteRenderer icon;

    [Header("Tweening")]
    [SerializeField] private Ease growEase;
    [SerializeField] private Ease shrinkEase;

    [Header("Sprites")]
    [SerializeField] private Sprite sprRescueShip;

    /// <summary>
    /// True from a show call until Disappear. Disappear uses it to choose between an animated
    /// shrink and an instant hide.
    /// </summary>
    private bool bubbleOn = false;

    private Transform trans;
    private Transform iconTrans;

    #endregion

    #region Main

    private void Awake()
    {
        trans = this.transform;
        iconTrans = icon.transform;
    }

    void Update()
    {
    }

    public bool GetBubbleOn()
    {
        return bubbleOn;
    }

    public void SailorShowBiomeIcon(BiomeType _biomeType, float _stayTime, bool _showShip)
    {
        bubbleOn = true;

        // Stopping coroutines here keeps a timer from an earlier call from swapping or hiding this
        // new bubble.
        StopAllCoroutines();
        trans.DOKill();
        // Starting from zero scale makes every show replay the full grow, even if the bubble was
        // already visible.
        trans.localScale = Vector3.zero;
        // Resets the icon scale, which the rescue-ship swap changes.
        iconTrans.localScale = iconScale;
        trans.DOScale(fullScale, growTime).SetEase(growEase);
        icon.sprite = GameManager.Instance.GetBiomeFromType(_biomeType).BiomeIcon;

        if (_showShip)
        {
            StartCoroutine(SailorShowRescueShip(_stayTime));
        }
        else
        {
            StartCoroutine(TimeToDisappear(_stayTime));
        }
    }

    public void BarrelShowNPCIcon(NPCType _npcType, float _stayTime, bool _showShip)
    {
        bubbleOn = true;

        StopAllCoroutines();
        trans.DOKill();
        trans.localScale = Vector3.zero;
        iconTrans.localScale = iconScale;
        trans.DOScale(fullScale, growTime).SetEase(growEase);
        icon.sprite = ContentManager.Instance.GetNPC(_npcType).Icon;

        if (_showShip)
        {
            StartCoroutine(SailorShowRescueShip(_stayTime));
        }
        else
        {
            StartCoroutine(TimeToDisappear(_stayTime));
        }
    }

    public void ShowBiomeIcon(BiomeType _biomeType)
    {
        bubbleOn = true;

        StopAllCoroutines();
        trans.DOKill();
        trans.localScale = Vector3.zero;
        iconTrans.localScale = iconScale;
        trans.DOScale(fullScale, growTime).SetEase(growEase);
        icon.sprite = GameManager.Instance.GetBiomeFromType(_biomeType).BiomeIcon;
    }

    private IEnumerator SailorShowRescueShip(float _stayTime)
    {
        // The first stage keeps the biome or NPC icon for three quarters of _stayTime, then the
        // ship icon pops in from zero scale.
        yield return CoolFunctions.GetWait(_stayTime * 0.75f);

        iconTrans.DOKill();
        iconTrans.localScale = Vector3.zero;
        iconTrans.DOScale(iconScale, growTime).SetEase(growEase);
        icon.sprite = sprRescueShip;

        // The hide timer gets half of _stayTime. With _stayTime 4, the ship appears after a wait
        // of 3 and the shrink starts after another 2, for 5 in total.
        StartCoroutine(TimeToDisappear(_stayTime * 0.5f));
    }

    private IEnumerator TimeToDisappear(float _stayTime)
    {
        yield return CoolFunctions.GetWait(_stayTime);
        Disappear();
    }

    public void Disappear()
    {
        // When the bubble is already off, the scale is snapped to zero instead of tweened, so a
        // repeated call just leaves it at zero.
        if (bubbleOn)
        {
            trans.DOKill();
            trans.DOScale(Vector3.zero, shrinkTime).SetEase(shrinkEase);
        }
        else
        {
            trans.DOKill();
            trans.localScale = Vector3.zero;
        }

        bubbleOn = false;
    }
    #endregion
}
