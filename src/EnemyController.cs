/*
 * Runs one networked, pooled enemy. The server owns health, movement, knockback, death and drops,
 * and client RPCs mirror the visuals. Activate resets the state, loads stats from the content
 * object scaled by loop count, starts the quarter-second targeting and half-second slow-update
 * coroutines, and sets the synced setup flag last; Update and FixedUpdate do nothing until that
 * flag is on. Hurt (from trigger contact) and Damaged (server-side direct damage) lower health,
 * feed the boss or swarm health pool and the damage stats, then call EnemyDie. EnemyDie plays the
 * death effects, drops loot and splits on the server, then returns the object to the pool.
 * Per-frame logic handles flashing, sorting, stun, offscreen or minion death and the third eye
 * claw.
 */
using UnityEngine;
using DG.Tweening;
using Mirror;
using JamesFrowen.Spawning;
using UnityEngine.Rendering;
using System.Linq;
using System.Collections;

using Debug = UnityEngine.Debug;
using System.Collections.Generic;
using FMOD.Studio;

using Random = UnityEngine.Random;

/// <summary>
/// Base for all enemies. Subclasses change behaviour through the virtual hooks: movement,
/// targeting, raft collision, extra death effects, Split and the water effect.
/// </summary>
public class EnemyController : NetworkBehaviour
{
    /// <summary>
    /// A flash shows the flash material for 0.125 s. CallFlash then blocks a new flash for 0.3 s,
    /// so rapid hits give at most one flash per 0.3 s.
    /// </summary>
    public const float DEFAULT_FLASH_TIME = 0.125f;
    public const float DEFAULT_FLASH_COOLDOWN = 0.3f;

    /// <summary>
    /// Passed to GameManager.BossIntroStart when a boss master activates.
    /// </summary>
    public const float DEFAULT_BOSS_INTRO_TIME = 1.5f;
    /// <summary>
    /// Total outro length. BossDeathEffect passes it to BossOuttroStart, and
    /// CreateBossDeathExplosionEffect uses it to size the explosion burst.
    /// </summary>
    public const float DEFAULT_BOSS_OUTTRO_TIME = 4.5f;

    /// <summary>
    /// Delay from the outro start until the explosion particles spawn. It is also subtracted from
    /// the explosion duration.
    /// </summary>
    public const float DEFAULT_BOSS_OUTTRO_EXPLOSION_START_TIME = 1f;
    public const float DEFAULT_BOSS_OUTTRO_LIGHT_START_TIME = 0.75f;
    /// <summary>
    /// Extra wait after the explosion starts before the white override flash tweens in over the
    /// flash duration.
    /// </summary>
    public const float DEFAULT_BOSS_OUTTRO_FLASH_START_TIME = 0.25f;
    public const float DEFAULT_BOSS_OUTTRO_FLASH_DURATION = 0.75f;
    public const float DEFAULT_BOSS_OUTTRO_FADE_START_TIME = 2f;
    public const float DEFAULT_BOSS_OUTTRO_FADE_DURATION = 1f;
    /// <summary>
    /// Seconds after the explosion light turns on before the explosions are told to close in.
    /// </summary>
    public const float DEFAULT_BOSS_OUTTRO_EXPLOSION_CLOSE_IN = 0.75f;

    /// <summary>
    /// Hurt clamps any single hit to this value before it touches health or stats.
    /// </summary>
    protected const float MAX_DAMAGE_TAKEN = 99999.9f;

    /// <summary>
    /// When the enemy is inside this radius of a wall raft's centre, RaftCollide pushes it back
    /// along its velocity by the missing distance.
    /// </summary>
    protected const float WALL_RAFT_DISTANCE = 1f;

    /// <summary>
    /// Scales knockback when it is applied as a velocity. The MovePosition path in MovementLogic
    /// asks for the value without it.
    /// </summary>
    protected const float KNOCKBACK_MULTIPLIER = 30f;

    /// <summary>
    /// A third eye must stay attached this many seconds before each claw damage roll in
    /// ThirdEyeLogic.
    /// </summary>
    protected const float THIRD_EYE_CLAW_TIME = 1.5f;
    protected const float THIRD_EYE_PORTAL_TIME_ACTIVE = 0.75f;

    //Enemy Values
    [Header("Enemy Properties")]

    [SerializeField] protected Transform enemyTarget;
    /// <summary>
    /// Synced gate for Update and FixedUpdate. Only the server writes it, through SetSetup, so
    /// clients start ticking once the synced value arrives.
    /// </summary>
    [SerializeField] [SyncVar] protected bool setup;
    /// <summary>
    /// Seconds since the last ResetValues. Offscreen death waits for 10 s and the third eye waits
    /// for 4 s.
    /// </summary>
    [SerializeField] protected float existTime;
    /// <summary>
    /// Index used by the spawn controller. A value of -1 skips the KilledEnemy report, and sniper
    /// scope redirects compare against it.
    /// </summary>
    [SerializeField][SyncVar] protected int enemyIndex;
    [SerializeField][SyncVar] protected int waveIndex;
    [SerializeField] protected EnemyTokenType enemyTokenType;
    /// <summary>
    /// Synced death flag. EnemyDie checks it first, so a second kill attempt in the same life does
    /// nothing.
    /// </summary>
    [SerializeField] [SyncVar] protected bool dead;

    [SerializeField] protected bool canDamagePlayers = true;
    [SerializeField] protected bool canDamageRafts = true;
    [SerializeField] protected float speed = 4f;
    /// <summary>
    /// Scale from splitting. GetSplitScaleCalculated and the death effect halve it once it passes
    /// their thresholds.
    /// </summary>
    [SerializeField] protected float splitScale = 1f;

    /// <summary>
    /// Stays -1 until a hit with a player entity lands. DeathLogic credits this index when health
    /// runs out outside Hurt.
    /// </summary>
    protected int lastPlayerIndexHurtBy = -1;

    /// <summary>
    /// Attack indexes that already hit this enemy. Hurt returns 0 for them, so lasting or piercing
    /// attacks that overlap for many physics steps deal damage only once per window.
    /// </summary>
    protected List<int> attackIndexesHurtBy = new List<int>();
    /// <summary>
    /// Trinkets applied to this enemy. The only entry added here is from MicroMeow.
    /// </summary>
    protected List<TrinketType> trinketsAffectedBy = new List<TrinketType>();

    //References
    [Header("References")]

    [SerializeField] protected EnemyContentObject enemyContentObject;

    /// <summary>
    /// Pool handle. PoolDestroySelf unspawns through it before the network unspawn.
    /// </summary>
    [SerializeField] protected PrefabPoolBehaviour poolBehaviour;
    [SerializeField] protected SpriteRenderer sr;
    [SerializeField] protected Animator ani;
    [SerializeField] protected SortingGroup sortingGroup;
    [SerializeField] protected Transform centerTransform;
    [SerializeField] protected OffscreenIndicatorController offscreenIndicator;

    [Header("Colliders")]

    [SerializeField] protected Collider2D hitbox;
    [SerializeField] protected Collider2D hurtbox;
    /// <summary>
    /// Enabled only on a boss master and only while a cutscene runs (BossAirDropKickLogic).
    /// </summary>
    [SerializeField] protected Collider2D airDropKicker;

    //Effects
    [Header("Effect References")]

    [SerializeField] protected StatusEffectController statusEffectController;
    [SerializeField] protected ParticleSystem waterCircleEffect;


    //Status Effect Layers Visuals
    [Header("Materials/Layers")]

    [SerializeField] protected LayerMask groundLayer;
    /// <summary>
    /// When set, each instance builds its own material from this shader, so colour, override and
    /// outline changes affect only this enemy. When it is null, the shared normalMat is used.
    /// </summary>
    [SerializeField] protected Shader enemyShader;
    [SerializeField] protected Material normalMat;
    /// <summary>
    /// FlashLogic swaps this onto the sprite while flashing is on and the flashing option allows
    /// it.
    /// </summary>
    [SerializeField] protected Material flashMat;

    //Boss values
    [Header("Boss Values")]

    [SerializeField] protected bool isBossMaster;
    /// <summary>
    /// Number of pieces to split into. When it is 1 or more, EnemyDeathDrop drops nothing, so loot
    /// only comes from the last generation.
    /// </summary>
    [SerializeField] protected int splitOnDeath;
    [SerializeField] protected EnemyName enemySplitName;

    /// <summary>
    /// Set for boss masters in SetupBoss or passed down by RpcSetSplitOnDeath. Damage only feeds
    /// the boss bar when this is true and the wave is a boss wave.
    /// </summary>
    protected bool isBoss;
    /// <summary>
    /// Set only on the server in SetupSpawnValues. MinionDeath kills the enemy without score once
    /// no boss is current.
    /// </summary>
    protected bool isMinion;
    protected bool trinketSpritesActive;
    protected bool enemyDelayedDeath;

    /// <summary>
    /// Money from hits. The max is rolled at load, half of it can be paid out through hits, and
    /// whatever is left is added to the death drop.
    /// </summary>
    protected int dropMoneyOnHitMax;
    protected int dropMoneyOnHitLeft;
    protected int dropMoneyOnDeath;
    protected int dropCoinsOnDeath;

    /// <summary>
    /// Driven by the Flash coroutine. FlashLogic reads it every frame.
    /// </summary>
    protected bool flashing = false;
    protected float flashCooldown;
    /// <summary>
    /// Counts rafts this enemy destroyed. It is reset to 0 on every ResetValues.
    /// </summary>
    protected int raftsDestroyed;

    protected StatusEffectState statusEffectDamage;

    /// <summary>
    /// Synced facing. Only the server runs FaceRightUpdate inside MovementLogic, and every peer
    /// flips the sprite from this value.
    /// </summary>
    [SyncVar] protected bool facingRight = true;
    protected bool lockFaceRight;

    /// <summary>
    /// Knockback strength. Knockback replaces it, and the server multiplies it by knockbackDecay
    /// every fixed step: 1 becomes 0.8, then 0.64, and is about 0.107 after ten steps.
    /// </summary>
    protected float currentKnockback;
    [Range(0f, 1f)] protected float knockbackDecay = 0.8f;
    protected Vector2 knockbackDirection = Vector2.zero;

    protected float angleMoveTowards;

    /// <summary>
    /// Fixed per activation. Once the game is over, the enemy drifts this way at unmodified speed.
    /// </summary>
    protected Vector2 randomGameOverDirection = Vector2.zero;

    /// <summary>
    /// Bloom attached by the BoomBloom trinket. It explodes on death or when a new bloom replaces
    /// it.
    /// </summary>
    protected BoomBloomController boomBloomAttached;

    protected ThirdEyeController thirdEyeAttached;
    /// <summary>
    /// Down vector rotated by the wind angle at activation. Wind-targeting enemies move along it.
    /// </summary>
    protected Vector3 windDirectionOnSpawn = Vector3.zero;

    protected PlayerVisionType playerVisionType;
    /// <summary>
    /// Highest lag-light count recorded while in slow vision. GetSlowStatusSpeed uses it.
    /// </summary>
    protected int lagLightsHitBy;

