/*
 * Drives one pool-spawned pickup through its whole life without any network calls. It drifts on
 * water, slides toward a raft's pickup point on land, falls from the air along a curve with a
 * shadow, can be pulled by magnet targets, and despawns after a timer or when it goes off screen.
 * Update and FixedUpdate do nothing while setup is false, and ResetValues clears setup on every
 * unspawn. Activate restores every per-life value, so a reused pooled object starts like a new
 * one. GroundLogic runs first in Update so that the later steps see this frame's ground state.
 */
using UnityEngine;
using UnityEngine.Rendering;
using JamesFrowen.Spawning;
using Torrolin.Works;

/// <summary>
/// The local twin of PickupDropController for pickups spawned from local pools on every client
/// (money, coins, souls): the same fields and logic with no network calls. PoolManager calls
/// Activate after spawning, and PoolDestroySelf returns the object to its pool.
/// </summary>
public class LocalPickupDropController : MonoBehaviour, IPickup
{
    #region Variables

    #region Editor
    [Header("Pickup Drop")]
    [SerializeField] protected PickupDropType dropType = default;
    /// <summary>
    /// Air also makes GetAvailable return false, stops GroundLogic from changing the state, and
    /// adds 300 to the sorting order until LandFromAir picks Land or Water.
    /// </summary>
    [SerializeField] protected GroundState groundState = GroundState.Water;
    [SerializeField] protected bool available = true;

    [SerializeField] protected bool setup = false;
    /// <summary>
    /// Counts down in DespawnTimerUpdate. Awake copies the inspector value into despawnTimerStart
    /// so that Activate can restore it on each reuse.
    /// </summary>
    [SerializeField] protected float despawnTimer = 30f;
    [SerializeField] protected bool despawnAfterTime = true;
    [SerializeField] protected float speed = 5f;
    [SerializeField] protected float poofScale = 1f;
    [SerializeField] protected bool stickToRaft = true;

    [Header("Reference")]
    [SerializeField] protected LayerMask groundLayer = default;
    [SerializeField] protected SpriteRenderer sr = default;
    [SerializeField] protected SpriteRenderer shadowSprite = default;
    [SerializeField] protected RaftCheckerController raftChecker = default;
    [SerializeField] protected Transform closestRaftTrans = default;

    [Header("Bobbing")]
    [SerializeField] protected bool bob = false;
    [SerializeField] protected bool stretchBob = false;
    [SerializeField] protected AnimationCurve bobCurve = default;
    /// <summary>
    /// Runs from 0 to 1 on land and wraps back to 0. The two scale values below are written to the
    /// sprite only when stretchBob is set.
    /// </summary>
    protected float bobTime = 0f;
    protected float srScaleX = 1f;
    protected float srScaleY = 1f;

    [Header("Air Drop")]
    [SerializeField] protected float airHeight = 0;
    /// <summary>
    /// Seconds since Activate. OffScreenDeath ignores the first 10 seconds, so a pickup spawned
    /// outside the bounds is not removed at once.
    /// </summary>
    protected float existTime = 0;
    [SerializeField] protected AirDropValues airDropValues = new AirDropValues(AirDropType.Pickup);

    [Header("Magnet")]
    [SerializeField] protected MagnetValues magnetValues = new MagnetValues();

    #endregion

    protected float despawnTimerStart = default;
    protected bool flashing = false;
    /// <summary>
    /// The sprite starts flashing once less than TIME_DISPLAY_FLASHING seconds remain. After that
    /// its alpha toggles every FLASH_INTERVAL_TIME seconds.
    /// </summary>
    protected const float FLASH_INTERVAL_TIME = 0.25f;
    protected float flashTime = 0f;
    protected const float TIME_DISPLAY_FLASHING = 5f;

    protected PrefabPoolBehaviour poolBehaviour = default;
    protected Transform trans = default;
    protected Transform srTrans = default;
    protected Transform shadowTrans = default;
    protected SortingGroup sortingGroup = default;
    protected Rigidbody2D rb = default;

