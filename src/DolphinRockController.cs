/*
 * Pooled enemy projectile that flies along angleVector while its sprite rises and falls on a
 * curve, then lands on ground or water. DolphinRockActivate must be called on each reuse, because
 * it resets the flight and bounce state that FixedUpdate reads. FixedUpdate advances AIR_HEIGHT
 * from 0 toward 1 during flight. Once AIR_HEIGHT reaches 1, Bounce switches the rock into a
 * harmless drift phase, plays a ground or water effect and schedules its return to the pool.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class DolphinRockController : EnemyBulletController
{
    [SerializeField] private AnimationCurve aniCurve;
    [Header("References")]
    [SerializeField] private LayerMask groundLayer;
    [SerializeField] private ParticleSystem waterCircleEffect;
    [SerializeField] private SpriteRenderer shadowSprite;
    [Header("Tweening")]
    [SerializeField] private Ease fadeEase;

    [SerializeField] private float fadeTime = 0.25f;
    /// <summary>
    /// Degrees per second of sprite spin during flight, re-rolled between 16 and 48 on each
    /// activation.
    /// </summary>
    private float airDropRotateRate = 12;
    private float airDropRotateDir = 1;

    /// <summary>
    /// Flight progress from 0 to 1, used both as the curve input for height and as the trigger for
    /// Bounce.
    /// </summary>
    private float AIR_HEIGHT;
    private float AIR_ROTATE;

    [Header("Values")]
    [SerializeField] private bool bounced = false;
    private bool bounceRight = true;
    /// <summary>
    /// World position where the landing happened; the drift phase offsets from this point rather
    /// than from the moving transform.
    /// </summary>
    private Vector2 bounceHitPos = Vector2.zero;
    private const float BOUNCE_AMOUNT_X = 2f;
    private const float BOUNCE_AMOUNT_Y = 2f;
    private const float BOUNCE_AMOUNT_RATE = 3f;

    private const float HEIGHT_MAX = 5;

    private float bouncePosX;
    private float bouncePosY;

    private Transform shadowTrans;
    private Transform srTrans;

    [Header("Audio")]
    [SerializeField] private FMODAudio audioHitGround;
    [SerializeField] private FMODAudio audioHitWater;

    /// <summary>
    /// The base Awake caches the root's SortingGroup; replacing it with the sprite's group makes
    /// the base sorting update and the shadow order below follow the sprite object instead.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        shadowTrans = shadowSprite.transform;
        srTrans = sr.transform;
        sortingGroup = sr.GetComponent<SortingGroup>();
    }

    public void DolphinRockActivate(bool _real, float _angle, float _speed, float _scale)
    {
        // Activate loads the content speed, so the passed speed has to be applied after it to take
        // effect.
        Activate(_real, _angle, _scale);
        speed = _speed;

        bounced = false;
        AIR_HEIGHT = 0;
        AIR_ROTATE = 0;

        airDropRotateDir = CoolFunctions.RandomBoolean() ? 1 : -1;
        airDropRotateRate = Random.Range(16f, 48f);

        sr.color = Color.white;
        hitbox.SetCircleColliderEnabled(true);

        bounceRight = CoolFunctions.RandomBoolean();
        bouncePosX = 0f;
        bouncePosY = 0f;
        bounceHitPos = Vector2.zero;

        shadowSprite.enabled = true;
        shadowSprite.color = MainManager.Instance.GetShadowColor();
    }

    protected override void FixedUpdate()
    {
        if (!bounced)
        {
            base.FixedUpdate();
            // AIR_HEIGHT grows by 0.75 per second, so a flight lasts about 1 / 0.75 ≈ 1.33 seconds
            // before the bounce.
            if (AIR_HEIGHT >= 1)
            {
                Bounce();
            }
            else
            {
                trans.position += CoolFunctions.GetVector3FromVector2(angleVector) * speed * Time.deltaTime;
                AIR_HEIGHT += Time.deltaTime * 0.75f;
                // The center sits 0.5 above the root plus the curve value scaled by 5; a curve
                // value of 1 puts it at 5.5.
                centerTransform.localPosition = new Vector3(0f, 0.5f + aniCurve.Evaluate(AIR_HEIGHT) * HEIGHT_MAX, 0f);
                // Per-step spin angle, for example 30 * 0.02 * 4 = 2.4 degrees with a 0.02 second
                // step.
                AIR_ROTATE = airDropRotateDir * airDropRotateRate * Time.deltaTime * 4;
                srTrans.localEulerAngles += AIR_ROTATE * Vector3.forward;
                shadowTrans.localEulerAngles = srTrans.localEulerAngles;
                // Keeps the shadow one order behind the sprite's sorting group so it always draws
                // beneath the rock.
                shadowSprite.sortingOrder = sortingGroup.sortingOrder - 1;
                // Players can only be hit near the start and end of the arc, while the rock is
                // low; between 0.2 and 0.8 it passes overhead harmlessly.
                if (AIR_HEIGHT > 0.8f || AIR_HEIGHT < 0.2f)
                {
                    canDamagePlayers = true;
                }
                else
                {
                    canDamagePlayers = false;
                }
            }
        }
        else
        {
            // Both offsets ease toward (±2, 2) by a fraction of 3 * deltaTime each step, so the
            // rock glides up and to one side of the landing point and settles there.
            bouncePosX = Mathf.Lerp(bouncePosX, (bounceRight ? BOUNCE_AMOUNT_X : -BOUNCE_AMOUNT_X), BOUNCE_AMOUNT_RATE * Time.deltaTime);
            bouncePosY = Mathf.Lerp(bouncePosY, BOUNCE_AMOUNT_Y, BOUNCE_AMOUNT_RATE * Time.deltaTime);
            rb.position = bounceHitPos + new Vector2(bouncePosX, bouncePosY);
        }
    }

    /// <summary>
    /// Runs once, since bounced stops FixedUpdate from reaching it again; the collider and shadow
    /// are turned off so the landed rock can no longer hit anything.
    /// </summary>
    private void Bounce()
    {
        bounceHitPos = transform.position;
        bounced = true;
        hitbox.SetCircleColliderEnabled(false);
        shadowSprite.enabled = false;

        // On land the sprite fades out over fadeTime; on water it vanishes at once and a single
        // splash particle is emitted instead.
        if (RaftCheckerController.CheckForRaftLand(groundLayer, transform.position))
        {
            sr.DOFade(0, fadeTime).SetEase(fadeEase);
            audioHitGround.PlaySpacialInstance(centerTransform, false);
        }
        else
        {
            sr.color = Color.clear;
            waterCircleEffect.Emit(1);
            audioHitWater.PlaySpacialInstance(centerTransform, false);
        }

        StartCoroutine(BounceDestroy());
    }
    /// <summary>
    /// Waits fadeTime plus 3 seconds (3.25 by default) so the drift and fade can finish before the
    /// object is pooled.
    /// </summary>
    IEnumerator BounceDestroy()
    {
        yield return CoolFunctions.GetWait(fadeTime + 3f);
        PoolDestroySelf();
    }

    /// <summary>
    /// Unlike the base version, this only sets the travel direction, leaving the root and center
    /// rotations as they are; the sprite spin is handled in FixedUpdate.
    /// </summary>
    public override void SetAngle(float _angle)
    {
        angleVector = CoolFunctions.DegreeToVector2(_angle).normalized;
    }
}
