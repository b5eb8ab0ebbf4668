/*
 * Base behaviour for networked game entities: it keeps their health, ground, command and flash
 * state, their weapon visuals and shooting, overheat, knockback, air drops, rafts and trinket
 * effects. Subclasses drive it through Unity's Awake, Update and FixedUpdate, the 0.25-second
 * SlowUpdate loop, and virtual hooks such as GetTrinketCount, GetIsShooting, LocalDie and
 * TriggerCollide, which are neutral here. Shots and effects follow one network pattern. The owning
 * client acts locally at once, a Command relays the event to the server, and a ClientRpc replays
 * it on the other clients while the original sender skips it. Spawned bullets are tracked in
 * attackList so that later Rpcs can find non-real copies by attack index and destroy or explode
 * them.
 */
using Mirror;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Many members are virtual or empty so that subclasses replace the behaviour; base defaults such
/// as zero trinkets and never shooting keep every trinket formula at its neutral value.
/// </summary>
public class EntityBase : NetworkBehaviour
{
    [Header("Entity Stats")]
    public readonly SyncList<TrinketType> EntityTrinketsHeld = new SyncList<TrinketType>();

    [SerializeField] protected EntityType entityType;
    /// <summary>
    /// Normal is the only state in which the entity can be damaged, bounced or boarded onto the
    /// event ship; Dead and Ghost also hide a non-player's weapon.
    /// </summary>
    [SyncVar] [SerializeField] protected LivingState livingState;
    /// <summary>
    /// Starts in Shoot, so the weapon is drawn and aimed by default; any other state puts the
    /// weapon into its stowed pose in CheckWeaponState.
    /// </summary>
    [SyncVar] [SerializeField] protected CommandState commandState = CommandState.Shoot;
    [SerializeField] protected GroundState groundState;
    [SerializeField] protected RaftType currentRaftType;
    /// <summary>
    /// OnHealthChange runs as the Mirror hook when the server's value reaches clients; the base
    /// hook does nothing.
    /// </summary>
    [SyncVar(hook = nameof(OnHealthChange))] [SerializeField] protected float health = 3f;
    [SyncVar] [SerializeField] protected float healthMax = 3f;
    /// <summary>
    /// Stays -1 until SetPlayerIndex is called, and it is copied into every bullet and into its
    /// attack index, so bullets created earlier carry -1.
    /// </summary>
    [SyncVar] [SerializeField] protected int playerIndex = -1;
    /// <summary>
    /// OnStatIndexChange is the replication hook; subclasses override it to react.
    /// </summary>
    [SyncVar(hook = nameof(OnStatIndexChange))] [SerializeField] protected int statIndex = -1;

    [Header("Entity Synced/Local Stats")]
    [SyncVar] [SerializeField] protected float facingAngle;
    [SyncVar] [SerializeField] protected bool facingRight = true;
    [SyncVar] [SerializeField] protected bool moving;

    /// <summary>
    /// Scale forced onto the body when damaged; ScaleUpdate then lerps it back toward maxScaleSize,
    /// which gives a short squash.
    /// </summary>
    [SerializeField] protected Vector2 squishSize = new Vector2(1.5f, 0.75f);
    [SerializeField] protected Vector3 entityOffset = Vector2.zero;
    [SerializeField] protected float weaponOutScale = 1f;

    [SerializeField] protected List<PlayerAttackController> attackList = new List<PlayerAttackController>();

    /// <summary>
    /// Direction of the low-health pulse: true makes dyingFlashPower fall, false makes it rise, and
    /// it flips at the bounds below.
    /// </summary>
    protected bool dyingFlashFade = true;
    /// <summary>
    /// Lower and upper limits for the low-health pulse strength passed as the override power.
    /// </summary>
    protected Vector2 dyingFlashPowerMinMax = new Vector2(0.25f, 0.75f);

    // Cached Callers
    protected const float FLASH_RATE = 0.4f;
    /// <summary>
    /// Default damage cooldown returned by GetDamageCooldownMax and applied by
    /// ResetDamageCooldowns.
    /// </summary>
    protected const float DAMAGE_COOLDOWN = 0.5f;
    /// <summary>
    /// Length of the solid flash at the start of a FullWhite flash, which is taken out of the total
    /// flash time.
    /// </summary>
    protected const float DAMAGE_WHITE_FLASH_TIME = 0.15f;

    protected const float STARTING_BASE_DAMAGE_DEALT = 1f;
    protected const float STARTING_BASE_DAMAGE_TAKEN = 1f;

    protected const float MOVEMENT_MODIFER = 45f;
    protected const float AIR_DROP_BASE_SPEED = 25f;
    protected const float HEART_FLASH_TIME = 1.5f;
    protected const float DYING_FLASH_RATE = 0.5f;
    /// <summary>
    /// Charge gained per second at a fire-rate multiplier of 1; HoldShootAction scales it by
    /// GetShootRateTrinketValue.
    /// </summary>
    protected const float SHOOT_CHARGE_AMOUNT = 0.75f;
    /// <summary>
    /// Lower clamp for shootCharge, so one frame of holding already yields at least this charge.
    /// </summary>
    protected const float SHOOT_CHARGE_MIN = 0.1f;
    /// <summary>
    /// Radius around a Wall raft inside which the owner is pushed back out each frame.
    /// </summary>
    protected const float WALL_RAFT_DISTANCE = 1f;
    protected const float MOVE_ACCEL = 0.125f;
    protected const float MOVE_DECEL = 0.3f;
    /// <summary>
    /// Seconds standing on a Heal raft before each half-heart heal.
    /// </summary>
    protected const float HEAL_RAFT_COOLDOWN = 5f;

    /// <summary>
    /// Multiplier applied to the fire rate when GetAwesome is true.
    /// </summary>
    protected const float AWESOME_BUILD_RATE = 50f;
    protected const float AWESOME_FIRE_RATE = 20f;

    [Header("Entity Colliders")]
    [SerializeField] protected CircleCollider2D wallCollideCircle;
    [SerializeField] protected BoxCollider2D hurtbox;
    [SerializeField] protected RaftCheckerController raftChecker;
    [SerializeField] protected SpriteRenderer hurtboxVisual;

    [Header("Entity Visuals")]
    [SerializeField] protected StatusEffectController statusEffectController;
    [SerializeField] protected Transform centerTransform;
    [SerializeField] protected SpriteRenderer sr;
    [SerializeField] protected SortingGroup sortingGroup;
    [SerializeField] protected OffscreenIndicatorController offscreenIndicator;
    [SerializeField] protected ParticleSystem poofTrailParticleSystem;

    [Header("Weapon Basics")]
    [SerializeField] protected WeaponContentObject currentWeaponContentObject;
    [SerializeField] protected WeaponContentObject weaponContentObject;
    [SerializeField] protected Transform weaponParent;
    [SerializeField] protected Transform weaponObject;
    [SerializeField] protected Transform weaponChargeBallTrans;
    [SerializeField] protected SpriteRenderer weaponSprite;
    [SerializeField] protected PlayerWeaponController weaponController;

    [Header("Weapon Positions")]
    [SerializeField] protected Transform weaponShootPoint;
    [SerializeField] protected Transform muzzleFlashFrontPoint;
    [SerializeField] protected Transform muzzleFlashBackPoint;
    [SerializeField] protected Transform weaponBackPoint;

    [Header("Weapon Line Renderers")]
    [SerializeField] protected LineRenderer weaponLineRenderer;
    [SerializeField] protected LineRenderer weaponLineRendererOutOfRange;
    [SerializeField] protected SpriteRenderer weaponLineEndPoint;

    [Header("Materials")]
    [SerializeField] protected Shader entityShader;
    [SerializeField] protected Material defaultMat;
    protected Material entityMat;
    /// <summary>
    /// Replicated so that every client shows the same FullWhite, IFrame or NoFlash look in
    /// ColorFlashLogic.
    /// </summary>
    [SyncVar] [SerializeField] protected FlashState flashState;
    /// <summary>
    /// Handle of the running Flash coroutine so StopFlash can cancel it before another starts.
    /// </summary>
    protected Coroutine flashCoroutine;
    /// <summary>
    /// Time inside the current blink cycle; ColorFlashLogic wraps it at FLASH_RATE and Flash resets
    /// it at each phase change.
    /// </summary>
    protected float flashTime;
    /// <summary>
    /// Countdown for the heart-flash tint; while above zero it outranks every other colour effect.
    /// </summary>
    protected float heartFlashTime;
    protected Color heartFlashColor;
    protected float dyingFlashPower;

    [Header("Layer Masks")]
    [SerializeField] protected LayerMask groundLayer;
    [SerializeField] protected LayerMask enemyHurtBoxLayer;
    [SerializeField] protected LayerMask pickUpLayer;
    [SerializeField] protected LayerMask chestLayer;
    [SerializeField] protected LayerMask playerLayer;

    [Header("Shadow + Air")]
    [SerializeField] protected SpriteRenderer shadowSprite;
    [SerializeField] protected Transform shadowCenterTrans;
    [SerializeField] protected AnimationCurve airDropCurve;

    // Air
    [SerializeField] protected AirDropValues airDropValues = new AirDropValues(AirDropType.Entity);
    [HeaderAttribute("Air Drop")]
    [SyncVar] [SerializeField] protected float airHeight;

    // Overheat
    [SyncVar] protected float overheatMeter = 0f;
    [SyncVar] protected bool overheated = false;

    // Knockback
    [Range(0, 1)] protected float knockbackDecay = 0.8f;
    protected Vector2 knockbackDirection = Vector2.zero;

    // Scale Size
    [SyncVar] protected Vector2 currentScaleSize = Vector2.one;
    [SyncVar] protected Vector2 maxScaleSize = Vector2.one;

    protected float squishSpeed = 0.2f;
    /// <summary>
    /// When invulnerable, an enemy type given here still gets through GetInvulnerability; Blank
    /// means no exception.
    /// </summary>
    protected EnemyType invulnerableException = EnemyType.Blank;

