/*
 * Runs a ranged enemy that walks toward its target until it is within a randomly chosen stop
 * distance, then fires on a countdown, shootTime, that only the server decrements and Mirror
 * syncs. Every peer derives the aim, the lock, the gun spin and its sound, and the pre-shot flash
 * from that countdown in GunUpdate. ShootUpdate on the server fires through a client RPC when the
 * countdown reaches zero, then restarts it. HeightUpdate bobs the sprite from a curve on the
 * server and syncs the height to all peers. The four update steps run only once setup is true.
 */
using Mirror;
using UnityEngine;

#region Main Class
/*
 * PIRATE CAPTAIN ENEMY CONTROLLER
 * CREATED: 30/11/2021
 * UPDATED: 09/02/2022
*/
#endregion

#region Sub Classes
#endregion

public class PirateCaptainEnemyController : EnemyController
{
    [Header("Pirate Values")]
    [SerializeField] protected Vector2 stopDistanceRange = new Vector2(6f, 8f);
    [SerializeField] private float shootTimeBegin = 3f;

    [SerializeField] private float bobRate = 0.5f;

    [Header("Pirate References")]
    [SerializeField] private PirateCaptainAnimatorController pirateAni;
    [SerializeField] private Transform gunRotato;
    [SerializeField] private Transform pirateVisual;
    [SerializeField] private SpriteRenderer gunVisual;
    [SerializeField] private SpriteRenderer gunVisualFlash;
    [SerializeField] private Transform muzzleFlashPoint;
    [SerializeField] protected Transform shootWarningPoint;
    [SerializeField] private AnimationCurve bobbingCurve;

    [Header("Pirate Prefabs")]
    [SerializeField] protected GameObject pirateMuzzleFlash;
    [SerializeField] protected EnemyContentObject enemyBulletContentObject;

    [Header("Audio")]
    [SerializeField] protected FMODAudio audioShoot;
    [SerializeField] protected FMODAudio audioGunSpin;

    protected bool createdWarningShootLine;

    [SyncVar] float height;
    [SyncVar] float shootTime;
    [SyncVar] bool lockShot;

    float bobTime;
    float stopDistance;
    float shootAngle;
    Vector2 facingDirection = Vector2.zero;

    bool shooting;
    bool moving;
    bool spinGun;
    bool spinGunSoundPlayed;

    float shootTimeStartSpinning; //Determined by game, has to be based on cocos since enemy rates are cocos
    float shootTimeStopSpinning; //Determined by game, has to be based on cocos since enemy rates are cocos
    float shootTimeLockShot; //Determined by game, has to be based on cocos since enemy rates are cocos

    //Pirate muzzle flash
    ParticleSystem muzzleFlashParticleSystem;

    protected override void Awake()
    {
        base.Awake();

        shootTime = shootTimeBegin;

        //Determined by game, has to be based on cocos since enemy rates are cocos
        shootTimeLockShot = shootTimeBegin * 0.1f;
        shootTimeStopSpinning = shootTimeBegin * 0.2f;
        shootTimeStartSpinning = shootTimeBegin * 0.9f;

        GameObject _ins = Instantiate(pirateMuzzleFlash, muzzleFlashPoint);
        muzzleFlashParticleSystem = _ins.GetComponent<ParticleSystem>();
    }

    protected override void Update()
    {
        base.Update();

        if (setup)
        {
            GunUpdate();
            ShootUpdate();
            HeightUpdate();
            ApperanceUpdate();
        }
    }

    public override void Activate()
    {
        base.Activate();

        shootTime = shootTimeBegin;
        lockShot = false;

        shooting = false;
        moving = false;
        spinGun = false;
        spinGunSoundPlayed = false;
        createdWarningShootLine = false;

        // Chosen once per activation, so each pirate holds its own range, between 6 and 8 by
        // default.
        stopDistance = Random.Range(stopDistanceRange.x, stopDistanceRange.y);
    }

    protected override void MovementLogic()
    {
        // While the aim is locked, the pirate neither moves nor turns to face the target.
        if (enemyTarget != null && !lockShot)
        {
            FaceRightUpdate();

            // The threshold is the square of stopDistance, e.g. 49 for a stop distance of 7. After
            // game over the pirate keeps moving instead of stopping to shoot.
            if (CoolFunctions.SmartDistance(trans.position, enemyTarget.position) > Mathf.Pow(stopDistance, 2) || GameManager.Instance.GetGameOver())
            {
                base.MovementLogic();
                moving = true;
            }
            else
            {
                moving = false;
                StartShooting();
            }
        }
    }

    protected void StartShooting()
    {
        if (!shooting)
        {
            shooting = true;
            // Only the first call has an effect. Starting at the stop-spinning value, 0.6 by
            // default, rather than the full time makes the first shot come quickly without a spin
            // phase. Shooting then stays on until the next Activate.
            shootTime = shootTimeStopSpinning;
        }
    }

