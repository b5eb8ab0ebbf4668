/*
 * Animates one kraken tentacle and turns its frames into attacks. Those attacks include ink balls,
 * triple ink balls, an ink laser and warning flashes. It switches between three ways of drawing: a
 * shadow alone while underwater, a warning sprite over the shadow during Warning, and the body
 * with foam otherwise. When a sequence ends, the animator wraps its own timer and frame and then
 * moves the tentacle on. Attacks, Emerge and Screech go to Idle, Submerge goes underwater and
 * wind-up goes to the slam. FullSetAniState keeps the tentacle controller's state in step with
 * this animator. Activate must be called to tint the shadow and start playback.
 */
using UnityEngine;

public class SuperKrakenTentacleAnimatorController : GeneralAnimatorController
{
    [Header("Kraken Values")]
    [ReadOnly]
    [SerializeField] protected SuperKrakenTentacleState aniState = default;

    [Header("References")]
    [SerializeField] private SuperKrakenTentacleController tentacleRef = default;
    [SerializeField] private SuperKrakenSpriteContentObject krakenSpriteContent = default;
    [SerializeField] protected SpriteRenderer foamSR = default;
    [SerializeField] protected SpriteRenderer shadowSR = default;
    [SerializeField] protected SpriteRenderer warningSR = default;

    /// <summary>
    /// Speeds by state: warning 6, single and triple shoot 8, laser 12, emerge and submerge 8,
    /// anything else 5.
    /// </summary>
    private const float TENTACLE_ANI_DEFAULT_SPEED = 5f;
    private const float TENTACLE_ANI_WARNING_SPEED = 6f;
    private const float TENTACLE_ANI_SHOOT_SPEED = 8f;
    private const float TENTACLE_ANI_LASER_SPEED = 12f;
    private const float TENTACLE_ANI_WATER_TRANSITION_SPEED = 8f;
    /// <summary>
    /// Frame 3 aims a shot and frame 6 fires it; frame 1 of Warning flashes full colour.
    /// </summary>
    private const int TENTACLE_SHOOT_WARNING_FRAME = 3;
    private const int TENTACLE_SHOOT_FRAME = 6;
    private const int WARNING_FLASH_FRAME = 1;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Update()
    {
        base.Update();
    }

    public void Activate()
    {
        // The shadow takes the current shadow colour from MainManager when the tentacle is
        // activated, not on every update.
        shadowSR.color = Singleton<MainManager>.Instance.GetShadowColor();
        SetPlaying(true);
    }

    protected override void SpriteLogic()
    {
        // maxFrame is set before the branch, so the underwater states still get a sequence length.
        maxFrame = krakenSpriteContent.GetTentacleSpriteLength(aniState);

        if (IsTentacleUnderwater())
        {
            warningSR.enabled = false;
            shadowSR.enabled = true;
            foamSR.enabled = false;
            sr.enabled = false;
        }
        else if (aniState == SuperKrakenTentacleState.Warning)
        {
            warningSR.enabled = true;
            shadowSR.enabled = true;
            foamSR.enabled = false;
            sr.enabled = false;

            // In Warning the frame sprite goes to warningSR; the main renderer stays hidden.
            warningSR.sprite = krakenSpriteContent.GetTentacleSprite(aniState, currentFrame);
        }
        else
        {
            warningSR.enabled = false;
            shadowSR.enabled = false;
            foamSR.enabled = true;
            sr.enabled = true;

            sr.sprite = krakenSpriteContent.GetTentacleSprite(aniState, currentFrame);
            foamSR.sprite = krakenSpriteContent.GetTentacleSpriteFoam(aniState, currentFrame);
        }
    }

    /// <summary>
    /// Only the four attack or warning states react to frames; the helpers below ignore repeats of
    /// the same frame.
    /// </summary>
    protected override void AnimationLogicActions(int _prevFrame)
    {
        if(aniState == SuperKrakenTentacleState.Shoot)
        {
            CheckShootInkBall(currentFrame, _prevFrame);
        }
        else if(aniState == SuperKrakenTentacleState.TriShoot)
        {
            CheckTriShootInkBall(currentFrame, _prevFrame);
        }
        else if (aniState == SuperKrakenTentacleState.Laser)
        {
            CheckShootInkLaser(currentFrame, _prevFrame);
        }
        else if (aniState == SuperKrakenTentacleState.Warning)
        {
            CheckTentacleWarningFlash(currentFrame, _prevFrame);
        }
    }

