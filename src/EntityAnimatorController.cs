/*
 * Adds footstep, submerge and emerge sounds on top of the general frame animator. It also holds
 * the idle, run and swim speeds that subclasses return from GetAniSpeed. Each Update runs the base
 * update first and then FootstepLogic. Footsteps fire on frames 1 and 4, picking the ground or
 * water sound from GetOnGround, which subclasses override; this class's version returns true.
 */
using UnityEngine;

public class EntityAnimatorController : GeneralAnimatorController
{
    [Header("Audio")]
    [SerializeField] protected Transform centerTrans = default;
    [SerializeField] protected FMODAudio audioFootstepWood = default;
    [SerializeField] protected FMODAudio audioFootstepWater = default;

    [SerializeField] protected FMODAudio audioSubmerge = default;
    [SerializeField] protected FMODAudio audioEmerge = default;

    /// <summary>
    /// Defaults in frames per second units of the base animator; subclasses may overwrite them in
    /// Awake.
    /// </summary>
    protected float aniIdleSpeed = 8f;
    protected float aniRunSpeed = 10f;
    protected float aniSwimSpeed = 4f;

    protected bool footstepSoundPlayed = false;

    protected override void Update()
    {
        base.Update();
        FootstepLogic();
    }

    protected virtual void FootstepLogic()
    {
        // The latch gives each visit to frame 1 or 4 one sound even if that frame lasts several
        // updates; for example, frames 0,1,1,2,3,4 sound at the first 1 and at 4.
        if (currentFrame == 1 || currentFrame == 4)
        {
            if (!footstepSoundPlayed)
            {
                if (GetOnGround())
                {
                    PlayFootStepGround();
                }
                else
                {
                    PlayFootStepWater();
                }
                footstepSoundPlayed = true;
            }
        }
        else
        {
            // Any other frame clears the latch so the next step frame can sound again.
            footstepSoundPlayed = false;
        }
    }

    protected virtual void PlayFootStepGround()
    {
        audioFootstepWood.StopInstance();
        audioFootstepWood.PlaySpacialInstance(centerTrans, false);
    }

    protected virtual void PlayFootStepWater()
    {
        audioFootstepWater.StopInstance();
        audioFootstepWater.PlaySpacialInstance(centerTrans, false);
    }

    public void PlayAudioEmerge()
    {
        audioEmerge.StopInstance();
        audioEmerge.PlaySpacialInstance(centerTrans, false);
    }

    public void PlayAudioSubmerge()
    {
        audioSubmerge.StopInstance();
        audioSubmerge.PlaySpacialInstance(centerTrans, false);
    }

    protected virtual bool GetOnGround()
    {
        return true;
    }
}
