/*
 * Shared base for trinket screens that owns the info popup box and the list of pooled trinket
 * icons. SetHighlightedTrinketInfo handles two cases: a new trinket type fills the popup's texts
 * and grows it with a scale tween, and BLANK shrinks it. Either way, the method then records the
 * type, so later calls and GetHighlightedTrinketInfo see it. ResetTrinketHudDisplay returns every
 * icon to the pool and closes the popup; subclasses extend both methods.
 */
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;

public class TrinketScreenBase : MonoBehaviour
{
    [SerializeField] protected RectTransform highlightedTrinketBox = null;
    [SerializeField] protected TMP_Text highlightedTrinketTitleText = null;
    [SerializeField] protected TMP_Text highlightedTrinketInfoText = null;
    [SerializeField] protected Image highlightedTrinketInfoImage = null;
    [Header("Base Trinket Screen")]
    [SerializeField] protected TrinketType highlightedTrinketInfo = TrinketType.BLANK;
    [SerializeField] protected float highlightTrinketTime = 0.5f;
    [SerializeField] protected float unhighlightTrinketTime = 0.5f;

    [Header("Tweens")]
    [SerializeField] protected Ease highlightTrinketEase;
    [SerializeField] protected Ease unhighlightTrinketEase;

    /* ========================= VARIABLES ========================= */

    protected List<TrinketObtainedDisplayController> trinketsObtainedDisplays = new List<TrinketObtainedDisplayController>();

    /* ========================= SIMPLE METHODS ========================= */

    public TrinketType GetHighlightedTrinketInfo()
    {
        return highlightedTrinketInfo;
    }

    public virtual void SetHighlightedTrinketInfo(TrinketType _trinketType, Vector2 _pos, TrinketHighlightPointType _squadPointType)
    {
        // BLANK closes the popup only when something was open, so repeated clears do not replay
        // the shrink tween.
        if (_trinketType == TrinketType.BLANK)
        {
            if (highlightedTrinketInfo != TrinketType.BLANK)
            {
                //close current trinket pop up
                highlightedTrinketBox.DOKill();
                // DOKill stops any running tween, and the scale snaps to one, so every close runs
                // the full shrink from 1 to 0.
                highlightedTrinketBox.localScale = Vector3.one;
                // SetUpdate(true) makes the tween ignore Time.timeScale, so it still plays while
                // the game is paused.
                highlightedTrinketBox.DOScale(0f, unhighlightTrinketTime).SetEase(unhighlightTrinketEase).SetUpdate(true);
            }
        }
        else
        {
            // Reselecting the type already shown does nothing, which keeps the popup from
            // restarting its grow tween on every hover.
            if (highlightedTrinketInfo != _trinketType)
            {
                TrinketContentObject _trinketContent = Singleton<ContentManager>.Instance.GetTrinketOfType(_trinketType);

                //set highlighted displayed information
                highlightedTrinketTitleText.text = _trinketContent.GetName();
                highlightedTrinketInfoText.text = _trinketContent.GetTrinketInfo();

                // The image is optional; screens without one still get the title and info text.
                if (highlightedTrinketInfoImage != null)
                {
                    highlightedTrinketInfoImage.sprite = _trinketContent.GetIcon(ContentIconType.Default);
                }

                //open trinket pop up
                highlightedTrinketBox.DOKill();
                highlightedTrinketBox.localScale = Vector3.zero;
                highlightedTrinketBox.DOScale(1f, highlightTrinketTime).SetEase(highlightTrinketEase).SetUpdate(true);
            }
        }

        highlightedTrinketInfo = _trinketType;
    }

    /* ========================= REFRESH METHODS ========================= */

    protected virtual void ResetTrinketHudDisplay()
    {
        for (int i = 0; i < trinketsObtainedDisplays.Count; i++)
        {
            if (trinketsObtainedDisplays[i] != null)
            {
                trinketsObtainedDisplays[i].Unspawn();
            }
        }

        trinketsObtainedDisplays = new List<TrinketObtainedDisplayController>();
        // Closing the popup after the unspawn leaves the screen with no icons and no highlighted
        // trinket.
        SetHighlightedTrinketInfo(TrinketType.BLANK, Vector2.zero, TrinketHighlightPointType.NotSquad);
    }
}
