/*
 * Runs a Mirror-networked boss that loops surface, shoot and dive on the server while clients fire
 * the bullets. Activate starts Emerge, which flashes a Warning, surfaces and hands off to
 * BackToIdle. After the idle wait, ChooseAction goes through CmdShoot to Shoot, which tells every
 * client via RpcShoot to run ShootBarrage, then waits out the barrage, ends the roar and calls
 * Submerge. Submerge sinks, moves the boss to a random spot while underwater and starts Emerge
 * again. PhaseLogic retunes speed, pattern and timings from remaining health, and the synced
 * otterState drives animation and whether the colliders are on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class OtterBossController : EnemyController
{
    [Header("Otter Values")]
    [SyncVar][SerializeField] private OtterState otterState = OtterState.Underwater;
    /// <summary>
    /// Set by PhaseLogic and read by Shoot, which sends it to clients.
    /// </summary>
    private OtterShotType otterShotType;

    private const float BASIC_TRANSITION_TIME = 0.5f;
    private const float WATER_TRANSITION_TIME = .75f;

    private Vector2 maxDistance = new Vector2(12, 12);

    private Vector2 facingDirection = Vector2.zero;

    /// <summary>
    /// Once setup is true, PhaseLogic overwrites these timings every frame, so these starting
    /// values only hold before then.
    /// </summary>
    private float idleTime = 1f;
    private float transitionTime = 1f;
    private float shootTime = 1f;
    private float shootAngle;
    private float shotSpeed = 4;
    private float warningFlashTime = 1.25f;

    [Header("References")]
    [SerializeField] protected EnemyContentObject seashellBulletContentObject;
    [SerializeField] private OtterAnimatorController otterAni;
    [SerializeField] private Transform shootPoint;
    [SerializeField] private SpriteRenderer foamSR;

    [Header("Audio")]
    [SerializeField] private FMODAudio audioEmerge;
    [SerializeField] private FMODAudio audioSubmerge;
    [SerializeField] private FMODAudio audioRoar;

    protected override void Awake()
    {
        base.Awake();
    }
    public override void Activate()
    {
        base.Activate();
        if (isServer)
        {
            StartCoroutine(Emerge());
        }
        // Half the raft screen size plus one unit on each axis; a 20 by 12 screen gives (11, 7).
        maxDistance = new Vector2(GameManager.Instance.GetRaftScreenWidth() * .5f + 1f, GameManager.Instance.GetRaftScreenHeight() * .5f + 1f);
    }
    protected override void Update()
    {
        if (setup)
        {
            FlashLogic();
            SortingOrderUpdate();
            SpriteFlipUpdate();
            BossAirDropKickLogic();
            ExistTimeLogic();
            PhaseLogic();
            ThirdEyeLogic();
        }

        // Applied every frame on every peer from the synced otterState.
        otterAni.SetAniState(otterState);

        // Both colliders are off while Underwater or Warning, so the hidden otter registers no
        // contact either way.
        hurtbox.enabled = !GetUnderwater();
        hitbox.enabled = !GetUnderwater();

        if (otterState == OtterState.Roar)
        {
            FaceRightUpdate();
        }
    }
    /// <summary>
    /// Left empty so the base movement step does nothing for this boss. In this class the position
    /// changes only through SetPosition in Submerge.
    /// </summary>
    protected override void MovementLogic()
    {

    }
    #region Gameflow
    /// <summary>
    /// Thresholds are fractions of healthMax. At 300 max, health of 99 or less gives the eight-way
    /// phase, 100 to 201 the three-way phase, and above 201 the single shot. Clients run this too,
    /// and ShootBarrage reads shootTime from its local copy, while shot type and speed arrive in
    /// the RPC.
    /// </summary>
    private void PhaseLogic()
    {
        //Phase 1
        if (health <= healthMax * .33f)
        {
            shotSpeed = 7f;
            otterShotType = OtterShotType.Eight;
            shootTime = .4f;
            idleTime = .5f;
            transitionTime = 0.25f;
            warningFlashTime = .4f;
        }
        //Phase 2
        else if (health <= healthMax * .67f)
        {
            shotSpeed = 6f;
            otterShotType = OtterShotType.Tri;
            shootTime = .55f;
            idleTime = 1f;
            transitionTime = .4f;
            warningFlashTime = .8f;
        }
        else
        {
            shotSpeed = 5f;
            otterShotType = OtterShotType.Single;
            shootTime = .8f;
            idleTime = 2f;
            transitionTime = .6f;
            warningFlashTime = 1.2f;
        }
    }
    #endregion

    #region Attack
    private IEnumerator BackToIdle()
    {
        // Waits out the emerge transition before idling; idleTime then sets the pause before the
        // next attack.
        yield return CoolFunctions.GetWait(WATER_TRANSITION_TIME);
        SetOtterState(OtterState.Idle);
        yield return CoolFunctions.GetWait(idleTime);
        if (isServer)
        {
            ChooseAction();
        }
    }
    [Server]
    private void ChooseAction()
    {
        // Every action is a shot, so the otter attacks once after each surfacing.
        CmdShoot();
    }
    [Command(requiresAuthority = false)]
    private void CmdShoot()
    {
        SetOtterState(OtterState.Roar);
        StartCoroutine(Shoot());
    }
    [Server]
    private IEnumerator Shoot()
    {
        float scale = 1f;
        if (TrinketManager.CheckToShrinkRay())
        {
            scale = TrinketManager.SHRINK_RAY_SCALE;
        }
        RpcShoot(otterShotType, shotSpeed, scale);

        // Covers the client barrage, which waits shootTime before each volley: three volleys, or
        // four for Eight, then transitionTime. In the lowest-health phase that is 0.4 * 4 + 0.25 =
        // 1.85 seconds before RoarEnd.
        float endTime = shootTime * 3f + transitionTime;
        if (otterShotType == OtterShotType.Eight)
        {
            endTime = shootTime * 4f + transitionTime;
        }

        yield return CoolFunctions.GetWait(endTime);
        SetOtterState(OtterState.RoarEnd);

        yield return CoolFunctions.GetWait(transitionTime);
        StartCoroutine(Submerge());
    }
    [ClientRpc]
    private void RpcShoot(OtterShotType _otterShotType, float _speed, float _scale)
    {
        StartCoroutine(ShootBarrage(_otterShotType, _speed, _scale));
    }
    private IEnumerator ShootBarrage(OtterShotType _otterShotType, float _speed, float _scale)
    {
        enemyTarget = GenerateRandomPlayerTarget();
        if (_otterShotType == OtterShotType.Single)
        {
            // Three single shells, each aimed by PreShootRoar at a freshly picked player.
            for (int i = 0; i < 3; i++)
            {
                yield return CoolFunctions.GetWait(shootTime);
                PreShootRoar();
                EnemyBulletController bullet = PoolManager.Instance.GetEnemyBulletPool().Spawn(shootPoint.position).GetComponent<EnemyBulletController>();
                bullet.SetEnemyContentObject(seashellBulletContentObject);
                bullet.Activate(isServer, shootAngle, _scale);
                bullet.SetSpeed(_speed);
            }
        }
        else if (_otterShotType == OtterShotType.Tri)
        {
            for (int i = 0; i < 3; i++)
            {
                yield return CoolFunctions.GetWait(shootTime);
                PreShootRoar();
                // j of -1, 0 and 1 gives a fan at -45, 0 and +45 degrees around the aim.
                for (int j = -1; j < 2; j++)
                {
                    EnemyBulletController bullet = PoolManager.Instance.GetEnemyBulletPool().Spawn(shootPoint.position).GetComponent<EnemyBulletController>();
                    bullet.SetEnemyContentObject(seashellBulletContentObject);
                    bullet.Activate(isServer, shootAngle + j * 45f, _scale);
                    bullet.SetSpeed(_speed);
                }
            }
        }
        else if (_otterShotType == OtterShotType.Eight)
        {
            for (int i = 0; i < 4; i++)
            {
                yield return CoolFunctions.GetWait(shootTime);
                PreShootRoar();
                // Eight shells 45 degrees apart make a full ring, starting from the aim angle.
                for (int j = 0; j < 8; j++)
                {
                    EnemyBulletController bullet = PoolManager.Instance.GetEnemyBulletPool().Spawn(shootPoint.position).GetComponent<EnemyBulletController>();
                    bullet.SetEnemyContentObject(seashellBulletContentObject);
                    bullet.Activate(isServer, shootAngle + j * 45f, _scale);
                    bullet.SetSpeed(_speed);
                }
            }
        }
    }
    #endregion
    #region Movement
    #region Submerge/Emerge
    [Server]
    private IEnumerator Submerge()
    {
        RpcPlayOtterSound(OtterState.Submerge);
        SetOtterState(OtterState.Submerge);

        yield return CoolFunctions.GetWait(WATER_TRANSITION_TIME);

        SetOtterState(OtterState.Underwater);
        // The jump happens while Underwater, when the colliders are off.
        SetPosition(GetRandomSpotAroundRaftGrid());

        yield return CoolFunctions.GetWait(BASIC_TRANSITION_TIME);

        StartCoroutine(Emerge());
    }
    [Server]
    private IEnumerator Emerge()
    {
        SetOtterState(OtterState.Warning);

        // warningFlashTime is set by phase and is how long players get before the otter surfaces.
        yield return CoolFunctions.GetWait(warningFlashTime);

        RpcPlayOtterSound(OtterState.Emerge);
        SetOtterState(OtterState.Emerge);

        StartCoroutine(BackToIdle());
    }
    [ClientRpc]
    private void RpcPlayOtterSound(OtterState _state)
    {
        // Any other state plays nothing.
        switch(_state)
        {
            case OtterState.Emerge:
                audioEmerge.PlaySpacialInstance(centerTransform);
                break;
            case OtterState.Submerge:
                audioSubmerge.PlaySpacialInstance(centerTransform);
                break;
            case OtterState.Roar:
                audioRoar.PlaySpacialInstance(centerTransform);
                break;
        }
        
    }
    #endregion
    #endregion
    #region Others
    private void PreShootRoar()
    {
        // On a client this changes only the local copy of the SyncVar; the value that syncs is the
        // one the server sets.
        SetOtterState(OtterState.Roar);
        // Restarts the roar sound at each volley.
        audioRoar.StopInstance();
        audioRoar.PlaySpacialInstance(centerTransform);
        enemyTarget = GenerateRandomPlayerTarget();

        // Points from the target toward the boss, with y negated and the vector normalized, before
        // CoolFunctions.Angle turns it into the bullet angle minus 270 degrees.
        facingDirection = centerTransform.position - enemyTarget.position;
        facingDirection = new Vector2(facingDirection.x, -facingDirection.y).normalized;
        shootAngle = CoolFunctions.Angle(facingDirection) - 270;
    }
    public void SetOtterState(OtterState _state)
    {
        otterState = _state;
        // Entering Underwater or Warning removes any third eye portal.
        if(GetUnderwater())
        {
            DestroyThirdEyePortal();
        }
    }
    public override bool GetUnderwater()
    {
        // Warning counts as underwater, so the boss stays untouchable through the warning flash.
        return otterState == OtterState.Underwater || otterState == OtterState.Warning;
    }
    protected override void SpriteFlipUpdate()
    {
        // The foam sprite is mirrored together with the body.
        sr.flipX = !facingRight;
        foamSR.flipX = !facingRight;
    }
    #endregion
}
