/*
 * Sign that pops up a localized speech bubble while an owned player is near. The text is
 * translated from signTerm at start. Entering range grows the bubble from zero to fullScale, and
 * leaving shrinks it back to zero. Each tween first kills any scale tween still running, so quick
 * in-and-out movement never leaves two tweens fighting.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class SignController : InteractableBase
{
    [Header("References")]
    [SerializeField] string signTerm = "";
    [SerializeField] Transform dialogueBubbleTrans = null;
    [SerializeField] TMP_Text dialogueText = null;

    [SerializeField] Vector2 fullScale = Vector2.one;

    [SerializeField] float growTime = 0.25f;
    [SerializeField] float shrinkTime = 0.25f;

    [Header("Tweening")]
    [SerializeField] Ease growEase = Ease.InOutQuad;
    [SerializeField] Ease shrinkEase = Ease.InOutQuad;

    void Start()
    {
        dialogueText.text = I2.Loc.LocalizationManager.GetTermTranslation(signTerm);
    }

    /// <summary>
    /// Left empty without calling the base, so the outline tint never runs for signs.
    /// </summary>
    protected override void Update()
    {
    }

    public override void PlayerInsideRangeAction(PlayerBase _playerBase)
    {
        base.PlayerInsideRangeAction(_playerBase);

        if (playerInRange)
        {
            ShowMessage();
        }
    }

    public override void PlayerOutsideRangeAction(PlayerBase _playerBase)
    {
        base.PlayerOutsideRangeAction(_playerBase);

        if (!playerInRange)
        {
            HideMessage();
        }
    }

    void ShowMessage()
    {
        dialogueBubbleTrans.DOKill(false); // Scale
        dialogueBubbleTrans.localScale = Vector3.zero;
        dialogueBubbleTrans.DOScale(fullScale, growTime).SetEase(growEase);
    }

    void HideMessage()
    {
        dialogueBubbleTrans.DOKill(false); // Scale
        // Hiding snaps to full scale first, so the shrink starts from fullScale even if the grow
        // was cut short.
        dialogueBubbleTrans.localScale = Vector3.one * fullScale;
        dialogueBubbleTrans.DOScale(Vector3.zero, shrinkTime).SetEase(shrinkEase);
    }
}
