/*
 * Animates a soda shark enemy, including a foam overlay that follows the same state and frame. The
 * animator sets a per-state speed. At the end of the Emerge sequence it moves itself to Charge and
 * notifies the enemy controller. That call closes the loop between the animation finishing and the
 * enemy's behaviour.
 */
using UnityEngine;

public class SodaSharkAnimatorController : GeneralAnimatorController
{
    [Header("References")]
    [SerializeField] private SodaSharkEnemyController sodaSharkEnemyRef = default;
    [SerializeField] private SodaSharkSpriteContentObject sodaSharkSpriteContent = default;
    [SerializeField] protected SpriteRenderer foamSR = default;

    [ReadOnly]
    [SerializeField] protected SodaSharkState aniState = default;

    protected const float IDLE_SPEED = 6f;
    protected const float CHOMP_SPEED = 8f;
    protected const float EMERGE_SPEED = 8f;

    protected override void Update()
    {
        base.Update();
    }

    public void SetAniState(SodaSharkState _aniState)
    {
        if (_aniState != aniState)
        {
            ResetFrame();
        }
        aniState = _aniState;
    }

    protected override void SpriteLogic()
    {
        sr.sprite = sodaSharkSpriteContent.GetSprite(aniState, currentFrame);
        // Foam gets a sprite every update but its visibility is never toggled here.
        foamSR.sprite = sodaSharkSpriteContent.GetFoamSprite(aniState, currentFrame);
        maxFrame = sodaSharkSpriteContent.GetSpriteLength(aniState);
    }

    /// <summary>
    /// Overridden empty, so this shark fires no per-frame events.
    /// </summary>
    protected override void AnimationLogicActions(int _prevFrame)
    {

    }

    protected override float GetAniSpeed()
    {
        // Dash plays at 8 and Emerge at 8; every other state plays at 6.
        if(aniState == SodaSharkState.Dash)
        {
            return CHOMP_SPEED;
        }
        if (aniState == SodaSharkState.Emerge)
        {
            return EMERGE_SPEED;
        }
        return IDLE_SPEED;
    }

    protected override void EndOfAnimationActions()
    {
        // Emerge is the only sequence with an end action; others simply reach their end without a
        // state change here.
        if(aniState == SodaSharkState.Emerge)
        {
            // The animator switches to Charge before notifying the enemy, so the controller's
            // handler runs with the animation already in Charge.
            SetAniState(SodaSharkState.Charge);
            sodaSharkEnemyRef.CallAniEmergeToCharge();
        }
    }
}
