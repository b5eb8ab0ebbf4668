/*
 * Shows an emote sprite over its object: Activate swaps in the sprite, restarts the emote's
 * spatial sound, and runs a coroutine that tweens the scale up to scaleMax, holds it, then tweens
 * it back to zero. A null emote content does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class EmoteController : MonoBehaviour
{
    [Header("Tweens")]
    [SerializeField] private float scaleMax = 1.0f;
    [SerializeField] private float stayTime = 0.25f;
    [SerializeField] private float growTime = 0.25f;
    [SerializeField] private float shrinkTime = 0.2f;
    [SerializeField] private DG.Tweening.Ease growEase = DG.Tweening.Ease.Unset;
    [SerializeField] private DG.Tweening.Ease shrinkEase = DG.Tweening.Ease.Unset;


    private SpriteRenderer sr = null;               //Sprite Renderer for emote
    private Transform trans = null;                 //trans of emote
    private Coroutine emoteAppearCoroutine = null;  //Emote appear coroutine

    /// <summary>
    /// Get necessary equipment
    /// </summary>
    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        trans = transform;
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Activate the emote
    /// </summary>
    /// <param name="_emoteContent"></param>
    public void Activate(EmoteContentObject _emoteContent)
    {
        if(_emoteContent != null)
        {
            sr.sprite = _emoteContent.EmoteSprite;
            
            _emoteContent.EmoteSound.StopInstance();
            _emoteContent.EmoteSound.PlaySpacialInstance(trans, false);

            // Killing running tweens and zeroing the scale makes a repeated emote always grow from
            // nothing, not from wherever an earlier tween left it.
            trans.DOKill();
            trans.localScale = Vector3.zero;

            // Only one grow/shrink sequence runs at a time; otherwise the old coroutine's pending
            // shrink could start in the middle of the new emote.
            if(emoteAppearCoroutine != null)
            {
                StopCoroutine(emoteAppearCoroutine);
            }
            emoteAppearCoroutine = StartCoroutine(GrowShrink());
        }
    }

    IEnumerator GrowShrink()
    {
        //Grow and shrink for emote
        trans.DOScale(scaleMax, growTime).SetEase(growEase);
        // The shrink waits for the grow plus the hold; with the defaults 0.25 + 0.25 it starts at
        // 0.5 s and ends at 0.7 s.
        yield return CoolFunctions.GetWait(growTime + stayTime);
        trans.DOScale(0.0f, shrinkTime).SetEase(shrinkEase);
    }
}
