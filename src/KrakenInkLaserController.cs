/*
 * Pooled ink laser with a timed lifecycle: it flashes, starts streak particles after 0.2 seconds,
 * holds for 2.25 seconds in total (4 for a big laser), then plays its end animation and returns to
 * the pool 0.5 seconds later. Turning the hitbox on is delayed by a coroutine while turning it off
 * happens at once, so the beam only becomes harmful partway through the flash. An optional center
 * controller is activated alongside it, and its collider, not the base hitbox, decides raft
 * contact.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Rendering;

public class KrakenInkLaserController : EnemyBulletController
{
    [Header("Kraken Ink Laser")]
    [SerializeField] private bool bigLaser;
    [SerializeField] private TwoPartLaserAnimatorController laserAni;
    [SerializeField] private ParticleSystem laserStreakParticleSystemLeft;
    [SerializeField] private ParticleSystem laserStreakParticleSystemRight;
    [Header("Extra Hitbox")]
    [SerializeField] private EnemyBulletController centerEnemyController;
    [SerializeField] private Collider2D centerHitbox;

    private const float LASER_PARTICLE_WAITER = 0.2f;
    private const float LASER_DESTROY_TIME = 0.5f;
    private const float SMALL_TIME_BETWEEN_LASER_HITBOXES = 1f;
    private const float BIG_TIME_BETWEEN_LASER_HITBOXES = 0.45f;

    /// <summary>
    /// base.Activate reaches LoadEnemyContent, which calls SetHitboxEnabled(true); here that only
    /// starts the delayed enable.
    /// </summary>
    public override void Activate(bool _real, float _angle, float _scale)
    {
        base.Activate(_real, _angle, _scale);
        if (centerEnemyController != null)
        {
            centerEnemyController.Activate(_real, _angle, _scale);
        }
        StartCoroutine(ActivateLaser());
    }

    IEnumerator ActivateLaser() {

        laserAni.SetAniState(TwoPartLaserState.Flash);
        laserAni.SetLooping(true);
        yield return CoolFunctions.GetWait(LASER_PARTICLE_WAITER);
        ToggleParticles(true);

        // Small laser timeline: particles at 0.2 seconds, hitbox off and end animation at 2.25,
        // pooled at 2.75.
        float tempTime = 2.25f;
        if (bigLaser)
        {
            tempTime = 4f;
        }

        yield return CoolFunctions.GetWait(tempTime - LASER_PARTICLE_WAITER);
        SetHitboxEnabled(false);
        laserAni.SetAniState(TwoPartLaserState.End);
        laserAni.SetLooping(false);
        ToggleParticles(false);
        yield return CoolFunctions.GetWait(LASER_DESTROY_TIME);
        PoolDestroySelf();
    }


    /// <summary>
    /// Only enabling is delayed; disabling the base collider and the center hitbox happens
    /// immediately.
    /// </summary>
    public override void SetHitboxEnabled(bool _on)
    {
        if (!_on)
        {
            base.SetHitboxEnabled(_on);
            if (centerHitbox != null)
            {
                centerHitbox.enabled = _on;
            }

        }
        else
        {
            StartCoroutine(LaserHitboxEnable(_on));
        }
        
    }
    /// <summary>
    /// Waits 1 second for a small laser or 0.45 seconds for a big one before enabling both the
    /// center hitbox and the base collider.
    /// </summary>
    private IEnumerator LaserHitboxEnable(bool _on)
    {
        float time = SMALL_TIME_BETWEEN_LASER_HITBOXES;
        if (bigLaser)
        {
            time = BIG_TIME_BETWEEN_LASER_HITBOXES;
        }
        yield return CoolFunctions.GetWait(time);
        if (centerHitbox != null)
        {
            centerHitbox.enabled = _on;
        }
        base.SetHitboxEnabled(_on);
    }
    /// <summary>
    /// Stopping clears the particles already emitted instead of letting them fade, so the streaks
    /// disappear together with the beam.
    /// </summary>
    private void ToggleParticles(bool _on) 
    {
        if (laserStreakParticleSystemLeft != null) 
        {
            if (_on)
            {
                laserStreakParticleSystemLeft.Play();
            }
            else
            {
                laserStreakParticleSystemLeft.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }
        if (laserStreakParticleSystemRight != null)
        {
            if (_on)
            {
                laserStreakParticleSystemRight.Play();
            }
            else
            {
                laserStreakParticleSystemRight.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }
    }

    /// <summary>
    /// Without a center hitbox this laser never destroys rafts, because the base hitbox is not
    /// checked here.
    /// </summary>
    protected override void TriggerStayRaft(Collider2D _other)
    {
        if (centerHitbox != null && centerHitbox.IsTouching(_other))
        {
            DestroyRaft(_other);
        }
    }

}
