/*
 * Animates a mercenary from a content object whose sprite depends on the state and an on-ground
 * flag. The object also supplies an extra sprite drawn on a second renderer. Each state has its
 * own speed, with talking at its own rate. Footsteps play only while running or swimming. The
 * footstep surface comes from the state, not from the stored flag.
 */
using UnityEngine;

public class MercenaryAnimatorController : EntityAnimatorController
{
    [Header("References")]
    [SerializeField] private MercenaryContentObject mercenaryContentObject = default;
    [SerializeField] private SpriteRenderer extraSR = default;

    [ReadOnly]
    [SerializeField] private MercenaryState aniState = default;
    /// <summary>
    /// Used only to pick the sprite; GetOnGround ignores it.
    /// </summary>
    [ReadOnly]
    [SerializeField] private bool onGround = default;

    private const float ANI_TALK_SPEED = 8f;

    protected override void AnimationLogic()
    {
        if (mercenaryContentObject != null)
        {
            // Waits for SetMercenaryContent before any base animation work.
            base.AnimationLogic();
        }
    }

    protected override void SpriteLogic()
    {
        sr.sprite = mercenaryContentObject.GetSprite(aniState, onGround, currentFrame);
        maxFrame = mercenaryContentObject.GetSpriteLength(aniState);
        // The extra sprite takes no state or frame, so it is refreshed every update with the same
        // lookup.
        extraSR.sprite = mercenaryContentObject.GetExtraSprite();
    }

    protected override float GetAniSpeed()
    {
        // Idle plays at 8, Swim at 4, Talk at 8, and Run or any other state at 10.
        switch (aniState)
        {
            case MercenaryState.Idle:
                return aniIdleSpeed;
            case MercenaryState.Swim:
                return aniSwimSpeed;
            case MercenaryState.Talk:
                return ANI_TALK_SPEED;
            default:
                return aniRunSpeed;
        }
    }

    protected override void FootstepLogic()
    {
        // Idle and Talk make no footstep sounds.
        if (aniState == MercenaryState.Run || aniState == MercenaryState.Swim)
        {
            base.FootstepLogic();
        }
    }

    protected override bool GetOnGround()
    {
        // Swim is the only water state here, whatever onGround holds.
        if (aniState == MercenaryState.Swim)
        {
            return false;
        }
        return true;
    }

    public void SetAniState(MercenaryState _aniState, bool _onGround)
    {
        if (_aniState != aniState)
        {
            // A change of onGround alone does not restart the frame.
            ResetFrame();
        }
        aniState = _aniState;
        onGround = _onGround;
    }

    public void SetMercenaryContent(MercenaryContentObject _mercenaryContentObject)
    {
        mercenaryContentObject = _mercenaryContentObject;
    }
}
