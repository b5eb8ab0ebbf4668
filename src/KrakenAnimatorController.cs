/*
 * Animates the small kraken's body, foam, shadow and warning marker from a KrakenState, and calls
 * the kraken controller at set frames. Warning hides body and foam, shows the warning sprites and
 * calls the controller's flash with 0 on reaching frame 1 and with 1 when the loop ends. Shoot
 * fires an ink ball on reaching frame 2. Shoot and Submerge return to Idle when they end through
 * FullSetAniState, which updates the controller before the animator.
 */
using UnityEngine;

public class KrakenAnimatorController : GeneralAnimatorController
{
    protected const int WARNING_FLASH_FRAME = 1;
    protected const float WARNING_FLASH_SPEED = 5f;
    /// <summary>
    /// GetAniSpeed returns only this value for every state, so WARNING_FLASH_SPEED, also 5, is
    /// never read here.
    /// </summary>
    protected const float IDLE_SPEED = 5f;
    private const int SHOOT_FRAME = 2;

    [SerializeField] private SmallKrakenController smallKrakenEnemyRef;
    [SerializeField] private KrakenSpriteContentObject krakenSpriteContent;

    [Header("Sprite Renderers")]
    [SerializeField] protected SpriteRenderer foamSR;
    [SerializeField] protected SpriteRenderer warningSR;
    [SerializeField] protected SpriteRenderer warningOutlineSR;
    [SerializeField] protected SpriteRenderer shadowSR;

    [Header("References")]
    [ReadOnly]
    [SerializeField] protected KrakenState aniState = KrakenState.Idle;

    // -------------------------------------------

    protected override void Update()
    {
        base.Update();
    }

    // ------------------ SETTING STATES -------------
    public void SetAniState(KrakenState _aniState)
    {
        if (_aniState != aniState) ResetFrame();

        aniState = _aniState;
    }

    public void DisableMainSprites()
    {
        sr.enabled = false;
        foamSR.enabled = false;
    }

    protected override void SpriteLogic()
    {
        maxFrame = krakenSpriteContent.GetSpriteLength(aniState);

        // The shadow shows only in Warning and Underwater, whichever branch below runs.
        shadowSR.enabled = aniState == KrakenState.Warning || aniState == KrakenState.Underwater;

        if (aniState == KrakenState.Warning)
        {
            warningSR.enabled = true;
            warningOutlineSR.enabled = true;
            foamSR.enabled = false;
            sr.enabled = false;

            warningSR.sprite = krakenSpriteContent.GetWarningSprite(false);
            warningOutlineSR.sprite = krakenSpriteContent.GetWarningSprite(true);
        }
        else
        {
            warningSR.enabled = false;
            warningOutlineSR.enabled = false;
            foamSR.enabled = true;
            sr.enabled = true;

            sr.sprite = krakenSpriteContent.GetSprite(aniState, currentFrame);
            foamSR.sprite = krakenSpriteContent.GetFoamSprite(aniState, currentFrame);
        }

        
    }

    protected override void AnimationLogicActions(int _prevFrame)
    {
        // warning frame change
        if(aniState == KrakenState.Warning && currentFrame == WARNING_FLASH_FRAME && _prevFrame != currentFrame)
        {
            smallKrakenEnemyRef.KrakenWarningFlashColor(0);
        }
        // shoot ball frame change
        else if(aniState == KrakenState.Shoot)
        {
            // The frame-change check inside CheckShootInkBall fires the ink ball once per entry
            // into frame 2, not on every call while frame 2 is shown.
            CheckShootInkBall(currentFrame, _prevFrame);
        }
    }

    protected override float GetAniSpeed()
    {
        return IDLE_SPEED;
    }

    protected override void EndOfAnimationActions()
    {
        // only for warning flash, and should only trigger if this animator is the currently selected animator
        if(aniState == KrakenState.Warning)
        {
            smallKrakenEnemyRef.KrakenWarningFlashColor(1);
        }
        
        // new animation cases for after animation completes
        if(aniState == KrakenState.Submerge || aniState == KrakenState.Shoot)
        {
            // Example: when a Shoot animation ends, the controller is set to Idle, then
            // SetAniState resets the frame because Idle differs from Shoot.
            FullSetAniState(KrakenState.Idle);
        }
    }

    // ---------- synces animation and kraken sprites with eachother ----------

    public void FullSetAniState(KrakenState _aniState)
    {
        smallKrakenEnemyRef.SetKrakenState(_aniState);
        SetAniState(_aniState);
    }

    protected void CheckShootInkBall(int _currentFrame, int _prevFrame)
    {
        // change animation index value reached, and sets current index value as the animaion index value
        if (_prevFrame != _currentFrame && _currentFrame == SHOOT_FRAME)
        {
            smallKrakenEnemyRef.CallShootBall();
        }
    }

}