    protected void GunUpdate()
    {
        if (enemyTarget != null)
        {
            lockShot = shootTime <= shootTimeLockShot;

            if (!lockShot)
            {
                createdWarningShootLine = false;
                // The vector points from the target to the pirate; its y is mirrored before
                // normalizing, and the angle is offset by 270 degrees for the gun transform.
                facingDirection = (centerTransform.position - enemyTarget.position);
                facingDirection = new Vector2(facingDirection.x, -facingDirection.y).normalized;

                shootAngle = CoolFunctions.Angle(facingDirection) - 270;
            }
            else
            {
                // The line is drawn once per lock with the frozen angle. Every peer clears the
                // flag while the aim is unlocked.
                if (!createdWarningShootLine)
                {
                    CreatePirateShootWarningLine(shootAngle);
                }
            }

            gunRotato.localEulerAngles = new Vector3(0, 0, shootAngle);

            // Both bounds are strict, so at the 0.6 value set by StartShooting the gun does not
            // spin. The sound plays once per spin phase because its flag resets only when spinning
            // ends.
            spinGun = (shootTime > shootTimeStopSpinning && shootTime < shootTimeStartSpinning);
            if (spinGun && !spinGunSoundPlayed)
            {
                audioGunSpin.PlaySpacialInstance(centerTransform);
                spinGunSoundPlayed = true;
            }
            else if (!spinGun)
            {
                spinGunSoundPlayed = false;
            }

            if (shootTime < shootTimeStopSpinning)
            {
                // Alpha grows as the countdown falls, e.g. 0.3 at shootTime 0.3, and it nears 0.6
                // just before the shot.
                gunVisualFlash.color = new Color(1, 1, 1, shootTimeStopSpinning - shootTime);
            }
            else
            {
                gunVisualFlash.color = new Color(1, 1, 1, 0);
            }
        }
    }

    protected void ShootUpdate()
    {
        if (!GameManager.Instance.GetGameOver() && health > 0)
        {
            gunVisual.flipY = sr.flipX;
            gunVisualFlash.flipY = sr.flipX;

            if (isServer)
            {
                // Only the server decrements the countdown; clients get its value through the
                // SyncVar.
                if (shootTime > 0)
                {
                    if (shooting)
                    {
                        shootTime = shootTime - Time.deltaTime;

                        if (shootTime <= 0)
                        {
                            float _shootScale = 1f;

                            if (TrinketManager.CheckToShrinkRay())
                            {
                                _shootScale = TrinketManager.SHRINK_RAY_SCALE;
                            }

                            //SHOOT!!
                            RpcPirateShoot(gunVisual.transform.position, shootAngle, _shootScale);
                            shootTime = shootTimeBegin;
                            createdWarningShootLine = false;
                        }
                    }
                }
            }
        }
    }

    protected void HeightUpdate()
    {
        if (isServer)
        {
            bobTime += Time.deltaTime * slowSpeed * ghostSlow;
            // bobTime runs from 0 to bobRate, so the curve is sampled from 0 to 1. Slow effects
            // scale the time step, so they stretch the bob cycle.
            height = bobbingCurve.Evaluate(bobTime / bobRate);

            if (bobTime >= bobRate)
            {
                bobTime = 0;
            }
        }

        // Applied on every peer from the synced height, at half its value.
        pirateVisual.localPosition = new Vector3(0f, height / 2f, 0f);
    }

    //Spawn pirate's bullet
    [ClientRpc] protected virtual void RpcPirateShoot(Vector2 _pos, float _angle, float _scale)
    {
        PirateMuzzleFlash(_angle);
        audioShoot.PlaySpacialInstance(centerTransform);

        EnemyBulletController _ins = PoolManager.Instance.GetEnemyBulletPool().Spawn(_pos).GetComponent<EnemyBulletController>();
        _ins.SetEnemyContentObject(enemyBulletContentObject);
        // isServer is passed as the first argument, so only the copy spawned on the server gets
        // true.
        _ins.Activate(isServer, _angle, _scale);
    }

    protected void PirateMuzzleFlash(float _angle)
    {
        if (muzzleFlashParticleSystem != null)
        {
            ParticleSystem.EmitParams _emitParams = new ParticleSystem.EmitParams();
            ParticleSystem.Particle _particle = new ParticleSystem.Particle();

            // The particle is rotated by the negated aim angle.
            _particle.rotation = -_angle;
            _emitParams.rotation = _particle.rotation;

            muzzleFlashParticleSystem.Emit(_emitParams, 1);
        }
    }

    protected virtual void CreatePirateShootWarningLine(float _angle)
    {
        createdWarningShootLine = true;
        CreateShootWarningLine(shootWarningPoint.position, _angle, 0.35f, 0.075f);
    }

    protected void ApperanceUpdate()
    {
        pirateAni.SetAniState(moving, spinGun);
        gunVisual.enabled = !GameManager.Instance.GetGameOver();
        gunVisualFlash.enabled = !GameManager.Instance.GetGameOver();
    }
}