    protected float currentSpeed = 5f;
    protected Vector3 windDirectionOnSpawn = Vector3.zero;
    protected float ghostSlow = 1f;

    /// <summary>
    /// Scales physics steps into per-step distances. For example, speed 5 with wind speed 1 and
    /// ghostSlow 1 gives 5 * 1 * 0.0025 = 0.0125 units per FixedUpdate.
    /// </summary>
    protected const float SPEED_MODIFIER = 0.0025f;
    protected Vector2 magnetDirection = Vector2.zero;
    /// <summary>
    /// StickToRaftLogic stops calling MovePosition once the pickup is within this distance of the
    /// raft point.
    /// </summary>
    protected const float LOWEST_RAFT_CLOSE = 0.001f;

    #endregion

    #region Base Unity Callbacks

    /// <summary>
    /// Caches components and transforms. shadowSprite must be assigned here because its transform
    /// is read unconditionally. When sr is missing, srTrans falls back to the root transform so
    /// that later srTrans uses still work.
    /// </summary>
    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        poolBehaviour = GetComponent<PrefabPoolBehaviour>();

        trans = transform;
        shadowTrans = shadowSprite.transform;
        despawnTimerStart = despawnTimer;

        // Records the starting magnet strength that ResetMagnetValues and SetupMagnetStrength
        // later return to.
        magnetValues.SetupMagnetStrengthStart();

