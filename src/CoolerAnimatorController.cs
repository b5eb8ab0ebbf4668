/*
 * Animates the cooler boss from a CoolerState at a fixed speed and keeps the boss controller's
 * state in step with the animator. When Open finishes it moves on to OpenIdle, and when Close
 * finishes it returns to Idle. Both changes go through FullSetAniState, which updates the boss
 * controller first and the animator second.
 */
using UnityEngine;

public class CoolerAnimatorController : GeneralAnimatorController
{
    protected const float IDLE_SPEED = 6f;

    [Header("References")]
    [ReadOnly]
    [SerializeField] protected CoolerState aniState;
    [SerializeField] private CoolerBossController coolerEnemyRef;
    [SerializeField] private CoolerSpriteContentObject coolerSpriteContent;

    // -------------------------------------------

    protected override void Update()
    {
        base.Update();
    }

    // ------------------ SETTING STATES -------------
    public void SetAniState(CoolerState _aniState)
    {
        if (_aniState != aniState) ResetFrame();

        aniState = _aniState;
    }

    protected override void SpriteLogic()
    {
        maxFrame = coolerSpriteContent.GetSpriteLength(aniState);
        sr.sprite = coolerSpriteContent.GetSprite(aniState, currentFrame);
    }

    protected override void AnimationLogicActions(int _prevFrame)
    {
    }

    protected override float GetAniSpeed()
    {
        return IDLE_SPEED;
    }

    /// <summary>
    /// States other than Open and Close, such as OpenIdle and Idle, get no follow-up state here
    /// when their animation ends.
    /// </summary>
    protected override void EndOfAnimationActions()
    {
        // calls two functions at one, changes from open to openidle
        if(aniState == CoolerState.Open)
        {
            FullSetAniState(CoolerState.OpenIdle);
        }
        // calls two functions at one, changes from close to underwater idle
        else if(aniState == CoolerState.Close)
        {
            FullSetAniState(CoolerState.Idle);
        }
    }

    // ---------- synces animation and cooler sprites with eachother ----------

    public void FullSetAniState(CoolerState _aniState)
    {
        // The boss controller is told first; SetAniState then resets the frame only if the new
        // state differs from the animator's own.
        coolerEnemyRef.SetCoolerState(_aniState);
        SetAniState(_aniState);
    }
}