    /// <summary>
    /// Synced current health. Only the server path through Damaged changes it unconditionally; Hurt
    /// changes it wherever it runs, for real attacks.
    /// </summary>
    [SyncVar][SerializeField] protected float health = 4f;
    protected float healthMax = 4f;
    protected float damage = 1f;
    /// <summary>
    /// Speed multipliers. ghostSlow comes from "Slow"-tagged triggers and slowSpeed stays at 1
    /// here; both are reset to 1 by ResetValues.
    /// </summary>
    protected float ghostSlow = 1f;
    protected float slowSpeed = 1f;

    /// <summary>
    /// Squad ThirdEye trinket count, refreshed every slow update. thirdEyeClawTime accumulates
    /// while a portal is attached.
    /// </summary>
    protected int thirdEyeCount;
    protected float thirdEyeClawTime;

    /// <summary>
    /// Coroutine handles kept so that reactivating a pooled enemy stops the old loop before
    /// starting a new one.
    /// </summary>
    protected Coroutine waterEffectCoroutine;
    protected Coroutine findTargetCoroutine;
    protected Coroutine slowUpdateCoroutine;

    /// <summary>
    /// Either a per-instance material from enemyShader or the shared normalMat. Colour setters and
    /// the boss outro tweens write to it.
    /// </summary>
    protected Material enemyMat;
    protected Rigidbody2D rb;
    protected Transform trans;
    protected Transform srTrans;
    protected Transform hitboxTrans;
    protected Transform hurtboxTrans;


    //Startup Functions
    ///===========================================================================
    protected virtual void Awake()
    {
        // Caches the transform and the components for later use.
        trans = transform;
        rb = GetComponent<Rigidbody2D>();

        // Only the server simulates this body. Elsewhere it keeps whatever setting the prefab has.
        if (isServer) rb.isKinematic = false;

        // Creates enemyMat now, because FlashLogic and the colour setters in Activate use it.
        EnemyShaderSetup();

        // Collider and sprite transforms are cached only when their references exist.
        if (hitbox != null) hitboxTrans = hitbox.transform;
        if (hurtbox != null) hurtboxTrans = hurtbox.transform;
        if (sr != null) srTrans = sr.transform;
    }

    protected virtual void Update()
    {
        // Nothing runs until setup is synced on. This keeps pooled or half-initialised enemies
        // inert.
        if (setup)
        {
            // Chooses the flash or normal material each frame and ticks down the flash cooldown.
            FlashLogic();

            SpriteFlipUpdate();
            SortingOrderUpdate();
            ShadowUpdate();

            // Exist time must advance before the offscreen check, which needs more than 10 s.
            ExistTimeLogic();
            OffScreenDeathLogic();
            MinionDeath();

            // Freezes the animator while frozen or shock-stunned.
            StunLogic();

            BossAirDropKickLogic();
            RemoveExtraEffectLogic();

            // Server-side claw rolls while a third eye portal is attached.
            ThirdEyeLogic();
        }
    }

    protected virtual void FixedUpdate()
    {
        if (setup)
        {
            // Movement sets velocity or MovePosition. Knockback then decays on the server only,
            // because only the server drives the body.
            MovementLogic();
            if (isServer) KnockbackLogic();
        }
    }

    public override void OnStartServer()
    {
        // On a host, OnStartServer already activates the enemy, so OnStartClient skips it there.
        base.OnStartServer();

        Activate();
    }

    public override void OnStartClient()
    {
        base.OnStartClient();

        if (!isServer) //As host, this already happens
        {
            Activate();
        }
    }

    public virtual void Activate()
    {
        // The false flag keeps target and setup, re-enables the hurtbox and clears the trinket
        // sprite flag for a fresh life.
        ResetValues(false);

        // Rotates (0,-1,0) about z by the wind angle. For example, 90 degrees gives (1,0,0), so
        // the enemy drifts right.
        windDirectionOnSpawn = Quaternion.Euler(new Vector3(0, 0, GameManager.Instance.GetWindDirection())) * new Vector3(0f, -1f, 0f);
        randomGameOverDirection = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;

        // The fallback must come before LoadEnemyContent, which plays the spawn audio at
        // centerTransform.
        if (centerTransform == null) centerTransform = trans;
        SetDead(false);

        // Health, damage, speed and drop amounts come from the content object. SetupBoss below
        // rescales the health, so this must run first.
        LoadEnemyContent();
        if (statusEffectController != null) statusEffectController.ClearStatusEffects();

        // Trinket spawn effects are rolled only by the server and reach clients through RPCs.
        if (isServer) StartCoroutine(CheckForTrinketEffectsOnStart());

        if (offscreenIndicator != null) offscreenIndicator.Activate(OffscreenIndicatorType.Skull);

        // A pooled enemy can be activated many times. Stopping the old coroutines prevents several
        // targeting or slow-update loops running together.
        if (findTargetCoroutine != null) StopCoroutine(findTargetCoroutine);
        findTargetCoroutine = StartCoroutine(FindTarget());

        if (slowUpdateCoroutine != null) StopCoroutine(slowUpdateCoroutine);
        slowUpdateCoroutine = StartCoroutine(SlowUpdate());

        SetupBoss();
        SetupSwarmEnemy();

        // Clears any white override or tint left from a previous life, such as a boss outro fade.
        SetEnemyMatColorOverride(Color.white, 0f);
        SetEnemyMatColor(Color.white);

        // Set last, so Update and FixedUpdate only ever see a fully prepared enemy. On clients the
        // call does nothing and setup arrives through sync.
        SetSetup(true);
    }

    [Server]
    public void SetupSpawnValues(int _enemyIndex, int _waveIndex, bool _bossMinion)
    {
        // Index and wave are synced. The minion flag is kept only on the server, which is the only
        // place MinionDeath acts.
        enemyIndex = _enemyIndex;
        waveIndex = _waveIndex;

        isMinion = _bossMinion;
    }