    protected float currentKnockback;

    // Particle Systems
    protected ParticleMaterialEditController muzzleFrontFlashParticleSystem;
    protected ParticleMaterialEditController muzzleBackFlashParticleSystem;
    protected ParticleMaterialEditController behindFlashParticleSystem;
    protected ParticleMaterialEditController bulletCasingParticleSystem;

    // Shooting
    protected float shootCooldown = 0f;
    /// <summary>
    /// Charge from SHOOT_CHARGE_MIN up to 1, built while the shoot input is held.
    /// </summary>
    [SyncVar] protected float shootCharge = 0f;
    /// <summary>
    /// Running count of bullets created here, combined with playerIndex to form a unique attack
    /// index.
    /// </summary>
    protected int bulletCount = 0;
    
    protected Vector2 grenadeEndPoint = Vector2.zero;

    // Move
    [SyncVar] protected int abilityMoveUsedCount = 0;
    protected bool canShootOnWater = false;
    protected bool invulnerable = false;

    // Damage
    [SyncVar] protected float damageCooldown = 0f;
    protected float baseDamageDealt;
    protected float baseDamageTaken;
    /// <summary>
    /// Climbs while standing on a Heal raft on land and falls back toward zero elsewhere.
    /// </summary>
    protected float healRaftCooldown = 0f;

    // Trinkets
    protected float quickDrawColaTime = 0f;
    protected bool bffRingActive = false;
    protected bool lonelyBindleActive = false;
    protected bool familyToolboxActive = false;
    protected bool waterShoesActive = false;
    protected bool hauntedLanternActive = false;

    /// <summary>
    /// Read through GetOnEventShip, which also requires the Normal living state.
    /// </summary>
    protected bool onEventShip = false;
    protected bool awesome = false;

    // Components
    protected Rigidbody2D rb;
    protected Transform trans;
    protected Transform weaponSpriteTrans;
    protected Transform srTrans;
    protected Transform weaponLineEndPointTrans;
    protected Transform hurtboxVisualTrans;

    /// <summary>
    /// Caches components and transforms, sets the damage base values to their starting constants
    /// and starts the slow update loop; subclasses that override it must call base so these fields
    /// exist.
    /// </summary>
    protected virtual void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        trans = transform;
        weaponSpriteTrans = weaponSprite.transform;
        srTrans = sr.transform;

        // The line end point and hurtbox visual are optional, so their transforms are cached only
        // when assigned.
        if (weaponLineEndPoint != null)
        {
            weaponLineEndPointTrans = weaponLineEndPoint.transform;
        }

        if (hurtboxVisual != null)
        {
            hurtboxVisualTrans = hurtboxVisual.transform;
        }

        baseDamageDealt = STARTING_BASE_DAMAGE_DEALT;
        baseDamageTaken = STARTING_BASE_DAMAGE_TAKEN;

