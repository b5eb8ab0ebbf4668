/*
 * Animates a sheep enemy from a sprite content object keyed by TBSheepState, starting in Swim.
 * Each update mirrors the sheep's horizontal flip onto the foam renderer. The foam is shown only
 * while swimming. Every state plays at 6, and no frame triggers an action.
 */
using UnityEngine;

public class TBSheepAnimatorController : GeneralAnimatorController
{
    [Header("References")]
    [SerializeField] private TBSheepSpriteContentObject sheepSpriteContent = default;
    [SerializeField] protected SpriteRenderer foamSR = default;
    [ReadOnly]
    [SerializeField] protected TBSheepState aniState = TBSheepState.Swim;

    protected const float IDLE_SPEED = 6f;
    protected const float ATTACK_SPEED = 8f;

    protected override void Update()
    {
        base.Update();
    }

    public void SetAniState(TBSheepState _aniState)
    {
        if (_aniState != aniState)
        {
            ResetFrame();
        }
        aniState = _aniState;
    }

    protected override void SpriteLogic()
    {
        sr.sprite = sheepSpriteContent.GetSprite(aniState, currentFrame);
        foamSR.sprite = sheepSpriteContent.GetFoamSprite(currentFrame);
        maxFrame = sheepSpriteContent.GetSpriteLength(aniState);
        // Copying flipX each update keeps the foam facing the same way as the sheep after any
        // turn.
        foamSR.flipX = sr.flipX;
        // Recomputed each update, so foam disappears as soon as the state leaves Swim.
        foamSR.enabled = aniState == TBSheepState.Swim;
    }

    protected override void AnimationLogicActions(int _prevFrame)
    {

    }

    protected override float GetAniSpeed()
    {
        return IDLE_SPEED;
    }
}
