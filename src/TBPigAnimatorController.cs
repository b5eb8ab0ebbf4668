/*
 * Animates a pig enemy from a sprite content object keyed by TBPigState, with a foam renderer
 * drawn on top. Dash plays at the attack speed of 8 and every other state at 6. The foam sequence
 * depends only on the current frame, so it uses the frame count of the pig's state. There are no
 * per-frame events.
 */
using UnityEngine;

public class TBPigAnimatorController : GeneralAnimatorController
{
    [Header("References")]
    [SerializeField] private TBPigSpriteContentObject pigSpriteContent = default;
    [SerializeField] protected SpriteRenderer foamSR = default;
    [ReadOnly]
    [SerializeField] protected TBPigState aniState = default;

    protected const float IDLE_SPEED = 6f;
    protected const float ATTACK_SPEED = 8f;

    protected override void Update()
    {
        base.Update();
    }

    public void SetAniState(TBPigState _aniState)
    {
        if (_aniState != aniState)
        {
            ResetFrame();
        }
        aniState = _aniState;
    }

    protected override void SpriteLogic()
    {
        sr.sprite = pigSpriteContent.GetSprite(aniState, currentFrame);
        // Foam takes no state, so its frame index follows whatever sequence the pig is playing.
        foamSR.sprite = pigSpriteContent.GetFoamSprite(currentFrame);
        maxFrame = pigSpriteContent.GetSpriteLength(aniState);
    }

    /// <summary>
    /// Left empty, so no frame of any pig sequence triggers an action.
    /// </summary>
    protected override void AnimationLogicActions(int _prevFrame)
    {

    }

    protected override float GetAniSpeed()
    {
        if(aniState == TBPigState.Dash)
        {
            return ATTACK_SPEED;
        }
        return IDLE_SPEED;
    }
}