        // Started once here and never stopped, so SlowUpdateActions runs every 0.25 seconds for
        // the object's lifetime.
        StartCoroutine(SlowUpdate());
    }

    // Start is called before the first frame update.
    protected virtual void Start()
    {

    }

    // Update is called once per frame.
    protected virtual void Update()
    {
        // Subclasses that override Update must call base or call EntityUpdate themselves, or the
        // per-frame entity logic stops.
        EntityUpdate();
    }


    // FixedUpdate is called every fixed framerate frame.
    protected virtual void FixedUpdate()
    {

    }

    // This is for very important and main logic that the Entity runs through.
    protected void EntityUpdate()
    {
        // Runs each frame in this order: debug collider visuals, wall collider toggle, outline
        // colour refresh, raft effects, then the trinket timers.
        VisualizeColliders();
        WallCollisionLogic();
        AccessibilityChangeLogic();
        RaftStepLogic();
        TrinketLogic();
    }

    /// <summary>
    /// Resets height, prepares the air drop values and builds the material; ColorFlashLogic and the
    /// colour setters do nothing until entityMat exists.
    /// </summary>
    protected virtual void EntitySetup()
    {
        airHeight = 0f;
        airDropValues.Setup();
        EntityShaderSetup();
    }

    /// <summary>
    /// Gives each entity its own material instance so colour and override changes do not spread to
    /// others using the same shader.
    /// </summary>
    protected void EntityShaderSetup()
    {
        if (entityShader != null)
        {
            entityMat = new Material(entityShader);
            sr.material = entityMat;

            // Only players get an outline, coloured by whether the local peer owns this entity;
            // others get a clear line.
            if (entityType != EntityType.Player)
            {
                entityMat.SetColor("_LineColor", Color.clear);
            }
            else
            {
                entityMat.SetColor("_LineColor", OptionsManager.Instance.GetOutlinePlayerColor(GetIsOwned()));
            }
        }
        else
        {
            // A copy of defaultMat keeps entityMat non-null when no shader is set.
            entityMat = new Material(defaultMat);
        }
    }

    // This is for things like Enemies and events that do not need to be checked every frame.
    protected IEnumerator SlowUpdate()
    {
        // Endless loop that waits a quarter second between SlowUpdateActions calls.
        while (true)
        {
            yield return CoolFunctions.GetWait(0.25f); // 0.25f
            SlowUpdateActions();
        }
    }


    protected virtual void SlowUpdateActions()
    {

    }

    // Basic Functions
    protected void PlayerBulletShoot(BulletPackage _bulletPackage)
    {
        if (!isServer)
        {
            CallBulletShoot(_bulletPackage, currentWeaponContentObject);
        }

        CmdBulletShoot(_bulletPackage);
    }

    protected void PlayerBulletShootGrenade(BulletPackage _bulletPackage)
    {
        if (!isServer)
        {
            CallDoShootGrenade(_bulletPackage);
        }

        CmdBulletShootGrenade(_bulletPackage);
    }

    ///////////////////////////////////////////////////////////////////////
    [Command(requiresAuthority=false)]
    protected void CmdBulletShoot(BulletPackage _bulletPackage)
    {
        RpcBulletShoot(_bulletPackage);
    }

    [Command(requiresAuthority = false)]
    protected void CmdBulletShootGrenade(BulletPackage _bulletPackage)
    {
        RpcBulletShootGrenade(_bulletPackage);
    }

    [ClientRpc]
    protected void RpcBulletShoot(BulletPackage _bulletPackage)
    {
        // The host spawns here (it skipped the local spawn), other clients show the shot, and the
        // owning pure client skips because it already spawned.
        if (isServer || !isOwned)
        {
            CallBulletShoot(_bulletPackage, currentWeaponContentObject);
        }
    }

    [ClientRpc]
    protected void RpcBulletShootGrenade(BulletPackage _bulletPackage)
    {
        if (isServer || !isOwned)
        {
            CallDoShootGrenade(_bulletPackage);
        }
    }

    /// <summary>
    /// Spawns one pooled bullet per entry in the package and records each in attackList; nothing
    /// spawns if the weapon is null.
    /// </summary>
    protected void CallBulletShoot(BulletPackage _bulletPackage, WeaponContentObject _weapon)
    {
        if (_weapon != null)
        {
            for (int i = 0; i < _bulletPackage.BulletValues.Length; i++)
            {
                // Only the server's copy is marked Real; client copies are visual and are later
                // destroyed by attack index.
                _bulletPackage.BulletValues[i].Real = isServer;
                // Marks bullets fired by the local player's own player entity, never those of
                // enemies or other players.
                _bulletPackage.BulletValues[i].LocalPlayer = GetIsOwned() && entityType == EntityType.Player;

                Vector2 spawnPos = _bulletPackage.BulletValues[i].SpawnPos;

                BulletController playerBullet = PoolManager.Instance.GetPlayerBulletPool().Spawn(spawnPos).GetComponent<BulletController>();
                playerBullet.SetBulletInfo(this, _weapon, _bulletPackage.BulletValues[i]);
                // Kept so RpcDestroyFakeAttack and RpcExplodeFakeAttack can later find this bullet
                // by its attack index.
                attackList.Add(playerBullet);

                // Sets muzzle flash materials from each bullet's status effect, so after the loop
                // the last bullet's effect decides the look.
                SetStatusEffectMuzzleFlash(_bulletPackage.BulletValues[i].StatusEffect);
            }
        }
    }

    /// <summary>
    /// Same as CallBulletShoot but uses the current weapon and the grenade setup on each bullet,
    /// and does not change the muzzle flash material.
    /// </summary>
    protected void CallDoShootGrenade(BulletPackage _bulletPackage)
    {
        if (currentWeaponContentObject != null)
        {
            for (int i = 0; i < _bulletPackage.BulletValues.Length; i++)
            {
                _bulletPackage.BulletValues[i].Real = isServer;
                _bulletPackage.BulletValues[i].LocalPlayer = GetIsOwned() && entityType == EntityType.Player;

                Vector2 spawnPos = _bulletPackage.BulletValues[i].SpawnPos;

                BulletController playerBullet = PoolManager.Instance.GetPlayerBulletPool().Spawn(spawnPos).GetComponent<BulletController>();
                playerBullet.SetBulletInfoGrenade(this, currentWeaponContentObject, _bulletPackage.BulletValues[i]);
                attackList.Add(playerBullet);
            }
        }
    }

    /// <summary>
    /// Builds one bullet's values; each call increments bulletCount so the attack index differs
    /// between bullets of the same player, and it also rolls the bullet's status effect.
    /// </summary>
    protected BulletValues CreateBulletValues(Vector2 _spawnPos, float _baseDamage, float _speed, float _angle, float _charge, bool _critical)
    {
        BulletValues newBullet = default(BulletValues);

        // Incremented before use, so the first bullet of an entity uses count 1.
        bulletCount++;

        newBullet.SpawnPos = _spawnPos;
        newBullet.PlayerIndex = playerIndex;
        newBullet.AttackIndex = CoolFunctions.GetBulletIndex(playerIndex, bulletCount);
        newBullet.BaseDamage = _baseDamage;
        newBullet.Speed = _speed;
        newBullet.Angle = _angle;
        newBullet.Critical = _critical;
        newBullet.StatusEffect = CreateBulletStatusEffect();
        newBullet.Charge = _charge;

        return newBullet;
    }

    /// <summary>
    /// Only the owner builds charge. Example: at a multiplier of 1 and deltaTime 0.1 each frame
    /// adds 0.75 × 0.1 = 0.075, so from 0.1 the charge reaches 1 after 12 such frames.
    /// </summary>
    protected virtual void HoldShootAction()
    {
        if (GetIsOwned())
        {
            shootCharge = shootCharge + SHOOT_CHARGE_AMOUNT * GetShootRateTrinketValue() * Time.deltaTime;
            shootCharge = Mathf.Clamp(shootCharge, SHOOT_CHARGE_MIN, 1);
        }
    }

    /// <summary>
    /// All trinket, raft, cola, lantern and awesome factors are multiplied together, so each factor
    /// of 1 has no effect and the boosts compound.
    /// </summary>
    protected virtual float GetShootRateTrinketValue()
    {
        float yinYang = TrinketManager.EquationHyperbolicDown(GetTrinketCount(TrinketType.YVBlessing), 0.3f, false);
        float rattleGun = TrinketManager.EquationLinearUp(GetTrinketCount(TrinketType.RattlingGun), 0.1f, true);
        // The WaterloggedHammer count is multiplied by the rafts available, and the resulting
        // value is halved and added to 1.
        float hammer = TrinketManager.EquationHyperbolicUp(GetTrinketCount(TrinketType.WaterloggedHammer) * GetRaftsAvailable(), 0.1f, false) * 0.5f + 1f;
        float pickle = TrinketManager.EquationLinearUp(GetTrinketCount(TrinketType.SeaPickle), 0.35f, true);
        float marksmanRaft = currentRaftType == RaftType.Marksman ? 1.5f : 1f;
        // QuickdrawCola doubles the rate while its timer is running.
        float cola = GetQuickDrawColaActive() ? 2f : 1f;
        float lanternStack = GetTrinketCount(TrinketType.HauntedLantern) > 0 ? TrinketManager.HAUNTED_LANTERN_OWNED_FIRE_RATE_BUFF + TrinketManager.EquationLinearUp(GetTrinketCount(TrinketType.HauntedLantern), 0.04f, true) : 1f;
        float lanternActive = hauntedLanternActive ? TrinketManager.HAUNTED_LANTERN_RANGE_FIRE_RATE_BUFF : 1f;

        // Applies only when both the awesome flag and the debug setting are on, since it goes
        // through GetAwesome.
        float awesomeCoefficient = GetAwesome() ? AWESOME_FIRE_RATE : 1f;

        return yinYang * rattleGun * hammer * pickle * marksmanRaft * awesomeCoefficient * cola * lanternStack * lanternActive;
    }

    ///////////////////////////////////////////////////////////////////////
    [Command(requiresAuthority=false)]
    protected void CmdWeaponShootAppearance(float _angle)
    {
        RpcWeaponShootAppearance(_angle);
    }

    [ClientRpc]
    protected void RpcWeaponShootAppearance(float _angle)
    {
        // Same gating as RpcBulletShoot: the owner, who already played it locally, skips unless it
        // is the host.
        if (!GetIsOwned() || isServer)
        {
            CallWeaponShootAppearance(_angle);
        }
    }

    /// <summary>
    /// Plays the cosmetic side of a shot: restarts the shoot sound, emits casing and flash
    /// particles, kicks the weapon sprite back and applies shooter knockback.
    /// </summary>
    protected void CallWeaponShootAppearance(float _angle)
    {
        if (currentWeaponContentObject != null)
        {
            // Stops the previous shot sound so rapid fire does not stack overlapping instances.
            currentWeaponContentObject.AudioShoot.StopInstance();
            currentWeaponContentObject.AudioShoot.PlaySpacialInstance(centerTransform);
            weaponController.Shoot();

            if (bulletCasingParticleSystem != null)
            {
                bulletCasingParticleSystem.EmitParticle(1);
            }

            if (muzzleFrontFlashParticleSystem != null)
            {
                ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
                ParticleSystem.Particle particle = new ParticleSystem.Particle();
                // Particle rotation runs opposite to the aim angle, so the angle is negated to
                // line the flash up with the barrel.
                particle.rotation = -_angle;
                emitParams.rotation = particle.rotation;
                muzzleFrontFlashParticleSystem.EmitParticle(emitParams, 1);
            }

            if (muzzleBackFlashParticleSystem != null)
            {
                ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
                ParticleSystem.Particle particle = new ParticleSystem.Particle();
                particle.rotation = -_angle;
                emitParams.rotation = particle.rotation;
                muzzleBackFlashParticleSystem.EmitParticle(emitParams, 1);
            }

            if (behindFlashParticleSystem != null)
            {
                behindFlashParticleSystem.EmitParticle(1);
            }

            // Recoil: the sprite is pushed back along its local x and given a random twist, both
            // of which CheckWeaponState lerps back to zero.
            weaponSpriteTrans.localPosition -= new Vector3(currentWeaponContentObject.WeaponShootDistance, 0, 0);
            weaponSpriteTrans.localEulerAngles += new Vector3(0, 0, Random.Range(-currentWeaponContentObject.WeaponShootRandomRotation, currentWeaponContentObject.WeaponShootRandomRotation));

            // Knockback points opposite the shot. Example: aiming at 0 degrees pushes along 180
            // degrees with the weapon's PlayerShootKnockback force.
            SetKnockback(CoolFunctions.DegreeToVector2(_angle + 180), currentWeaponContentObject.PlayerShootKnockback);
        }
    }

    /// <summary>
    /// Swaps both muzzle flash materials to the set that belongs to the bullet's status effect.
    /// </summary>
    protected void SetStatusEffectMuzzleFlash(StatusEffectState _statusState)
    {
        if (currentWeaponContentObject != null)
        {
            BulletSpriteContentObject bullets = currentWeaponContentObject.BulletSpriteContent.GetStatusBullet(_statusState);

            if (muzzleFrontFlashParticleSystem != null)
            {
                muzzleFrontFlashParticleSystem.SetParticleSystemMaterial(bullets.GetMuzzleFlashInFrontMat());
            }

            if (muzzleBackFlashParticleSystem != null)
            {
                muzzleBackFlashParticleSystem.SetParticleSystemMaterial(bullets.GetMuzzleFlashInBackMat());
            }
        }
    }

    /// <summary>
    /// Places and orients the weapon each call: drawn and aimed in Shoot state with a weapon and
    /// off the event ship, otherwise stowed, greyed and drawn behind the body.
    /// </summary>
    protected virtual void CheckWeaponState()
    {
        // Sets a default value to the weapon held if nothing has been set.
        if (currentWeaponContentObject == null && weaponContentObject != null)
        {
            currentWeaponContentObject = weaponContentObject;
        }


        // Drawn pose needs all three: Shoot command state, a weapon and not being on the event
        // ship.
        if (commandState == CommandState.Shoot && currentWeaponContentObject != null && !GetOnEventShip())
        {
            weaponObject.localScale = Vector3.one * weaponOutScale;
            weaponObject.localPosition = new Vector3(currentWeaponContentObject.WeaponOffset.x, 0, 0);
            weaponObject.localEulerAngles = Vector3.zero;

            // The vertical weapon offset, any held item offset and any subclass offset are summed
            // to place the weapon pivot.
            Vector3 itemOffset = new Vector3(0f, currentWeaponContentObject.WeaponOffset.y, 0) + GetItemOffset() + GetExtraWeaponParentOffset();
            weaponParent.localPosition = entityOffset + itemOffset;
            // Starts a new short DOTween rotation toward the facing angle on every call, so the
            // weapon eases to the aim instead of snapping.
            weaponParent.DOLocalRotate(new Vector3(0f, 0f, GetFacingAngle()), 0.05f).SetEase(Ease.OutBack);
            weaponParent.localScale = Vector3.one;

            weaponSprite.color = new Color(1f, 1f, 1f, 1f);
            // Recoil recovery: x position and z angle move toward zero at the weapon's lerp speed
            // scaled by frame time.
            weaponSpriteTrans.localPosition = new Vector3(Mathf.Lerp(weaponSpriteTrans.localPosition.x, 0f, currentWeaponContentObject.WeaponShootLerpSpeed * Time.deltaTime), 0f, 0f);
            weaponSpriteTrans.localEulerAngles = new Vector3(0, 0, Mathf.LerpAngle(weaponSpriteTrans.localEulerAngles.z, 0f, currentWeaponContentObject.WeaponShootLerpSpeed * Time.deltaTime));

            // Facing left flips the sprite vertically, so the y of the shoot, front and back point
            // offsets is negated to match.
            if (GetFacingRight())
            {
                weaponSprite.flipY = false;

                weaponShootPoint.localPosition = new Vector3(currentWeaponContentObject.ShootPointOffset.x, currentWeaponContentObject.ShootPointOffset.y, 0);
                muzzleFlashFrontPoint.localPosition = new Vector3(currentWeaponContentObject.WeaponFrontPointOffset.x, currentWeaponContentObject.WeaponFrontPointOffset.y, 0);
                weaponBackPoint.localPosition = new Vector3(currentWeaponContentObject.WeaponBackPointOffset.x, currentWeaponContentObject.WeaponBackPointOffset.y, 0);

                if (bulletCasingParticleSystem != null)
                {
                    bulletCasingParticleSystem.transform.localScale = new Vector3(1, 1, 1);
                }
            }
            else
            {
                weaponSprite.flipY = true;

                weaponShootPoint.localPosition = new Vector3(currentWeaponContentObject.ShootPointOffset.x, -currentWeaponContentObject.ShootPointOffset.y, 0);
                muzzleFlashFrontPoint.localPosition = new Vector3(currentWeaponContentObject.WeaponFrontPointOffset.x, -currentWeaponContentObject.WeaponFrontPointOffset.y, 0);
                weaponBackPoint.localPosition = new Vector3(currentWeaponContentObject.WeaponBackPointOffset.x, -currentWeaponContentObject.WeaponBackPointOffset.y, 0);

                if (bulletCasingParticleSystem != null)
                {
                    bulletCasingParticleSystem.transform.localScale = new Vector3(1, -1, 1);
                }
            }

            // The back flash point is kept at the same world position as the front one.
            muzzleFlashBackPoint.position = muzzleFlashFrontPoint.position;

            // Near-horizontal aim, below 25 or above 155 degrees, draws the weapon two orders in
            // front of the body; between those, such as 90 degrees, it goes one order behind.
            if (GetFacingAngle() < 25f || GetFacingAngle() > 155f)
            {
                weaponSprite.sortingOrder = sr.sortingOrder + 2;
            }
            else
            {
                weaponSprite.sortingOrder = sr.sortingOrder - 1;
            }
        }
        else
        {
            // Stowed pose: fixed tilted position on the body, scaled to 0.8, darkened and sorted
            // behind the sprite.
            weaponParent.localPosition = Vector3.zero;
            weaponParent.localEulerAngles = Vector3.zero;
            weaponObject.localPosition = new Vector3(-0.35f, 1f, 0f);
            weaponObject.localEulerAngles = new Vector3(0f, 0f, 315f);
            weaponObject.localScale = Vector3.one * 0.8f;

            weaponSprite.color = new Color(0.55f, 0.55f, 0.55f, 1f);
            weaponSpriteTrans.localPosition = Vector3.zero;
            weaponSpriteTrans.localEulerAngles = Vector3.zero;
            weaponSprite.sortingOrder = sr.sortingOrder - 1;

            weaponSprite.flipY = false;
        }

        // Players keep their weapon sprite in death or ghost state; other entities hide it.
        if (entityType != EntityType.Player)
        {
            if (livingState == LivingState.Dead || livingState == LivingState.Ghost)
            {
                weaponSprite.enabled = false;
            }
        }
    }

    /// <summary>
    /// Turning on shows the aim line, plus the end marker only for the grenade launcher, tinted by
    /// the laser pointer option; turning off also hides the out-of-range line.
    /// </summary>
    protected void ToggleWeaponLineRenderer(bool _on)
    {
        weaponLineRenderer.enabled = _on;
        weaponLineEndPoint.enabled = (_on && currentWeaponContentObject.Weapon == WeaponType.GrenadeLauncher);

        Color color = GetDefaultUIColor();

        // A laser pointer setting of 0 keeps the default UI colour; any other value picks a colour
        // choice.
        if (OptionsManager.Instance.GetLaserPointer() != 0)
        {
            color = OptionsManager.Instance.GetColorChoice(OptionsManager.Instance.GetLaserPointer());
        }

        if (_on)
        {
            weaponLineRenderer.startColor = color;
            weaponLineRenderer.endColor = color;

            weaponLineRendererOutOfRange.startColor = color;
            weaponLineRendererOutOfRange.endColor = color;

            weaponLineEndPoint.color = color;
        }
        else
        {
            weaponLineRendererOutOfRange.enabled = _on;
        }
    }

    /// <summary>
    /// Runs only for weapons that can overheat. Heat cools when not shooting, when shooting is
    /// blocked by water or another command state, or while overheated; otherwise shooting adds
    /// OverheatRate per second and passing 1 triggers overheat.
    /// </summary>
    protected virtual void Overheat()
    {
        if (currentWeaponContentObject != null && currentWeaponContentObject.Overheat)
        {
            if (!GetIsShooting() || (GetIsShooting() && ((commandState == CommandState.Shoot && groundState == GroundState.Water && !canShootOnWater) || commandState != CommandState.Shoot)) || overheated)
            {
                // The cooling branch returns early, so one frame never both cools and heats.
                if (overheatMeter > 0)
                {
                    float landValue = 1f;

                    if (groundState == GroundState.Water && !canShootOnWater)
                    {
                        // Standing on water without water shooting cools 1.25 times as fast.
                        landValue = 1.25f;
                    }

                    if (overheated)
                    {
                        // Overheated cooling is twice the normal rate. Example: OverheatRate 0.4
                        // on water gives 0.4 × 1.25 × 2.5 = 1.25 per second.
                        overheatMeter = overheatMeter - currentWeaponContentObject.OverheatRate * (landValue * 2.5f) * Time.deltaTime;
                    }
                    else
                    {
                        overheatMeter = overheatMeter - currentWeaponContentObject.OverheatRate * (landValue * 1.25f) * Time.deltaTime;
                    }

                    return;
                }
            }

            // Reached when the meter is at or below zero, or when shooting is allowed; heating
            // requires Shoot state and not being on the event ship.
            if (GetIsShooting() && commandState == CommandState.Shoot && !GetOnEventShip())
            {
                overheatMeter = overheatMeter + currentWeaponContentObject.OverheatRate * Time.deltaTime;

                if (overheatMeter > 1f)
                {
                    SetOverheat(true);
                }
            }
            else if (overheated)
            {
                // Overheat clears only once the meter has cooled to zero and the entity is not
                // shooting in Shoot state.
                SetOverheat(false);
            }
        }
    }

    [Command(requiresAuthority=false)]
    protected void CmdPlayOverheatParticle()
    {
        RpcPlayOverheatParticle();
    }

    [ClientRpc]
    protected void RpcPlayOverheatParticle()
    {
        weaponController.PlayOverheatParticle();
    }

    /////////////////
    // Rag Actions //
    /////////////////
    public virtual void RaftStepLogic()
    {
        if (GetIsOwned())
        {
            if (raftChecker != null && raftChecker.GetCurrentRaft() != null)
            {
                currentRaftType = raftChecker.GetCurrentRaft().GetRaftType();

                // On the event ship the raft checker is reset, so no raft effect applies there.
                if (GetOnEventShip())
                {
                    raftChecker.ResetCurrentRaft();
                }
                else if (currentRaftType == RaftType.Heal && GameManager.Instance != null && !GameManager.Instance.IsSafeBiome() && GetGroundState() == GroundState.Land && entityType == EntityType.Player && !Singleton<CutsceneManager>.Instance.GetInCutscene())
                {
                    // Heal raft rules: players only, on land, outside safe biomes and cutscenes.
                    // Every HEAL_RAFT_COOLDOWN seconds a GamePlayer heals 0.5 and the timer
                    // restarts at zero.
                    healRaftCooldown += Time.deltaTime;

                    if (healRaftCooldown > HEAL_RAFT_COOLDOWN && GetComponent<GamePlayer>() != null)
                    {
                        RaftContentObject healRaft = ContentManager.Instance.GetRaftOfType(RaftType.Heal);

                        if (healRaft != null)
                        {
                            healRaft.GetAudioProc().StopInstance();
                            healRaft.GetAudioProc().PlaySpacialInstance(raftChecker.GetCurrentRaft().GetTransform());
                        }

                        GetComponent<GamePlayer>().Heal(0.5f, PlayerHealType.Heart);

                        healRaftCooldown = 0f;
                    }
                }
                else if (currentRaftType == RaftType.Wall)
                {
                    // Vector from the wall raft to the entity; its length is compared with
                    // WALL_RAFT_DISTANCE.
                    Vector3 wallDistance = trans.position - raftChecker.GetCurrentRaft().GetTransform().position;
                    float distanceMagnitude = wallDistance.magnitude;

                    if (distanceMagnitude < WALL_RAFT_DISTANCE)
                    {
                        // While moving, the push runs against the velocity; while still, it runs
                        // straight away from the raft. Example: at 0.7 from the raft the push
                        // length is 1 − 0.7 = 0.3.
                        Vector2 pushBack = moving ? -rb.velocity.normalized * (WALL_RAFT_DISTANCE - distanceMagnitude) : (Vector2)(wallDistance.normalized * (WALL_RAFT_DISTANCE - distanceMagnitude));
                        rb.position += pushBack;
                    }
                }
            }
            else
            {
                currentRaftType = RaftType.Null;
            }

            // Off the heal raft or off land the heal timer runs back down instead of resetting.
            if (currentRaftType != RaftType.Heal || GetGroundState() != GroundState.Land)
            {
                if (healRaftCooldown > 0)
                {
                    healRaftCooldown -= Time.deltaTime;
                }
            }
        }
    }

    /// <summary>
    /// Counts down the QuickdrawCola timer while it is active; subclasses add further trinket
    /// logic.
    /// </summary>
    protected virtual void TrinketLogic()
    {
        if (GetQuickDrawColaActive())
        {
            quickDrawColaTime -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Runs on every client, and each builds its own ring of bullets; only the server's copies are
    /// marked Real in CallBulletShoot.
    /// </summary>
    [ClientRpc]
    protected void RpcDeadMansSwitchProc(int _deadMansSwitches)
    {
        WeaponContentObject newWeapon = ContentManager.Instance.GetDeadMansSwitchWeapon();

        // Two extra bullets per switch on top of 6. Example: one switch gives 8 bullets.
        int playerBulletsAmount = 6 + _deadMansSwitches * 2;

        BulletPackage bulletPackage = new BulletPackage();

        bulletPackage.BulletValues = new BulletValues[playerBulletsAmount];

        for (int i = 0; i < playerBulletsAmount; i++)
        {
            bool criticalDamage = false;

            if(UnityEngine.Random.Range(0f, 1f) < CalculateCriticalChance())
            {
                criticalDamage = true;
            }

            // Bullets are spread evenly around a circle and shifted 10 degrees. Example: 8 bullets
            // give 360 / 8 = 45 degree steps, at 10, 55, 100 and so on.
            float angle = (360 / playerBulletsAmount) * i + 10;
            float speed = newWeapon.BulletSpeed + Random.Range(-newWeapon.BulletOffspeed, newWeapon.BulletOffspeed);

            // Bullets leave from the weapon shoot point with the current damage and no charge;
            // criticals are rolled per bullet.
            BulletValues playerBullet = CreateBulletValues(weaponShootPoint.position, CalculateBaseDamageDealt(), speed, angle, 0f, criticalDamage);
            bulletPackage.BulletValues[i] = playerBullet;
        }

        // Uses the special weapon passed in rather than the held weapon.
        CallBulletShoot(bulletPackage, newWeapon);
    }

    /// <summary>
    /// Fires a ring of friendly fire bullets around the entity, sized by MisfireMantle count and
    /// capped by the trinket manager's maximum.
    /// </summary>
    [ClientRpc]
    protected void RpcMisfireMantleProc()
    {
        WeaponContentObject newWeapon = ContentManager.Instance.GetFriendlyFireWeapon();

        // Example: one mantle gives 4 + 2 = 6 bullets, unless that exceeds
        // MAX_MISFIRE_MANTLE_BULLETS.
        int playerBulletsAmount = Mathf.Min(4 + GetTrinketCount(TrinketType.MisfireMantle) * 2, TrinketManager.MAX_MISFIRE_MANTLE_BULLETS);

        BulletPackage bulletPackage = new BulletPackage();

        bulletPackage.BulletValues = new BulletValues[playerBulletsAmount];

        for (int i = 0; i < playerBulletsAmount; i++)
        {
            bool criticalDamage = false;

            if (UnityEngine.Random.Range(0f, 1f) < CalculateCriticalChance())
            {
                criticalDamage = true;
            }

            // No offset here. Example: 6 bullets give angles 0, 60, 120 and so on.
            float angle = (360 / playerBulletsAmount) * i;
            float speed = newWeapon.BulletSpeed + Random.Range(-newWeapon.BulletOffspeed, newWeapon.BulletOffspeed);
            BulletValues playerBullet = CreateBulletValues(weaponShootPoint.position, CalculateBaseDamageDealt(), speed, angle, 0f, criticalDamage);
            bulletPackage.BulletValues[i] = playerBullet;
        }

        CallBulletShoot(bulletPackage, newWeapon);
    }

    /// <summary>
    /// Current knockback velocity: the stored force along the stored direction.
    /// </summary>
    public Vector2 GetKnockbackValue()
    {
        return (currentKnockback * knockbackDirection);
    }

    /// <summary>
    /// Overwrites any knockback still in progress rather than adding to it.
    /// </summary>
    public void SetKnockback(Vector2 _direction, float _force)
    {
        knockbackDirection = _direction;
        currentKnockback = _force;
    }

    /// <summary>
    /// Geometric decay. Example: at 0.8, a force of 10 becomes 8, then 6.4, then 5.12 over three
    /// calls.
    /// </summary>
    protected void DecayKnockback()
    {
        currentKnockback *= knockbackDecay;
    }

    ///////////
    // Gets //
    /////////
    public EntityType GetEntityType()
    {
        return entityType;
    }

    public int GetPlayerIndex()
    {
        return playerIndex;
    }

    public int GetStatIndex()
    {
        return statIndex;
    }

    /// <summary>
    /// True only when the current weapon exists, can overheat, and the flag is set.
    /// </summary>
    public bool GetOverheated()
    {
        return (currentWeaponContentObject != null && currentWeaponContentObject.Overheat && overheated);
    }

    public float GetOverheatMeter()
    {
        return overheatMeter;
    }

    /// <summary>
    /// Base entities never count as shooting, which keeps Overheat in its cooling branch.
    /// </summary>
    public virtual bool GetIsShooting()
    {
        return false;
    }

    public float GetShootCooldown()
    {
        return shootCooldown;
    }

    public CommandState GetCommandState()
    {
        return commandState;
    }

    public Transform GetCenterTransform()
    {
        return centerTransform;
    }

    public Transform GetTransform()
    {
        return trans;
    }

    public float GetHealth()
    {
        return health;
    }

    public virtual float GetHealthMax()
    {
        return healthMax;
    }

    public WeaponContentObject GetChosenWeaponContentObject()
    {
        return weaponContentObject;
    }

    public WeaponContentObject GetCurrentWeaponContentObject()
    {
        return currentWeaponContentObject;
    }

    public GroundState GetGroundState()
    {
        return groundState;
    }

    public LivingState GetLivingState()
    {
        return livingState;
    }

    /// <summary>
    /// Base entities hold no trinkets, so every trinket formula here sees zero.
    /// </summary>
    public virtual int GetTrinketCount(TrinketType _trinket)
    {
        return 0;
    }

    public SyncList<TrinketType> GetTrinketsHeld()
    {
        return EntityTrinketsHeld;
    }

    protected virtual float GetHeightMax()
    {
        return 4f;
    }

    /// <summary>
    /// Leaving the Normal state removes the entity from the event ship in effect, even while the
    /// flag is still set.
    /// </summary>
    public virtual bool GetOnEventShip()
    {
        return (onEventShip && GetLivingState() == LivingState.Normal);
    }

    public virtual bool GetIsLocal()
    {
        return isLocalPlayer;
    }

    /// <summary>
    /// Returns true if you are the owner of the entity.
    /// Also returns true if you are the server and the entity is not a player.
    /// </summary>
    public bool GetIsOwned()
    {
        return (isOwned || (entityType != EntityType.Player && isServer));
    }

    protected virtual Color GetDefaultShadowColor()
    {
        return OptionsManager.Instance.GetDefaultShadowColor();
    }

    protected virtual Color GetDefaultUIColor()
    {
        return OptionsManager.Instance.GetDefaultUIColor();
    }

    public float GetFacingAngle()
    {
        return facingAngle;
    }

    public bool GetFacingRight()
    {
        return facingRight;
    }

    /// <summary>
    /// Blocks actions while frozen, shock-stunned, dead or airborne.
    /// </summary>
    protected virtual bool IsActionable()
    {
        return (!CheckIfStunned() && GetLivingState() != LivingState.Dead && GetGroundState() != GroundState.Air);
    }

    public int GetAbilityUsedCount()
    {
        return abilityMoveUsedCount;
    }

    protected virtual float GetDamageCooldownMax()
    {
        return DAMAGE_COOLDOWN;
    }

    public virtual int GetRaftsAvailable()
    {
        return 0;
    }

    public virtual Vector3 GetItemOffset()
    {
        return Vector2.zero;
    }

    public bool GetQuickDrawColaActive()
    {
        return quickDrawColaTime > 0;
    }

    /// <summary>
    /// Requires Normal state, no cutscene, a GameManager present and a non-safe biome.
    /// </summary>
    public virtual bool CanBeBounced()
    {
        return (GetLivingState() == LivingState.Normal && !Singleton<CutsceneManager>.Instance.GetInCutscene() && GameManager.Instance != null && !GameManager.Instance.IsSafeBiome());
    }

    /// <summary>
    /// The awesome flag has an effect only while the debug setting is on.
    /// </summary>
    public bool GetAwesome()
    {
        return awesome && Torrolin.Works.ConfigManager.Instance.GetDebug();
    }

    /////////
    // Set //
    /////////
    public bool GetInvulnerability(EnemyType _enemyHitBy = EnemyType.Blank)
    {
        return (invulnerable && (invulnerableException == EnemyType.Blank || invulnerableException != _enemyHitBy));
    }

    public void SetPlayerIndex(int _index)
    {
        playerIndex = _index;
    }

    public virtual void SetGroundState(GroundState _groundState)
    {
        groundState = _groundState;
    }

    /// <summary>
    /// Only Normal entities can change this; boarding also forces Shoot command state so the weapon
    /// is ready.
    /// </summary>
    public void SetOnEventShip(bool _on)
    {
        if(GetLivingState() == LivingState.Normal)
        {
            onEventShip = _on;

            if(onEventShip && commandState != CommandState.Shoot)
            {
                SetCommandState(CommandState.Shoot);
            }
        }
    }

    public void SetFacingRight(bool _right)
    {
        facingRight = _right;
    }

    public void SetFacingAngle(float _angle)
    {
        facingAngle = _angle;
    }

    public void SetMoving(bool _moving)
    {
        moving = _moving;
    }

    /// <summary>
    /// Entering overheat also plays the overheat particles on all clients; clearing it plays
    /// nothing.
    /// </summary>
    protected void SetOverheat(bool _on)
    {
        overheated = _on;

        if (_on)
        {
            CmdPlayOverheatParticle();
        }
    }

    protected void SetOverheatMeter(float _meter)
    {
        overheatMeter = _meter;
    }

    protected void SetLivingState(LivingState _livingState)
    {
        livingState = _livingState;
    }

    protected void SetFlashState(FlashState _flashState)
    {
        flashState = _flashState;
    }

    protected void SetHealth(float _health)
    {
        health = _health;
    }

    protected void SetHealthMax(float _healthMax)
    {
        healthMax = _healthMax;
    }

    protected void SetCommandState(CommandState _command)
    {
        commandState = _command;
    }

    public void SetAbilityUsedCount(int _num)
    {
        abilityMoveUsedCount = _num;
    }

    public void SetDamageCooldown(float _damageCooldown)
    {
        damageCooldown = _damageCooldown;
    }

    public void SetAwesome(bool _on)
    {
        awesome = _on;
    }

    public void SetPosition(Vector3 _pos)
    {
        rb.position = _pos;
    }

    /// <summary>
    /// Each call replaces the previous exception; passing no exception resets it to Blank.
    /// </summary>
    public void SetInvulnerability(bool _on, EnemyType _exception = EnemyType.Blank)
    {
        invulnerable = _on;
        invulnerableException = _exception;
    }

    protected virtual Vector3 GetExtraWeaponParentOffset()
    {
        return Vector3.zero;
    }

    public virtual void SetStatIndex(int _index)
    {
        statIndex = _index;
    }

    protected virtual void OnStatIndexChange(int _oldValue, int _newValue)
    {

    }

    // Check Functions
    protected void SetupWeaponParticleEffects()
    {
        if (currentWeaponContentObject != null && currentWeaponContentObject.BulletSpriteContent != null)
        {
            SetBehindFlash(currentWeaponContentObject);
            SetMuzzleFlashInFront(currentWeaponContentObject);
            SetMuzzleFlashInBack(currentWeaponContentObject);
            SetBulletCasing(currentWeaponContentObject);
        }
    }

    /// <summary>
    /// Destroys the old flash object before creating the new one under the front point; if the
    /// weapon has no prefab, the old reference stays set to a destroyed object.
    /// </summary>
    protected void SetMuzzleFlashInFront(WeaponContentObject _weaponContentObject)
    {
        if (muzzleFrontFlashParticleSystem != null)
        {
            Destroy(muzzleFrontFlashParticleSystem.gameObject);
        }

        if (_weaponContentObject.MuzzleFlashInFront != null)
        {
            GameObject muzzleFlash = Instantiate(_weaponContentObject.MuzzleFlashInFront, muzzleFlashFrontPoint);
            muzzleFrontFlashParticleSystem = muzzleFlash.GetComponent<ParticleMaterialEditController>();
        }
    }

    protected void SetMuzzleFlashInBack(WeaponContentObject _weaponContentObject)
    {
        if (muzzleBackFlashParticleSystem != null)
        {
            Destroy(muzzleBackFlashParticleSystem.gameObject);
        }

        if (_weaponContentObject.MuzzleFlashInBack != null)
        {
            GameObject muzzleFlash = Instantiate(_weaponContentObject.MuzzleFlashInBack, muzzleFlashBackPoint);
            muzzleBackFlashParticleSystem = muzzleFlash.GetComponent<ParticleMaterialEditController>();
        }
    }

    protected void SetBulletCasing(WeaponContentObject _weaponContentObject)
    {
        if (bulletCasingParticleSystem != null)
        {
            Destroy(bulletCasingParticleSystem.gameObject);
        }

        if (_weaponContentObject.BulletCasing != null)
        {
            GameObject bulletCasing = Instantiate(_weaponContentObject.BulletCasing, weaponShootPoint);
            bulletCasingParticleSystem = bulletCasing.GetComponent<ParticleMaterialEditController>();
        }
    }

    protected void SetBehindFlash(WeaponContentObject _weaponContentObject)
    {
        if (behindFlashParticleSystem != null)
        {
            Destroy(behindFlashParticleSystem.gameObject);
        }

        if (_weaponContentObject.BehindFlash != null)
        {
            GameObject behindFlash = Instantiate(_weaponContentObject.BehindFlash, weaponBackPoint);
            behindFlashParticleSystem = behindFlash.GetComponent<ParticleMaterialEditController>();
        }
    }

    /// <summary>
    /// FullWhite first shows a solid flash for DAMAGE_WHITE_FLASH_TIME, then blinks in IFrame for
    /// the rest, then clears; nothing happens at zero health.
    /// </summary>
    protected IEnumerator Flash(FlashState _flashType, float _time)
    {
        if (health > 0)
        {
            if (_flashType == FlashState.FullWhite)
            {
                flashTime = 0f;
                SetFlashState(FlashState.FullWhite);

                // The white phase is taken out of the total. Example: 1 second total gives 0.15
                // white and 0.85 blinking.
                _time -= DAMAGE_WHITE_FLASH_TIME;

                yield return CoolFunctions.GetWait(DAMAGE_WHITE_FLASH_TIME);
            }

            flashTime = 0f;
            SetFlashState(FlashState.IFrame);

            yield return CoolFunctions.GetWait(_time);

            SetFlashState(FlashState.NoFlash);

            // Clearing the handle marks that no flash is running.
            flashCoroutine = null;
            flashTime = 0f;
        }
    }

    /// <summary>
    /// Resets the flash at once and stops any running Flash coroutine.
    /// </summary>
    protected void StopFlash()
    {
        flashState = FlashState.NoFlash;
        flashTime = 0f;

        if (flashCoroutine != null)
        {
            StopCoroutine(flashCoroutine);
        }
    }

    /// <summary>
    /// Stops any flash first so two coroutines never fight over flashState, then starts blinking
    /// and sets the damage cooldown to the same length.
    /// </summary>
    protected void GrantIFrames(float _iframeTime)
    {
        StopFlash();
        flashCoroutine = StartCoroutine(Flash(FlashState.IFrame, _iframeTime));
        SetDamageCooldown(_iframeTime);
    }

    /// <summary>
    /// Chooses one colour effect per frame in priority: heart flash, then status effect or
    /// non-Normal state, then damage flash, then the low-health pulse, else a reset to plain white.
    /// </summary>
    protected virtual void ColorFlashLogic()
    {
        if (entityMat != null)
        {
            if (heartFlashTime > 0)
            {
                heartFlashTime -= Time.deltaTime;
                // The override power fades linearly. Example: with 0.75 seconds left of 1.5 the
                // power is 0.5.
                SetEntityMatColorOverride(heartFlashColor, heartFlashTime/HEART_FLASH_TIME);
            }
            else if (statusEffectController.GetStatusEffectCount() > 0 || GetLivingState() != LivingState.Normal)
            {
                // While a status effect or non-Normal state applies, any override is cleared so it
                // does not hide that look.
                if (entityMat.GetFloat("_Overide") > 0)
                {
                    SetEntityMatColorOverride(Color.white, 0f);
                }
            }
            else if (flashState != FlashState.NoFlash && GetLivingState() == LivingState.Normal)
            {
                if(flashState == FlashState.FullWhite)
                {
                    // FullWhite covers the sprite completely with the flash colour.
                    SetEntityMatColorOverride(OptionsManager.Instance.GetFlashColor(), 1f);
                }
                else if(entityMat.GetFloat("_Overide") == 1)
                {
                    SetEntityMatColorOverride(Color.white, 0f);
                }

                if (flashState == FlashState.IFrame)
                {
                    // IFrame blinks between two flash colours, switching at half of FLASH_RATE:
                    // 0.2 seconds each, a 0.4 second cycle.
                    flashTime += Time.deltaTime;

                    if (flashTime < FLASH_RATE/2)
                    {
                        SetEntityMatColor(OptionsManager.Instance.GetFlashColor(1));
                    }
                    else
                    { 
                        SetEntityMatColor(OptionsManager.Instance.GetFlashColor(2));
                    }

                    if (flashTime >= FLASH_RATE)
                    {
                        flashTime = 0f;
                    }
                }
            }
            else if ((healthMax > 1f && health <= 1f) || (healthMax == 1f && health <= 0.5f))
            {
                // Pulses when at 1 health or less with a maximum above 1, or at 0.5 or less with a
                // maximum of 1. The power moves at 0.5 per second and turns at 0.25 and 0.75.
                if(dyingFlashPower <= dyingFlashPowerMinMax.x)
                {
                    dyingFlashFade = false;
                }
                else if (dyingFlashPower >= dyingFlashPowerMinMax.y)
                {
                    dyingFlashFade = true;
                }

                if(dyingFlashFade)
                {
                    dyingFlashPower -= Time.deltaTime * DYING_FLASH_RATE;
                }
                else
                {
                    dyingFlashPower += Time.deltaTime * DYING_FLASH_RATE;
                }

                SetEntityMatColorOverride(OptionsManager.Instance.GetDyingFlashColor(), dyingFlashPower);

                if(entityMat.GetColor("_Color") != Color.white)
                {
                    SetEntityMatColor(Color.white);
                }
            }
            else
            {
                // Writes happen only when the value differs, to avoid resetting the material every
                // frame.
                if (entityMat.GetColor("_Color") != Color.white)
                {
                    SetEntityMatColor(Color.white);
                }

                if (entityMat.GetFloat("_Overide") != 0)
                {
                    SetEntityMatColorOverride(Color.white, 0f);
                }
            }
        }
    }

    protected virtual void OnHealthChange(float _oldHealth, float _newHealth)
    {

    }

    /// <summary>
    /// Any client can set or add health on the server, which then replicates the new value.
    /// </summary>
    [Command(requiresAuthority=false)]
    protected void CmdSetHealth(float _value)
    {
        SetHealth(_value);
    }

    [Command(requiresAuthority=false)]
    protected void CmdAddHealth(float _value)
    {
        AddHealth(_value);
    }
    
    protected void AddHealth(float _health)
    {
        health = health + _health;
    }

    /// <summary>
    /// Triggers death once, on the drop to zero or below while still Normal: local handling runs
    /// first, then the server-side handling.
    /// </summary>
    protected void CheckToDie()
    {
        if (health <= 0 && GetLivingState() == LivingState.Normal)
        {
            LocalDie();
            CmdDie();
        }
    }

    protected virtual void LocalDie()
    {

    }

    /// <summary>
    /// On the server, if the squad holds any DeadMansSwitch trinkets, every client fires the bullet
    /// ring.
    /// </summary>
    [Command(requiresAuthority=false)]
    protected virtual void CmdDie()
    {
        int mantleCount = TrinketManager.Instance.GetTrinketSquadCount(TrinketType.DeadMansSwitch);

        if(mantleCount > 0)
        {
            RpcDeadMansSwitchProc(mantleCount);
        }
    }

    [ClientRpc]
    protected virtual void RpcDie()
    {
        
    }

    /// <summary>
    /// Unity calls this every physics step while another trigger overlaps, so TriggerCollide runs
    /// repeatedly, not once.
    /// </summary>
    protected virtual void OnTriggerStay2D(Collider2D _other)
    {
        TriggerCollide(_other);
    }

    protected virtual void OnTriggerExit2D(Collider2D _other)
    {
        TriggerExit(_other);
    }

    protected virtual void TriggerCollide(Collider2D _other)
    {

    }

    protected virtual void TriggerExit(Collider2D _other)
    {

    }

    /// <summary>
    /// Tests whether the collider's layer bit is in enemyHurtBoxLayer. Example: layer 9 gives mask
    /// bit 512, and if that bit is set the method returns null before any component lookup.
    /// </summary>
    protected EnemyController CheckForEnemyController(Collider2D _other)
    {
        if ((enemyHurtBoxLayer & 1 << _other.gameObject.layer) == 1 << _other.gameObject.layer)
        {
            return null;
        }

        EnemyHurtHitBoxController _enemyHitBox = _other.GetComponent<EnemyHurtHitBoxController>();

        if (_enemyHitBox != null && _enemyHitBox.GetEnemyController() != null)
        {
            return _enemyHitBox.GetEnemyController();
        }

        return null;
    }

    protected EnemyBulletController CheckForEnemyBulletController(Collider2D _other)
    {
        if ((enemyHurtBoxLayer & 1 << _other.gameObject.layer) == 1 << _other.gameObject.layer)
        {
            return null;
        }

        EnemyHurtHitBoxController _enemyHitBox = _other.GetComponent<EnemyHurtHitBoxController>();

        if (_enemyHitBox != null && _enemyHitBox.GetEnemyBulletController() != null)
        {
            return _enemyHitBox.GetEnemyBulletController();
        }

        return null;
    }

    /// <summary>
    /// Plays the hurt sound and squashes the body; a QuickdrawCola holder starts the fire-rate
    /// buff, and on the server a MisfireMantle holder fires a ring on every client.
    /// </summary>
    public virtual void Damaged(EnemyType _enemyType, EnemyName _enemyName, float _damage)
    {
        ContentManager.Instance.PlayAudioGeneralHurt();
        currentScaleSize = squishSize;

        if (GetTrinketCount(TrinketType.QuickdrawCola) > 0)
        {
            quickDrawColaTime = 1.5f + TrinketManager.EquationLinearUp(GetTrinketCount(TrinketType.QuickdrawCola), 0.1f, false);
        }

        // Restricted to the server so the ring Rpc is sent once and not once per peer.
        if (isServer && GetTrinketCount(TrinketType.MisfireMantle) > 0)
        {
            RpcMisfireMantleProc();
        }
    }

    /// <summary>
    /// Only Normal, grounded entities that are not invulnerable to this enemy type can be hurt.
    /// </summary>
    public virtual bool CanBeDamaged(EnemyType _enemyHurtBy = EnemyType.Blank)
    {
        return GetLivingState() == LivingState.Normal && GetGroundState() != GroundState.Air && !GetInvulnerability(_enemyHurtBy);
    }

    /// <summary>
    /// Only burn damage passes this check; every other enemy name returns false.
    /// </summary>
    protected bool LetDamageThrough(EnemyName _enemyName)
    {
        if(_enemyName == EnemyName.Burn)
        {
            return true;
        }

        return false;
    }

    protected virtual void DamageCooldownUpdate()
    {

    }

    protected virtual void ResetDamageCooldowns()
    {
        damageCooldown = GetDamageCooldownMax();
    }

    /// <summary>
    /// Applies contact damage, status effect and knock-up when the enemy can hurt players and no
    /// cutscene is running; otherwise it only records a damage attempt on the enemy.
    /// </summary>
    protected virtual void EnemyHurt(EnemyController _otherEnemy, float _damageMultiplier = 1, bool _ignoreStatusEffect = false)
    {
        if (_otherEnemy.GetCanDamagePlayers() && !Singleton<CutsceneManager>.Instance.GetInCutscene())
        {
            Damaged(_otherEnemy.GetEnemyType(), _otherEnemy.GetEnemyName(), _otherEnemy.GetDamage() * _damageMultiplier);

            if(_otherEnemy.GetStatusEffectDamage() != StatusEffectState.Normal && !_ignoreStatusEffect)
            {
                CmdStatusEffectProc(_otherEnemy.GetStatusEffectDamage(), isServer);
            }

            _otherEnemy.HitPlayer();

            if (_otherEnemy.GetKnockUpPlayer() && GetGroundState() != GroundState.Air)
            {
                // Knock-up launches a random air drop with the geyser style through the server,
                // unless the entity is already airborne.
                CmdAirDrop(SpawnDropStyle.Random, Vector2.zero, (SpawnDropObjectStyle.Geyser));
            }
        }
        else
        {
            _otherEnemy.DamageAttempt();
        }
    }

    /// <summary>
    /// Only real enemy bullets deal damage, but status effects, impact flashes and HitPlayer apply
    /// to client copies too.
    /// </summary>
    protected virtual void EnemyBulletHurt(EnemyBulletController _otherEnemy, float _damageMultiplier = 1, bool _ignoreStatusEffect = false)
    {
        if (_otherEnemy.GetCanDamagePlayers() && !Singleton<CutsceneManager>.Instance.GetInCutscene())
        {
            if (_otherEnemy.GetReal())
            {
                Damaged(_otherEnemy.GetEnemyType(), _otherEnemy.GetEnemyName(), _otherEnemy.GetDamage());
            }

            if (_otherEnemy.GetStatusEffectDamage() != StatusEffectState.Normal && !_ignoreStatusEffect)
            {
                CmdStatusEffectProc(_otherEnemy.GetStatusEffectDamage(), isServer);
            }

            if (_otherEnemy.GetEnemyContentObject().BulletImpactColorEffect != BulletImpactColor.None && CanBeDamaged(EnemyType.Blank))
            {
                float offset = 0.15f;
                Vector3 randomOffsetPos = new Vector3(Random.Range(-offset, offset), Random.Range(-offset, offset), 0f);
                Vector3 pos = _otherEnemy.GetCenterPosition();
                // The impact flash is placed at the bullet's centre with up to 0.15 of random
                // jitter on each axis.
                PoolManager.Instance.SpawnBulletImpactFlash(_otherEnemy.GetEnemyContentObject().BulletImpactColorEffect, pos + randomOffsetPos);
            }

            _otherEnemy.HitPlayer();
        }
    }

    /// <summary>
    /// GlassHat multiplies damage by its count times 2 while Normal, or times 1.5 otherwise.
    /// Example: two hats while Normal give 4 times the base.
    /// </summary>
    public virtual float CalculateBaseDamageDealt()
    {
        float glassHatCoefficient = 1;

        if (GetTrinketCount(TrinketType.GlassHat) > 0)
        {
            float flashModifier = livingState == LivingState.Normal ? 2.0f : 1.5f;
            glassHatCoefficient = GetTrinketCount(TrinketType.GlassHat) * flashModifier;
        }

        return baseDamageDealt * glassHatCoefficient;
    }

    /// <summary>
    /// GlassHat also raises damage taken by count times 2. Example: one hat doubles it.
    /// </summary>
    protected float CalculateBaseDamageTaken()
    {
        float glassHatCoefficient = 1;

        if (GetTrinketCount(TrinketType.GlassHat) > 0)
        {
            glassHatCoefficient = GetTrinketCount(TrinketType.GlassHat) * 2;
        }

        return baseDamageTaken * glassHatCoefficient;
    }

    protected virtual void SortingOrderUpdate()
    {
        CoolFunctions.SortingOrderUpdate(sortingGroup, trans.position.y);
    }

    /// <summary>
    /// Applies the current scale, then moves it 20 percent of the way to the target each call.
    /// Example: height 0.75 toward 1 becomes 0.8, then 0.84.
    /// </summary>
    protected void ScaleUpdate()
    {
        centerTransform.localScale = new Vector3(currentScaleSize.x, currentScaleSize.y, 1);

        currentScaleSize = new Vector2(Mathf.Lerp(currentScaleSize.x, maxScaleSize.x, squishSpeed), Mathf.Lerp(currentScaleSize.y, maxScaleSize.y, squishSpeed));

        if (GetTrinketCount(TrinketType.MacroMush) > 0)
        {
            // MacroMush raises the target scale; it is set only while the trinket is held.
            maxScaleSize = Vector2.one * TrinketManager.EquationLinearUp(GetTrinketCount(TrinketType.MacroMush), 0.125f, true);
        }
    }

    public virtual void SetEntityMatColor(Color _color)
    {
        if (entityMat != null)
        {
            entityMat.SetColor("_Color", _color);
        }
    }

    /// <summary>
    /// _Overide is the blend strength of the override colour, from 0 for none to 1 for full cover.
    /// </summary>
    public virtual void SetEntityMatColorOverride(Color _color, float _power)
    {
        if (entityMat != null)
        {
            entityMat.SetColor("_ColorOveride", _color);
            entityMat.SetFloat("_Overide", _power);
        }
    }

    /// <summary>
    /// Reapplies the outline colour when the options change it; only players with the entity shader
    /// have an outline.
    /// </summary>
    protected virtual void AccessibilityChangeLogic()
    {
        if (entityType == EntityType.Player && entityShader != null && entityMat != null)
        {
            if (OptionsManager.Instance.GetOutlinePlayerColor(GetIsOwned()) != entityMat.GetColor("_LineColor"))
            {
                entityMat.SetColor("_LineColor", OptionsManager.Instance.GetOutlinePlayerColor(GetIsOwned()));
            }
        }
    }

    //Attacks
    [Command(requiresAuthority=false)]
    public void CmdDestroyFakeAttack(int _attackIndex)
    {
        RpcDestroyFakeAttack(_attackIndex);
    }

    [ClientRpc]
    public void RpcDestroyFakeAttack(int _attackIndex)
    {
        // Returns right after removal, so the list is not enumerated further after it has changed.
        foreach(PlayerAttackController playerAttack in attackList)
        {
            if(playerAttack.GetAttackIndex() == _attackIndex)
            {
                // Real attacks are only removed from the list here, not destroyed.
                if (!playerAttack.GetReal())
                {
                    playerAttack.CallDestroy(false);
                }

                RemoveAttackFromList(playerAttack);

                return;
            }
        }
    }

    [Command(requiresAuthority = false)]
    public void CmdExplodeFakeAttack(int _attackIndex)
    {
        RpcExplodeFakeAttack(_attackIndex);
    }

    [ClientRpc]
    public void RpcExplodeFakeAttack(int _attackIndex)
    {
        // Matches on both attack index and owner player index before exploding a non-real copy.
        foreach (BulletController playerAttack in attackList)
        {
            if (playerAttack.GetAttackIndex() == _attackIndex && this.playerIndex == playerAttack.GetPlayerIndex())
            {
                if (!playerAttack.GetReal())
                {
                    playerAttack.Explode();
                }

                RemoveAttackFromList(playerAttack);

                return;
            }
        }
    }

    public void RemoveAttackFromList(PlayerAttackController _attack)
    {
        if (attackList.Contains(_attack))
        {
            attackList.Remove(_attack);
        }
    }

    //Air
    protected virtual void GroundLogic()
    {

    }

    /// <summary>
    /// While airborne: leaves the event ship, plays the poof trail, has the owner move the entity
    /// and advance height, lifts the body along the drop curve, rotates it, and lands once height
    /// reaches 1.
    /// </summary>
    protected void AirLogic()
    {
        if (GetGroundState() == GroundState.Air)
        {
            SetOnEventShip(false);

            if (!poofTrailParticleSystem.isPlaying)
            {
                poofTrailParticleSystem.Play();
            }

            if (GetIsOwned())
            {
                float dropSpeed = airDropValues.GetAirDropSpeed();

                // Targeted styles move toward a point at dropSpeed per frame; Random moves along a
                // direction each frame without a target.
                if (airDropValues.GetSpawnDropStyle() == SpawnDropStyle.Point || airDropValues.GetSpawnDropStyle() == SpawnDropStyle.AvailableRaft || airDropValues.GetSpawnDropStyle() == SpawnDropStyle.ClosestRaft)
                {
                    trans.position = Vector2.MoveTowards(trans.position, airDropValues.GetAirDropDirection(), dropSpeed);
                }
                else if (airDropValues.GetSpawnDropStyle() == SpawnDropStyle.Random)
                {
                    trans.position += dropSpeed * airDropValues.GetAirDropDirection();
                }
            }

            if (GetIsOwned())
            {
                // Only the owner advances height; other peers get airHeight through replication.
                airHeight = airHeight + airDropValues.DropHeightRate();
            }

            // Body height is 0.5 plus the curve value times the drop multiplier times
            // GetHeightMax. Example: curve 0.5, multiplier 1, max 4 gives 0.5 + 2 = 2.5.
            centerTransform.localPosition = new Vector3(0, 0.5f + airDropCurve.Evaluate(airHeight) * airDropValues.DropHeightMultiplier() * GetHeightMax());

            // Rotation pauses while the game is paused.
            if (airDropValues.AirDropRotate && !Torrolin.Works.TimeManager.Instance.GetPaused())
            {
                airDropValues.DropRotate();
                centerTransform.localEulerAngles += airDropValues.GetAirRotate() * Vector3.forward;
            }

            shadowCenterTrans.localEulerAngles = centerTransform.localEulerAngles;
            shadowSprite.sortingOrder = sortingGroup.sortingOrder - 1;

            // Every peer lands when the height reaches 1; the owner also clamps the value to
            // exactly 1.
            if (airHeight >= 1f)
            {
                if (GetIsOwned())
                {
                    airHeight = 1f;
                }

                LandFromAir();
            }
        }
    }
    [Command(requiresAuthority = false)]
    public void CmdAirDrop(SpawnDropStyle _dropStyle, Vector2 _direction, SpawnDropObjectStyle _airDropSpeedType)
    {
        // Any client may start an air drop; the server forwards it to every client.
        RpcAirDrop(_dropStyle, _direction, _airDropSpeedType);
    }

    [ClientRpc]
    public void RpcAirDrop(SpawnDropStyle _dropStyle, Vector2 _direction, SpawnDropObjectStyle _airDropSpeedType)
    {
        // Each client enters Air and restarts from height 0, and the shadow copies the current
        // sprite so it matches the body.
        SetGroundState(GroundState.Air);
        airHeight = 0;

        airDropValues.AirDrop(_dropStyle, _direction, _airDropSpeedType);

        if (GameManager.Instance != null)
        {
            shadowSprite.color = Singleton<MainManager>.Instance.GetShadowColor();
        }

        shadowSprite.sprite = sr.sprite;
        shadowSprite.enabled = true;
    }

    /// <summary>
    /// Lands on Land if the raft checker reports ground, otherwise on Water; the thud plays only on
    /// land.
    /// </summary>
    protected virtual void LandFromAir()
    {
        if (raftChecker.GetOnGround())
        {
            airDropValues.PlayAirThud();
            SetGroundState(GroundState.Land);
        }
        else
        {
            SetGroundState(GroundState.Water);
        }

        shadowSprite.enabled = false;

        if (airDropValues.AirDropRotateReset)
        {
            centerTransform.localEulerAngles = Vector3.zero;
            centerTransform.localPosition = new Vector3(0, 0.5f, 0);
        }

        if (poofTrailParticleSystem.isPlaying)
        {
            poofTrailParticleSystem.Stop();
        }

        // SpawnWell drops end in a rough landing with a build poof and a strong squash.
        if (airDropValues.GetSpawnDropObjectStyle() == SpawnDropObjectStyle.SpawnWell)
        {
            RoughLanding();
        }
    }

    protected virtual void RoughLanding()
    {
        PoolManager.Instance.SpawnBuildPoofEffect(RaftBuildPoofType.Default, trans.position, 3f);
        currentScaleSize = new Vector2(2f, 0.5f);
    }

    protected virtual void WallCollisionLogic()
    {
        // Enable wall collide circle logic if the player is on the ground and not dead (ghost).
        wallCollideCircle.enabled = GetGroundState() != GroundState.Air && GetGroundState() != GroundState.NonExistant && GetLivingState() == LivingState.Normal;
    }

    protected virtual void MoveWithWind(float _speed)
    {
        // The down vector is rotated by the wind direction in degrees and scaled by wind speed.
        // Example: direction 0 pushes straight down.
        Vector2 forceWanted = Quaternion.Euler(new Vector3(0, 0, GameManager.Instance.GetWindDirection())) * new Vector3(0, -1, 0) * MOVEMENT_MODIFER * _speed * GameManager.Instance.GetWindSpeed();

        // The force is the target minus the current velocity, so it steers toward the wind
        // velocity instead of accelerating without limit.
        rb.AddForce((forceWanted - rb.velocity));
    }

    /// <summary>
    /// Freeze and ShockStun both count as stunned.
    /// </summary>
    protected bool CheckIfStunned()
    {
        if (statusEffectController.CheckForStatus(StatusEffectState.Freeze) || statusEffectController.CheckForStatus(StatusEffectState.ShockStun))
        {
            return true;
        }

        return false;
    }

    [Command(requiresAuthority = false)]
    protected void CmdStatusEffectProc(StatusEffectState _status, bool _real)
    {
        RpcStatusEffectProc(_status, _real);
    }

    [ClientRpc]
    protected void RpcStatusEffectProc(StatusEffectState _status, bool _real)
    {
        statusEffectController.InflictTimedStatusEffect(_status, _real);
    }

    /// <summary>
    /// Rolls Burn, then Freeze, then Shock; the first success wins, so later effects are rolled
    /// only when earlier ones fail. The weapon's proc coefficient scales each chance.
    /// </summary>
    protected StatusEffectState CreateBulletStatusEffect()
    {
        float coefficient = 1;

        if(currentWeaponContentObject != null)
        {
            coefficient = currentWeaponContentObject.TrinketProcCoefficient;
        }

        if (GetTrinketCount(TrinketType.HotSauce) > 0 && Random.Range(0f, 1f) < TrinketManager.EquationHyperbolicUp(GetTrinketCount(TrinketType.HotSauce), 0.15f, false) * coefficient)
        {
            return StatusEffectState.Burn;
        }

        if (GetTrinketCount(TrinketType.IceBucket) > 0 && Random.Range(0f, 1f) < TrinketManager.EquationHyperbolicUp(GetTrinketCount(TrinketType.IceBucket), 0.15f, false) * coefficient)
        {
            return StatusEffectState.Freeze;
        }

        if (GetTrinketCount(TrinketType.RobotBrain) > 0 && Random.Range(0f, 1f) < TrinketManager.EquationHyperbolicUp(GetTrinketCount(TrinketType.RobotBrain), 0.15f, false) * coefficient)
        {
            return StatusEffectState.Shock;
        }

        return StatusEffectState.Normal;
    }

    /// <summary>
    /// Returns the slow multiplier while slowed, else 1, for movement to multiply by.
    /// </summary>
    protected float GetStatusSlowSpeed()
    {
        if (statusEffectController.CheckForStatus(StatusEffectState.Slow))
        {
            return StatusEffectController.STATUS_EFFECT_SLOW_SLOW;
        }

        return 1f;
    }

    /// <summary>
    /// Debug view: shows the hurtbox size and offset only when the option is on and the entity is
    /// currently damageable.
    /// </summary>
    protected void VisualizeColliders()
    {
        if (hurtboxVisual != null)
        {
            if (DebugPlusManager.Instance.GetShowColliderVisuals() && hurtbox.enabled && CanBeDamaged())
            {
                hurtboxVisualTrans.localScale = hurtbox.size;
                hurtboxVisualTrans.localPosition = hurtbox.offset;
                hurtboxVisual.enabled = true;
            }
            else
            {
                hurtboxVisual.enabled = false;
            }
        }
    }

    /// <summary>
    /// Adds the dagger, greatsword, Marksman raft bonus of 0.1 and the weapon's base chance, then
    /// scales by the proc coefficient. Example: base 0.05 on a Marksman raft with no trinkets and
    /// coefficient 1 gives 0.15.
    /// </summary>
    public float CalculateCriticalChance()
    {
        float coefficient = currentWeaponContentObject.TrinketProcCoefficient;

        float dagger = TrinketManager.EquationLinearUp(GetTrinketCount(TrinketType.PiratesDagger), 0.1f, false);
        float greatsword = TrinketManager.EquationLinearUp(GetTrinketCount(TrinketType.PiratesGreatsword), 0.025f, false);
        float marksmanRaft = currentRaftType == RaftType.Marksman ? 0.1f : 0f;

        return (dagger + greatsword + marksmanRaft + currentWeaponContentObject.CriticalChance) * coefficient;
    }
}
