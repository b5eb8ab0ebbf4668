/*
 * Picks the bluejay's sprite and frame count from a BluejayState and the current frame, restarting
 * the frame count whenever the state changes. Both speed constants are 8, so every state plays at
 * the same rate.
 */
using UnityEngine;

public class BluejayAnimatorController : GeneralAnimatorController
{
    protected const float IDLE_SPEED = 8f;
    protected const float SHOOT_SPEED = 8f;

    [Header("References")]
    [SerializeField] private BluejaySpriteContentObject bluejaySpriteContent;

    [ReadOnly]
    [SerializeField] protected BluejayState aniState;

    // -------------------------------------------

    protected override void Update()
    {
        base.Update();
    }

    // ------------------ SETTING STATES -------------
    public void SetAniState(BluejayState _aniState)
    {
        if (_aniState != aniState) ResetFrame();

        aniState = _aniState;
    }

    protected override void SpriteLogic()
    {
        sr.sprite = bluejaySpriteContent.GetSprite(aniState, currentFrame);
        // maxFrame follows the state, so each state loops over its own number of sprites.
        maxFrame = bluejaySpriteContent.GetSpriteLength(aniState);
    }

    protected override float GetAniSpeed()
    {
        // Every state other than FullAmmo uses the shoot speed.
        return BluejayState.FullAmmo == aniState ? IDLE_SPEED : SHOOT_SPEED;
    }
}
