/*
 * Animates the tutorial dummy from a DummyEnemyState, playing Spawn at 12 and every other state at
 * the base class's default speed. When Spawn finishes, it asks the dummy controller to switch to
 * Idle. It does not change its own aniState in that step.
 */
using UnityEngine;

public class DummyAnimatorController : GeneralAnimatorController
{
    protected const float SPAWN_SPEED = 12f;

    //-----
    [Header("References")]
    [SerializeField] private TutorialDummyEnemyController dummyEnemyRef;
    [SerializeField] private DummySpriteContentObject dummySpriteContent;

    [ReadOnly]
    [SerializeField] protected DummyEnemyState aniState = DummyEnemyState.Idle;

    // -------------------------------------------

    protected override void Update()
    {
        base.Update();
    }

    // ------------------ SETTING STATES -------------
    public void SetAniState(DummyEnemyState _aniState)
    {
        if (_aniState != aniState) ResetFrame();

        aniState = _aniState;
    }

    protected override void SpriteLogic()
    {
        sr.sprite = dummySpriteContent.GetSprite(aniState, currentFrame);
        maxFrame = dummySpriteContent.GetSpriteLength(aniState);
    }

    protected override float GetAniSpeed()
    {
        return aniState == DummyEnemyState.Spawn ? SPAWN_SPEED : ANI_DEFAULT_SPEED;
    }

    protected override void EndOfAnimationActions()
    {
        // set animation
        if(aniState == DummyEnemyState.Spawn)
        {
            dummyEnemyRef.SetDummyState(DummyEnemyState.Idle);
        }
    }

}
