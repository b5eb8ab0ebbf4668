/*
 * Plays the frame animation of a rescued barrel, taking sprites and sequence lengths from a
 * content object keyed by BarrelRescueState. Callers assign the content and then set the state. In
 * the Water state the barrel plays at swim speed, counts as off the ground and shows its foam
 * sprite. In any other state it plays at idle speed with the foam hidden. Footstep sounds are
 * switched off.
 */
using UnityEngine;

public class BarrelRescueAnimatorController : EntityAnimatorController
{
    [Header("References")]
    [SerializeField] private BarrelRescueContentObject barrelContentObject = default;

    [ReadOnly]
    [SerializeField] private BarrelRescueState aniState = default;

    [SerializeField] private SpriteRenderer foamSR = default;

    protected override void Awake()
    {
        base.Awake();
        // These run after base.Awake, so they replace the inherited defaults of swim 4 and run 10.
        aniSwimSpeed = 10f;
        aniRunSpeed = 7f;
    }

    protected override void AnimationLogic()
    {
        // Nothing animates until SetBarrelContent supplies the object that SpriteLogic reads
        // sprites from.
        if (barrelContentObject != null)
        {
            base.AnimationLogic();
        }
    }

    protected override void FootstepLogic()
    {

    }

    protected override void SpriteLogic()
    {
        sr.sprite = barrelContentObject.GetSprite(aniState, currentFrame);
        maxFrame = barrelContentObject.GetSpriteLength(aniState);
        // GetOnGround is false only in Water, so foam appears only in that state.
        foamSR.enabled = !GetOnGround();
    }

    protected override float GetAniSpeed()
    {
        if(aniState == BarrelRescueState.Water)
        {
            return aniSwimSpeed;
        }
        return aniIdleSpeed;
    }

    protected override bool GetOnGround()
    {
        if(aniState == BarrelRescueState.Water)
        {
            return false;
        }
        return true;
    }

    public void SetAniState(BarrelRescueState _aniState)
    {
        // Restarting the frame only on a real change lets callers send the same state every update
        // without freezing the animation on its first frame.
        if (_aniState != aniState)
        {
            ResetFrame();
        }
        aniState = _aniState;
    }

    public void SetBarrelContent(BarrelRescueContentObject _barrelRescueContent)
    {
        barrelContentObject = _barrelRescueContent;
    }
}
