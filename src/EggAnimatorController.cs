/*
 * Animates an egg creature from a content object, where the sprite depends on both the animal
 * state and a separate ground state. Each state has its own playback speed. Footstep sounds play
 * only while the creature runs or swims, and swimming selects the water footstep. Only a change of
 * animal state restarts the sequence; a change of ground state alone just swaps the sprite set.
 */
using UnityEngine;

public class EggAnimatorController : EntityAnimatorController
{
    [Header("References")]
    [SerializeField] private EggAnimalContentObject eggContentObject = default;

    [ReadOnly]
    [SerializeField] private EggAnimalState aniState = EggAnimalState.Idle;
    [ReadOnly]
    [SerializeField] private GroundState groundState = GroundState.Water;

    protected override void Awake()
    {
        base.Awake();
        // This overrides the inherited run speed of 10 after base setup.
        aniRunSpeed = 7f;
    }

    protected override void AnimationLogic()
    {
        // Base animation work waits until SetEggContent supplies the content object.
        if (eggContentObject != null)
        {
            base.AnimationLogic();
        }
    }

    protected override void SpriteLogic()
    {
        sr.sprite = eggContentObject.GetSprite(aniState, groundState, currentFrame);
        maxFrame = eggContentObject.GetSpriteLength(aniState);
    }

    protected override float GetAniSpeed()
    {
        // Example speeds: Idle 8, Swim 4, Hatching 6; Run and any other state fall to the run
        // speed of 7.
        switch (aniState)
        {
            case EggAnimalState.Idle:
                return aniIdleSpeed;
            case EggAnimalState.Swim:
                return aniSwimSpeed;
            case EggAnimalState.Hatching:
                return ANI_HATCHING_SPEED;
            default:
                return aniRunSpeed;
        }
    }

    protected override void FootstepLogic()
    {
        // Idle and Hatching stay silent; Swim reaches the water sound because GetOnGround reports
        // false for it.
        if(aniState == EggAnimalState.Run || aniState == EggAnimalState.Swim)
        {
            base.FootstepLogic();
        }
    }

    protected override bool GetOnGround()
    {

        if (aniState == EggAnimalState.Swim)
        {
            return false;
        }
        return true;
    }

    private const float ANI_HATCHING_SPEED = 6f;

    public void SetAniState(EggAnimalState _aniState, GroundState _groundState)
    {
        if (_aniState != aniState)
        {
            // groundState is left out of this test, so switching between ground and water while
            // running keeps the current frame.
            ResetFrame();
        }
        aniState = _aniState;
        groundState = _groundState;
    }

    public void SetEggContent(EggAnimalContentObject _eggContentObject)
    {
        eggContentObject = _eggContentObject;
    }
}
