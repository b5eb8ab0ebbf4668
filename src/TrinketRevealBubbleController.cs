/*
 * Shows a trinket icon over a backing tinted by rarity, and plays a pop animation that scales the
 * bubble from 1 up to CHOSEN_SCALE, holds it, then eases it back to 1. The transform is cached in
 * Awake, and every setter and the tween use that cached reference.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrinketRevealBubbleController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private SpriteRenderer iconSprite;
    [SerializeField] private SpriteRenderer backingSprite;

    [SerializeField] protected float growTime = 0.25f;
    [SerializeField] protected float shrinkTime = 0.25f;
    [SerializeField] protected float stayTime = 0.25f;

    [Header("Tweens")]
    [SerializeField] protected Ease growEase;
    [SerializeField] protected Ease shrinkEase;

    private const float CHOSEN_SCALE = 1.25f;

    private Transform trans;

    private void Awake()
    {
        trans = transform;
    }

    public void SetIconSprite(Sprite _sprite)
    {
        iconSprite.sprite = _sprite;
    }
    public void SetBackingColor(RarityType _rarity)
    {
        backingSprite.color = Singleton<OptionsManager>.Instance.GetRarityColor(_rarity);
    }

    public Transform GetTransform() { return trans; }

    public void SetLocalScale(Vector3 _scale)
    {
        trans.localScale = _scale;
    }

    public void CallGrowShrinkTween()
    {
        StartCoroutine(GrowShrinkTween());
    }

    private IEnumerator GrowShrinkTween()
    {
        // Stops any running tween on this transform and resets the scale, so a repeated call
        // starts again from 1 instead of growing further.
        trans.DOKill();
        trans.localScale = Vector3.one;

        trans.DOScale(CHOSEN_SCALE, growTime).SetEase(growEase);

        // Passes the grow time plus the hold time (0.25 + 0.25 = 0.5 with the defaults), so the
        // shrink starts only after the grow and the hold.
        yield return CoolFunctions.GetWait(growTime + stayTime);

        trans.DOScale(1, shrinkTime).SetEase(shrinkEase);
    }
}
