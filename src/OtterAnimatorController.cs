/*
 * Animates the otter boss's body, foam and warning marker from an OtterState, starting Underwater.
 * Warning hides body and foam, shows fixed warning sprites at speed 5 and has the boss controller
 * colour them full on reaching frame 1 and thirty when the loop ends. Emerge and Submerge play at
 * 12. When they end, they move on to Idle and Underwater through FullSetAniState, which updates
 * the boss controller before the animator.
 */
using UnityEngine;

public class OtterAnimatorController : GeneralAnimatorController
{
    protected const int WARNING_FLASH_FRAME = 1;
    protected const float WARNING_FLASH_SPEED = 5f;
    protected const float IDLE_SPEED = 6f;
    protected const float WATER_TRANSITION_SPEED = 12f;

    [SerializeField] private OtterBossController otterEnemyRef;
    [SerializeField] private OtterSpriteContentObject otterSpriteContent;

    [Header("Sprite Renderers")]
    [SerializeField] protected SpriteRenderer foamSR;
    [SerializeField] protected SpriteRenderer warningSR;
    [SerializeField] protected SpriteRenderer warningOutlineSR;

    [Header("References")]
    [ReadOnly]
    [SerializeField] protected OtterState aniState = OtterState.Underwater;

    // -------------------------------------------

    protected override void Update()
    {
        base.Update();
    }

    // ------------------ SETTING STATES -------------

    public void SetAniState(OtterState _aniState)
    {
        if (_aniState != aniState) ResetFrame();

        aniState = _aniState;
    }

    public void DisableMainSprites()
    {
        sr.enabled = false;
        // SpriteLogic re-enables both renderers outside Warning, so they stay hidden only until
        // its next call.
        foamSR.enabled = false;
    }

    protected override void SpriteLogic()
    {
        maxFrame = otterSpriteContent.GetSpriteLength(aniState);

        if (aniState == OtterState.Warning)
        {
            warningSR.enabled = true;
            warningOutlineSR.enabled = true;
            foamSR.enabled = false;
            sr.enabled = false;

            warningSR.sprite = otterSpriteContent.GetWarningSprite(false);
            warningOutlineSR.sprite = otterSpriteContent.GetWarningSprite(true);
        }
        else
        {
            warningSR.enabled = false;
            warningOutlineSR.enabled = false;
            foamSR.enabled = true;
            sr.enabled = true;

            sr.sprite = otterSpriteContent.GetSprite(aniState, currentFrame);
            foamSR.sprite = otterSpriteContent.GetFoamSprite(aniState, currentFrame);
        }


    }

    protected override void AnimationLogicActions(int _prevFrame)
    {
        // warning frame change
        if (aniState == OtterState.Warning && currentFrame == WARNING_FLASH_FRAME && _prevFrame != currentFrame)
        {
            otterEnemyRef.CallWarningFlashColor(WarningColorFillType.Full, warningSR, warningOutlineSR);
        }
    }

    protected override float GetAniSpeed()
    {
        if(aniState == OtterState.Warning)
        {
            return WARNING_FLASH_SPEED;
        }
        else if(aniState == OtterState.Submerge || aniState == OtterState.Emerge)
        {
            return WATER_TRANSITION_SPEED;
        }
        else
        {
            return IDLE_SPEED;
        }
    }

    protected override void EndOfAnimationActions()
    {
        // warning flash sprite change timer
        if (aniState == OtterState.Warning)
        {
            otterEnemyRef.CallWarningFlashColor(WarningColorFillType.Thirty, warningSR, warningOutlineSR);
        }
        // new animation cases for after animation completes
        else if(aniState == OtterState.Emerge)
        {
            FullSetAniState(OtterState.Idle);
        }
        else if(aniState == OtterState.Submerge)
        {
            FullSetAniState(OtterState.Underwater);
        }
    }

    // ---------- synces animation and otter sprites with eachother ----------
    
    public void FullSetAniState(OtterState _aniState)
    {
        // The boss controller is updated first, then the animator; SetAniState resets the frame
        // only if the state differs.
        otterEnemyRef.SetOtterState(_aniState);
        SetAniState(_aniState);
    }
}