        if (sr != null)
        {
            srTrans = sr.transform;
            sortingGroup = sr.GetComponent<SortingGroup>();
            airDropValues.SetSRLocalPosStart(srTrans.localPosition);
        }
        else
            srTrans = trans;
    }

    private void Update()
    {
        if (setup)
        {
            GroundLogic();
            OffScreenDeath();
            DespawnTimerUpdate();
            SortingOrderUpdate();
            BobUpdate();
            KeepScaleUpdate();
            AirUpdate();
        }
    }

    /// <summary>
    /// Movement that goes through the Rigidbody2D (magnet velocity and raft MovePosition) runs here
    /// at the physics rate rather than in Update.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        if (setup)
        {
            MagnetLogic();
            StickToRaftLogic();
        }
    }

    #endregion

    #region IPickup Interface
    /// <summary>
    /// Resets everything a previous life may have changed. The wind is sampled once per spawn: the
    /// down vector (0,-1,0) is rotated about Z by the wind angle, so 90 degrees gives (1,0,0).
    /// currentSpeed is speed times the current wind speed.
    /// </summary>
    public virtual void Activate()
    {
        SetGroundState(GroundState.Water);
        SetAvailable(true);

        existTime = 0f;
        despawnTimer = despawnTimerStart;
        flashing = false;

        airHeight = 0f;
        airDropValues.Setup();

        bobTime = 0;

        // Visually revert back to normal
        sr.color = Color.white;
        // Restores the sprite's local offset captured in Awake, undoing any bob or air-height
        // offset from the last life.
        srTrans.localPosition = airDropValues.GetSRLocalPosStart();
        srTrans.localScale = Vector3.one;
        srTrans.localEulerAngles = Vector3.zero;
        shadowSprite.enabled = false;

        magnetDirection = Vector2.zero;
        ghostSlow = 1f;
        magnetValues.ResetMagnetValues();

        windDirectionOnSpawn = Quaternion.Euler(new Vector3(0, 0, GameManager.Instance.GetWindDirection())) * new Vector3(0f, -1f, 0f);
        currentSpeed = speed * GameManager.Instance.GetWindSpeed();

        // Clears the cached raft point so that a reused pickup does not slide toward the raft from
        // its previous life.
        ResetCurrentRaft();
    }

    /// <summary>
    /// Stops the per-frame logic and makes the pickup unavailable to collectors until it is set up
    /// again.
    /// </summary>
    public void ResetValues()
    {
        setup = false;
        SetAvailable(false);
    }

    /// <summary>
    /// Returns false while airborne even when the available flag is true, so an item still falling
    /// cannot be collected.
    /// </summary>
    public virtual bool GetAvailable()
    {
        return available && groundState != GroundState.Air;
    }

    public Transform GetTransform()
    {
        return trans;
    }

    public PickupDropType GetPickupDropType()
    {
        return dropType;
    }

    public float GetMagnetRadiusDistance()
    {
        return magnetValues.GetMagnetRadiusDistance();
    }

    /// <summary>
    /// Returns the result of magnetValues.TrySetupNewTarget, so the caller learns whether this
    /// magnet took the pickup.
    /// </summary>
    public bool SetMagnetTarget(MagnetType _magnetType, Transform _targetTrans, bool _on, int _magnetIndex = -1)
    {
        return magnetValues.TrySetupNewTarget(_magnetType, _targetTrans, _on, _magnetIndex);
    }

    public void RemoveSelfAsMagnetTarget(MagnetType _magnetType, int _magnetIndex)
    {
        magnetValues.RemoveIndexAsTarget(_magnetType, _magnetIndex);
    }

    #endregion

    #region Updates

    /// <summary>
    /// Air is left alone because only LandFromAir ends a fall. While the checker reports ground,
    /// the state is set to Land every frame. On leaving ground it switches to Water once and clears
    /// the raft, so the next raft's pickup point is looked up afresh.
    /// </summary>
    protected void GroundLogic()
    {
        if (groundState == GroundState.Air)
            return;

        if (raftChecker.GetOnGround())
        {
            SetGroundState(GroundState.Land);
            return;
        }
        if (groundState != GroundState.Water)
        {
            SetGroundState(GroundState.Water);
            ResetCurrentRaft();
        }
    }

    /// <summary>
    /// Looks up the raft's pickup point the first time it is needed, then moves toward it by at
    /// most currentSpeed * ghostSlow * SPEED_MODIFIER per physics step. For example, with
    /// currentSpeed 5 that is 0.0125 units per step.
    /// </summary>
    protected void StickToRaftLogic()
    {
        if (stickToRaft && groundState == GroundState.Land)
        {
            if (closestRaftTrans == null && raftChecker.GetCurrentRaft() != null)
                closestRaftTrans = raftChecker.GetCurrentRaft().GetPickUpPoint();

            if (closestRaftTrans != null && CoolFunctions.SmartDistance(trans.position, closestRaftTrans.position) > LOWEST_RAFT_CLOSE)
                rb.MovePosition(Vector2.MoveTowards(trans.position, closestRaftTrans.position, currentSpeed * ghostSlow * SPEED_MODIFIER));
        }
    }

    /// <summary>
    /// bobTime advances at half the frame time, so one hop lasts 2 seconds. At each wrap the scale
    /// is set to a squash of 1.4 by 0.75. Between 0.18 and 0.22 it becomes a stretch of 0.75 by
    /// 1.25. The sprite height is bobCurve(bobTime) * 0.33. Water resets everything, and Air leaves
    /// everything untouched.
    /// </summary>
    protected void BobUpdate()
    {
        if (!bob)
            return;

        if (groundState == GroundState.Land)
        {
            bobTime += Time.deltaTime * .5f;

            if (bobTime >= 1f)
            {
                bobTime = 0f;
                srScaleX = 1.4f;
                srScaleY = 0.75f;
            }

            if (bobTime >= 0.18f && bobTime < 0.22f)
            {
                srScaleX = 0.75f;
                srScaleY = 1.25f;
            }

            srTrans.localPosition = new Vector3(0f, bobCurve.Evaluate(bobTime) * 0.33f, 0f);
        }
        else if (groundState == GroundState.Water)
        {
            bobTime = 0f;
            srTrans.localPosition = Vector3.zero;
            srScaleX = 1f;
            srScaleY = 1f;
        }
    }

    /// <summary>
    /// Eases each scale axis back toward 1 by a factor of deltaTime * 6. At 60 fps that factor is
    /// 0.1, so 1.4 becomes 1.36 in one frame.
    /// </summary>
    protected void KeepScaleUpdate()
    {
        if (stretchBob)
        {
            if (!Mathf.Approximately(srScaleX, 1f))
                srScaleX = Mathf.Lerp(srScaleX, 1f, Time.deltaTime * 6f);

            if (!Mathf.Approximately(srScaleY, 1f))
                srScaleY = Mathf.Lerp(srScaleY, 1f, Time.deltaTime * 6f);

            srTrans.localScale = new Vector3(srScaleX, srScaleY, 1f);
        }
    }

    protected void MoveWithWind()
    {
        if (groundState == GroundState.Water && !magnetValues.GetHasMagnetTarget())
        {
            currentSpeed = speed * GameManager.Instance.GetWindSpeed();
            rb.MovePosition(rb.position + currentSpeed * ghostSlow * SPEED_MODIFIER * CoolFunctions.GetVector2FromVector3(windDirectionOnSpawn));
        }
    }

    /// <summary>
    /// Sorting follows the sprite's world y. The 300 offset keeps airborne pickups drawn above
    /// grounded ones. A SortingGroup on the sprite, when present, takes priority over the
    /// SpriteRenderer.
    /// </summary>
    protected void SortingOrderUpdate()
    {
        int offset = groundState == GroundState.Air ? 300 : 0;
        if (sortingGroup != null)
            CoolFunctions.SortingOrderUpdate(sortingGroup, srTrans.position.y, offset);
        else
            CoolFunctions.SortingOrderUpdate(sr, srTrans.position.y, offset);
    }

    /// <summary>
    /// While a target exists and is farther than IPickup.MAGNET_MIN_DISTANCE, velocity points at
    /// the target at the current strength, and the strength is then updated for the next step.
    /// Otherwise the velocity is zeroed, so the pickup stops once close, and the strength is set up
    /// again.
    /// </summary>
    protected void MagnetLogic()
    {
        if (magnetValues.GetHasMagnetTarget() && CoolFunctions.SmartDistance(trans.position, magnetValues.GetMagnetTargetPosition()) > IPickup.MAGNET_MIN_DISTANCE)
        {
            magnetDirection = (magnetValues.GetMagnetTargetPosition() - trans.position).normalized;
            rb.velocity = magnetDirection * magnetValues.GetMagnetStrength();
            magnetValues.MagnetStrengthLogic();
            return;
        }

        rb.velocity = Vector2.zero;
        magnetValues.SetupMagnetStrength();
    }

    #endregion

    #region Logic

    public void SetAvailable(bool _on)
    {
        available = _on;
    }

    protected virtual void SetGroundState(GroundState _groundState)
    {
        groundState = _groundState;
    }

    protected void ResetCurrentRaft()
    {
        raftChecker.ResetCurrentRaft();
        closestRaftTrans = null;
    }

    /// <summary>
    /// Being collected takes the same path as any other unspawn, including the poof effect.
    /// </summary>
    public virtual void PickedUp()
    {
        Unspawn();
    }

    public virtual void Unspawn()
    {
        ResetValues();
        PoolDestroySelf(true);
    }

    // The poof is spawned locally, as every client spawns its own copy of this pickup.
    protected void PoolDestroySelf(bool _poofEffect)
    {
        // Clears setup and availability before the object goes back to the pool, so it does no
        // more work and cannot be collected while pooled.
        ResetValues();

        if (_poofEffect)
            PoolManager.Instance.SpawnDeathPoofEffect(srTrans.position, 3f, false, poofScale);

        poolBehaviour.Unspawn();
    }

    /// <summary>
    /// For example, if the off-screen x distance is 10 and the pickup sits at x = -12 after 11
    /// seconds, |x| exceeds 10 and it is returned to the pool without a poof.
    /// </summary>
    protected void OffScreenDeath()
    {
        existTime += Time.deltaTime;

        if (existTime > 10f && (Mathf.Abs(trans.position.x) > GameManager.Instance.GetOffscreenDistance().x || Mathf.Abs(trans.position.y) > GameManager.Instance.GetOffscreenDistance().y))
            PoolDestroySelf(false);
    }

    /// <summary>
    /// Once the timer reaches zero the pickup is removed with a poof. Each flash rebuilds the
    /// colour from white, switching alpha to 0.3 unless it is already 0.3, in which case it becomes
    /// 0.75.
    /// </summary>
    protected void DespawnTimerUpdate()
    {
        if (!despawnAfterTime)
            return;

        if (despawnTimer > 0)
        {
            despawnTimer -= Time.deltaTime;

            if (despawnTimer < TIME_DISPLAY_FLASHING)
                flashing = true;
        }
        else
        {
            PoolDestroySelf(true);
            return;
        }

        if (flashing)
        {
            flashTime += Time.deltaTime;

            if (flashTime > FLASH_INTERVAL_TIME)
            {
                sr.color = CoolFunctions.ChangeColorAlpha(Color.white, sr.color.a != 0.3f ? 0.3f : 0.75f);
                flashTime = 0;
            }
        }
    }

    #region Air

    /// <summary>
    /// For the targeted drop styles, the stored direction is a target point that the pickup moves
    /// toward. For Random it is a direction added every frame. airHeight rises by DropHeightRate
    /// per frame and drives the sprite's height through bobCurve. Rotation is skipped while the
    /// game is paused. The shadow copies the sprite's rotation and is drawn one order below it. At
    /// 1 the height is clamped and the pickup lands.
    /// </summary>
    protected void AirUpdate()
    {
        if (groundState != GroundState.Air)
            return;

        SpawnDropStyle dropStyle = airDropValues.GetSpawnDropStyle();
        if (dropStyle == SpawnDropStyle.Point || dropStyle == SpawnDropStyle.AvailableRaft || dropStyle == SpawnDropStyle.ClosestRaft || dropStyle == SpawnDropStyle.ClosestRaftUpOffset)
            trans.position = Vector2.MoveTowards(trans.position, airDropValues.GetAirDropDirection(), airDropValues.GetAirDropSpeed());
        else if (dropStyle == SpawnDropStyle.Random)
            trans.position += airDropValues.GetAirDropSpeed() * airDropValues.GetAirDropDirection();

        airHeight = airHeight + airDropValues.DropHeightRate();

        srTrans.localPosition = new Vector3(0f, bobCurve.Evaluate(airHeight) * airDropValues.DropHeightMultiplier() * 4f, 0f);

        if (airDropValues.AirDropRotate && !TimeManager.Instance.GetPaused())
        {
            airDropValues.DropRotate();
            srTrans.localEulerAngles += airDropValues.GetAirRotate() * Vector3.forward;
        }

        shadowTrans.localEulerAngles = srTrans.localEulerAngles;
        shadowSprite.sortingOrder = (sortingGroup != null ? sortingGroup.sortingOrder : sr.sortingOrder) - 1;

        if (airHeight >= 1f)
        {
            airHeight = 1f;
            LandFromAir();
        }
    }

    /// <summary>
    /// Switches to Air, which blocks collection and GroundLogic, and starts the height at 0. The
    /// shadow is shown as a tinted copy of the current sprite.
    /// </summary>
    public void AirDrop(SpawnDropStyle _dropStyle, Vector2 _direction, SpawnDropObjectStyle _airDropSpeedType)
    {
        SetGroundState(GroundState.Air);
        airHeight = 0f;
        airDropValues.AirDrop(_dropStyle, _direction, _airDropSpeedType);

        shadowSprite.color = MainManager.Instance.GetShadowColor();
        shadowSprite.sprite = sr.sprite;
        shadowSprite.enabled = true;
    }

    /// <summary>
    /// Whether the pickup lands or floats depends on whether the raft checker reports ground at the
    /// moment the fall ends.
    /// </summary>
    protected void LandFromAir()
    {
        SetGroundState(raftChecker.GetOnGround() ? GroundState.Land : GroundState.Water);
        shadowSprite.enabled = false;

        if (airDropValues.AirDropRotateReset)
            srTrans.localEulerAngles = Vector3.zero;
    }

    #endregion

    #endregion
}
