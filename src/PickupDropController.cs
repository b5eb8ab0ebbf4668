/*
 * Runs a networked pickup that drifts with the wind on water, slides toward a raft's pickup point
 * once on land, can be pulled toward a magnet target, may fall in from the air, and returns to its
 * pool after a timer or when far offscreen. Update handles per-frame visuals and timers and
 * FixedUpdate handles physics movement, but both do nothing unless the synced setup flag is true.
 * Activate resets all state; the server calls it from OnStartServer and pure clients call it from
 * OnStartClient. Movement and destruction decisions run only where isServer is true, while visual
 * effects run on every peer. All removal goes through CmdPoolDestroySelf, which updates pool
 * counters, returns the object to its pool and unspawns it from the network.
 */
using FMOD.Studio;
using System.Collections;
using Mirror;
using UnityEngine;
using UnityEngine.Rendering;
using JamesFrowen.Spawning;
using Torrolin.Works;

public class PickupDropController : NetworkBehaviour, IPickup
{
    #region Variables

    #region Editor
    [Header("Pickup Drop")]
    [SerializeField]
    protected PickupDropType dropType = default;
    [SerializeField]
    protected GroundState groundState = GroundState.Water;
    [SerializeField]
    protected bool available = true;

    /// <summary>
    /// Synced from the server; while false, Update and FixedUpdate skip all logic. In the code
    /// shown, only ResetValues writes it, and it sets it to false.
    /// </summary>
    [SyncVar][SerializeField]
    protected bool setup = false;
    /// <summary>
    /// Only the server counts this down, so clients follow the synced value to decide when to start
    /// flashing.
    /// </summary>
    [SyncVar][SerializeField]
    protected float despawnTimer = 30f;
    [SyncVar][SerializeField]
    protected bool despawnAfterTime = true;
    [SerializeField]
    protected float speed = 5f;
    [SerializeField]
    protected float poofScale = 1f;
    [SerializeField]
    protected bool stickToRaft = true;

    [Header("Reference")]
    [SerializeField]
    protected LayerMask groundLayer = default;
    [SerializeField]
    protected SpriteRenderer sr = default;
    [SerializeField]
    protected SpriteRenderer shadowSprite = default;
    [SerializeField]
    protected RaftCheckerController raftChecker = default;
    [SerializeField]
    protected Transform closestRaftTrans = default;

    [Header("Bobbing")]
    [SerializeField]
    protected bool bob = false;
    [SerializeField]
    protected bool stretchBob = false;
    [SerializeField]
    protected AnimationCurve bobCurve = default;
    protected float bobTime = 0f;
    protected float srScaleX = 1f;
    protected float srScaleY = 1f;

    [Header("Air Drop")]
    [SyncVar][SerializeField]
    protected float airHeight = 0;
    protected float existTime = 0;
    [SerializeField]
    protected AirDropValues airDropValues = new AirDropValues(AirDropType.Pickup);

    [Header("Magnet")]
    [SerializeField]
    protected MagnetValues magnetValues = new MagnetValues();

    #endregion

    /// <summary>
    /// Holds the inspector value captured in Awake, so Activate can restore the full timer when a
    /// pooled instance is reused.
    /// </summary>
    protected float despawnTimerStart = default;
    protected bool flashing = false;
    protected const float FLASH_INTERVAL_TIME = 0.25f;
    protected float flashTime = 0f;
    protected const float TIME_DISPLAY_FLASHING = 5f;
    protected const float HEIGHT_MAX = 4f;

    protected PrefabPoolBehaviour poolBehaviour = default;
    protected Transform trans = default;
    protected Transform srTrans = default;
    protected Transform shadowTrans = default;
    protected SortingGroup sortingGroup = default;
    protected Rigidbody2D rb = default;
    protected CircleCollider2D cc = default;

    protected float currentSpeed = 5f;
    protected Vector3 windDirectionOnSpawn = Vector3.zero;
    protected float ghostSlow = 1f;

