/*
 * Drives a falling coconut that uses the inherited bullet movement until it reaches a landing
 * height set by SetTargetPosY, with a shadow and warning marker held at that height under it. At
 * that height it stops using the base movement and hops sideways and upward from the impact point.
 * On impact it loses its hitbox, then fades out on raft land or vanishes with a splash on water. A
 * coroutine returns it to the pool afterwards.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

#region Main Class
/*
 * COCONUT ENEMY CONTROLLER
 * CREATED: 29/11/2021
 * UPDATED: 20/08/2022
*/
#endregion

#region Sub Classes
#endregion

public class CoconutEnemyController : EnemyBulletController //This kinda abuses the EnemyBulletController values lol
{
    [Header("Coconut")]
    [SerializeField] private float targetPosY = -1;
    [SerializeField] private float fadeTime = 0.25f;
    [SerializeField] private bool cocoBounced;

    [Header("References")]
    [SerializeField] private LayerMask groundLayer;
    [SerializeField] private ParticleSystem waterCircleEffect;
    [SerializeField] private SpriteRenderer shadowSprite;
    [SerializeField] private SpriteRenderer srWarning;
    [SerializeField] private SpriteRenderer srWarningOutline;

    [Header("Tweening")]
    [SerializeField] private Ease fadeEase;

    [Header("Audio")]
    [SerializeField] private FMODAudio audioHitGround;
    [SerializeField] private FMODAudio audioHitWater;

    const float BOUNCE_AMOUNT_X = 2.0f;
    const float BOUNCE_AMOUNT_Y = 2.0f;
    const float BOUNCE_AMOUNT_RATE = 3.0f;

    bool bounceRight = true;
    float bouncePosX = 0f;
    float bouncePosY = 0f;
    /// <summary>
    /// Impact point saved by CoconutBounce; the hop offsets are added to it and not to the current
    /// position, so every hop ends at the same offset from where it landed.
    /// </summary>
    Vector2 bounceHitPos = Vector2.zero;

    Transform shadowTrans;

    protected override void Awake()
    {
        base.Awake();

        shadowTrans = shadowSprite.transform;
    }

    public override void Activate(bool _real, float _angle, float _scale)
    {
        base.Activate(_real, _angle, _scale);

        speed = enemyContentObject.Speed;

        cocoBounced = false;
        // -1 is the landing height used if SetTargetPosY is not called after activation.
        targetPosY = -1;

        sr.color = Color.white;
        hitbox.SetCircleColliderEnabled(true);
        shadowSprite.enabled = true;

        bounceRight = CoolFunctions.RandomBoolean();
        bouncePosX = 0f;
        bouncePosY = 0f;
        bounceHitPos = Vector2.zero;
    }

    public void SetTargetPosY(float _posY)
    {
        cocoBounced = false;
        targetPosY = _posY;

        shadowTrans.position = new Vector2(trans.position.x, targetPosY);

        srWarning.enabled = true;
        srWarningOutline.enabled = true;
        srWarning.color = Singleton<MainManager>.Instance.GetUIColor();
        srWarningOutline.color = Singleton<OptionsManager>.Instance.GetColorWhite();
    }

    protected override void FixedUpdate()
    {
        if (!cocoBounced)
        {
            base.FixedUpdate();
            shadowTrans.position = new Vector2(trans.position.x, targetPosY);

            // The check is <=, so a coconut that starts at or below its target lands on its first
            // physics step.
            if (trans.position.y <= targetPosY)
            {
                CoconutBounce();
            }
        }
        else
        {
            // Each step covers a fixed fraction of the remaining distance, so the hop slows near
            // its end: with rate 3.0 and a 0.02 s step the fraction is 0.06, taking bouncePosX
            // from 0 to 0.12, then to about 0.233 toward 2.
            bouncePosX = Mathf.Lerp(bouncePosX, bounceRight ? BOUNCE_AMOUNT_X : -BOUNCE_AMOUNT_X, BOUNCE_AMOUNT_RATE * Time.deltaTime);
            bouncePosY = Mathf.Lerp(bouncePosY, BOUNCE_AMOUNT_Y, BOUNCE_AMOUNT_RATE * Time.deltaTime);

            rb.position = bounceHitPos + new Vector2(bouncePosX, bouncePosY);
        }
    }

    private void CoconutBounce()
    {
        bounceHitPos = transform.position;

        cocoBounced = true;
        // With the hitbox off from impact onward, the landed coconut cannot hit anything during
        // the hop or the fade.
        hitbox.SetCircleColliderEnabled(false);

        shadowSprite.enabled = false;
        srWarning.enabled = false;
        srWarningOutline.enabled = false;

        if (RaftCheckerController.CheckForRaftLand(groundLayer, transform.position))
        {
            //Fade sprite out
            sr.DOFade(0f, fadeTime).SetEase(fadeEase);

            audioHitGround.PlaySpacialInstance(centerTransform);
        }
        else
        {
            sr.color = Color.clear;
            waterCircleEffect.Emit(1);

            audioHitWater.PlaySpacialInstance(centerTransform);
        }

        //Destroy after fade
        StartCoroutine(CoconutDestroy());
    }

    IEnumerator CoconutDestroy()
    {
        // With the default 0.25 s fade, the instance stays out for 3.25 s before going back to the
        // pool.
        yield return CoolFunctions.GetWait(fadeTime + 3f);
        PoolDestroySelf();
    }
}
