/*
 * Runs a small kraken enemy as a server-driven loop of states. Activate starts with an emergence,
 * and each action ends in BackToIdle, which waits and then lets the server pick the next action:
 * spit, wander or submerge. The synced krakenState is the shared state. The server sets it, and
 * its hook aims and plays the shot sound. Update hands the state to the animator and turns hit and
 * hurt boxes off while the state counts as underwater. Velocity and position clamping happen only
 * on the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using DG.Tweening;
using FMODUnity;
public class SmallKrakenController : EnemyController
{
    /// <summary>
    /// Seconds in the Submerge state before it switches to Underwater.
    /// </summary>
    private const float SUBMERGE_TIME = 1f;
    /// <summary>
    /// Seconds in the Shoot state before BackToIdle sets Idle.
    /// </summary>
    private const float SHOOT_TO_IDLE_TIME = 0.75f;

    /// <summary>
    /// Synced to clients; each change calls OnKrakenStateChange, and GetUnderwater reads it to
    /// decide collider state.
    /// </summary>
    [Header("Kraken Values")]
    [SerializeField, SyncVar(hook = nameof(OnKrakenStateChange))]
    private KrakenState krakenState;
    /// <summary>
    /// Seconds the Warning state lasts in Emerge before the Emerge state is set.
    /// </summary>
    [SerializeField]
    private float warningFlashTime = 1.25f;
    private Vector2 facingDirection = Vector2.zero;
    [SerializeField]
    private Vector2 minMaxDistanceX = new Vector2(-15f, 15f);
    [SerializeField]
    private Vector2 minMaxDistanceY = new Vector2(-15f, 15f);

    [Header("References")]
    [SerializeField]
    private KrakenAnimatorController krakenAni;
    [SerializeField]
    private Transform shootPoint;
    [SerializeField]
    private SpriteRenderer warningSprite;
    [SerializeField]
    private SpriteRenderer warningSpriteOutline;
    [SerializeField]
    private SpriteRenderer shadowSprite;
    [SerializeField]
    private ParticleSystem waterBubbleEffect;

    [Header("Audio")]
    [SerializeField]
    private FMODAudio audioShoot;


    /// <summary>
    /// Both components are drawn from -1 to 1 without normalizing, so actual speed varies; for
    /// example (1, 1) moves about 1.41 times speed.
    /// </summary>
    private Vector2 movingDirection = Vector2.zero;
    private float shootAngle = 0;
    /// <summary>
    /// Seconds between the Emerge state and the return to Idle.
    /// </summary>
    private float transitionTime = 0.45f;


    public override void Activate()
    {
        base.Activate();
        // Emerge begins in Warning, so a fresh kraken starts hidden with colliders off and
        // surfaces after the flash.
        StartCoroutine(Emerge());
        SetupRepeatingWaterEffect(0.5f);
        facingRight = CoolFunctions.RandomBoolean();
        shadowSprite.color = Singleton<MainManager>.Instance.GetShadowColor();
        krakenAni.DisableMainSprites();
    }

    protected override void Update()
    {
        if(setup)
        {
            FlashLogic();
            SortingOrderUpdate();
            SpriteFlipUpdate();
            MinionDeath();
            ExistTimeLogic();
            ThirdEyeLogic();
        }
        AniLogic();
        // Warning also counts as underwater, so the kraken can't be hit during the warning flash.
        hurtbox.enabled = !GetUnderwater();
        hitbox.enabled = !GetUnderwater();
    }

    protected override void SpawnWaterEffect()
    {
        if(GetUnderwater())
            waterBubbleEffect.Emit(1);
        else
            waterCircleEffect.Emit(1);
    }

    protected override void MovementLogic()
    {
        if (isServer)
        {
            if(krakenState == KrakenState.Moving)
            {
                // Knockback is added on top of the chosen movement in every branch.
                rb.velocity = movingDirection * speed + GetKnockbackValue(true);
            }
            else if(krakenState == KrakenState.Underwater)
            {
                // Underwater roaming uses the same random direction at 1.5 times speed.
                rb.velocity = movingDirection * speed * 1.5f + GetKnockbackValue(true);
            }
            else
            {
                rb.velocity = GetKnockbackValue(true);
            }
            //Clamp movement
            trans.position = new Vector3(Mathf.Clamp(trans.position.x, minMaxDistanceX.x, minMaxDistanceX.y), Mathf.Clamp(trans.position.y, minMaxDistanceY.x, minMaxDistanceY.y), trans.position.z);
        }
    }

    private void AngleLogic()
    {
        if (enemyTarget != null)
        {
        }
    }

    /// <summary>
    /// Keeps the action loop going: wait _time, go Idle, wait 2 more seconds, then choose again.
    /// After a shot the gap is 0.75 + 2 = 2.75 seconds.
    /// </summary>
    private IEnumerator BackToIdle(float _time)
    {
        yield return CoolFunctions.GetWait(_time);
        SetKrakenState(KrakenState.Idle);
        yield return CoolFunctions.GetWait(2f);
        if (isServer)
        {
            ChooseAction();
        }
    }
    [Server]
    private void ChooseAction()
    {
        // With int arguments Range returns 0 to 8, so each branch gets 3 of 9 values. In demo or
        // showcase mode, 0 to 2 fall through to the spit branch, giving 6 of 9 shots.
        float _rand = UnityEngine.Random.Range(0, 9);

        if (_rand < 3f && !Singleton<MainManager>.Instance.GetDemoOrShowcase())
            CmdSubmerge();
        else if (_rand < 6)
            CmdSpitShoot();
        else
            CmdMoveAround();
    }


    /// <summary>
    /// Sets Shoot, whose hook aims the shot; BackToIdle then ends the action.
    /// </summary>
    [Command(requiresAuthority = false)]
    private void CmdSpitShoot()
    {
        SetKrakenState(KrakenState.Shoot);
        StartCoroutine(BackToIdle(SHOOT_TO_IDLE_TIME));
    }

    /// <summary>
    /// Uses the shootAngle last computed by GenerateShootAngle, so it must run after a Shoot state
    /// change. The bullet copies the kraken's localScale, and the shrink-ray scale is passed
    /// separately.
    /// </summary>
    public void CallShootBall()
    {
        float _scale = 1f;
        if(TrinketManager.CheckToShrinkRay())
            _scale = TrinketManager.SHRINK_RAY_SCALE;

        EnemyBulletController _bullet = PoolManager.Instance.GetKrakenSpitPool().Spawn(shootPoint.position).GetComponent<EnemyBulletController>();
        _bullet.Activate(isServer, shootAngle, _scale);
        _bullet.GetTransform().localScale = trans.localScale;
        _bullet.SetIsMinion(isMinion);
    }

    [Command(requiresAuthority = false)]
    private void CmdMoveAround()
    {
        SetKrakenState(KrakenState.Moving);
        movingDirection = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));

        StartCoroutine(BackToIdle(3f));
    }

    [Command(requiresAuthority = false)]
    private void CmdSubmerge()
    {
        StartCoroutine(Submerge());
    }
    /// <summary>
    /// Timeline: 1 s Submerge, 3 s Underwater roaming, 1.25 s Warning, then Emerge with 0.45 s to
    /// Idle and 2 s before the next choice, about 7.7 s in total.
    /// </summary>
    [Server]
    private IEnumerator Submerge()
    {
        SetKrakenState(KrakenState.Submerge);
        yield return CoolFunctions.GetWait(SUBMERGE_TIME);

        SetKrakenState(KrakenState.Underwater);
        movingDirection = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
        yield return CoolFunctions.GetWait(3f);
        StartCoroutine(Emerge());
    }

    private IEnumerator Emerge()
    {
        SetKrakenState(KrakenState.Warning);
        yield return CoolFunctions.GetWait(warningFlashTime);
        SetKrakenState(KrakenState.Emerge);
        StartCoroutine(BackToIdle(transitionTime));
    }


    /// <summary>
    /// The state is assigned first so GetUnderwater sees the new value. Entering Underwater or
    /// Warning destroys the third-eye portal.
    /// </summary>
    public void SetKrakenState(KrakenState _state)
    {
        krakenState = _state;
        if (GetUnderwater())
        {
            DestroyThirdEyePortal();
        }
    }

    public override bool GetUnderwater()
    {
        return krakenState == KrakenState.Underwater || krakenState == KrakenState.Warning;
    }

    #region Animator & Sprite
    /// <summary>
    /// The angle is regenerated only on a real change into Shoot, but the shot sound restarts
    /// whenever the hook fires with Shoot.
    /// </summary>
    private void OnKrakenStateChange(KrakenState _oldState, KrakenState _newState)
    {
        if (_oldState != _newState)
        {
            if (_newState == KrakenState.Shoot)
            {
                GenerateShootAngle();
            }
        }

        if(_newState == KrakenState.Shoot)
        {
            audioShoot.StopInstance();
            audioShoot.PlaySpacialInstance(centerTransform, false);
        }
    }

    private void AniLogic()
    {
        krakenAni.SetAniState(krakenState);
    }
    /// <summary>
    /// A value of 1 uses the thirty-percent fill and any other value uses full. The sprite and its
    /// outline get different third arguments.
    /// </summary>
    public void KrakenWarningFlashColor(int _num)
    {
        WarningColorFillType _fillToUse = WarningColorFillType.Full;
        if(_num == 1)
            _fillToUse = WarningColorFillType.Thirty;
        WarningFlashColor(warningSprite, _fillToUse, true);
        WarningFlashColor(warningSpriteOutline, _fillToUse, false);
    }
    #endregion
    #region Shoot Direction
    public void GenerateShootAngle()
    {
        FaceRightUpdate();

        // Reads enemyTarget.position, so a target must exist when Shoot starts. The vector runs
        // from target to shoot point, with y flipped before normalizing.
        facingDirection = shootPoint.position - enemyTarget.position;
        facingDirection = new Vector2(facingDirection.x, -facingDirection.y).normalized;
        shootAngle = CoolFunctions.Angle(facingDirection) - 270;

        // Draws the warning line along the same angle the spit will later use.
        CreateShootWarningLine(shootPoint.position, shootAngle, 0.35f, 0.075f);
    }
    #endregion
}
