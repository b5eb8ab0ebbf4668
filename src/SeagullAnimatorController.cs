/*
 * Picks the seagull's sprite and frame count from a SeagullState, restarting the frame count
 * whenever the state changes. Drill gets DRILL_SPEED and every other state IDLE_SPEED. Both are 8,
 * as is GLIDE_SPEED, so all states play at the same rate.
 */
using JetBrains.Annotations;
using UnityEngine;

public class SeagullAnimatorController : GeneralAnimatorController
{
    protected const float IDLE_SPEED = 8f;
    protected const float DRILL_SPEED = 8f;
    protected const float GLIDE_SPEED = 8f;

    [Header("References")]
    [SerializeField] private SeagullSpriteContentObject seagullSpriteContent;
    [ReadOnly]
    [SerializeField] protected SeagullState aniState;

    // -------------------------------------------

    protected override void Update()
    {
        base.Update();
    }

    // ------------------ SETTING STATES -------------
    public void SetAniState(SeagullState _aniState)
    {
        // Resetting only on a real change stops repeated calls with the same state from restarting
        // the loop.
        if(_aniState != aniState) ResetFrame();

        aniState = _aniState;
    }

    protected override void SpriteLogic()
    {
        sr.sprite = seagullSpriteContent.GetSprite(aniState, currentFrame);
        maxFrame = seagullSpriteContent.GetSpriteLength(aniState);
    }

    protected override float GetAniSpeed()
    {
        return aniState == SeagullState.Drill ? DRILL_SPEED : IDLE_SPEED;
    }
}
