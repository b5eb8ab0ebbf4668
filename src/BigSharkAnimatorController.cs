/*
 * Drives the big shark's body and foam sprites from a SharkState and a frame index, overriding the
 * base animator's hooks for sprite choice, playback speed and end-of-animation handling. Emerge
 * plays at 10, Chomp at 8 and every other state at 6. When Emerge finishes, the animator switches
 * itself to Chomp and then tells the enemy controller.
 */
using UnityEngine;

public class BigSharkAnimatorController : GeneralAnimatorController
{
    protected const float IDLE_SPEED = 6f;
    protected const float CHOMP_SPEED = 8f;
    protected const float EMERGE_SPEED = 10f;

    [Header("References")]
    [SerializeField] private BigSharkEnemyController bigSharkEnemyRef;
    [SerializeField] private BigSharkSpriteContentObject bigSharkSpriteContent;
    [SerializeField] protected SpriteRenderer foamSR;

    [ReadOnly]
    [SerializeField] protected SharkState aniState;

    protected override void Update()
    {
        base.Update();
    }

    // ------------------ SETTING STATES -------------
    public void SetAniState(SharkState _aniState)
    {
        // Resetting only on a real change lets callers set the same state repeatedly without the
        // loop jumping back to its first frame.
        if (_aniState != aniState) ResetFrame();

        aniState = _aniState;
    }

    protected override void SpriteLogic()
    {
        sr.sprite = bigSharkSpriteContent.GetSprite(aniState, currentFrame);
        foamSR.sprite = bigSharkSpriteContent.GetFoamSprite(aniState, currentFrame);
        maxFrame = bigSharkSpriteContent.GetSpriteLength(aniState);
    }

    protected override void AnimationLogicActions(int _prevFrame)
    {
    }

    protected override float GetAniSpeed()
    {
        if(aniState == SharkState.Chomp)
        {
            return CHOMP_SPEED;
        }
        else if(aniState == SharkState.Emerge)
        {
            return EMERGE_SPEED;
        }

        return IDLE_SPEED;
    }

    protected override void EndOfAnimationActions()
    {
        if(aniState == SharkState.Emerge)
        {
            // The state is set before the enemy is told, so if the callback sets Chomp again,
            // SetAniState sees no change and the frame is not reset twice.
            SetAniState(SharkState.Chomp);
            bigSharkEnemyRef.CallAniEmergeToChomp();
        }
    }
}
