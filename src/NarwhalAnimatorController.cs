/*
 * Animates the narwhal's body, foam and warning marker from a NarwhalState. In Warning it hides
 * body and foam and shows fixed warning sprites at speed 5 instead of 10. The narwhal controller
 * colours both warning renderers with a full fill on reaching frame 1 and a thirty fill when the
 * loop ends. DisableMainSprites hides body and foam, but the next SpriteLogic call outside Warning
 * turns them back on.
 */
using UnityEngine;

public class NarwhalAnimatorController : GeneralAnimatorController
{
    protected const int WARNING_FLASH_FRAME = 1;
    protected const float WARNING_FLASH_SPEED = 5f;
    protected const float IDLE_SPEED = 10f;

    [SerializeField] private NarwhalEnemyController narwhalEnemyRef;
    [SerializeField] private NarwhalSpriteContentObject narwhalSpriteContent;

    [Header("Sprite Renderers")]
    [SerializeField] protected SpriteRenderer foamSR;
    [SerializeField] protected SpriteRenderer warningSR;
    [SerializeField] protected SpriteRenderer warningOutlineSR;

    [Header("References")]
    [ReadOnly]
    [SerializeField] protected NarwhalState aniState = NarwhalState.Idle;

    // -------------------------------------------

    protected override void Update()
    {
        base.Update();
    }

    // ------------------ SETTING STATES -------------
    public void SetAniState(NarwhalState _aniState)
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
        // maxFrame comes from the state's sprite length even in Warning, so it sets the length of
        // each flash cycle while the warning sprites stay the same.
        maxFrame = narwhalSpriteContent.GetSpriteLength(aniState);

        if (aniState == NarwhalState.Warning)
        {
            warningSR.enabled = true;
            warningOutlineSR.enabled = true;
            foamSR.enabled = false;
            sr.enabled = false;

            warningSR.sprite = narwhalSpriteContent.GetWarningSprite(false);
            warningOutlineSR.sprite = narwhalSpriteContent.GetWarningSprite(true);
        }
        else
        {
            warningSR.enabled = false;
            warningOutlineSR.enabled = false;
            foamSR.enabled = true;
            sr.enabled = true;

            sr.sprite = narwhalSpriteContent.GetSprite(aniState, currentFrame);
            foamSR.sprite = narwhalSpriteContent.GetFoamSprite(aniState, currentFrame);
        }


    }

    protected override void AnimationLogicActions(int _prevFrame)
    {
        // warning frame change
        if (aniState == NarwhalState.Warning && currentFrame == WARNING_FLASH_FRAME && _prevFrame != currentFrame)
        {
            narwhalEnemyRef.CallWarningFlashColor(WarningColorFillType.Full, warningSR, warningOutlineSR);
        }
    }

    protected override float GetAniSpeed()
    {
        if(aniState == NarwhalState.Warning)
        {
            return WARNING_FLASH_SPEED;
        }
        else
        {
            return IDLE_SPEED;
        }
    }

    protected override void EndOfAnimationActions()
    {
        // only for warning flash, and should only trigger if this animator is the currently selected animator
        if (aniState == NarwhalState.Warning)
        {
            // The renderers are passed in so the controller colours this animator's own warning
            // sprites.
            narwhalEnemyRef.CallWarningFlashColor(WarningColorFillType.Thirty, warningSR, warningOutlineSR);
        }
    }

}
