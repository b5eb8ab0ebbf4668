/*
 * Animates a worm enemy from a sprite content object keyed by TBWormState. The foam renderer
 * copies the worm's flip and shows only while swimming. The speed is left to the inherited
 * animator.
 */
using UnityEngine;

public class TBWormAnimatorController : GeneralAnimatorController
{
    [Header("References")]
    [SerializeField] private TBWormSpriteContentObject wormSpriteContent = default;
    [SerializeField] protected SpriteRenderer foamSR = default;
    [ReadOnly]
    [SerializeField] protected TBWormState aniState = default;

    protected override void SpriteLogic()
    {
        sr.sprite = wormSpriteContent.GetSprite(aniState, currentFrame);
        foamSR.sprite = wormSpriteContent.GetFoamSprite(currentFrame);
        maxFrame = wormSpriteContent.GetSpriteLength(aniState);
        // Mirrors the worm's facing so the foam lines up after turning.
        foamSR.flipX = sr.flipX;
        foamSR.enabled = aniState == TBWormState.Swim;
    }

    public void SetAniState(TBWormState _aniState)
    {
        if (_aniState != aniState)
        {
            ResetFrame();
        }
        aniState = _aniState;
    }
}
