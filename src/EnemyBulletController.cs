/*
 * Base behavior for pooled enemy projectiles, configured by an EnemyContentObject asset. Awake
 * caches components and loads the content. Each spawn then goes through Activate, which reloads
 * the content, resets per-shot state, sets the direction and may start coroutines for timed
 * destruction, deceleration and a spin intro. Update handles draw order, symbol rotation,
 * off-screen and minion cleanup and steady spin, while FixedUpdate drives the rigidbody along
 * angleVector. Trigger callbacks apply slow zones and raft damage. Removal goes through
 * PoolDestroySelf, which also runs on the game manager's projectile wipe event while the object is
 * enabled.
 */
using DG.Tweening;
using JamesFrowen.Spawning;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class EnemyBulletController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] protected EnemyContentObject enemyContentObject;
    [SerializeField] protected SpriteRenderer sr;
    [SerializeField] protected Transform centerTransform;
    [SerializeField] protected Transform spriteHolderTransform;
    [SerializeField] protected EnemyHurtHitBoxController hitbox;
    [Header("Values")]
    [SerializeField] protected bool real = true;
    [SerializeField] protected bool canDamagePlayers = true;
    [SerializeField] protected bool canDamageRafts = true;
    /// <summary>
    /// Passed with the y position to the sorting helper each frame, so lower projectiles can draw
    /// over higher ones.
    /// </summary>
    [SerializeField] protected int sortingOrderOffset = 3;
    protected float health = 4f;
    protected float healthMax = 4f;
    protected float damage = 1;
    protected float speed = 4;
    /// <summary>
    /// Speed multiplier applied every 0.1 seconds by Decelerate; Activate resets it to 0 and only
    /// replaces it when the content value differs from 1.
    /// </summary>
    protected float decel = 1;
    /// <summary>
    /// Velocity multiplier from a slow zone; 1 means normal speed.
    /// </summary>
    protected float ghostSlow = 1f;
    protected Vector2 angleVector = Vector2.zero;
    /// <summary>
    /// While false, FixedUpdate stops writing the rigidbody velocity; SpinIntro clears it for the
    /// length of the intro.
    /// </summary>
    protected bool canMove = true;
    [Header("Extra")]
    [SerializeField] protected SpriteRenderer extraSR;
    [SerializeField] protected Transform extraSymbol;

    protected const float FADE_INTRO_TIME = 0.3f;
    public const float SPIN_INTRO_TIME = 0.4f;

    /// <summary>
    /// Seconds since Activate; OffScreenDeath ignores the off-screen check until this passes 10.
    /// </summary>
    protected float existTime;

    protected int raftsDestroyed = 0;

    protected StatusEffectState statusEffectDamage;

    protected bool isMinion = false;

    protected Animator ani;
    protected SortingGroup sortingGroup;
    protected PrefabPoolBehaviour poolBehaviour;
    protected Rigidbody2D rb;
    protected Transform trans;

    /// <summary>
    /// LoadEnemyContent also runs on every Activate, so anything it triggers, such as spawn audio,
    /// happens here as well as on each activation.
    /// </summary>
    protected virtual void Awake()
    {
        ani = GetComponent<Animator>();
        sortingGroup = GetComponent<SortingGroup>();
        poolBehaviour = GetComponent<PrefabPoolBehaviour>();
        rb = GetComponent<Rigidbody2D>();
        trans = transform;
        LoadEnemyContent();
    }

    protected virtual void Update()
    {
        SortingOrderUpdate();
        ExtraSymbolRotation();
        OffScreenDeath();
        MinionDeath();
        RotateLogic();
    }

    /// <summary>
    /// For example, speed 4 inside a slow zone with power 0.5 gives a velocity of 2 units per
    /// second along angleVector.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        if (rb != null)
            if (canMove)
                rb.velocity = speed * angleVector * ghostSlow;
    }

    protected void OnTriggerStay2D(Collider2D _other)
    {
        GhostSlowStart(_other);
        TriggerStayRaft(_other);
    }

    protected void OnTriggerExit2D(Collider2D _other)
    {
        GhostSlowEnd(_other);
    }

    protected virtual void TriggerStayRaft(Collider2D _other)
    {
        if (hitbox != null && hitbox.GetIsTouching(_other))
        {
            DestroyRaft(_other);
        }
    }

    /// <summary>
    /// Subscribing only while enabled means inactive pooled projectiles are not reached by a
    /// projectile wipe; if there is no GameManager when the object is enabled, it is not subscribed
    /// at all.
    /// </summary>
    private void OnEnable()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.OnEnemyProjectileWipe += PoolDestroySelf;
        }
    }
    private void OnDisable()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.OnEnemyProjectileWipe -= PoolDestroySelf;
        }
    }
    /// <summary>
    /// LoadEnemyContent runs first so that health, speed and hitbox settings are restored from the
    /// asset before the per-shot values below are reset.
    /// </summary>
    public virtual void Activate(bool _real, float _angle, float _scale = 1f)
    {
        LoadEnemyContent();

        decel = 0f;
        existTime = 0;
        ghostSlow = 1f;
        raftsDestroyed = 0;

        // Final scale is the content scale times the per-shot scale, for example 1.5 * 2 = 3.
        trans.localScale = Vector3.one * enemyContentObject.BulletScale * _scale;

        if (spriteHolderTransform != null)
        {
            spriteHolderTransform.localPosition = enemyContentObject.BulletSpriteOffset;
        }

        SetReal(true);
        SetAngle(_angle);

        // A DestroyTime of -1 means the projectile has no lifetime limit and is removed only by
        // other paths.
        if (enemyContentObject.DestroyTime != -1)
        {
            StartCoroutine(DestroySelfAtTime(enemyContentObject.DestroyTime));
        }

        // A Decel of 1 would leave speed unchanged, so the coroutine is only started for other
        // values.
        if (enemyContentObject.Decel != 1f)
        {
            StartCoroutine(Decelerate(enemyContentObject.Decel));
        }

        if (enemyContentObject.SpinIntro == true)
        {
            StartCoroutine(SpinIntro());
        }
    }

    /// <summary>
    /// Restores all content-driven values; statusEffectDamage is read from here by
    /// GetStatusEffectDamage.
    /// </summary>
    protected virtual void LoadEnemyContent()
    {
        canMove = true;
        health = enemyContentObject.Health;
        healthMax = health;
        damage = enemyContentObject.Damage;
        SetSpeed(enemyContentObject.Speed);
        statusEffectDamage = enemyContentObject.StatusEffect;

        if (!enemyContentObject.SpawnAudio.IsEmpty(false))
        {
            enemyContentObject.SpawnAudio.PlayOneShot();
        }

        if (enemyContentObject.BulletSprite != null && sr != null)
        {
            sr.sprite = enemyContentObject.BulletSprite;
            sr.color = Color.white;
        }

        if (enemyContentObject.FadeIntro == true)
        {
            FadeIntro();
        }

        if (extraSR != null)
        {
            if (enemyContentObject.ExtraBulletSprite != null)
            {
                extraSR.sprite = enemyContentObject.ExtraBulletSprite;
                extraSR.enabled = true;

                if (extraSymbol != null)
                {
                    extraSymbol.localScale = enemyContentObject.ExtraBulletSpriteSize;
                }
            }
            else
            {
                extraSR.enabled = false;
            }

            
        }

        if (hitbox != null)
        {
            // A circle shape with radius -1 matches neither branch, so the colliders keep whatever
            // state they already had.
            if (enemyContentObject.BulletCollideShapeType == CollideShapeType.Circle && enemyContentObject.BulletHitcircleRadius != -1)
            {
                SetHitboxEnabled(true);
                hitbox.SetBoxColliderEnabled(false);
                hitbox.SetCircleRadius(enemyContentObject.BulletHitcircleRadius);
            }
            else if (enemyContentObject.BulletCollideShapeType == CollideShapeType.Box)
            {
                SetHitboxEnabled(true);
                hitbox.SetCircleColliderEnabled(false);
                // A zero box size means the box collider's size and offset are left as they are.
                if (enemyContentObject.BulletHitboxSize != Vector2.zero)
                {
                    hitbox.SetBoxSize(enemyContentObject.BulletHitboxSize);
                    hitbox.SetBoxOffset(enemyContentObject.BulletHitboxOffset);
                }
            }
        }

        canDamageRafts = enemyContentObject.DestroyRafts;
    }

    /// <summary>
    /// DOKill stops any fade left from a previous use, so each intro starts cleanly at alpha 0 and
    /// eases up to 1 over 0.3 seconds.
    /// </summary>
    protected void FadeIntro()
    {
        sr.DOKill();
        sr.color = Color.white.ChangeColorAlpha(0f);
        sr.DOFade(1f, FADE_INTRO_TIME).SetEase(Ease.OutSine);
    }

    /// <summary>
    /// The center starts turned 180 degrees and rotates back to zero over 0.4 seconds, and the
    /// projectile holds its course until the wait ends.
    /// </summary>
    protected IEnumerator SpinIntro()
    {   
        canMove = false;
        centerTransform.DOKill();
        centerTransform.localEulerAngles = new Vector3(0,0,180);
        centerTransform.DOLocalRotate(Vector3.zero, SPIN_INTRO_TIME, RotateMode.Fast).SetEase(Ease.OutSine);
        yield return CoolFunctions.GetWait(SPIN_INTRO_TIME);
        canMove = true;
    }

    /// <summary>
    /// When RotateExtraSprite is set, the symbol is given the negated root rotation; otherwise it
    /// is held at a fixed 90 degrees.
    /// </summary>
    protected void ExtraSymbolRotation()
    {
        if (extraSymbol != null)
        {
            if (enemyContentObject.RotateExtraSprite == true)
            {
                extraSymbol.localEulerAngles = -trans.localEulerAngles;
            }
            else
            {
                extraSymbol.localEulerAngles = new Vector3(0, 0, 90);
            }
        }
    }

    /// <summary>
    /// Prefers the SortingGroup and falls back to the sprite renderer when there is none.
    /// </summary>
    protected void SortingOrderUpdate()
    {
        if (sortingGroup != null)
        {
            CoolFunctions.SortingOrderUpdate(sortingGroup, trans.position.y, sortingOrderOffset);
        }
        else if (sr != null)
        {
            CoolFunctions.SortingOrderUpdate(sr, trans.position.y, sortingOrderOffset);
        }
    }
    /// <summary>
    /// RotatePower is degrees per second around z, for example 180 turns the center half a turn
    /// each second.
    /// </summary>
    protected void RotateLogic()
    {
        if (enemyContentObject != null)
        {
            if (enemyContentObject.RotatePower != 0)
            {
                centerTransform.localEulerAngles += new Vector3(0f, 0f, enemyContentObject.RotatePower * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Runs on every stay callback, so the most recently reported slow zone sets the multiplier.
    /// </summary>
    protected void GhostSlowStart(Collider2D _other)
    {
        if (_other.CompareTag("Slow"))
        {
            ISlow slowInteface = _other.GetComponent<ISlow>();
            if (slowInteface != null)
            {
                ghostSlow = slowInteface.GetSlowPower();
            }
        }
        
    }

    /// <summary>
    /// Leaving any slow zone resets the multiplier to 1, even if the projectile is still inside
    /// another one.
    /// </summary>
    protected void GhostSlowEnd(Collider2D _other)
    {
        if (_other.CompareTag("Slow"))
        {
            ISlow slowInteface = _other.GetComponent<ISlow>();

            if (slowInteface != null)
            {
                ghostSlow = 1f;
            }
        }
    }


    public bool GetCanDamagePlayers()
    {
        return canDamagePlayers;
    }

    public bool GetReal()
    {
        return real;
    }
    public EnemyContentObject GetEnemyContentObject()
    {
        return enemyContentObject;
    }
    public Vector3 GetCenterPosition()
    {
        return centerTransform.position;
    }

    public EnemyType GetEnemyType()
    {
        return enemyContentObject.Type;
    }
    public EnemyName GetEnemyName()
    {
        return enemyContentObject.TypeName;
    }
    public float GetDamage()
    {
        return damage;
    }

    public Transform GetTransform()
    {
        return trans;
    }
    public StatusEffectState GetStatusEffectDamage()
    {
        return statusEffectDamage;
    }

    public void SetReal(bool _real)
    {
        real = _real;
    }
    public void SetSpeed(float _speed)
    {
        speed = _speed;
    }
    /// <summary>
    /// The center rotation is reset unless a spin intro will drive it, so spin left over from
    /// RotateLogic on a previous use does not carry over.
    /// </summary>
    public virtual void SetAngle(float _angle)
    {
        // reset spin
        if (enemyContentObject == null || enemyContentObject.SpinIntro == false)
        {
            centerTransform.localEulerAngles = Vector3.zero;
        }
        trans.localEulerAngles = new Vector3(0, 0, _angle);
        angleVector = CoolFunctions.DegreeToVector2(_angle).normalized;
    }
    public void SetEnemyContentObject(EnemyContentObject _content)
    {
        enemyContentObject = _content;
    }
    /// <summary>
    /// Toggles only the collider that matches the content's shape, and does nothing when no content
    /// is assigned.
    /// </summary>
    public virtual void SetHitboxEnabled(bool _on)
    {
        if (enemyContentObject != null)
        {
            if (enemyContentObject.BulletCollideShapeType == CollideShapeType.Circle)
            {
                hitbox.SetCircleColliderEnabled(_on);
            }
            else if (enemyContentObject.BulletCollideShapeType == CollideShapeType.Box)
            {
                hitbox.SetBoxColliderEnabled(_on);
            }
        }
    }

    public void SetIsMinion(bool _minion)
    {
        isMinion = _minion;
    }

    /// <summary>
    /// Projectiles without DestroyOnPlayerHit keep going after hitting a player; others play their
    /// dead audio at the center and return to the pool.
    /// </summary>
    public void HitPlayer()
    {
        if (enemyContentObject.DestroyOnPlayerHit == true)
        {
            if (!enemyContentObject.DeadAudio.IsEmpty(false))
                enemyContentObject.DeadAudio.PlaySpacialInstance(centerTransform, false);
            PoolDestroySelf();
        }
    }

    public void DamageAttempt()
    {

    }

    /// <summary>
    /// The activeSelf check makes repeated calls harmless, for example when a timer and a wipe both
    /// fire. The object is moved to (200, 200) before it is unspawned.
    /// </summary>
    public virtual void PoolDestroySelf()
    {
        if (poolBehaviour != null && gameObject.activeSelf)
        {
            PoolOffscreenPosition();
            poolBehaviour.Unspawn();
        }
    }

    protected void PoolOffscreenPosition()
    {
        trans.position = (Vector2.one * 200f);
    }

    /// <summary>
    /// Only content with DieOffscreen set, and only after 10 seconds, is removed once it goes past
    /// the off-screen distance on either axis; with a distance of (20, 12), a position of (5, -13)
    /// is removed because |-13| &gt; 12.
    /// </summary>
    private void OffScreenDeath()
    {
        existTime += Time.deltaTime;
        if (enemyContentObject != null)
            if (enemyContentObject.DieOffscreen == true && existTime > 10)
            {
                if (Mathf.Abs(trans.position.x) > GameManager.Instance.GetOffscreenDistance().x || Mathf.Abs(trans.position.y) > GameManager.Instance.GetOffscreenDistance().y)
                {
                    PoolDestroySelf();
                }
            }
    }

    protected IEnumerator DestroySelfAtTime(float _time)
    {
        yield return CoolFunctions.GetWait(_time);
        PoolDestroySelf();
    }

    /// <summary>
    /// Projectiles marked as minions are removed once no boss is current.
    /// </summary>
    protected void MinionDeath()
    {
        if (isMinion && GameManager.Instance.GetCurrentBoss() == null)
        {
            PoolDestroySelf();
        }
    }

    /// <summary>
    /// The loop never ends on its own; with a decel of 0.9, speed after one second is 0.9^10 ≈ 0.35
    /// of its starting value.
    /// </summary>
    IEnumerator Decelerate(float _decel)
    {
        decel = _decel;
        while (true)
        {
            yield return CoolFunctions.GetWait(0.1f);
            speed *= decel;
        }
    }

    /// <summary>
    /// Projectiles that can damage rafts count and destroy them only on the server, with the raft
    /// call also needing the GameManager's server flag; the others are removed when they touch a
    /// wall-type raft.
    /// </summary>
    protected void DestroyRaft(Collider2D _other)
    {
        if (_other.CompareTag("Raft"))
        {
            RaftController raft = _other.GetComponent<RaftController>();

            if (canDamageRafts)
            {
                if (MainManager.Instance.GetIsServer())
                {
                    raftsDestroyed++;
                    if (GameManager.Instance.isServer)
                        raft.DestroyRaft(this, enemyContentObject.FullDestroyMetalRaft);
                }
            }
            else
            {
                if (raft.GetRaftType() == RaftType.Wall)
                    PoolDestroySelf();
            }
        }
    }
}
