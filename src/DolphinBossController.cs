/*
 * Runs a networked dolphin boss as a timed state machine. Server-side coroutines move the boss
 * through idle, shooting, submerging, dashing and emerging by writing the synced dolphinState
 * field. Each frame, every instance reads that state to pick the animation, which sprites and
 * colliders are on, and how the body moves. After each move finishes, BackToIdle waits for the
 * phase's idle time and then ChooseAction picks the next move, so the loop keeps going on its own.
 * PhaseLogic rescales shot counts and timings from current health every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using DG.Tweening;
using Random = UnityEngine.Random;

#region Dolphin

public class DolphinBossController : EnemyController
{
    private const float DOLPHIN_DASH_CHARGE_TIME = 1f;
    private const float DOLPHIN_DASH_TO_WATER_TIME = 1.25f;
    private const float DASH_WARNING_ARROW_SIZE = 30f;

    /// <summary>
    /// True after a bumper raft has cut a dash short; while set, a second bump damages the raft
    /// instead of interrupting again. BackToIdle clears it on the server once the idle wait ends.
    /// </summary>
    [SerializeField] private bool enemyInterrupted = false;

    [Header("Dolphin Values")]
    [SyncVar] [SerializeField] private DolphinState dolphinState = DolphinState.Dash;
    [SerializeField] private float warningFlashTime = 1.25f;

    [Header("References"), SerializeField] private Transform shootPoint;
    [SerializeField] private SpriteRenderer dolphinSprite;
    [SerializeField] private SpriteRenderer warningSprite;
    [SerializeField] private SpriteRenderer warningSpriteOutline;
    [SerializeField] private SpriteRenderer shadowSprite;
    [SerializeField] private SpriteRenderer foamSprite;
    [SerializeField] private ParticleSystem waterBubbleEffect;
    [SerializeField] private SpriteRenderer dashArrowSprite;


    [Header("Audio")]
    [SerializeField] private FMODAudio audioRockShoot;
    [SerializeField] private FMODAudio audioSubmerge;
    [SerializeField] private FMODAudio audioEmerge;
    [SerializeField] private FMODAudio audioDashCharge, audioDash;

    /// <summary>
    /// Half-size of the box the boss is clamped to around the origin. Activate recomputes it from
    /// the raft screen size.
    /// </summary>
    private Vector2 maxDistance = new Vector2(12f, 12f);
    private Vector2 movingDirection = Vector2.zero;

    /// <summary>
    /// These five values are overwritten every frame by PhaseLogic; the initializers only matter
    /// before the first Update with setup true.
    /// </summary>
    private int amountToShoot = 5;
    private float idleTime = 2f;
    private float shootTime = 0.2f;
    private int phase = 1;
    private float transitionTime = 0.45f;

    #region Animations

    private int Ani_Idle;
    private int Ani_Warning;
    private int Ani_Shoot;
    private int Ani_Submerge;
    private int Ani_Emerge;
    private int Ani_Underwater;
    private int Ani_DashCharge;
    private int Ani_Dash;
    private int Ani_Die;

    #endregion

    #region Enemy Functions


    protected override void Awake()
    {
        base.Awake();
        CreateAniStates();
    }

    /// <summary>
    /// On the server, the boss begins by emerging, so it first shows up as a warning marker before
    /// it surfaces. The clamp box is half the raft screen plus a margin: with a screen width of 20
    /// and height of 16, maxDistance becomes (12, 12).
    /// </summary>
    public override void Activate()
    {
        base.Activate();

        if (isServer)
        {
            StartCoroutine(Emerge());
        }

        SetupRepeatingWaterEffect(0.5f);

        // color
        shadowSprite.color = Singleton<MainManager>.Instance.GetShadowColor(); // set the color of the raft shadows

        maxDistance = new Vector2((GameManager.Instance.GetRaftScreenWidth() * 0.5f) + 2f, (GameManager.Instance.GetRaftScreenHeight() * 0.5f) + 4f);
    }

    protected override void Update()
    {
        // Gameplay logic, including the phase update, waits until the enemy is set up. Animation
        // and visibility below still run every frame.
        if (setup)
        {
            FlashLogic();
            SortingOrderUpdate();
            ExistTimeLogic();
            SpriteFlipUpdate();
            BossAirDropKickLogic();

            // Boss Stuff
            PhaseLogic();

            ThirdEyeLogic();
        }

        AniUpdate();

        // combat
        hurtbox.enabled = !GetUnderwater();
        hitbox.enabled = !GetUnderwater();

        // underwater
        warningSprite.enabled = dolphinState == DolphinState.Warning;
        warningSpriteOutline.enabled = (dolphinState == DolphinState.Warning);
        // While hidden, only the shadow (and, in Warning, the warning marker) is drawn. The
        // dolphin body and its foam are drawn in every other state.
        shadowSprite.enabled = (dolphinState == DolphinState.Warning || dolphinState == DolphinState.Underwater);
        foamSprite.enabled = !(dolphinState == DolphinState.Warning || dolphinState == DolphinState.Underwater);
        dolphinSprite.enabled = !(dolphinState == DolphinState.Warning || dolphinState == DolphinState.Underwater);
    }

    /// <summary>
    /// Chooses which particle system emits a single particle: bubbles while hidden, ripples while
    /// surfaced.
    /// </summary>
    protected override void SpawnWaterEffect()
    {
        if (GetUnderwater())
        {
            waterBubbleEffect.Emit(1);
        }
        else
        {
            waterCircleEffect.Emit(1);
        }
    }

    #endregion

    #region Boss

    [Server]
    protected override void BumperRaftBounce(RaftController _raft)
    {
        if (!enemyInterrupted && (dolphinState == DolphinState.Dash || dolphinState == DolphinState.DashCharge))
        {
            enemyInterrupted = true;
            StartCoroutine(BackToIdle(0f));
        }
        else
        {
            float damage = enemyContentObject.DestroyRaftSelfDamage;
            float modifier = Singleton<ContentManager>.Instance.GetRaftOfType(_raft.GetRaftType()).DamageMultiplier;
            RaftDamaged(_raft.GetRaftValues(), damage * modifier);
            if (_raft.DestroyRaft(this, enemyContentObject.FullDestroyMetalRaft))
            {
                raftsDestroyed++;
            }
        }
        base.BumperRaftBounce(_raft);
    }

    #endregion

    #region Movement

    protected override void MovementLogic()
    {
        // Speed depends on state. Dash uses 1.25× and Underwater 0.65×. Warning uses 0.5× only
        // from phase 2 on, and Shoot uses 0.35× only in phase 3. Otherwise the boss moves only by
        // knockback.
        float s = 0f;

        // arrow
        if (dolphinState == DolphinState.DashCharge || dolphinState == DolphinState.Dash)
        {
            dashArrowSprite.enabled = true;
            dashArrowSprite.flipX = !facingRight;
        }
        else
        {
            dashArrowSprite.enabled = false;
        }

        // Do Boss Movement here
        if (dolphinState == DolphinState.Dash)
        {
            // Lets Move
            s = GetFullSpeed(FullSpeedType.NoMod, speed * 1.25f);
            rb.velocity = movingDirection * s + GetKnockbackValue();
        }
        else if (dolphinState == DolphinState.DashCharge)
        {
            // In DashCharge, movingDirection holds a world point (the boss's own x, a player's y),
            // not a direction. MovePosition steps toward that point by up to s per call, which
            // lines the boss up with the chosen player's row before the dash.
            s = GetFullSpeed(FullSpeedType.Slow, speed * 1f);

            Vector2 newLocation = Vector2.MoveTowards(trans.position, movingDirection, s) + GetKnockbackValue(false);
            rb.MovePosition(newLocation);
        }
        else if (dolphinState == DolphinState.Underwater)
        {
            s = GetFullSpeed(FullSpeedType.NoMod, speed * 0.65f);
            rb.velocity = movingDirection * s + GetKnockbackValue();
        }
        else if (dolphinState == DolphinState.Warning && phase > 1)
        {
            s = GetFullSpeed(FullSpeedType.NoMod, speed * 0.5f);
            rb.velocity = movingDirection * s + GetKnockbackValue();
        }
        else if (dolphinState == DolphinState.Shoot && phase == 3)
        {
            s = GetFullSpeed(FullSpeedType.NoMod, speed * 0.35f);
            rb.velocity = movingDirection * s + GetKnockbackValue();
        }
        else
        {
            rb.velocity = GetKnockbackValue();
        }

        // Clamps afterwards so no speed or knockback can carry the boss outside the maxDistance
        // box.
        trans.position = new Vector3(Mathf.Clamp(trans.position.x, -maxDistance.x, maxDistance.x), Mathf.Clamp(trans.position.y, -maxDistance.y, maxDistance.y), trans.position.z);
    }

    #endregion

    #region Movesets

    /// <summary>
    /// Health fractions pick the phase. With healthMax 300, health 201 still counts as phase 2 (201
    /// ≤ 201), and health 99 is phase 3 (≤ 99). Lower health means more shots, faster shots and
    /// shorter pauses.
    /// </summary>
    private void PhaseLogic()
    {
        if (health <= healthMax * 0.33)
        {
            phase = 3;

            amountToShoot = 15;
            idleTime = 0.75f;
            shootTime = 0.125f;
            transitionTime = 0.25f;
            return;
        }

        if (health <= healthMax * 0.67)
        {
            phase = 2;
            amountToShoot = 9;
            idleTime = 1.25f;
            shootTime = 0.2f;
            transitionTime = 0.35f;
            return;
        }

        phase = 1;
        amountToShoot = 6;
        idleTime = 2f;
        shootTime = 0.275f;
        transitionTime = 0.45f;
    }

    /// <summary>
    /// Common tail of every move: wait _time, go to Idle, wait the phase's idleTime, then, on the
    /// server only, clear the interrupt flag and choose the next move.
    /// </summary>
    private IEnumerator BackToIdle(float _time)
    {
        yield return CoolFunctions.GetWait(_time);
        // Idle State
        SetDolphinState(DolphinState.Idle);

        yield return CoolFunctions.GetWait(idleTime);
        if (isServer)
        {
            enemyInterrupted = false;
            ChooseAction();
        }
    }

    [Server]
    private void ChooseAction()
    {
        // check what type of wave we are going to be fighting

        int multiplier = 0;

        // Larger boss squads widen the random range below. Since the shoot and dash bands stay
        // fixed in width, the extra range goes to Submerge.
        switch (GameManager.Instance.GetCurrentWave(0).BossSquadType)
        {
            case WaveSquadType.Duo:
                multiplier = 2;
                break;
            case WaveSquadType.Trio:
                multiplier = 4;
                break;
            case WaveSquadType.Quartet:
                multiplier = 5;
                break;
        }

        // For a solo boss the roll is in [0, 9): shoot if below 4, dash if 4 to 8 and the hazard
        // level is above 2, otherwise submerge. For a Trio the range is [0, 13), so submerge takes
        // the top 5 of 13 instead of 1 of 9. At hazard level 2 or below, the dash band also falls
        // through to submerge.
        float _result = Random.Range(0f, 9f + multiplier);
        if (_result < 4f)
        {
            CmdShoot();
        }
        else if (_result < 8f && (GameManager.Instance.GetHazardLevel() > 2))
        {
            // The boss dashes toward the far side: starting left of centre (x < 0) makes it race
            // right.
            bool _right = trans.position.x < 0f;
            CmdDash(_right);
        }
        else
        {
            CmdSubmerge();
        }
    }

    #region Shoot State

    [Command(requiresAuthority = false)]
    private void CmdShoot()
    {
        SetDolphinState(DolphinState.Shoot);
        StartCoroutine(ShootDebris());
    }

    [Server]
    private IEnumerator ShootDebris()
    {
        // Gives the drift direction used while shooting, which only moves the boss in phase 3.
        RandomMoveDirection();
        // Each shot waits shootTime first. In phase 1 that is 6 × 0.275 s = 1.65 s of shooting
        // before the transitionTime wait in BackToIdle.
        for (int i = 0; i < amountToShoot; i++)
        {
            // Shoot at a random player or in a random direction

            yield return CoolFunctions.GetWait(shootTime);

            float _speed = Random.Range(1f, 4f);
            float _size = 1f;

            if (TrinketManager.CheckToShrinkRay())
            {
                _size = TrinketManager.SHRINK_RAY_SCALE;
            }

            float _angle;

            // Even-numbered shots (0, 2, 4, …) aim at a random player; odd ones fly at a random
            // angle, so half the volley is roughly aimed.
            if (i % 2 == 0)
            {
                Transform _target = GenerateRandomPlayerTarget();
                _angle = CoolFunctions.GetAngleBetweenTwoPoints(shootPoint.position, _target.position);
            }
            else
            {
                _angle = Random.Range(0f, 360f);
            }

            RpcShoot(shootPoint.position, _angle, _speed, _size);

            RpcPlayDolphinSound(DolphinState.Shoot);
        }
        StartCoroutine(BackToIdle(transitionTime));
    }

    [ClientRpc]
    private void RpcShoot(Vector2 _pos, float _angle, float _speed, float _scale)
    {
        // Runs on every client. Each one spawns its own pooled rock from the same position, angle,
        // speed and scale, and passes isServer so the rock knows whether it is the server's copy.
        PoolManager.Instance.GetDolphinRockPool().Spawn(_pos).GetComponent<DolphinRockController>().DolphinRockActivate(isServer, _angle, _speed, _scale);
    }

    #endregion

    #region Submerge State

    [Command(requiresAuthority = false)]
    private void CmdSubmerge()
    {
        StartCoroutine(Submerge());
    }

    /// <summary>
    /// Builds a unit vector from a random first-quadrant direction, then flips each axis sign
    /// independently. The result can point into any quadrant.
    /// </summary>
    private void RandomMoveDirection()
    {
        movingDirection = new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f));
        movingDirection.Normalize();
        movingDirection = new Vector2(CoolFunctions.RandomBoolean() ? -movingDirection.x : movingDirection.x, CoolFunctions.RandomBoolean() ? -movingDirection.y : movingDirection.y);
    }

    #endregion

    #region Dash State

    #region Commands

    [Command(requiresAuthority = false)]
    private void CmdDash(bool _right)
    {
        StartCoroutine(Dash(_right));
    }

    [Server]
    private IEnumerator Dash(bool _right)
    {
        // Face across the raft, left or right depending on where they started
        if (_right)
        {
            facingRight = true;
        }
        else
        {
            facingRight = false;
        }

        // The charge target keeps the boss's current x and takes the y of a player picked at
        // random by index below the real player count.
        Vector3 _raftDir = new Vector3(trans.position.x, GameManager.Instance.GetGamePlayers()[Random.Range(0, GameManager.Instance.GetRealGamePlayersCount())].GetCenterTransform().position.y, 0f);
        movingDirection = _raftDir;
        SetDolphinState(DolphinState.DashCharge);

        RpcPlayDolphinSound(DolphinState.DashCharge);

        yield return CoolFunctions.GetWait(DOLPHIN_DASH_CHARGE_TIME);

        // Checked after each wait because a raft bump during the charge or the dash switches the
        // state to Idle. When that happens, this coroutine ends quietly and BackToIdle takes over.
        if (dolphinState == DolphinState.DashCharge)
        {
            // Race across the raft
            if (_right)
            {
                movingDirection = Vector2.right;
            }
            else
            {
                movingDirection = Vector2.left;
            }
            RpcPlayDolphinSound(DolphinState.Dash);

            SetDolphinState(DolphinState.Dash);

            yield return CoolFunctions.GetWait(DOLPHIN_DASH_TO_WATER_TIME);

            // A dash that runs its full 1.25 s dives underwater, drifts for transitionTime, and
            // then goes through the usual Emerge sequence.
            if (dolphinState == DolphinState.Dash)
            {
                SetDolphinState(DolphinState.Underwater);
                RandomMoveDirection();
                yield return CoolFunctions.GetWait(transitionTime);

                StartCoroutine(Emerge());
            }
        }
    }

    [Server]
    private IEnumerator Submerge()
    {
        RpcPlayDolphinSound(DolphinState.Submerge);
        SetDolphinState(DolphinState.Submerge);
        yield return CoolFunctions.GetWait(transitionTime);

        SetDolphinState(DolphinState.Underwater);
        RandomMoveDirection();
        yield return CoolFunctions.GetWait(3f);

        // Emerge
        StartCoroutine(Emerge());
    }

    [Server]
    private IEnumerator Emerge()
    {
        // A new direction is picked so the warning marker drifts in phase 2 and later. The warning
        // lasts warningFlashTime, then the boss surfaces and goes to Idle after transitionTime.
        RandomMoveDirection();
        SetDolphinState(DolphinState.Warning);
        yield return CoolFunctions.GetWait(warningFlashTime);

        RpcPlayDolphinSound(DolphinState.Emerge);
        SetDolphinState(DolphinState.Emerge);
        StartCoroutine(BackToIdle(transitionTime));
    }

    #endregion

    [ClientRpc]
    private void RpcPlayDolphinSound(DolphinState _state)
    {
        // States without their own sound, such as Idle, Warning and Underwater, play nothing.
        switch (_state)
        {
            case DolphinState.Dash:
                audioDash.PlaySpacialInstance(centerTransform, false);
                break;
            case DolphinState.DashCharge:
                audioDashCharge.PlaySpacialInstance(centerTransform, false);
                break;
            case DolphinState.Emerge:
                audioEmerge.PlaySpacialInstance(centerTransform, false);
                break;
            case DolphinState.Submerge:
                audioSubmerge.PlaySpacialInstance(centerTransform, false);
                break;
            case DolphinState.Shoot:
                audioRockShoot.PlaySpacialInstance(centerTransform, false);
                break;
        }
    }
    #endregion

    #endregion

    #region Animations && Miscellaneous

    private void SetDolphinState(DolphinState _state)
    {
        dolphinState = _state;
        // Entering a hidden state also removes any third-eye portal.
        if (GetUnderwater())
        {
            DestroyThirdEyePortal();
        }
    }

    public override bool GetUnderwater()
    {
        return dolphinState == DolphinState.Underwater || dolphinState == DolphinState.Warning;
    }

    private void AniUpdate()
    {
        int _aniState = GetAniState();
        // A zero-length crossfade to the state's animation every frame, so the animation follows
        // dolphinState with no blending.
        ani.CrossFade(_aniState, 0, 0);
    }

    private void CreateAniStates()
    {
        Ani_Idle = Animator.StringToHash("Base.Idle");
        Ani_Warning = Animator.StringToHash("Base.Warning");
        Ani_Shoot = Animator.StringToHash("Base.Shoot");
        Ani_Submerge = Animator.StringToHash("Base.Submerge");
        Ani_Emerge = Animator.StringToHash("Base.Emerge");
        Ani_Underwater = Animator.StringToHash("Base.Underwater");
        Ani_DashCharge = Animator.StringToHash("Base.Dash Charge");
        Ani_Dash = Animator.StringToHash("Base.Dash");
        Ani_Die = Animator.StringToHash("Base.Die");
    }

    /// <summary>
    /// Maps each state to its animation hash; any state not listed falls back to Idle.
    /// </summary>
    private int GetAniState()
    {
        if (dolphinState == DolphinState.Warning)
        {
            return Ani_Warning;
        }
        if (dolphinState == DolphinState.Shoot)
        {
            return Ani_Shoot;
        }
        if (dolphinState == DolphinState.Submerge)
        {
            return Ani_Submerge;
        }
        if (dolphinState == DolphinState.Emerge)
        {
            return Ani_Emerge;
        }
        if (dolphinState == DolphinState.Underwater)
        {
            return Ani_Underwater;
        }
        if (dolphinState == DolphinState.DashCharge)
        {
            return Ani_DashCharge;
        }
        if (dolphinState == DolphinState.Dash)
        {
            return Ani_Dash;
        }
        if (dolphinState == DolphinState.Die)
        {
            return Ani_Die;
        }

        return Ani_Idle;
    }

    #endregion

    #region Animation Calls

    /// <summary>
    /// Receives an integer from the animation: 1 gives the thirty fill and any other value gives a
    /// full fill. The same fill is applied to both the warning sprite and its outline.
    /// </summary>
    public void DolphinWarningFlashColor(int _num)
    {
        WarningColorFillType _fillType = WarningColorFillType.Full;
        if (_num == 1)
        {
            _fillType = WarningColorFillType.Thirty;
        }
        WarningFlashColor(warningSprite, _fillType, true);
        WarningFlashColor(warningSpriteOutline, _fillType, false);
    }

    /// <summary>
    /// The foam is flipped along with the body so it stays under the dolphin when it turns.
    /// </summary>
    protected override void SpriteFlipUpdate()
    {
        sr.flipX = !facingRight;
        foamSprite.flipX = !facingRight;
    }

    #endregion
}


#endregion
