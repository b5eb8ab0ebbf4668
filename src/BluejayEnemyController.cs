/*
 * Drives a flying enemy through three synced ammo states. With full ammo it uses the base enemy
 * movement, and once its target comes within shooting range the server switches it to shooting. It
 * then fires a timed burst of missile bullets and flies straight horizontally with no ammo until a
 * restock timer on the server returns it to full. The synced state drives the animation and sprite
 * flipping on every instance. Movement, range checks and restocking run only on the server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class BluejayEnemyController : EnemyController
{
    // Constant
    private const float BLUEJAY_RESTOCK_TIME = 6;  // Time until the ammo is restocked

    /// <summary>
    /// The range is compared squared against SmartDistance, so 8 becomes 64.
    /// </summary>
    private const float BLUEJAY_SHOOT_DISTANCE = 8;
    /// <summary>
    /// A wait comes before each shot, so six shots take 6 × 0.4 = 2.4 seconds.
    /// </summary>
    private const float BLUEJAY_SHOOT_TIME_PER = 0.4f;
    private const int BLUEJAY_SHOOT_COUNT = 6;

    // Bluejay Visual References
    [Header("Seagull References")]
    [SerializeField] private BluejayAnimatorController bluejayAni;

    // Bluejay Values
    [Header("Seagull Values")]
    [SyncVar][SerializeField] protected BluejayState bluejayState = BluejayState.FullAmmo;

    // Shadow
    [Header("Shadow")]
    [SerializeField] protected SpriteRenderer shadowSprite;
    [SerializeField] protected Transform shadowTrans;

    // Audio
    [Header("Audio")]
    [SerializeField] protected FMODAudio audioShoot;

    // Moveing
    protected bool canFlipMovement = true;

    // State bool
    protected bool shooting = false;

    // Speed
    protected float noAmmoSpeed;
    /// <summary>
    /// Both speeds are derived from the base speed in Activate. For example, speed 10 gives
    /// noAmmoSpeed 12 and shootSpeed 6.5.
    /// </summary>
    protected float shootSpeed;


    public override void Activate()
    {
        base.Activate();

        // Set Bluejay State
        if (isServer)
        {
            SetBluejayState(BluejayState.FullAmmo);
        }

        // Center transform local euler angles
        shadowSprite.color = MainManager.Instance.GetShadowColor();
        // Resets any rotation left from an earlier use, because ShadowUpdate copies this rotation
        // onto the shadow.
        centerTransform.localEulerAngles = Vector3.zero;

        // Set speeds
        noAmmoSpeed = speed * 1.2f;
        shootSpeed = speed * 0.65f;

        // Set booleans
        shooting = false;

        // Moveing Booleans
        canFlipMovement = true;
    }

    protected override void Update()
    {
        base.Update();

        // Animation Logics
        BluejayAniLogic();

        // Check To Shoot
        CheckToShoot();
    }

    protected virtual void BluejayAniLogic()
    {
        // Pushed every frame so the animator always follows the synced state.
        bluejayAni.SetAniState(bluejayState);
    }

    protected override void SpriteFlipUpdate()
    {
        // Sprite Flip
        if(bluejayState != BluejayState.Shoot)
        {
            // Facing is frozen during the burst, so the bird keeps its heading while firing.
            base.SpriteFlipUpdate();
        }
    }

    protected override void ShadowUpdate()
    {
        if (shadowSprite != null)
        {
            shadowSprite.sprite = sr.sprite;
            shadowSprite.flipX = sr.flipX;
            shadowSprite.sortingOrder = sortingGroup.sortingOrder - 1;
            shadowTrans.localEulerAngles = centerTransform.localEulerAngles;

            // SmartDistance behaves as a squared distance, so its square root is the distance from
            // the world origin. At 4 units, calcX is 0.1 and the shadow sits at (0.3, 0.35).
            float calcX = Mathf.Sqrt(CoolFunctions.SmartDistance(centerTransform.position, Vector2.zero)) * 0.025f;

            // If calcX comes out as NaN, the shadow keeps its previous position instead of taking
            // NaN.
            if (!float.IsNaN(calcX))
            {
                shadowTrans.localPosition = new Vector2(3 * calcX, -6.5f * calcX) + Vector2.up;
            }
        }
    }

    protected override void MovementLogic()
    {
        // Check if server is active and not stunned
        if (isServer && !CheckIfStunned())
        {
            // Only the full-ammo state chases the target through the base logic; the other two
            // states fly level.
            if(bluejayState == BluejayState.FullAmmo)
            {
                // Base Movement Logic
                base.MovementLogic();
            }
            else
            {
                // Get speed
                float speed2 = GetFullSpeed(FullSpeedType.NoMod, bluejayState == BluejayState.Shoot ? shootSpeed : noAmmoSpeed);

                // Set Velocity to the direction * Speed + knockback
                rb.velocity = (Vector3.right * speed2 * (facingRight ? 1 : -1)) + GetKnockbackValueVector3();

                // Leaving the play space reverses the bird, but only after existTime passes 3.
                // canFlipMovement blocks another reversal for the next half second.
                if (canFlipMovement && existTime > 3 && !GameManager.Instance.CheckIfInPlaySpace(trans.position))
                {
                    // Flip Movement
                    StartCoroutine(FlipMovement());
                }
            }
        }
    }

    protected void CheckToShoot()
    {
        // Check to shoot
        if (isServer && bluejayState == BluejayState.FullAmmo && enemyTarget != null && CoolFunctions.SmartDistance(centerTransform.position, enemyTarget.position) < Mathf.Pow(BLUEJAY_SHOOT_DISTANCE, 2))
        {
            // Only the server starts a burst, and only from FullAmmo, so a burst cannot restart
            // while one is running.
            SetBluejayState(BluejayState.Shoot);
        }

        // This check runs on every instance that sees the synced Shoot state. The shooting flag
        // keeps each instance to one burst coroutine.
        if(bluejayState == BluejayState.Shoot && !shooting)
        {
            StartCoroutine(ShootAction());
        }
    }

    protected IEnumerator ShootAction()
    {
        shooting = true;
        for(int i = 0; i < BLUEJAY_SHOOT_COUNT; i++)
        {
            yield return CoolFunctions.GetWait(BLUEJAY_SHOOT_TIME_PER);
            // Each bullet spawns at the current center and is activated with angle 90 and the
            // local isServer flag.
            PoolManager.Instance.GetEnemyMissileBulletPool().Spawn(centerTransform.position).GetComponent<EnemyBulletController>().Activate(isServer, 90f);
        }

        // Done
        shooting = false;

        // Change State
        SetBluejayState(BluejayState.NoAmmo);

        // Start Restock
        if(isServer) 
            StartCoroutine(RestockAmmo());
    }

    [Server]
    protected IEnumerator FlipMovement()
    {
        facingRight = !facingRight;
        canFlipMovement = false;
        yield return CoolFunctions.GetWait(0.5f);
        canFlipMovement = true;
    }

    [Server]
    protected IEnumerator RestockAmmo()
    {
        // The restock wait of 6 seconds starts when the burst ends.
        yield return CoolFunctions.GetWait(BLUEJAY_RESTOCK_TIME);

        // Restock
        if (bluejayState == BluejayState.NoAmmo)
        {
            SetBluejayState(BluejayState.FullAmmo);
        }
    }




    /// <summary>
    /// Any client may call this, since no authority is required.
    /// </summary>
    [Command(requiresAuthority = false)]
    protected void CmdSetBluejayState(BluejayState _state)
    {
        SetBluejayState(_state);
    }
    protected void SetBluejayState(BluejayState _state)
    {
        bluejayState = _state;
    }
}