    // For NEW Magnet and New 'Move To Raft' Logic
    protected const float SPEED_MODIFIER = 0.0025f;
    protected Vector2 magnetDirection = Vector2.zero;
    /// <summary>
    /// Distance below which raft-following stops moving the body, so it does not jitter on the
    /// pickup point.
    /// </summary>
    protected const float LOWEST_RAFT_CLOSE = 0.001f;

    #endregion

    #region Base Unity Callbacks

    /// <summary>
    /// Caches components and start values once. If sr is missing, srTrans falls back to the root
    /// transform so later code always has a transform to move.
    /// </summary>
    protected virtual void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        cc = GetComponent<CircleCollider2D>();
        poolBehaviour = GetComponent<PrefabPoolBehaviour>();
          
        trans = transform;
        shadowTrans = shadowSprite.transform;
        despawnTimerStart = despawnTimer;
        
        magnetValues.SetupMagnetStrengthStart();
        

        if (sr != null)
        {
            srTrans = sr.transform;
            sortingGroup = sr.GetComponent<SortingGroup>();
            // Stores the sprite's rest offset so Activate can put it back after bobbing or an air
            // drop has moved it.
            airDropValues.SetSRLocalPosStart(srTrans.localPosition);
        }
        else
            srTrans = trans;

    }

    protected virtual void Update()
    {
        if (setup)
        {
            // Runs first so the steps after it read this frame's ground state.
            GroundLogic();
            OffScreenDeath();
            DespawnTimerUpdate();
            SortingOrderUpdate();
            BobUpdate();
            KeepScaleUpdate();
            AirUpdate();
        }
    }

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
    /// Puts a pooled instance back to a fresh state: on water, available, full despawn timer, no
    /// flashing, no air height, default sprite transform and colour, no magnet force, and no cached
    /// raft.
    /// </summary>
    public virtual void Activate()
    {
        SetGroundState(GroundState.Water);
        SetAvailable(true);

        existTime = 0f;
        despawnTimer = despawnTimerStart;
        SetFlashing(false);

        airHeight = 0f;
        airDropValues.Setup();

        bobTime = 0;

        // Visually revert back to normal
        sr.color = Color.white;
        srTrans.localPosition = airDropValues.GetSRLocalPosStart();
        srTrans.localScale = Vector3.one;
        srTrans.localEulerAngles = Vector3.zero;
        shadowSprite.enabled = false;


        magnetDirection = Vector2.zero;
        ghostSlow = 1f;

        // Set up for magnet
        magnetValues.ResetMagnetValues();

        // Rotates the down vector (0,-1,0) by the wind angle around z; for example, 90 degrees
        // gives (1,0,0). The direction is fixed here, so the drift direction does not change for
        // the life of this spawn.
        windDirectionOnSpawn = Quaternion.Euler(new Vector3(0, 0, GameManager.Instance.GetWindDirection())) * new Vector3(0f, -1f, 0f);
        currentSpeed = speed * GameManager.Instance.GetWindSpeed();

        ResetCurrentRaft();
    }

    /// <summary>
    /// Clearing setup stops all Update and FixedUpdate logic, and clearing available stops players
    /// from taking the pickup while it is removed.
    /// </summary>
    public virtual void ResetValues()
    {
        setup = false;
        SetAvailable(false);
    }

    #endregion

    #region Network Sync
    public override void OnStartServer()
    {
        base.OnStartServer();
        Activate();
    }

    public override void OnStartClient()
    {
        base.OnStartClient();
        // A host is both server and client and has already run Activate in OnStartServer, so this
        // check keeps it from running twice.
        if(!isServer)
            Activate();
    }

    #endregion

    #region Updates

    /// <summary>
    /// Air is handled by AirUpdate and LandFromAir, so it is skipped here. Moving from land back to
    /// water clears the cached raft so the next landing finds its raft again.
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
        if (GetGroundState() != GroundState.Water)
        {
            SetGroundState(GroundState.Water);
            ResetCurrentRaft();
        }
    }

    /// <summary>
    /// Caches the current raft's pickup point once, then moves toward it by at most currentSpeed *
    /// ghostSlow * SPEED_MODIFIER per physics step. Unlike wind and magnet movement, this has no
    /// isServer check.
    /// </summary>
    protected void StickToRaftLogic()
    {
        if (stickToRaft)
            if (groundState == GroundState.Land)
            {
                if (closestRaftTrans == null)
                    if (raftChecker.GetCurrentRaft() != null)
                        closestRaftTrans = raftChecker.GetCurrentRaft().GetPickUpPoint();

                if (closestRaftTrans != null)
                    if (CoolFunctions.SmartDistance(trans.position, closestRaftTrans.position) > LOWEST_RAFT_CLOSE)
                    {
                        float calculatedSpeed = currentSpeed * ghostSlow * SPEED_MODIFIER;
                        Vector2 newPos = Vector2.MoveTowards(trans.position, closestRaftTrans.position, calculatedSpeed);
                        rb.MovePosition(newPos);
                    }
            }
    }

    /// <summary>
    /// bobTime advances at half the frame time, so one bob cycle lasts 2 seconds. When it wraps,
    /// the sprite squashes wide (1.4 by 0.75). Between 0.18 and 0.22 it stretches tall (0.75 by
    /// 1.25). KeepScaleUpdate then eases the scale back to 1. In water, everything resets to rest.
    /// </summary>
    protected void BobUpdate()
    {
        if (bob)
        {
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

                // Lifts the sprite by the curve value times 0.33, so a curve peak of 1 raises it
                // by a third of a unit.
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
    }

    /// <summary>
    /// Eases each axis toward 1 with a lerp factor of deltaTime * 6; at 60 fps that factor is 0.1,
    /// so 1.4 becomes 1.36 on the next frame. Only here is localScale written, so bob squash is
    /// visible only when stretchBob is set.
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

    /// <summary>
    /// Server only, on water, and only when no magnet target is set. The speed is refreshed from
    /// the current wind speed on each call, but the direction stays the one captured in Activate.
    /// </summary>
    protected virtual void MoveWithWind()
    {
        if (groundState == GroundState.Water && isServer)
            if (!magnetValues.GetHasMagnetTarget())
            {
                currentSpeed = speed * GameManager.Instance.GetWindSpeed();

                float calculatedSpeed = currentSpeed * ghostSlow * SPEED_MODIFIER;
                rb.MovePosition(rb.position + calculatedSpeed * CoolFunctions.GetVector2FromVector3(windDirectionOnSpawn));
            }
    }

    /// <summary>
    /// Sorts by the sprite's world y and passes an offset of 300 while airborne. A SortingGroup is
    /// used in place of the SpriteRenderer when one exists.
    /// </summary>
    protected virtual void SortingOrderUpdate()
    {
        if(sortingGroup != null)
            CoolFunctions.SortingOrderUpdate(sortingGroup, srTrans.position.y, groundState == GroundState.Air ? 300 : 0);
        else
            CoolFunctions.SortingOrderUpdate(sr, srTrans.position.y, groundState == GroundState.Air ? 300 : 0);
    }

    #endregion

    #region Logic

    #region Magnet

    /*
     * Keeping Magnet Related logic in its own function so it's easier to separate.
     */
    protected virtual void MagnetLogic()
    {
        // Magnet pull is server authoritative. It sets the velocity toward the target at the
        // current strength, then lets MagnetValues update that strength. With no target, or once
        // within 0.05 units, it zeros the velocity and resets the strength on every physics step.
        if (isServer)
        {
            if (magnetValues.GetHasMagnetTarget())
                if (CoolFunctions.SmartDistance(trans.position, magnetValues.GetMagnetTargetPosition()) > 0.05f)
                {
                    magnetDirection = (magnetValues.GetMagnetTargetPosition() - trans.position).normalized;
                    rb.velocity = magnetDirection * magnetValues.GetMagnetStrength();
                    magnetValues.MagnetStrengthLogic();
                    return;
                }
            StopMagnetForce();
        }
    }

    #endregion

    #region Player Interactions
    /// <summary>
    /// Stays false while airborne, whatever the available flag says.
    /// </summary>
    public virtual bool GetAvailable()
    {
        return available && groundState != GroundState.Air;
    }

    public GroundState GetGroundState()
    {
        return groundState;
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

    public void SetAvailable(bool _on)
    {
        available = _on;
    }

    protected virtual void SetGroundState(GroundState _groundState)
    {
        groundState = _groundState;
    }

    //return value is if target was set or not, player can be false but still set if new target is done.
    public virtual bool SetMagnetTarget(MagnetType _magnetType, Transform _targetTrans, bool _on, int _magnetIndex = -1)
    {
        return magnetValues.TrySetupNewTarget(_magnetType, _targetTrans, _on, _magnetIndex);
    }

    public void RemoveSelfAsMagnetTarget(MagnetType _magnetType, int _magnetIndex)
    {
        magnetValues.RemoveIndexAsTarget(_magnetType, _magnetIndex);
    }

    protected void ResetCurrentRaft()
    {
        raftChecker.ResetCurrentRaft();
        closestRaftTrans = null;
    }

    public void SetDespawnAfterTime(bool _on)
    {
        despawnAfterTime = _on;
    }

    public void SetFlashing(bool _on)
    {
        flashing = _on;
    }

    /// <summary>
    /// Clears local state first, so the pickup stops updating at once. The command does not require
    /// authority, so any client can remove it.
    /// </summary>
    public virtual void Unspawn()
    {
        ResetValues();
        CmdPoolDestroySelf(true);
    }

    /// <summary>
    /// Runs on the server. It decrements the pool's count for this drop type, counts destroyed
    /// chests, optionally plays the poof through an RPC, then returns the object to the pool and
    /// unspawns it on the network.
    /// </summary>
    [Command(requiresAuthority = false)]
    protected void CmdPoolDestroySelf(bool _poofEffect)
    {
        PoolManager.Instance.AddDropCount(dropType, -1);

        if (GetPickupDropType() == PickupDropType.Chest)
            PoolManager.Instance.IncrementChestsDestroyed();

        ResetValues();

        if (_poofEffect)
            PoofDeathEffect();

        poolBehaviour.Unspawn();
        NetworkServer.UnSpawn(gameObject);
    }

    protected virtual void PoofDeathEffect()
    {
        PoolManager.Instance.RpcSpawnPoofEffect(srTrans.position, false, poofScale);
    }

    /// <summary>
    /// Every peer counts existTime, but only the server acts on it. After a 10-second grace period,
    /// going past the offscreen distance on either axis removes the pickup without a poof.
    /// </summary>
    protected void OffScreenDeath()
    {
        existTime += Time.deltaTime;
        
        if(isServer)
            if (existTime > 10f)
            {
                if (Mathf.Abs(trans.position.x) > GameManager.Instance.GetOffscreenDistance().x || Mathf.Abs(trans.position.y) > GameManager.Instance.GetOffscreenDistance().y)
                    CmdPoolDestroySelf(false);
            }
    }

    /// <summary>
    /// Waits 0.65 seconds, then removes the pickup with a poof.
    /// </summary>
    protected IEnumerator DelayedDestroy()
    {
        yield return CoolFunctions.GetWait(0.65f);
        CmdPoolDestroySelf(true);
    }

    /// <summary>
    /// With the default 30 seconds, flashing starts after 25 seconds and the server removes the
    /// pickup at 0. Because ResetValues clears setup, the removal call does not repeat on later
    /// frames.
    /// </summary>
    protected void DespawnTimerUpdate()
    {
        if (despawnAfterTime)
        {
            if (despawnTimer > 0)
            {
                if (isServer)
                    despawnTimer -= Time.deltaTime;

                if (despawnTimer < TIME_DISPLAY_FLASHING)
                    SetFlashing(true);
            }
            else
                if(isServer)
                    DespawnAfterTimer();

            if (flashing)
            {
                flashTime += Time.deltaTime;

                // Every 0.25 seconds the alpha toggles between 0.3 and 0.75; starting from opaque
                // white, the first toggle goes to 0.3.
                if (flashTime > FLASH_INTERVAL_TIME)
                {
                    if (sr.color.a != 0.3f)
                        sr.color = CoolFunctions.ChangeColorAlpha(Color.white, 0.3f);
                    else
                        sr.color = CoolFunctions.ChangeColorAlpha(Color.white, 0.75f);

                    flashTime = 0;
                }
            }
        }
    }
    
    /// <summary>
    /// Virtual hook so subclasses can change what happens when the timer runs out.
    /// </summary>
    protected virtual void DespawnAfterTimer()
    {
        if (despawnAfterTime)
            CmdPoolDestroySelf(true);
    }

    #region Air

    /// <summary>
    /// The server moves the object. Targeted styles use MoveTowards, treating the stored vector as
    /// a destination and stopping there. The Random style adds the vector times speed each frame.
    /// Every peer places the sprite from the curve at airHeight, times the drop multiplier, times
    /// 4.
    /// </summary>
    protected void AirUpdate()
    {
        if (groundState == GroundState.Air)
        {
            if (isServer)
            {
                float calculatedSpeed = airDropValues.GetAirDropSpeed();

                if (airDropValues.GetSpawnDropStyle() == SpawnDropStyle.Point ||
                    airDropValues.GetSpawnDropStyle() == SpawnDropStyle.AvailableRaft ||
                    airDropValues.GetSpawnDropStyle() == SpawnDropStyle.ClosestRaft ||
                    airDropValues.GetSpawnDropStyle() == SpawnDropStyle.ClosestRaftUpOffset)
                {
                    trans.position = Vector2.MoveTowards(trans.position, airDropValues.GetAirDropDirection(), calculatedSpeed);
                }
                else if (airDropValues.GetSpawnDropStyle() == SpawnDropStyle.Random)
                {
                    trans.position += calculatedSpeed * airDropValues.GetAirDropDirection();
                }

                airHeight = airHeight + airDropValues.DropHeightRate();
            }
            
            srTrans.localPosition = new Vector3(0f, bobCurve.Evaluate(airHeight) * airDropValues.DropHeightMultiplier() * HEIGHT_MAX, 0f);

            // Skipped while the game is paused, so a falling item does not keep spinning.
            if (airDropValues.AirDropRotate && !TimeManager.Instance.GetPaused())
            {
                airDropValues.DropRotate();
                srTrans.localEulerAngles += airDropValues.GetAirRotate() * Vector3.forward;
            }

            shadowTrans.localEulerAngles = srTrans.localEulerAngles;

            int sortingValue = sortingGroup != null ? sortingGroup.sortingOrder : sr.sortingOrder;

            // Draws the shadow one order below the sprite so it always renders beneath it.
            shadowSprite.sortingOrder = sortingValue - 1;

            // The server clamps airHeight to exactly 1. Clients land once the synced value reaches
            // 1.
            if (airHeight >= 1f)
            {
                if (isServer)
                    airHeight = 1f;

                LandFromAir();
            }
        }
    }

    /// <summary>
    /// Runs on every client. It puts the pickup in the air, restarts the fall height, passes the
    /// drop settings to AirDropValues, and shows a shadow that copies the current sprite in the
    /// shadow colour.
    /// </summary>
    [ClientRpc]
    public void RpcAirDrop(SpawnDropStyle _dropStyle, Vector2 _direction, SpawnDropObjectStyle _airDropSpeedType = SpawnDropObjectStyle.Pickup)
    {
        SetGroundState(GroundState.Air);
        airHeight = 0f;
        airDropValues.AirDrop(_dropStyle, _direction, _airDropSpeedType);

        shadowSprite.color = MainManager.Instance.GetShadowColor();
        shadowSprite.sprite = sr.sprite;
        shadowSprite.enabled = true;
    }

    /// <summary>
    /// Decides between land and water from the raft checker at the moment of landing, then hides
    /// the shadow.
    /// </summary>
    protected virtual void LandFromAir()
    {
        if (raftChecker.GetOnGround())
            SetGroundState(GroundState.Land);
        else
            SetGroundState(GroundState.Water);

        shadowSprite.enabled = false;

        if (airDropValues.AirDropRotateReset)
            srTrans.localEulerAngles = Vector3.zero;
    }

    #endregion

    /// <summary>
    /// Resetting the strength here makes the next magnet pull start again from its base strength.
    /// </summary>
    protected void StopMagnetForce()
    {
        rb.velocity = Vector2.zero;
        magnetValues.SetupMagnetStrength();
    }

    #endregion

    #endregion

}