    protected override void EndOfAnimationActions()
    {
        // This takes one full sequence off the timer and keeps any excess. For example, 9.4 with
        // maxFrame 8 leaves 1.4, while 7.5 would go below zero and is clamped to 0.
        currentTime -= maxFrame;
        if (currentTime < 0f)
        {
            currentTime = 0f;
        }
        // The frame restarts here for every state, including Warning, which stays in Warning and
        // so loops.
        currentFrame = 0;

        if (EndOfTentacleIdleCheck(aniState))
        {
            FullSetAniState(SuperKrakenTentacleState.Idle);
        }
        else if(aniState == SuperKrakenTentacleState.Submerge)
        {
            FullSetAniState(SuperKrakenTentacleState.Underwater_Stay);
        }
        else if (aniState == SuperKrakenTentacleState.Warning)
        {
            // Each full Warning cycle drops the flash to the thirty fill, and frame 1 of the next
            // cycle raises it to full again.
            tentacleRef.TentacleWarningFlashColor(WarningColorFillType.Thirty);
        }
        else if(aniState == SuperKrakenTentacleState.Slam_WindUp)
        {
            // The tentacle moves to Slam_Action before the slam is triggered on the tentacle
            // controller.
            FullSetAniState(SuperKrakenTentacleState.Slam_Action);
            tentacleRef.CallSlamAction();
        }
    }

    /// <summary>
    /// This lists the states that fall back to Idle once their sequence ends.
    /// </summary>
    protected bool EndOfTentacleIdleCheck(SuperKrakenTentacleState _tentacleState)
    {
        switch (_tentacleState)
        {
            case SuperKrakenTentacleState.Emerge:
            case SuperKrakenTentacleState.Shoot:
            case SuperKrakenTentacleState.TriShoot:
            case SuperKrakenTentacleState.Laser:
            case SuperKrakenTentacleState.Screech:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Passing true when aiming is what sets this shot apart from the laser version below.
    /// </summary>
    protected void CheckShootInkBall(int _currentFrame, int _prevFrame)
    {
        if(_prevFrame != _currentFrame)
        {
            if(_currentFrame == TENTACLE_SHOOT_WARNING_FRAME)
            {
                tentacleRef.GenerateShootAngle(true);
            }
            else if(_currentFrame == TENTACLE_SHOOT_FRAME)
            {
                tentacleRef.CallSingleShootBall();
            }
        }
    }

    protected void CheckTriShootInkBall(int _currentFrame, int _prevFrame)
    {
        if (_prevFrame != _currentFrame)
        {
            if (_currentFrame == TENTACLE_SHOOT_WARNING_FRAME)
            {
                tentacleRef.GenerateShootAngle(true);
            }
            else if (_currentFrame == TENTACLE_SHOOT_FRAME)
            {
                tentacleRef.CallSingleTriShootBall();
            }
        }
    }

    protected void CheckShootInkLaser(int _currentFrame, int _prevFrame)
    {
        if (_prevFrame != _currentFrame)
        {
            if (_currentFrame == TENTACLE_SHOOT_WARNING_FRAME)
            {
                tentacleRef.GenerateShootAngle(false);
            }
            else if (_currentFrame == TENTACLE_SHOOT_FRAME)
            {
                // Playback pauses on the firing frame while the laser coroutine runs; something
                // must call SetPlaying or change the state to resume.
                StartCoroutine(tentacleRef.CallSingleInkLaser());
                SetPlaying(false);
            }
        }
    }

    protected void CheckTentacleWarningFlash(int _currentFrame, int _prevFrame)
    {
        // The flash fires once, on the update where frame 1 is first reached.
        if(_currentFrame == WARNING_FLASH_FRAME && _prevFrame != _currentFrame)
        {
            tentacleRef.TentacleWarningFlashColor(WarningColorFillType.Full);
        }
    }

    protected bool IsTentacleUnderwater()
    {
        // These three underwater states share the shadow-only drawing mode.
        return aniState == SuperKrakenTentacleState.Underwater_Stay || aniState == SuperKrakenTentacleState.Underwater_TargetPlayer || aniState == SuperKrakenTentacleState.Underwater_Return;
    }

    public SpriteRenderer GetWarningSprite()
    {
        return warningSR;
    }

    public SpriteRenderer GetShadowSprite()
    {
        return shadowSR;
    }

    public SuperKrakenTentacleState GetAniState()
    {
        return aniState;
    }

    protected override float GetAniSpeed()
    {
        if(aniState == SuperKrakenTentacleState.Warning)
        {
            return TENTACLE_ANI_WARNING_SPEED;
        }
        else if(aniState == SuperKrakenTentacleState.Shoot || aniState == SuperKrakenTentacleState.TriShoot)
        {
            return TENTACLE_ANI_SHOOT_SPEED;
        }
        else if (aniState == SuperKrakenTentacleState.Laser)
        {
            return TENTACLE_ANI_LASER_SPEED;
        }
        else if(aniState == SuperKrakenTentacleState.Emerge || aniState == SuperKrakenTentacleState.Submerge)
        {
            return TENTACLE_ANI_WATER_TRANSITION_SPEED;
        }
        return TENTACLE_ANI_DEFAULT_SPEED;
    }

    public void SetAniState(SuperKrakenTentacleState _aniState)
    {
        if (_aniState != aniState)
        {
            ResetFrame();
        }
        aniState = _aniState;
    }

    public void FullSetAniState(SuperKrakenTentacleState _aniState)
    {
        // The false flag is passed through to the tentacle controller before the local state
        // changes.
        tentacleRef.SetTentacleState(_aniState, false);
        SetAniState(_aniState);
    }
}
