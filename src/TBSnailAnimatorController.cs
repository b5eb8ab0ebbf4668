/*
 * Animates a snail enemy from a sprite content object keyed by TBSnailState. The foam overlay
 * mirrors the snail's flip and is visible only in Swim. The playback speed is not overridden here.
 */
using UnityEngine;

public class TBSnailAnimatorController : GeneralAnimatorController
{
    [Header("References")]
    [SerializeField] private TBSnailSpriteContentObject snailSpriteContent = default;
    [SerializeField] protected SpriteRenderer foamSR = default;
    [ReadOnly]
    [SerializeField] protected TBSnailState aniState = default;

    protected override void SpriteLogic()
    {
        sr.sprite = snailSpriteContent.GetSprite(aniState, currentFrame);
        // Foam is indexed by the snail's current frame alone, whatever the state.
        foamSR.sprite = snailSpriteContent.GetFoamSprite(currentFrame);
        maxFrame = snailSpriteContent.GetSpriteLength(aniState);
        foamSR.flipX = sr.flipX;
        foamSR.enabled = aniState == TBSnailState.Swim;
    }

    public void SetAniState(TBSnailState _aniState)
    {
        if (_aniState != aniState)
        {
            ResetFrame();
        }
        aniState = _aniState;
    }
}