    protected virtual void LoadEnemyContent()
    {
        // Each loop raises health linearly. With base health 10, loop 2 and an increase constant
        // of 0.5, health would be 10 * (2 * 0.5 + 1) = 20. Boss masters use their own constant.
        int loopCount = GameManager.Instance.LoopCount;

        if (isBossMaster) healthMax = enemyContentObject.Health * (loopCount * GameManager.BOSS_LOOP_HEALTH_INCREASE + 1f);
        else healthMax = enemyContentObject.Health * (loopCount * GameManager.ENEMY_LOOP_HEALTH_INCREASE + 1f);

        // Health always starts at the scaled maximum. Boss setup and split values may change both
        // later.
        health = healthMax;
        
        damage = enemyContentObject.Damage;
        // Speed scales by loop count the same way as health.
        speed = enemyContentObject.Speed * (loopCount * GameManager.ENEMY_LOOP_SPEED_INCREASE + 1f);

        statusEffectDamage = enemyContentObject.StatusEffect;

        if (!enemyContentObject.SpawnAudio.IsEmpty()) enemyContentObject.SpawnAudio.PlaySpacialInstance(centerTransform);
        // Wind-driven enemies also scale their speed by the current wind speed.
        if (enemyContentObject.Target == TargetType.WindDirection) speed *= GameManager.Instance.GetWindSpeed();

        canDamageRafts = enemyContentObject.DestroyRafts;

        if (isServer)
        {
            // Drops are rolled only on the server from the seeded EnemyDrops stream. Hit payouts
            // start at half the roll (integer division, so 7 gives 3) and the death payout at the
            // full roll.
            dropMoneyOnHitMax = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.EnemyDrops, enemyContentObject.DropDollarRange.x, enemyContentObject.DropDollarRange.y);
            dropMoneyOnHitLeft = dropMoneyOnHitMax / 2;
            dropMoneyOnDeath = dropMoneyOnHitMax;
            dropCoinsOnDeath = GetCoinDropOnDeathAmount();
        }
    }

    protected virtual void ResetValues(bool _unspawn)
    {
        // Clears per-life counters and multipliers. Called with false at activation and with true
        // at death.
        currentKnockback = 0f;
        raftsDestroyed = 0;
        ghostSlow = 1f;
        slowSpeed = 1f;
        flashing = false;
        flashCooldown = 0f;
        lockFaceRight = false;
        existTime = 0f;
        // Also resets lag lights, because any vision type other than slow vision zeroes the count.
        SetPlayerVisionType(PlayerVisionType.NotInVision);

        thirdEyeClawTime = 0f;

        // Undoes any shrink from MicroMeow or SetScale.
        trans.localScale = Vector3.one;

        if (rb != null) rb.velocity = Vector2.zero;
        // Puts the shared material back. FlashLogic swaps in enemyMat again on the next frame the
        // enemy is set up.
        if (sr != null) sr.material = normalMat;
        if (attackIndexesHurtBy.Count > 0) attackIndexesHurtBy.Clear();

        // On death, drops the target and turns setup off, so the enemy stops updating while it
        // waits in the pool.
        if (_unspawn)
        {
            SetEnemyTarget(null);
            SetSetup(false);
        }
        else
        {
            trinketSpritesActive = false;
            if (hurtbox != null) hurtbox.enabled = true;
        }
    }

    protected void PoolOffscreenPosition()
    {
        // Parks the enemy far outside play space at (200,200), so it cannot touch anything before
        // it leaves the pool.
        trans.position = Vector2.one * 200f;
    }

    protected void PoolDestroySelf()
    {
        // Returns the object to the local pool, then removes it from the network.
        poolBehaviour.Unspawn();
        NetworkServer.UnSpawn(gameObject);
    }

    public void SetSetup(bool _on)
    {
        // Only the server writes the synced flag. Calls on clients do nothing.
        if (isServer) setup = _on;
    }

    protected virtual void EnemyShaderSetup()
    {
        if (enemyShader != null)
        {
            // A fresh material per instance, with its outline colour taken from the current
            // options.
            enemyMat = new Material(enemyShader);
            sr.material = enemyMat;
            enemyMat.SetColor("_LineColor", Singleton<OptionsManager>.Instance.GetOutlineEnemyColor());
        }
        else
        {
            enemyMat = normalMat;
        }
    }
    ///===========================================================================

    //Updates
    ///===========================================================================
    protected IEnumerator SlowUpdate()
    {
        // Runs every 0.5 s until Activate restarts it.
        while (true)
        {
            yield return CoolFunctions.GetWait(0.5f);
            SlowUpdateActions();
        }
    }

    protected virtual void SlowUpdateActions()
    {
        // Picks up outline colour changes from the options and catches deaths that happened
        // outside Hurt.
        AccessibilityChangeLogic();
        DeathLogic();

        // Each tick starts a trinket refresh that finishes in 0.3 s, within the 0.5 s interval.
        if (gameObject.activeSelf) StartCoroutine(UpdateTrinketValuesNeeded());
    }

    protected virtual void OnTriggerStay2D(Collider2D _other)
    {
        // Called every physics step while overlapping. Hurt relies on attackIndexesHurtBy and
        // destroy-on-hit to avoid dealing damage every step.
        if (gameObject.activeSelf)
        {
            Hurt(_other);
            GhostSlowStart(_other);

            // Raft contact counts only when this enemy's hitbox collider, not just any of its
            // colliders, touches the other collider.
            if (hitbox != null && hitbox.IsTouching(_other)) TriggerCollisionDetected(_other);
        }
    }

    protected virtual void OnTriggerExit2D(Collider2D _other)
    {
        if (gameObject.activeSelf)
        {
            // Leaving any slow zone resets the ghost slow to 1.
            GhostSlowEnd(_other);
        }
    }

    protected virtual void TriggerCollisionDetected(Collider2D _other)
    {
        // Subclasses can extend trigger reactions by overriding this.
        CheckForRaftCollide(_other);
    }
    ///===========================================================================

    //Enemy Management
    ///===========================================================================
    //Hurt
    public virtual float Hurt(Collider2D _other)
    {
        // Returns the damage this call applied. It returns 0 for colliders that are not player
        // attacks, for an attack already recorded in attackIndexesHurtBy, and for an enemy wiper
        // aimed at another enemy name.
        float attackDamage = 0f;
        float recordedDamageDealt = 0f;

        // Only player bullets and attacks can hurt enemies.
        if (_other.CompareTag("Bullet") || _other.CompareTag("PlayerAttack"))
        {
            PlayerAttackController playerAttackController = _other.GetComponent<PlayerAttackController>();
            // The attack controller may sit on a parent object of the collider.
            if (playerAttackController == null) playerAttackController = _other.GetComponentInParent<PlayerAttackController>();

            BulletController bulletController = _other.GetComponent<BulletController>();

            WeaponContentObject wCO = playerAttackController.GetWeaponContent();

            BulletSpriteContentObject bulletSpriteContent = playerAttackController.GetBulletSpriteContent();
            EntityBase playerEntity = playerAttackController.GetEntity();

            // Scales trinket proc chances such as sniper scope shots. It stays 1 when no weapon
            // content exists.
            float procCoefficient = 1f;
            if (wCO != null) procCoefficient = wCO.TrinketProcCoefficient;

            // A repeat hit by the same attack deals nothing, but still consumes a destroy-on-hit
            // projectile that does not explode.
            if (attackIndexesHurtBy.Contains(playerAttackController.GetAttackIndex()))
            {
                if (wCO.DestroyOnHit && !wCO.Explode) playerAttackController.CallDestroy();
                return 0f;
            }

            if (wCO.HurtEnemies)
            {
                float healthBefore = health;
                attackDamage = playerAttackController.GetDamage();

                // A wiper only hurts enemies whose name matches its own, unless the wiper's name
                // is Debug, in which case it hurts any enemy.
                if (wCO.Weapon == WeaponType.EnemyWiper)
                {
                    EnemyWiperController wiper = playerAttackController.GetComponent<EnemyWiperController>();

                    if (wiper != null && wiper.GetWiperName() != EnemyName.Debug && wiper.GetWiperName() != GetEnemyName()) return 0f;
                }

                //Player Entity Checking
                if (playerEntity != null)
                {
                    // Remembered so DeathLogic can credit this player later.
                    lastPlayerIndexHurtBy = playerEntity.GetStatIndex();

                    // The Pickaxe trinket boosts damage only against Rock-type enemies.
                    if (enemyContentObject.Type == EnemyType.Rock && playerEntity.GetTrinketCount(TrinketType.Pickaxe) > 0)
                    {
                        attackDamage *= TrinketManager.EquationLinearUp(playerAttackController.GetEntity().GetTrinketCount(TrinketType.Pickaxe), 0.2f, true);
                    }

                    // FocusCleaver boosts damage when the player's centre is within the cleaver
                    // distance of this enemy.
                    if (playerEntity.GetTrinketCount(TrinketType.FocusCleaver) > 0 && CheckForFocusCleaver(playerEntity.GetCenterTransform()))
                    {
                        attackDamage *= TrinketManager.EquationLinearUp(playerAttackController.GetEntity().GetTrinketCount(TrinketType.FocusCleaver), 0.15f, true);
                    }

                    // With Chrysalis, damage scales by the bullet's full scale.
                    if (bulletController != null && playerEntity.GetTrinketCount(TrinketType.Chrysalis) > 0)
                    {
                        attackDamage *= bulletController.GetFullScale();
                    }
                }

                // Freeze and shock attacks add a flat 0.5 damage.
                if (playerAttackController.GetStatusEffect() == StatusEffectState.Freeze || playerAttackController.GetStatusEffect() == StatusEffectState.Shock)
                {
                    attackDamage += 0.5f;
                }

                // Damage is capped at 99999.9. Otherwise, negative damage or an invincible enemy
                // gives 0.
                if (attackDamage > MAX_DAMAGE_TAKEN) attackDamage = MAX_DAMAGE_TAKEN;
                else if (attackDamage < 0 || enemyContentObject.Invincible) attackDamage = 0f;

                // Keeps the value before the boss overkill trim below, so the final death check
                // still uses the full hit.
                recordedDamageDealt = attackDamage;

                // Only real attacks change health, knockback and status effects. The damage number
                // below depends only on the local player.
                if (playerAttackController.GetReal())
                {
                    health -= attackDamage;
                    if (wCO.SideKnockback)
                    {
                        // Side knockback pushes 45 degrees to one side of the attack angle, and a
                        // coin flip picks the side.
                        float flippedAngle = playerAttackController.GetAngle();
                        flippedAngle += CoolFunctions.RandomBoolean() ? 45 : -45;
                        Knockback(CoolFunctions.DegreeToVector2(flippedAngle), wCO.Knockback);
                    }
                    else Knockback(CoolFunctions.DegreeToVector2(playerAttackController.GetAngle()), playerAttackController.GetKnockback());


                    if (playerAttackController.GetStatusEffect() != StatusEffectState.Normal && statusEffectController != null)
                    {
                        // Boss masters ignore freeze and shock procs. Other statuses still apply
                        // to them.
                        if (!isBossMaster || (isBossMaster && playerAttackController.GetStatusEffect() != StatusEffectState.Freeze && playerAttackController.GetStatusEffect() != StatusEffectState.Shock))
                        {
                            CmdStatusEffectProc(playerAttackController.GetStatusEffect(), isServer, playerAttackController.GetPlayerIndex());
                        }
                    }
                }
                
                // Damage numbers and hurt sounds play only for the local player's own hits, so
                // each client shows its own damage.
                if (!enemyContentObject.Invincible && attackDamage > 0f && playerAttackController != null && playerAttackController.GetLocalPlayer())
                {
                    Vector3 damagePos = GetDamagedPosition(_other);
                    DamageNumberType damageNumberType = playerAttackController != null && playerAttackController.GetCritical() ? DamageNumberType.Critical : DamageNumberType.Default;

                    ShowDamageNumber(attackDamage, damagePos, damageNumberType);
                    PlayHurtSound(damageNumberType);
                }

                if (isServer)
                {
                    // Stats skip debug and wiper weapons. RecordDamageDealt trims overkill itself.
                    if (attackDamage > 0f && GetIfNotDebugAttack(wCO.Weapon)) RecordDamageDealt(attackDamage, healthBefore, health, playerEntity);
                    if (enemyContentObject.DropMoneyOnHit && dropMoneyOnHitLeft > 0 && GetIfNotDebugAttack(wCO.Weapon))
                    {
                        // Pays out from the remaining hit money. With 10 left and 3 damage,
                        // (int)(10 * 3 * 0.5) = 15 is capped to 10, leaving 0. With 0.5 damage, 2
                        // is paid and 8 is left.
                        int moneyFromDamage = (int)(dropMoneyOnHitLeft * attackDamage * 0.5f);
                        SpawnValues spawnValues = new SpawnValues(centerTransform.position, SpawnDropStyle.Random);

                        PoolManager.Instance.RpcSpawnMoney(spawnValues, Mathf.Min(moneyFromDamage, dropMoneyOnHitLeft));
                        dropMoneyOnHitLeft -= Mathf.Min(moneyFromDamage, dropMoneyOnHitLeft);
                    }

                    if (playerEntity != null)
                    {
                        if (playerEntity.GetTrinketCount(TrinketType.SniperScope) > 0)
                        {
                            // Each SniperScope counts as half a shot, scaled by the weapon's proc
                            // coefficient.
                            float sniperShots = playerEntity.GetTrinketCount(TrinketType.SniperScope) * 0.5f * procCoefficient;
                            TrySniperScope(sniperShots, healthBefore, attackDamage, playerEntity.GetPlayerIndex());
                        }

                        // A new bloom is rolled only when none is attached.
                        if (boomBloomAttached == null && playerEntity.GetTrinketCount(TrinketType.BoomBloom) > 0)
                        {
                            float procValue = TrinketManager.EquationHyperbolicUp(playerEntity.GetTrinketCount(TrinketType.BoomBloom), 0.125f, false);
                            if (procValue > Random.Range(0f, 1f)) RpcBoomBloom(playerEntity.GetPlayerIndex());
                        }
                    }
                }

                if (bulletSpriteContent != null && bulletSpriteContent.GetBulletImpactColor() != BulletImpactColor.None)
                {
                    float spawnValue = 0.15f;

                    // Impact flashes are jittered by up to 0.15 on each axis around the attack
                    // centre. For the sniper, they use the closest point on the collider instead.
                    Vector3 spawnOffset = new Vector3(Random.Range(-spawnValue, spawnValue), Random.Range(-spawnValue, spawnValue), 0f);

                    Vector3 useCenterPos = playerAttackController.GetCenterPosition();
                    if (wCO.Weapon == WeaponType.Sniper) useCenterPos = _other.ClosestPoint(trans.position);

                    if (bulletController != null && bulletController.GetBulletValues().Critical)
                    {
                        PoolManager.Instance.SpawnCriticalImpactFlash(bulletSpriteContent.GetBulletImpactColor(), useCenterPos + spawnOffset);
                    }
                    else
                    {
                        PoolManager.Instance.SpawnBulletImpactFlash(bulletSpriteContent.GetBulletImpactColor(), useCenterPos + spawnOffset);
                    }
                }

                // Lasting or piercing attacks are recorded for the weapon's i-frame time, so later
                // overlaps return 0 until the index is removed.
                if (wCO.LastingHitbox || playerAttackController.GetTrinketPierce()) StartCoroutine(CollectAttackHurtBy(playerAttackController.GetAttackIndex(), wCO.EnemyIFrames));

                bool isDeadFromAttack = IsDeadFromThisHit(healthBefore, attackDamage);
                if (isDeadFromAttack)
                {
                    // A fall-off weapon carries its surplus onward. For example, damage 10 against
                    // 4 health leaves the attack with 6.
                    if (wCO.FallOffDamage && health <= 0f)
                    {
                        playerAttackController.SetDamage(playerAttackController.GetDamage() - healthBefore);
                    }
                    else if (wCO.DestroyOnHit && !playerAttackController.GetTrinketPierce() && !wCO.PierceDamage && !wCO.Explode)
                    {
                        playerAttackController.CallDestroy();
                    }
                }
                else
                {
                    // The flash is only for hits that did not kill.
                    if (health > 0) CallFlash(_other);

                    if (wCO.DestroyOnHit && !wCO.Explode && !playerAttackController.GetTrinketPierce()) playerAttackController.CallDestroy();
                }

                if (wCO.Explode && !playerAttackController.GetTrinketPierce()) playerAttackController.Explode();

                if (!enemyContentObject.Invincible && attackDamage > 0f)
                {
                    // Damage goes to the shared boss bar for bosses in boss waves, and on swarm
                    // waves for every enemy.
                    if ((isBoss && GameManager.Instance.GetCurrentWave(0).waveType == WaveType.Boss) || GameManager.Instance.GetCurrentWave(0).waveType == WaveType.Swarm)
                    {
                        // Trims overkill. With 3 health and 5 damage, health becomes -2, and -2 +
                        // 5 = 3 is reported to the pool.
                        if (health < 0f && health + attackDamage > 0f) attackDamage = health + attackDamage;

                        if (isServer)
                        {
                            // On boss waves the bar loses raw health. On swarm waves SwarmDamage
                            // converts the damage into a fraction of this enemy's maximum.
                            if (GameManager.Instance.GetCurrentWave(0).waveType == WaveType.Boss) GameManager.Instance.LoseBossHealth(attackDamage);
                            else SwarmDamage(attackDamage / healthMax);
                        }
                    }
                }

                //Enemy Death
                if (IsDeadFromThisHit(healthBefore, recordedDamageDealt) && playerAttackController.GetReal())
                {
                    // Uses the untrimmed recorded damage. EnemyDie returns early if the enemy is
                    // already dead.
                    EnemyDie(GetIfNotDebugAttack(wCO.Weapon), playerAttackController.GetPlayerIndex());
                }
            }
        }

        return attackDamage;
    }

    //Damaged
    public virtual void Damaged(float _damage, DamageNumberType _damageNumberType, int _playerIndex)
    {
        // Server-only direct damage, used by sniper scope, rafts and the third eye. It does
        // nothing for invincible enemies or non-positive damage.
        if (!enemyContentObject.Invincible && _damage > 0f && isServer)
        {
            float healthBefore = health;
            health -= _damage;

            // The RPC shows the number at the enemy's centre on every client.
            RpcShowDamageNumber(_damage, _damageNumberType);
            RecordDamageDealt(_damage, healthBefore, health, GameManager.Instance.TryGetGamePlayer(_playerIndex));

            if ((isBoss && GameManager.Instance.GetCurrentWave(0).waveType == WaveType.Boss) || GameManager.Instance.GetCurrentWave(0).waveType == WaveType.Swarm)
            {
                // Same overkill trim as in Hurt, so the boss or swarm pool never loses more than
                // the enemy had.
                if (health < 0f && health + _damage > 0f) _damage = health + _damage;

                if (GameManager.Instance.GetCurrentWave(0).waveType == WaveType.Boss) GameManager.Instance.LoseBossHealth(_damage);
                else SwarmDamage(_damage / healthMax);
            }

            // Passes true so kills from this path always score.
            if (health <= 0f) EnemyDie(true, _playerIndex);
        }
    }

    [Server]
    protected IEnumerator DelayDamaged(float _delay, float _damage, int _playerIndex, bool _critical = false)
    {
        // Waits before applying damage, so the sniper scope visual can land first.
        yield return CoolFunctions.GetWait(_delay);

        Debug.Log("player index: " + _playerIndex);
        Damaged(_damage, _critical ? DamageNumberType.Critical : DamageNumberType.Default, _playerIndex);
    }

    //Attack Index
    protected IEnumerator CollectAttackHurtBy(int _playerAttackIndex, float _time)
    {
        // An index is never removed when the time is -1, and ResetValues clears the list on the
        // next reset.
        attackIndexesHurtBy.Add(_playerAttackIndex);

        if (_time != -1f)
        {
            yield return CoolFunctions.GetWait(_time);
            if (attackIndexesHurtBy.Contains(_playerAttackIndex)) attackIndexesHurtBy.Remove(_playerAttackIndex);
        }
    }

    //Attack Interactions
    public virtual void DamageAttempt()
    {
        
    }

    /// <summary>
    /// Does nothing here. Subclasses may override it.
    /// </summary>
    public virtual void HitPlayer()
    {
        
    } 

    //Damaged Visuals & Sounds
    protected void ShowDamageNumber(float _damage, Vector3 _pos, DamageNumberType _damageNumberType)
    {
        // Numbers spawn one unit above the given position.
        PoolManager.Instance.DamageNumberEffect(_damageNumberType, _pos + Vector3.up, _damage);
    }

    [ClientRpc]
    protected void RpcShowDamageNumber(float _damage, DamageNumberType _damageNumberType)
    {
        // Uses the centre position, because the RPC does not carry a hit point.
        ShowDamageNumber(_damage, centerTransform.position, _damageNumberType);
        PlayHurtSound(_damageNumberType);
    }

    [Server]
    protected void RecordDamageDealt(float _damageRecorded, float _healthBefore, float _health, EntityBase _otherEntity)
    {
        // Records only damage that health could absorb. With 3 health before and 5 damage, health
        // is -2 and -2 + 5 = 3 is recorded.
        if (IsDeadFromThisHit(_healthBefore, _damageRecorded)) _damageRecorded = _health + _damageRecorded;

        if (_damageRecorded > 0f)
        {
            if (_otherEntity != null)
            {
                // Credit goes to player stats by stat index, to the egg animal total, or to
                // miscellaneous when there is no entity or it is another type.
                if (_otherEntity.GetEntityType() == EntityType.Player) GameStatsManager.Instance.AddDamageDealt(_otherEntity.GetStatIndex(), _damageRecorded);
                else if (_otherEntity.GetEntityType() == EntityType.EggAnimal) GameStatsManager.Instance.AddEggAnimalDamageDealt(_damageRecorded);
                else GameStatsManager.Instance.AddMiscDamageDealt(_damageRecorded);
            }
            else GameStatsManager.Instance.AddMiscDamageDealt(_damageRecorded);
        }
    }

    [Server] 
    private void SwarmDamage(float _damageValue)
    {
        // Only on swarm waves. It drains the bar by the health fraction times the token cost:
        // losing 2 of 8 health with token cost 4 drains 1.
        if (GameManager.Instance.GetCurrentWave(0).waveType == WaveType.Swarm) GameManager.Instance.LoseBossHealth(_damageValue * enemyContentObject.TokenCost);
    }

    private void PlayHurtSound(DamageNumberType _damageNumberType)
    {
        // Burn and critical damage use shared sounds. Other damage uses the enemy's own hurt audio
        // when it has one.
        switch (_damageNumberType)
        {
            case DamageNumberType.Burn:
                Singleton<ContentManager>.Instance.PlayAudioEnemyHurt(centerTransform);
                break;
            case DamageNumberType.Critical:
                Singleton<ContentManager>.Instance.PlayAudioCriticalHit(centerTransform);
                break;
            default:
                if (!enemyContentObject.HurtAudio.IsEmpty()) enemyContentObject.HurtAudio.PlaySpacialInstance(centerTransform);
                break;
        }
    }

    //Knockback
    public void Knockback(Vector2 _direction, float _force)
    {
        // Replaces rather than adds, so the latest hit sets both the direction and the strength.
        knockbackDirection = _direction;
        currentKnockback = _force;
    }

    [Server]
    protected virtual void KnockbackLogic()
    {
        // Geometric decay applied once per fixed step.
        currentKnockback *= knockbackDecay;
    }

    public Vector2 GetKnockbackValue(bool _includeMultiplier = true)
    {
        float mult = _includeMultiplier ? KNOCKBACK_MULTIPLIER : 1f;
        // Scaled by the enemy's resistance. For example, knockback 0.5, resistance 1, direction
        // (1,0) and multiplier 30 give (15,0).
        return currentKnockback * enemyContentObject.KnockbackResistance * knockbackDirection * mult;
    }

    public Vector3 GetKnockbackValueVector3()
    {
        // Same value widened to Vector3 with z = 0.
        return GetKnockbackValue();
    }

    //Raft Managment
    protected virtual void CheckForRaftCollide(Collider2D _other)
    {
        if (_other.CompareTag("Raft"))
        {
            RaftController raft = _other.GetComponent<RaftController>();
            // Null-type rafts are ignored.
            if (raft != null && raft.GetRaftType() != RaftType.Null)
            {
                RaftCollide(raft);
            }
        }
    }

    protected virtual void RaftCollide(RaftController _raft)
    {
        if (isServer)
        {
            // Base self-damage from the content object, scaled by the raft type's damage
            // multiplier.
            float damageToRaft = enemyContentObject.DestroyRaftSelfDamage;
            float multiplier = Singleton<ContentManager>.Instance.GetRaftOfType(_raft.GetRaftType()).DamageMultiplier;
            if (canDamageRafts)
            {
                // A metal raft that survives the hit pushes a non-full-destroy enemy back.
                if (!enemyContentObject.FullDestroyMetalRaft && _raft.GetRaftType() == RaftType.Metal && _raft.GetRaftHealth() > 1)
                {
                    RaftKnockback(0.75f);
                }

                if (_raft.GetRaftType() != RaftType.Bumper)
                {
                    RaftDamaged(_raft.GetRaftValues(), damageToRaft * multiplier);
                    // DestroyRaft reports whether the raft was destroyed. Only destroyed rafts are
                    // counted.
                    if (_raft.DestroyRaft(this, enemyContentObject.FullDestroyMetalRaft)) raftsDestroyed++;
                }
                else
                {
                    // Bumpers never take damage. They always bounce the enemy.
                    BumperRaftBounce(_raft);
                }
            }
            else //Can't Hurt Rafts
            {
                // Ground enemies that can't hurt rafts still take damage from spiky rafts. When
                // the self-damage is 0, the raft multiplier becomes the damage.
                if (_raft.GetRaftType() == RaftType.Spiky && enemyContentObject.GroundType != GroundState.Air)
                {
                    if (damageToRaft == 0f) damageToRaft = multiplier;
                    RaftKnockback(0.5f);
                    RaftDamaged(_raft.GetRaftValues(), damageToRaft);
                }
                else if (_raft.GetRaftType() == RaftType.Bumper && currentKnockback < 0.5f)
                {
                    // Bumpers skip enemies that are still being knocked back (0.5 or more), so one
                    // bounce doesn't retrigger every step.
                    BumperRaftBounce(_raft);
                }
                else if (_raft.GetRaftType() == RaftType.Wall && currentKnockback < 0.05f && rb != null)
                {
                    // Pushes a nearly stopped enemy out of a wall raft. At distance 0.4 it moves
                    // 0.6 against its current velocity direction.
                    Vector3 betweenRaftVector = centerTransform.position - _raft.GetTransform().position;
                    float magOfBetween = betweenRaftVector.magnitude;

                    if (magOfBetween < WALL_RAFT_DISTANCE)
                    {
                        Vector2 pushInVec = -rb.velocity.normalized * (WALL_RAFT_DISTANCE - magOfBetween);
                        rb.position += pushInVec;
                    }
                }
            }
        }
    }

    [Server]
    protected virtual void RaftDamaged(RaftValues _raftValues, float _damage)
    {
        if (_damage > 0f)
        {
            if (_raftValues.Type == RaftType.Metal)
            {
                // Metal rafts multiply damage by raft health: 3 or more gives x3, 2 gives x2, 1
                // gives x1.
                if (_raftValues.Health > 2) _damage *= 3f;
                else if (_raftValues.Health > 1) _damage *= 2f;
            }

            // The damage is credited to the raft owner's player index.
            Damaged(_damage, DamageNumberType.Default, _raftValues.PlayerIndex);
        }
    }

    [Server]
    protected void RaftKnockback(float _power)
    {
        // Side-spawning enemies are pushed opposite their facing. Otherwise they are pushed away
        // from their target, and with no target, wind enemies are pushed against the wind.
        if (enemyContentObject.SpawnType == EnemySpawnType.LeftOrRight)
        {
            Knockback(facingRight ? Vector2.left : Vector2.right, _power);
        }
        else if (enemyTarget != null)
        {
            Knockback((trans.position - enemyTarget.position).normalized, _power);
        }
        else if (enemyContentObject.Target == TargetType.WindDirection)
        {
            Knockback(-windDirectionOnSpawn.normalized, _power);
        }
    }

    [Server]
    protected virtual void BumperRaftBounce(RaftController _raft)
    {
        RaftContentObject raftCO = Singleton<ContentManager>.Instance.GetRaftOfType(RaftType.Bumper);
        if (raftCO != null)
        {
            // Restarts the proc sound at the raft before applying the bumper's knockback power and
            // switching the raft to its action phase.
            raftCO.GetAudioProc().StopInstance();
            raftCO.GetAudioProc().PlaySpacialInstance(_raft.GetTransform());

            RaftKnockback(raftCO.EffectPower);
            RaftManager.Instance.CmdSetRaftPhase(_raft.GetGridIndex(), RaftPhase.Action);
        }
    }

    //Death If Health Under 0
    public virtual void DeathLogic()
    {
        // Backstop that runs every half second. It kills the enemy on the server once health is at
        // or below 0, crediting the last player index set in Hurt.
        if (isServer)
        {
            if (!dead && health <= 0f)
            {
                EnemyDie(true, lastPlayerIndexHurtBy);
            }
        }
    }

    //Enemy Death
    public virtual void EnemyDie(bool _scoreCount = true, int _playerIndex = -1)
    {
        // Only the first call in a life acts.
        if (!dead)
        {
            if (isServer)
            {
                // The synced flag is set before any effects, so overlapping hits can't kill twice.
                SetDead(true);

                // An enemy removed with health left, such as an offscreen or minion death, still
                // drains its share of the swarm bar.
                if (health > 0f) SwarmDamage(health / healthMax);
            }

            // Bosses with an extended outro play it on every client through the RPC. Other enemies
            // run their death effects directly on the peer that called.
            if (enemyContentObject != null && enemyContentObject.BossExtendedOutro)
            {
                if (isServer) RpcBossDeathEffects(_scoreCount, _playerIndex);
            }
            else EnemyDeathEffects(_scoreCount, _playerIndex);
        }
    }

    public void EnemyDeathEffects(bool _scoreCount, int _playerIndex)
    {
        // Order matters. The reset stops updates and clears the target, extra and trinket effects
        // run next, and the server command reads centerTransform before the enemy is parked
        // offscreen.
        ResetValues(true);
        ExtraDeathEffect();
        TrinketDeathEffects();

        CmdDeathEffects(_scoreCount, _playerIndex);
        PoolOffscreenPosition();
    }

    private void TrinketDeathEffects()
    {
        // An attached bloom explodes, and any third eye portal is removed.
        if (boomBloomAttached != null) boomBloomAttached.Explode();

        DestroyThirdEyePortal();
    }

    public virtual void ExtraDeathEffect()
    {
        //Used for extra death effects across the specific enemies
    }

    [Command(requiresAuthority = false)]
    public void CmdDeathEffects(bool _scoreCount, int _playerIndex)
    {
        // Effects, sound and drops happen only for scoring kills. Split and kill reporting below
        // always happen.
        if (_scoreCount)
        {
            GamePlayer playerWhoKilled = GameManager.Instance.TryGetGamePlayer(_playerIndex);

            //Effect
            if (enemyContentObject.ShowDeathEffect)
            {
                // Large splits shrink the effect: splitScale 3 gives 1.5 and 1.5 stays 1.5.
                float scaleMultiplier = splitScale >= 2f ? splitScale * 0.5f : splitScale;
                PoolManager.Instance.RpcEnemyDeathEffects(enemyContentObject.TypeName, enemyContentObject.Type, centerTransform.position, scaleMultiplier, enemyContentObject.ExtraDestroyEffect);
            }

            //Death Sound
            if (!enemyContentObject.DeadAudio.IsEmpty())
            {
                enemyContentObject.DeadAudio.StopInstance();
                enemyContentObject.DeadAudio.PlaySpacialInstance(centerTransform);
            } 

            //Drops
            EnemyDeathDrop(_playerIndex);

            //BoomFish Effect
            if (playerWhoKilled != null && TrinketManager.EquationHyperbolicUp(playerWhoKilled.GetTrinketCount(TrinketType.BoomFish), 0.15f, false) > Random.Range(0f, 1f))
            {
                PoolManager.Instance.RpcSpawnBoomFishExplosion(centerTransform.position);
            }
        }

        // Subclasses spawn children here before this enemy returns to the pool.
        Split();

        EnemyDeathValues enemyDeathValues = new EnemyDeathValues(enemyTokenType, enemyIndex, waveIndex, _playerIndex, enemyContentObject.TokenCost, enemyContentObject.RaftKillFill);
        // Enemies with index -1 are not reported to the GameManager.
        if (enemyIndex != -1) GameManager.Instance.KilledEnemy(_scoreCount, centerTransform.position, enemyDeathValues);
        
        // Last, because the steps above read this enemy's position and content.
        PoolDestroySelf();
    }

    protected void ExistTimeLogic()
    {
        existTime += Time.deltaTime;
    }

    protected void OffScreenDeathLogic()
    {
        // The 10 second wait keeps an enemy that starts beyond the bounds from dying before it can
        // enter. It dies without score when either axis exceeds the offscreen distance.
        if (isServer && enemyContentObject != null && enemyContentObject.DieOffscreen && existTime > 10f)
        {
            if (Mathf.Abs(trans.position.x) > GameManager.Instance.GetOffscreenDistance().x || Mathf.Abs(trans.position.y) > GameManager.Instance.GetOffscreenDistance().y)
            {
                EnemyDie(false, -1);
            }
        }
    }

    protected void MinionDeath()
    {
        // Minions die without score once no boss is current.
        if (isServer && isMinion && GameManager.Instance.GetCurrentBoss() == null)
        {
            EnemyDie(false, -1);
        }
    }

    //Ghost Slow
    protected void GhostSlowStart(Collider2D _other)
    {
        if (_other.CompareTag("Slow"))
        {
            ISlow slow = _other.GetComponent<ISlow>();
            // The last slow zone entered sets the multiplier. Overlapping zones don't combine.
            if (slow != null) ghostSlow = slow.GetSlowPower();
        }
    }

    protected void GhostSlowEnd(Collider2D _other)
    {
        if (_other.CompareTag("Slow") && _other.GetComponent<ISlow>() != null)
        {
            // Leaving any slow zone resets the multiplier to 1, even if another zone still
            // overlaps.
            ghostSlow = 1f;
        }
    }

    //Movement
    protected virtual void MovementLogic()
    {
        // Only the server steers. When stunned, in a cutscene or not the server, only knockback
        // moves the body.
        if (isServer && !CheckIfStunned() && !Singleton<CutsceneManager>.Instance.GetInCutscene())
        {
            if (enemyTarget != null)
            {
                if (GameManager.Instance.GetGameOver())
                {
                    // After game over, enemies drift in their random direction at unmodified
                    // speed, plus full knockback.
                    float gameOverSpeed = GetFullSpeed(FullSpeedType.NoMod, speed);
                    rb.velocity = randomGameOverDirection * gameOverSpeed + GetKnockbackValue();
                }
                else
                {
                    // Steps toward the target. Speed 4 gives 4 * 0.0166 = 0.0664 units per fixed
                    // step, plus knockback without the 30x multiplier.
                    float stepSpeed = GetFullSpeed(FullSpeedType.Slow, speed);
                    Vector2 nextPosition = Vector2.MoveTowards(trans.position, enemyTarget.position, stepSpeed) + GetKnockbackValue(false);
                    rb.MovePosition(nextPosition);
                }

                FaceRightUpdate();
            }
            else if (enemyContentObject.Target == TargetType.WindDirection)
            {
                // Wind enemies travel along their spawn wind direction with knockback added.
                float windSpeed = GetFullSpeed(FullSpeedType.NoMod, speed);
                rb.velocity = windDirectionOnSpawn * windSpeed + GetKnockbackValueVector3();
            }
            else if (enemyContentObject.Target == TargetType.None)
            {
                rb.velocity = GetKnockbackValue();
            }
        }
        else
        {
            rb.velocity = GetKnockbackValue();
        }
    }

    protected Vector3 GetRandomSpotWithoutRaft(int _count = 100)
    {
        // Rolls a point inside the raft area and retries while it lands on raft ground. After 100
        // retries, the last roll is returned even if it is on a raft.
        Vector3 randomSpot = new Vector3(Random.Range(-GameManager.Instance.GetRaftScreenWidth() / 2f, GameManager.Instance.GetRaftScreenWidth() / 2f),
            Random.Range(-GameManager.Instance.GetRaftScreenHeight() / 2f, GameManager.Instance.GetRaftScreenHeight() / 2f), 0f);

        if (RaftCheckerController.CheckForRaftLandCircle(groundLayer, 1f, randomSpot) && _count > 0)
        {
            _count--;
            return GetRandomSpotWithoutRaft(_count);
        }

        return randomSpot;
    }

    protected Vector3 GetRandomSpotAroundRaftGrid()
    {
        // Same area roll with no raft check.
        return new Vector3(Random.Range(-GameManager.Instance.GetRaftScreenWidth() / 2f, GameManager.Instance.GetRaftScreenWidth() / 2f),
            Random.Range(-GameManager.Instance.GetRaftScreenHeight() / 2f, GameManager.Instance.GetRaftScreenHeight() / 2f), 0f);
    }

    public virtual void SetPosition(Vector2 _pos)
    {
        // Prefers moving the rigidbody so physics stays in step.
        if (rb != null) rb.position = _pos;
        else if (trans != null) trans.position = _pos;
    }

    //Targeting
    protected IEnumerator FindTarget()
    {
        while (true)
        {
            // Retargets every 0.25 s. Other target types leave the target unchanged.
            yield return CoolFunctions.GetWait(0.25f);

            if (enemyContentObject.Target == TargetType.Player) FindTargetPlayer();
            else if (enemyContentObject.Target == TargetType.Raft) FindTargetRaft();
        }
    }

    protected virtual void FindTargetPlayer()
    {
        // Starts at index 0, so with one player, or no targetable player, the target is player 0.
        int closestIndex = 0;
        float closestDistance = float.PositiveInfinity;

        if (GameManager.Instance.GetFullGamePlayersCount() > 1)
        {
            for (int i = 0; i < GameManager.Instance.GetFullGamePlayersCount(); i++)
            {
                GamePlayer gamePlayer = GameManager.Instance.GetGamePlayers()[i];
                if (gamePlayer != null && gamePlayer.GetTargetable())
                {
                    float distance = CoolFunctions.SmartDistance(trans.position, gamePlayer.GetTransform().position);
                    // Uses the smaller distance, so on ties the lowest index wins.
                    if (closestDistance > distance)
                    {
                        closestDistance = distance;
                        closestIndex = i;
                    }
                }
            }
        }

        SetEnemyTarget(GameManager.Instance.GetGamePlayers()[closestIndex].GetCenterTransform());
    }

    protected virtual void FindTargetRaft()
    {
        SetEnemyTarget(RaftManager.Instance.GetClosestRaftTransform(centerTransform.position));
    }

    protected Transform GenerateRandomPlayerTarget()
    {
        // Tries up to 50 random players for one in the Normal living state. If none is found, it
        // returns the last rolled player. After game over the loop is skipped and the first roll
        // is used.
        bool foundTarget = false;
        int attemptsLeft = 50;

        int randomIndex = Random.Range(0, Singleton<MainManager>.Instance.GetPlayerCount());
        GamePlayer gamePlayer = GameManager.Instance.TryGetGamePlayer(randomIndex);

        while (!foundTarget && attemptsLeft > 0 && !GameManager.Instance.GetGameOver())
        {
            attemptsLeft--;

            randomIndex = Random.Range(0, Singleton<MainManager>.Instance.GetPlayerCount());
            gamePlayer = GameManager.Instance.TryGetGamePlayer(randomIndex);

            if (gamePlayer != null && gamePlayer.GetLivingState() == LivingState.Normal) foundTarget = true;
        }

        return gamePlayer.GetCenterTransform();
    }

    //Flashing
    protected virtual void CallFlash(Collider2D _other)
    {
        // Flashes only when the cooldown has expired, then restarts the 0.3 s cooldown.
        if (flashCooldown <= 0f)
        {
            StartCoroutine(Flash());
            flashCooldown = DEFAULT_FLASH_COOLDOWN;
        }
    }

    protected virtual IEnumerator Flash()
    {
        SetFlashing(true);
        yield return CoolFunctions.GetWait(DEFAULT_FLASH_TIME);
        SetFlashing(false);
    }

    protected void SetFlashing(bool _on)
    {
        flashing = _on;
    }

    protected void FlashLogic()
    {
        // The flash material is used only when the flashing option is on. Otherwise the normal
        // enemy material is restored every frame.
        if (flashing && Singleton<OptionsManager>.Instance.GetFlashing()) sr.material = flashMat;
        else sr.material = enemyMat;

        if (flashCooldown > 0f) flashCooldown -= Time.deltaTime;
    }

    //Boss Intro
    protected virtual void SetupBoss()
    {
        // Order matters. The intro starts, health is scaled for the squad, and then the bar is
        // told the final maximum.
        if (isBossMaster)
        {
            isBoss = true;

            CallBossIntro();
            SetupBossHealth();
            SetupBossHealthBar();
        }
    }

    protected virtual void CallBossIntro()
    {
        GameManager.Instance.BossIntroStart(this, DEFAULT_BOSS_INTRO_TIME, CameraTargetType.BossSpawnPoint, false);
    }

    [ClientRpc]
    protected void RpcBossDeathEffects(bool _scoreCount, int _playerIndex)
    {
        // Runs the outro on every client.
        StartCoroutine(BossDeathEffect(_scoreCount, _playerIndex));
    }

    //Boss Outtro
    public virtual IEnumerator BossDeathEffect(bool _scoreCount, int _playerIndex)
    {
        // Timeline: outro starts at 0, the explosion starts at 1 s, the flash tweens in from 1.25
        // s to 2 s, and the colour fades to clear from 4 s to 4.75 s.
        GameManager.Instance.BossOuttroStart(this, _scoreCount, _playerIndex, DEFAULT_BOSS_OUTTRO_TIME, CameraTargetType.BossSpawnPoint);

        yield return CoolFunctions.GetWait(DEFAULT_BOSS_OUTTRO_EXPLOSION_START_TIME);
        StartCoroutine(CreateBossDeathExplosionEffect(DEFAULT_BOSS_OUTTRO_TIME, 0.75f));

        yield return CoolFunctions.GetWait(DEFAULT_BOSS_OUTTRO_FLASH_START_TIME);

        //Flash
        SetEnemyMatColorOverride(Color.white, 0f);
        StartCoroutine(CoolFunctions.TweenMaterialFloat(enemyMat, "_Overide", 0f, 1f, DEFAULT_BOSS_OUTTRO_FLASH_DURATION));

        yield return CoolFunctions.GetWait(2.75f);

        //Fade
        StartCoroutine(CoolFunctions.TweenMaterialColor(enemyMat, "_Color", Color.clear, 0.75f));
    }

    protected IEnumerator CreateBossDeathExplosionEffect(float _fullTime, float _lightStartTime)
    {
        // Explosion length is 4.5 * 0.85 - 1 = 2.825 s with the default outro time.
        float explosionTime = _fullTime * 0.85f - DEFAULT_BOSS_OUTTRO_EXPLOSION_START_TIME;

        BossExplosionParticleController _bossExplosion = PoolManager.Instance.GetBossExplosionParticlePool().Spawn(centerTransform).GetComponent<BossExplosionParticleController>();
        _bossExplosion.ExplosionActivate(explosionTime);

        // The light comes on after the given delay, and the explosions close in 0.75 s later.
        yield return CoolFunctions.GetWait(_lightStartTime);
        _bossExplosion.LightActivate();
        yield return CoolFunctions.GetWait(DEFAULT_BOSS_OUTTRO_EXPLOSION_CLOSE_IN);
        _bossExplosion.CloseExplosionsIn();
    }

    //Boss Mechanics
    protected virtual void SetupBossHealthBar()
    {
        // The boss bar grows only on boss waves and only on the server.
        if (GameManager.Instance.GetCurrentWave(0).waveType == WaveType.Boss && isServer) GameManager.Instance.AddBossHealth(healthMax);
    }

    protected virtual void SetupBossHealth()
    {
        // Adds one full health per extra real player, then divides among the squad. For example,
        // 100 with 3 players gives 300, and Duo gives 150, which becomes the new maximum.
        health += (GameManager.Instance.GetRealGamePlayersCount() - 1) * healthMax;

        switch (GameManager.Instance.GetCurrentWave(0).BossSquadType)
        {
            case WaveSquadType.Duo:
                health = health * 0.5f;
                break;
            case WaveSquadType.Trio:
                health = health * 0.33f;
                break;
            case WaveSquadType.Quartet:
                health = health * 0.25f;
                break;
        }

        healthMax = health;
    }

    protected void BossAirDropKickLogic()
    {
        // The kicker is enabled only during cutscenes.
        if (isBossMaster && airDropKicker != null) airDropKicker.enabled = Singleton<CutsceneManager>.Instance.GetInCutscene();
    }

    //Swarm Mechanics
    protected void SetupSwarmEnemy()
    {
    }
    ///===========================================================================

    //Get Functions
    ///===========================================================================
    public bool GetDead()
    {
        return dead;
    }

    public bool GetIsBoss()
    {
        return isBoss;
    }

    public EnemyType GetEnemyType()
    {
        return enemyContentObject.Type;
    }

    public BasicEnemyType GetBasicEnemyType()
    {
        return enemyContentObject.BasicEnemyType;
    }

    public EnemyName GetEnemyName()
    {
        return enemyContentObject.TypeName;
    }

    public EnemyContentObject GetEnemyContentObject()
    {
        return enemyContentObject;
    }

    public float GetDamage()
    {
        return damage;
    }

    public bool GetCanDamagePlayers()
    {
        return canDamagePlayers;
    }

    public bool GetCanDamageRafts()
    {
        return canDamageRafts;
    }

    public float GetHealth()
    {
        return health;
    }

    public float GetHealthMax()
    {
        return healthMax;
    }

    public Transform GetCenterTransform()
    {
        // Falls back to the root transform when no centre is assigned.
        return centerTransform == null ? trans : centerTransform;
    }

    protected virtual Transform GetThirdEyeParentTransform()
    {
        return GetCenterTransform();
    }

    public Transform GetEnemyTarget()
    {
        return enemyTarget;
    }

    public int GetWaveIndex()
    {
        return waveIndex;
    }

    public int GetEnemyIndex()
    {
        return enemyIndex;
    }

    protected bool IsDeadFromThisHit(float _healthBefore, float _damage)
    {
        // A hit that lands exactly on 0 counts as lethal. With 2 health and 2 damage, 2 - 2 = 0 is
        // dead.
        return _healthBefore - _damage <= 0f;
    }

    public StatusEffectState GetStatusEffectDamage()
    {
        return statusEffectDamage;
    }


    public float GetFullSpeed(FullSpeedType _fullSpeedType, float _baseSpeed)
    {
        // With no GameManager the global multiplier stays 1.
        float mult = 1f; if (GameManager.Instance != null) mult = GameManager.Instance.GetEnemySpeedMultiplier();

        // Every slow multiplies together. For example, speed 4 with ghost slow 0.5 and third eye
        // 0.85 gives 1.7.
        float speedCalc = _baseSpeed * slowSpeed * ghostSlow * GetSlowStatusSpeed() * mult * GetThirdEyeSlowSpeed();

        switch (_fullSpeedType)
        {
            // DeltaTime gives per-frame distance, Slow gives a fixed per-step distance (x 0.0166),
            // and NoMod leaves a per-second speed for velocity.
            case FullSpeedType.DeltaTime:
                speedCalc *= Time.deltaTime;
                break;
            case FullSpeedType.Slow:
                speedCalc *= 0.0166f;
                break;
            default:
                break;
        }


        return speedCalc;
    }

    protected float GetSlowStatusSpeed()
    {
        // Lag-light slow takes priority over the Slow status and never drops below 0.1.
        if (GetPlayerVisionType() == PlayerVisionType.PlayerHasSlowVision && lagLightsHitBy > 0)
        {
            return Mathf.Max(0.1f, TrinketManager.EquationLinearDown(lagLightsHitBy, 0.04f, true) - 0.15f);
        }
        else if (statusEffectController != null && statusEffectController.CheckForStatus(StatusEffectState.Slow))
        {
            return StatusEffectController.STATUS_EFFECT_SLOW_SLOW;
        }

        return 1f;
    }

    protected float GetThirdEyeSlowSpeed()
    {
        // An attached third eye slows the enemy by 15%.
        if (thirdEyeAttached != null) return 0.85f;
        return 1f;
    }

    public bool GetHurtboxActive()
    {
        if (hurtbox == null) return false;
        return hurtbox.enabled;
    }

    protected virtual Vector3 GetDamagedPosition(Collider2D _other)
    {
        return centerTransform.position;
    }

    protected bool GetIfNotDebugAttack(WeaponType _weapon)
    {
        // Debug and wiper weapons don't count toward stats, money or score.
        if (_weapon == WeaponType.Debug) return false;
        else if (_weapon == WeaponType.EnemyWiper) return false;
        return true;
    }

    public virtual bool GetDying()
    {
        // True as soon as health reaches 0, even before the death flag is set.
        return health <= 0f;
    }

    public bool GetKnockUpPlayer()
    {
        return enemyContentObject != null && enemyContentObject.KnockUp;
    }

    public PlayerVisionType GetPlayerVisionType()
    {
        return playerVisionType;
    }

    public bool GetInPlayerVision()
    {
        return GetPlayerVisionType() != PlayerVisionType.NotInVision;
    }

    public virtual bool GetUnderwater()
    {
        return false;
    }

    public float GetSplitScaleCalculated()
    {
        // Halves only at 3 or more: 4 gives 2, and 2.5 stays 2.5.
        if (splitScale >= 3f) return splitScale * 0.5f;
        return splitScale;
    }
    ///===========================================================================

    //Set Functions
    ///===========================================================================
    public void SetEnemyTokenType(EnemyTokenType _tokenType)
    {
        enemyTokenType = _tokenType;
    }

    public virtual void SetEnemyTarget(Transform _trans)
    {
        enemyTarget = _trans;
    }

    public virtual void SetEnemyMatColor(Color _color)
    {
        enemyMat.SetColor("_Color", _color);    
    }

    public virtual void SetEnemyMatColorOverride(Color _color, float _power)
    {
        if (enemyMat != null)
        {
            enemyMat.SetColor("_ColorOveride", _color);
            enemyMat.SetFloat("_Overide", _power);
        }
    }

    protected void SetDead(bool _on)
    {
        dead = _on;
    }

    public void SetScale(float _scale)
    {
        trans.localScale = _scale * Vector3.one;
    }

    public void SetSpeed(float _speed)
    {
        speed = _speed;
    }

    public virtual void SetAngleMoveTowards(float _angle)
    {
        angleMoveTowards = _angle;
    }

    public void SetPlayerVisionType(PlayerVisionType _playerVisionType, int _lagLights = 0)
    {
        // Slow vision is never downgraded to plain vision.
        if (playerVisionType == PlayerVisionType.PlayerHasSlowVision && _playerVisionType == PlayerVisionType.PlayerHasVision) return;
        playerVisionType = _playerVisionType;

        // Keeps the highest lag-light count. Any other call, including slow vision with fewer
        // lights than recorded, zeroes the count.
        if (_playerVisionType == PlayerVisionType.PlayerHasSlowVision && _lagLights >= lagLightsHitBy)
        {
            lagLightsHitBy = _lagLights;
            // The slow tint is applied only when no other status effect is active.
            if (statusEffectController.GetStatusEffectCount() == 0)
            {
                Color statusColor = Singleton<OptionsManager>.Instance.GetStatusEffectColor(StatusEffectState.Slow);
                SetEnemyMatColor(statusColor);
            }
        }
        else
        {
            lagLightsHitBy = 0;
        }
    }
    ///===========================================================================

    //Position Updates
    ///===========================================================================
    protected void FaceRightUpdate()
    {
        // Locked facing is left as it is. Otherwise facing follows the game-over drift or the side
        // of the target.
        if (!lockFaceRight)
        {
            if (GameManager.Instance.GetGameOver())
            {
                if (randomGameOverDirection.x > 0) facingRight = true;
                else facingRight = false;
            }
            else if (enemyTarget != null)
            {
                if (trans.position.x > enemyTarget.position.x) facingRight = false;
                else facingRight = true;
            }
        }
    }

    protected virtual void SpriteFlipUpdate()
    {
        // The sprite faces right by default and flips when facing left.
        sr.flipX = !facingRight;
    }

    protected virtual void ShadowUpdate()
    {
    }

    protected virtual void SortingOrderUpdate()
    {
        // A sorting group sorts the whole hierarchy. Without one, only the sprite is sorted by its
        // y position.
        if (sortingGroup != null)
        {
            CoolFunctions.SortingOrderUpdate(sortingGroup, trans.position.y);
            return;
        }

        CoolFunctions.SortingOrderUpdate(sr, trans.position.y);
    }

    public void CallWarningFlashColor(WarningColorFillType _warningColorFillType, SpriteRenderer _warningSR, SpriteRenderer _warningSROutline)
    {
        // The fill uses the UI colour and the outline uses the options white.
        WarningFlashColor(_warningSR, _warningColorFillType, true);
        WarningFlashColor(_warningSROutline, _warningColorFillType, false);
    }

    public static void WarningFlashColor(SpriteRenderer _sr, WarningColorFillType _warningColorFillType, bool _useUIColor = true)
    {
        // Neutral leaves the colour as it is. The other cases set the colour at full, 30%, 50% or
        // zero alpha.
        Color useColor = _useUIColor ? Singleton<MainManager>.Instance.GetUIColor() : Singleton<OptionsManager>.Instance.GetColorWhite();

        switch (_warningColorFillType)
        {
            case WarningColorFillType.Neutral:
                break;
            case WarningColorFillType.Full:
                _sr.color = useColor;
                break;
            case WarningColorFillType.Thirty:
                _sr.color = CoolFunctions.ChangeColorAlpha(useColor, 0.3f);
                break;
            case WarningColorFillType.Fifty:
                _sr.color = CoolFunctions.ChangeColorAlpha(useColor, 0.5f);
                break;
            case WarningColorFillType.Clear:
                _sr.color = CoolFunctions.ChangeColorAlpha(useColor, 0f);
                break;
            default:
                break;
        }
    }
    ///===========================================================================

    //Accessibility
    protected void AccessibilityChangeLogic()
    {
        if (gameObject.activeSelf)
        {
            // Updates the outline colour only when the option differs from the material, so the
            // property isn't rewritten every tick.
            if (enemyShader != null && enemyMat != null && Singleton<OptionsManager>.Instance.GetOutlineEnemyColor() != enemyMat.GetColor("_LineColor"))
            {
                enemyMat.SetColor("_LineColor", Singleton<OptionsManager>.Instance.GetOutlineEnemyColor());
            }
        }
    }

    //Trinkets
    ///===========================================================================
    [Server]
    protected void TrySniperScope(float _sniperShots, float _healthBefore, float _damage, int _playerIndex)
    {
        // A whole number from 0 to 99 compared against the shots. One shot passes for 0 and 1
        // (2%); two shots pass for 0, 1 and 2 (3%).
        int procChance = Random.Range(0, 100);
        if (procChance - _sniperShots < 0.5f)
        {
            // If this hit kills the enemy, the scope fires at another random living enemy. It does
            // nothing if there is none.
            if (IsDeadFromThisHit(_healthBefore, _damage))
            {
                int randomEnemyIndex = GameManager.Instance.GetEnemySpawnController().GetRandomExistingEnemyIndex(enemyIndex);
                if (randomEnemyIndex != -1) CmdSniperScope(_sniperShots, randomEnemyIndex, _playerIndex);
            }
            else CmdSniperScope(_sniperShots, enemyIndex, _playerIndex);
        }
    }

    [Command(requiresAuthority = false)]
    protected void CmdSniperScope(float _sniperShots, int _enemyIndex, int _playerIndex)
    {
        // Offsets the scope marker equally on every axis, by up to 2 units diagonally.
        Vector3 scopePos = trans.position + Vector3.one * Random.Range(-2f, 2f);
        PoolManager.Instance.RpcTrinketSniperScope(scopePos, _enemyIndex);

        // Damages this enemy, or looks up the chosen one by index.
        if (_enemyIndex == enemyIndex)
        {
            CallSniperScopeDamage(_sniperShots, _playerIndex);
        }
        else
        {
            EnemyController enemyByIndex = GameManager.Instance.GetEnemySpawnController().GetEnemyFromIndex(_enemyIndex);
            if (enemyByIndex != null) enemyByIndex.CallSniperScopeDamage(_sniperShots, _playerIndex);
        }
    }

    [Server]
    public void CallSniperScopeDamage(float _sniperShots, int _playerIndex)
    {
        // One shot gives 75 + 50 = 125 damage, and boss masters take a quarter of that (31.25).
        // The damage lands 0.375 s later as a critical.
        float damage = 75f + (_sniperShots * 50f);

        if (isBossMaster) damage *= 0.25f;

        StartCoroutine(DelayDamaged(0.375f, damage, _playerIndex, true));
    }

    protected void ThirdEyeLogic()
    {
        // While a portal is attached, the timer grows. Once past 1.5 s, each frame rolls the claw
        // chance, and a success resets the timer and deals 0.33. Without a portal, the timer
        // decays back toward 0.
        if (thirdEyeCount > 0 && isServer)
        {
            if (thirdEyeAttached != null)
            {
                if (thirdEyeClawTime > THIRD_EYE_CLAW_TIME)
                {
                    float damageProcChance = TrinketManager.EquationHyperbolicUp(thirdEyeCount, 0.075f, false);
                    if (thirdEyeAttached != null && !GetDead() && damageProcChance > Random.Range(0f, 1f))
                    {
                        thirdEyeClawTime = 0f;
                        Damaged(0.33f, DamageNumberType.Default, -1);

                        // The claw animation isn't sent if the claw itself killed the enemy.
                        if (!GetDead()) RpcCallThirdEyeClaw();
                    }
                }

                thirdEyeClawTime += Time.deltaTime;
            }
            else if (thirdEyeClawTime > 0)
            {
                thirdEyeClawTime -= Time.deltaTime;
            }
        }
    }

    protected void CallTryThirdEye()
    {
        // Attaches a portal when allowed. If not, a portal on an enemy now in player vision is
        // removed.
        if (CanBeThirdEyed())
        {
            thirdEyeAttached = PoolManager.Instance.GetThirdEyePool().Spawn(GetThirdEyeParentTransform()).GetComponent<ThirdEyeController>();
            thirdEyeAttached.Activate(GetSplitScaleCalculated() * GetEnemyContentObject().StatusParticleScale);
        }
        else
        {
            if (GetInPlayerVision()) DestroyThirdEyePortal();
        } 

        if (GetPlayerVisionType() != PlayerVisionType.PlayerHasSlowVision)
        {
            Color statusColor = Singleton<OptionsManager>.Instance.GetStatusEffectColor(StatusEffectState.Slow);
            // Clears a leftover slow tint when not in slow vision and no status effect remains.
            if (enemyMat.color == statusColor && statusEffectController.GetStatusEffectCount() == 0) SetEnemyMatColor(Color.white);
        }
    }

    [ClientRpc]
    public void RpcCallThirdEyeClaw()
    {
        if (thirdEyeAttached != null) thirdEyeAttached.CallClawAni();
    }

    protected bool CanBeThirdEyed()
    {
        // Needs the trinket, 4 s of life, no existing portal, fewer than 20 portals in the pool,
        // no player vision and not underwater.
        return (thirdEyeCount > 0 && existTime > 4f &&
            thirdEyeAttached == null && PoolManager.Instance.GetThirdEyePortalCount() < 20 &&
            !GetInPlayerVision() && !GetUnderwater());
    }

    protected void DestroyThirdEyePortal()
    {
        // Only an active portal is destroyed. Otherwise the reference is kept.
        if (thirdEyeAttached != null && thirdEyeAttached.gameObject.activeSelf)
        {
            thirdEyeAttached.CallDestroy();
            thirdEyeAttached = null;
        }
    }

    protected IEnumerator UpdateTrinketValuesNeeded()
    {
        // Refreshes the squad count and resets vision. The portal check then runs 0.05 s and 0.3 s
        // later, reading whatever vision state has been set in the meantime.
        thirdEyeCount = TrinketManager.Instance.GetTrinketSquadCount(TrinketType.ThirdEye);
        SetPlayerVisionType(PlayerVisionType.NotInVision);
        
        yield return CoolFunctions.GetWait(0.05f);
        CallTryThirdEye();

        yield return CoolFunctions.GetWait(0.25f);
        CallTryThirdEye();
    }

    private void RemoveExtraEffectLogic()
    {
        // A hidden sprite removes its third eye portal.
        if (sr != null && !sr.enabled)
        {
            DestroyThirdEyePortal();
        }
    }

    [Server]
    protected IEnumerator CheckForTrinketEffectsOnStart()
    {
        // Lightning, projectile and boss master enemies are skipped. The rolls wait 0.5 s after
        // spawn.
        if (enemyContentObject.Type != EnemyType.Lightning && enemyContentObject.Type != EnemyType.Projectile && !isBossMaster)
        {
            yield return CoolFunctions.GetWait(0.5f);

            // A 25% chance when any PlasticStraw is owned. The MicroMeow chance grows
            // hyperbolically with the count.
            if (TrinketManager.Instance.GetTrinketSquadCount(TrinketType.PlasticStraw) > 0 && Random.Range(0f, 1f) < 0.25f)
                RpcPlasticStrawEffect();
            if (Random.Range(0f, 1f) < TrinketManager.EquationHyperbolicUp(TrinketManager.Instance.GetTrinketSquadCount(TrinketType.MicroMeow), 0.15f, false))
                RpcMicroMeowEffect();
        }
    }

    [ClientRpc]
    protected void RpcPlasticStrawEffect()
    {
        if (statusEffectController != null)
        {
            // The slow lasts 1.67 s plus a linear increase per straw.
            float slowDuration = TrinketManager.EquationLinearUp(TrinketManager.Instance.GetTrinketSquadCount(TrinketType.PlasticStraw), 0.33f, true) + 1.67f;
            statusEffectController.InflictTimedStatusEffect(StatusEffectState.Slow, true, -1, slowDuration);
        }
    }

    [ClientRpc]
    protected virtual void RpcMicroMeowEffect()
    {
        trinketsAffectedBy.Add(TrinketType.MicroMeow);

        // Cuts current health to 75% without changing the maximum, and shrinks the sprite to 0.66.
        health *= 0.75f;
        trans.localScale = Vector2.one * 0.66f;
    }


    protected virtual bool CheckForFocusCleaver(Transform _otherEntityCenterTrans)
    {
        // True within the FocusCleaver distance of the attacking entity's centre.
        return CoolFunctions.SmartDistance(centerTransform.position, _otherEntityCenterTrans.position) <= TrinketManager.FOCUS_CLEAVER_DISTANCE;
    }

    [ClientRpc]
    protected void RpcBoomBloom(int _playerIndex)
    {
        // An existing bloom explodes before a new one is attached, scaled by split size and status
        // particle scale.
        if (boomBloomAttached != null) boomBloomAttached.Explode();

        boomBloomAttached = PoolManager.Instance.GetBoomBloomPool().Spawn(centerTransform).GetComponent<BoomBloomController>();
        boomBloomAttached.Activate(_playerIndex, GetSplitScaleCalculated() * GetEnemyContentObject().StatusParticleScale);
    }
    ///===========================================================================

    //Enemy Splitting
    ///===========================================================================
    [Server] protected virtual void Split()
    {
        //Do Nothing, override in inherited classes
    }

    [ClientRpc]
    public virtual void RpcSetSplitOnDeath(SplitValues _splitValues)
    {
        // Child stats from the parent. Death money adds to the rolled amount, while coins replace
        // it.
        splitOnDeath = _splitValues.SplitOnDeath;
        splitScale = _splitValues.SplitScale;

        health = _splitValues.Health;
        healthMax = health;

        isBoss = _splitValues.Boss;

        dropMoneyOnDeath += _splitValues.MoneyDropOnDeath;
        dropCoinsOnDeath = _splitValues.CoinsDropOnDeath;
    }

    public SplitValues GenerateSplitValues(bool _boss, float _health, int _splitOnDeath, float _splitScale, bool _bigSprite, int _moneyDropOnDeath, int _coinsDropOnDeath)
    {
        // Packs the arguments for RpcSetSplitOnDeath.
        SplitValues splitValues = new SplitValues
        {
            Boss = _boss,
            Health = _health,

            SplitOnDeath = _splitOnDeath,
            SplitScale = _splitScale,
            BigSprite = _bigSprite,

            MoneyDropOnDeath = _moneyDropOnDeath,
            CoinsDropOnDeath = _coinsDropOnDeath
        };

        return splitValues;
    }
    ///===========================================================================

    //Dropping Things
    ///===========================================================================
    [Server] protected void EnemyDeathDrop(int _playerIndex)
    {
        // Only enemies that don't split again drop loot.
        if (splitOnDeath < 1)
        {
            SpawnValues middleSpawnValues = new SpawnValues(centerTransform.position);
            SpawnValues moneySpawnValues = new SpawnValues(centerTransform.position, SpawnDropStyle.Random, SpawnDropObjectStyle.Bump);

            // A bottle and a heart are exclusive. The bottle is rolled first and the heart only if
            // the bottle fails.
            if (BottleDropChance())
            {
                SpawnValues bottleSpawnValue = new SpawnValues(centerTransform.position, SpawnDropStyle.ClosestRaftUpOffset, SpawnDropObjectStyle.Bump);

                TrinketType trinketToAirDrop = TrinketManager.Instance.GetRandomActiveTrinket().Trinket;

                PoolManager.Instance.CmdSpawnBottleTrinketAirDrop(trinketToAirDrop, bottleSpawnValue);
            }
            else if (HeartDropChance())
            {
                PoolManager.Instance.SpawnHeart(middleSpawnValues);
            }

            if (enemyContentObject.DropMoneyOnDeath && dropMoneyOnDeath > 0)
            {
                // Any hit money not yet paid out is added to the death money.
                if (enemyContentObject.DropMoneyOnHit && dropMoneyOnHitLeft > 0)
                {
                    dropMoneyOnDeath += dropMoneyOnHitLeft;
                }
                PoolManager.Instance.RpcSpawnMoney(moneySpawnValues, dropMoneyOnDeath);
            }

            // Coins drop with the enemy's percent chance, and the amount is then cleared.
            if (dropCoinsOnDeath > 0 && Random.Range(0, 100) < enemyContentObject.DropCoinChance)
            {
                PoolManager.Instance.RpcSpawnCoin(moneySpawnValues, dropCoinsOnDeath);
                dropCoinsOnDeath = 0;
            }

            // The wave coin reward drops when this is the last enemy left in the spawn dictionary.
            if (GameManager.Instance.GetCurrentWave(0).CoinReward > 0 && GameManager.Instance.GetEnemySpawnController().GetEnemyDictionaryCount() == 1
                && GameManager.Instance.GetEnemySpawnController().GetEnemyExistsInDictionary(this))
            {
                PoolManager.Instance.RpcSpawnCoin(moneySpawnValues, GameManager.Instance.GetCurrentWave(0).CoinReward);
            }

            if (RaftDebrisDropChance())
            {
                // Debris lands within 0.5 of the centre on each axis.
                middleSpawnValues.SpawnPoint = centerTransform.position + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f));
                PoolManager.Instance.SpawnRaftWood(middleSpawnValues);
            }
        }
    }

    [Server] 
    protected virtual bool HeartDropChance()
    {
        // The roll is from 0 to 100. With 2 players and 1 BloodBag the threshold is 1 + 0.25 =
        // 1.25, a 1.25% chance.
        int playerCount = Singleton<MainManager>.Instance.GetPlayerCount();
        float randomChance = RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.EnemyDrops, 0f, 100f);

        //First set chance is 0.5% per player
        float firstSetChance = 0.5f * playerCount;

        //Next Set is dependant on BloodBag
        float secondSetChance = TrinketManager.Instance.GetTrinketSquadCount(TrinketType.BloodBag) * 0.5f * (1f / playerCount);

        if (enemyContentObject.DropHeart && randomChance < (firstSetChance + secondSetChance)) return true;
        return false;
    }

    [Server] 
    protected virtual bool BottleDropChance()
    {
        int playerCount = Singleton<MainManager>.Instance.GetPlayerCount();
        // The roll is from 0 to 999. With 2 players and 1 ShipInABottle the threshold is 1 + 3 =
        // 4, so rolls 0 to 3 pass (0.4%).
        float randomChance = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.EnemyDrops, 0, 1000);

        //First set chance is 0.05% per player
        float firstSetChance = 0.5f * playerCount;

        //Next Set is dependant on ShipInABottle
        float secondSetChance = TrinketManager.Instance.GetTrinketSquadCount(TrinketType.ShipInABottle) * 6 * (1f / playerCount);

        if (enemyContentObject.DropHeart && randomChance < (firstSetChance + secondSetChance)) return true;
        return false;
    }

    [Server]
    protected virtual bool RaftDebrisDropChance()
    {
        int debrisCount = TrinketManager.Instance.GetTrinketSquadCount(TrinketType.SoggyToolbox);
        
        // The SoggyToolbox chance grows with the squad's count relative to the player count.
        if (TrinketManager.SquadEquationHyperbolicUp(Singleton<MainManager>.Instance.GetPlayerCount(), debrisCount, 0.15f, false) > Random.Range(0f, 1f)) 
            return true;

        return false;
    }

    protected int GetCoinDropOnDeathAmount()
    {
        // The integer Random.Range excludes its maximum, so +1 makes the range inclusive: (1,3)
        // gives 1, 2 or 3.
        return Random.Range(enemyContentObject.DropCoinRange.x, enemyContentObject.DropCoinRange.y + 1);
    }
    ///===========================================================================



    //Other Stuff
    ///===========================================================================
    protected bool CheckIfStunned()
    {
        if (statusEffectController != null)
        {
            // Freeze and shock stun both count as stunned. They stop steering and the animator.
            if (statusEffectController.CheckForStatus(StatusEffectState.Freeze) || statusEffectController.CheckForStatus(StatusEffectState.ShockStun)) return true;
        }

        return false;
    }

    [Command(requiresAuthority = false)]
    protected void CmdStatusEffectProc(StatusEffectState _status, bool _real, int _playerIndex)
    {
        // Lets any peer trigger a status that the server then applies on every client.
        RpcStatusEffectProc(_status, _real, _playerIndex);
    }

    [ClientRpc]
    protected void RpcStatusEffectProc(StatusEffectState _status, bool _real, int _playerIndex)
    {
        // Every client applies the same timed status with the given realness and source player.
        statusEffectController.InflictTimedStatusEffect(_status, _real, _playerIndex);
    }

    //Water Effect
    protected virtual void SetupRepeatingWaterEffect(float _time = 0.5f)
    {
        // Restarting replaces any running water loop with the new interval.
        if (waterEffectCoroutine != null) StopCoroutine(waterEffectCoroutine);
        waterEffectCoroutine = StartCoroutine(RepeatWaterEffect(_time));
    }

    protected IEnumerator RepeatWaterEffect(float _time)
    {
        while (true)
        {
            yield return CoolFunctions.GetWait(_time);
            SpawnWaterEffect();
        }
    }

    protected virtual void SpawnWaterEffect()
    {
        SpawnWaterCircleEffect();
    }

    protected void SpawnWaterCircleEffect()
    {
        // Emits one particle per call.
        waterCircleEffect.Emit(1);
    }

    public static void CreateShootWarningLine(Vector3 _spawnPos, float _angle, float _stayTime = 0.35f, float _width = 0.075f)
    {
        // Spawns a pooled warning line in the UI colour at the given angle, which fades and grows
        // over the stay time.
        ShootWarningLineController shootWarning = PoolManager.Instance.GetShootWarningLinePool().Spawn(_spawnPos).GetComponent<ShootWarningLineController>();

        shootWarning.SetColor(Singleton<MainManager>.Instance.GetUIColor());
        shootWarning.SetAngle(_angle);
        shootWarning.CallFadeAndGrow(_stayTime, _width);
    }

    protected void StunLogic()
    {
        if (ani != null)
        {
            // Pauses the animation while stunned and resumes at normal speed afterwards.
            ani.speed = CheckIfStunned() ? 0 : 1;
        }
    }
    ///===========================================================================
}
