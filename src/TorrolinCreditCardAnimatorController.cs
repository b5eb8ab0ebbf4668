/*
 * Plays a one-shot card animation: setup shows the first sprite and starts ShowAndHide(0.75f), and
 * a particle burst fires once when playback first enters frame 3.
 */
using UnityEngine;
using DG.Tweening;

public class TorrolinCreditCardAnimatorController : SingleAnimatorController
{
    private const int BURST_FRAME = 3;

    [Header("Torrolin Credit Card Wowie")]
    [SerializeField]
    private ParticleSystem partiBurst;

    public void TorrolinSetup()
    {
        ResetFrame();
        sr.sprite = sprites[0];
        StartCoroutine(ShowAndHide(0.75f));
    }

    // When An Animation Frame Gets Played
    protected override void AnimationLogicActions(int _prevFrame)
    {
        // Play Burst
        if (currentFrame == BURST_FRAME && _prevFrame != currentFrame)
        {
            partiBurst.Play();
        }
    }
}
