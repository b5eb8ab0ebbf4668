/*
 * Animates a soda fish from a sprite content object keyed by SodaFishState at a fixed speed of 6.
 * A second renderer carries a soda burst sprite for the same state and frame. That renderer is
 * visible only during SodaJump. It has no footstep or audio logic.
 */
using UnityEngine;

public class SodaFishAnimatorController : GeneralAnimatorController
{
    [Header("References")]
    [SerializeField] private SodaFishSpriteContentObject sodaFishSpriteContent = default;
    [SerializeField] protected SpriteRenderer sodaBurstSR = default;

    [ReadOnly]
    [SerializeField] protected SodaFishState aniState = default;

    protected const float SODA_FISH_SPEED = 6f;

    protected override void Update()
    {
        base.Update();
    }

    public void SetAniState(SodaFishState _aniState)
    {
        if (_aniState != aniState)
        {
            ResetFrame();
        }
        aniState = _aniState;
    }

    protected override void SpriteLogic()
    {
        sr.sprite = sodaFishSpriteContent.GetSprite(aniState, currentFrame);
        // The burst sprite is looked up every update, even when the renderer is about to be
        // hidden.
        sodaBurstSR.sprite = sodaFishSpriteContent.GetSodaBurstSprite(aniState, currentFrame);
        maxFrame = sodaFishSpriteContent.GetSpriteLength(aniState);
        // Each update recomputes visibility, so leaving SodaJump hides the burst on the next
        // update.
        sodaBurstSR.enabled = aniState == SodaFishState.SodaJump;
    }

    protected override float GetAniSpeed()
    {
        return SODA_FISH_SPEED;
    }
}
