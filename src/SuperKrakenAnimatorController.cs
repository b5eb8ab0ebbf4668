/*
 * Drives the kraken boss animation and turns chosen frames into boss actions. These include
 * starting the big laser, the three bite phases and the intro screech sound. When a sequence ends,
 * the animator moves the boss on, going Screech to Idle and Submerge to Underwater.
 * FullSetAniState writes the new state to the boss controller as well as to this animator.
 * ReturnToState changes the animation only if the boss controller agrees. While underwater the
 * body and head foam are hidden and only the shadow renderer shows.
 */
using UnityEngine;

public class SuperKrakenAnimatorController : GeneralAnimatorController
{
    [Header("References")]
    [SerializeField] private SuperKrakenBossController krakenEnemyRef = default;
    [SerializeField] private SuperKrakenSpriteContentObject krakenSpriteContent = default;
    [SerializeField] protected SpriteRenderer headFoamSR = default;
    [SerializeField] protected SpriteRenderer shadowSR = default;

    [Header("Kraken Values")]
    [ReadOnly]
    [SerializeField] protected SuperKrakenState aniState = SuperKrakenState.Idle;

    /// <summary>
    /// Frame numbers that trigger boss actions; they assume the matching sequence is long enough to
    /// reach them.
    /// </summary>
    private const int BIG_LASER_FRAME = 5;

    private const int BITE_MOVE_FRAME = 7;
    private const int BITE_SOUND_FRAME = 10;
    private const int BITE_ACTION_FRAME = 12;
    private const float ANI_INTRO_SCREECH_SPEED = 5f;
    private const int INTRO_SCREECH_SOUND_FRAME = 1;

    protected override void Update()
    {
        base.Update();
    }

    protected override void SpriteLogic()
    {
        // Underwater has no body sprites, so maxFrame keeps whatever length the previous state
        // set.
        if(aniState != SuperKrakenState.Underwater)
        {
            sr.sprite = krakenSpriteContent.GetSprite(aniState, currentFrame);
            headFoamSR.sprite = krakenSpriteContent.GetFoamSprite(aniState, currentFrame);
            maxFrame = krakenSpriteContent.GetSpriteLength(aniState);

            sr.enabled = true;
            headFoamSR.enabled = true;
            shadowSR.enabled = false;
        }
        else
        {
            sr.enabled = false;
            headFoamSR.enabled = false;
            shadowSR.enabled = true;
        }
    }

    protected override void AnimationLogicActions(int _prevFrame)
    {
        // Acting only when the frame index changes stops a frame held over several updates from
        // firing its action repeatedly.
        if(_prevFrame != currentFrame)
        {
            if(aniState == SuperKrakenState.Laser && currentFrame == BIG_LASER_FRAME)
            {
                // Playback pauses on frame 5 while the boss laser coroutine runs; the animation
                // stays there until something calls SetPlaying again or changes state.
                StartCoroutine(krakenEnemyRef.CallBigLaser());
                SetPlaying(false);
            }

            if(aniState == SuperKrakenState.Bite)
            {
                // A bite runs in three steps: the move on frame 7, the sound on 10 and the action
                // on 12.
                if(currentFrame == BITE_MOVE_FRAME)
                {
                    krakenEnemyRef.CallBiteMove();
                }
                else if(currentFrame == BITE_SOUND_FRAME)
                {
                    krakenEnemyRef.CallBiteSound();
                }
                else if(currentFrame == BITE_ACTION_FRAME)
                {
                    krakenEnemyRef.CallBiteAction();
                }
            }
            else if(aniState == SuperKrakenState.Screech && currentFrame == INTRO_SCREECH_SOUND_FRAME)
            {
                krakenEnemyRef.CallIntroScreechSound();
            }
        }
    }

    protected override void EndOfAnimationActions()
    {
        // Idle loops back onto itself. Screech returns to Idle through FullSetAniState, so
        // the boss controller is updated as well. Bite returns to Idle only if the boss is still in Bite.
        if(aniState == SuperKrakenState.Idle || aniState == SuperKrakenState.Screech)
        {
            FullSetAniState(SuperKrakenState.Idle);
        }
        else if (aniState == SuperKrakenState.Bite)
        {
            ReturnToState(SuperKrakenState.Bite, SuperKrakenState.Idle);
        }
        else if(aniState == SuperKrakenState.Submerge)
        {
            FullSetAniState(SuperKrakenState.Underwater);
        }
    }

    protected override float GetAniSpeed()
    {
        // Screech plays at 5 frames per unit of speed; every other state plays at 10.
        if(aniState == SuperKrakenState.Screech)
        {
            return ANI_INTRO_SCREECH_SPEED;
        }
        return 10f;
    }

    public SpriteRenderer GetFoamSprite()
    {
        return headFoamSR;
    }

    public void SetAniState(SuperKrakenState _aniState)
    {
        // Leaving Laser for Submerge first tells the boss to cut off the big laser that frame 5
        // started.
        if(_aniState == SuperKrakenState.Submerge && aniState == SuperKrakenState.Laser)
        {
            krakenEnemyRef.InterruptKrakenBigLaser();
        }

        if (_aniState != aniState)
        {
            ResetFrame();
        }
        aniState = _aniState;
    }

    public void FullSetAniState(SuperKrakenState _aniState)
    {
        // The false flag is passed through to the boss controller.
        krakenEnemyRef.SetSuperKrakenState(_aniState, false);
        SetAniState(_aniState);
    }

    public void ReturnToState(SuperKrakenState _prevState, SuperKrakenState _newState)
    {
        // If the boss has already moved on from _prevState, this animator keeps its current state.
        if (krakenEnemyRef.ReturnToState(_prevState, _newState))
        {
            SetAniState(_newState);
        }
    }
}
