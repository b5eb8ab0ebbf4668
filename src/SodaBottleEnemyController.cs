/*
 * Runs a soda bottle enemy with two states. In Water it moves with the base movement and can hurt
 * players and rafts. In Air it follows a jump set on the server by SetJump, cannot deal damage and
 * shows a warning marker at the landing point. In Air, the server's JumpFallLogic advances
 * jumpTime, takes height from airDropCurve and moves along the line from pos to posTo. Every
 * instance then applies that height and spin to the sprite, and ShadowUpdate places and scales the
 * shadow from height. sodaState, height and targetPosition are SyncVars, and reaching jumpRate
 * kills the bottle.
 */
using Mirror;
using UnityEngine;

public class SodaBottleEnemyController : EnemyController
{
    [Header("Soda Bottle References")]
    [SerializeField]
    private SodaBottleAnimatorController sodaBottleAni;
    [SyncVar]
    [SerializeField]
    private SodaBottleState sodaState;
    [SerializeField]
    protected AnimationCurve airDropCurve;

    [Header("Shadow")]
    [SerializeField]
    protected SpriteRenderer shadowSprite;
    [SerializeField]
    protected Transform shadowTrans;

    [Header("Warning")]
    [SerializeField]
    protected SpriteRenderer srWarning;
    [SerializeField]
    private SpriteRenderer srWarningOutline;

    [SyncVar]
    [SerializeField]
    protected float height;
    [SerializeField]
    protected float rotSpeed;
    [SerializeField]
    protected float jumpRate;
    [Range(0f, 1f)]
    protected float jumpTime;
    protected float currentJumpDirection;
    protected Vector2 pos;
    protected Vector2 posTo;
    protected Transform warningTrans;

    protected override void Awake()
    {
        base.Awake();
        // Caches the sprite and warning transforms that the jump, shadow and LateUpdate code move
        // every frame.
        srTrans = sr.transform;
        warningTrans = srWarning.transform;
    }

    public override void Activate()
    {
        base.Activate();
        height = 0f;
        jumpTime = 0f;
        targetPosY = -1f;
        pos = trans.position;
        // pos and posTo both start at the spawn point, so the first SetJump starts its jump from
        // here.
        posTo = trans.position;
        srTrans.localPosition = Vector3.zero;
        srTrans.localEulerAngles = Vector3.zero;
        shadowSprite.color = Singleton<MainManager>.Instance.GetShadowColor();
        // Going through SetSodaBottleState also lets the offscreen indicator show in the Water
        // state.
        SetSodaBottleState(SodaBottleState.Water);
    }

    protected override void Update()
    {
        base.Update();
        DamageLogic();
        if (setup)
        {
            sodaBottleAni.SetAniState(sodaState);
            // The warning marker and its outline show only in the Air state. This waits until
            // setup is true.
            srWarning.enabled = sodaState == SodaBottleState.Air;
            srWarningOutline.enabled = sodaState == SodaBottleState.Air;
        }
    }

    private void LateUpdate()
    {
        // Runs after movement each frame and keeps the marker 0.25 units below the target point,
        // matching the placement in SetJump.
        targetPosY = targetPosition.y + -0.25f;
        warningTrans.position = new Vector2(targetPosition.x, targetPosY);
    }

    protected override void MovementLogic()
    {
        if (sodaState == SodaBottleState.Water)
        {
            base.MovementLogic();
            return;
        }
        SodaAirLogic();
    }

    private void SodaAirLogic()
    {
        if (isServer)
        {
            JumpFallLogic();
        }
        srTrans.localPosition = new Vector3(0f, height, 0f);
        srTrans.localEulerAngles += new Vector3(0f, 0f, rotSpeed);
        // Landing ends the bottle. EnemyDie runs while still in Air, so ExtraDeathEffect spawns
        // the mini explosion unless the bottle is the strong variant.
        if (jumpTime >= jumpRate)
        {
            EnemyDie(false, -1);
        }
    }

    [Server]
    protected virtual void JumpFallLogic()
    {
        jumpTime += GetFullSpeed(FullSpeedType.NoMod, jumpSpeed);
        // With the defaults the peak scale is 0.5 × 4 = 2. At jumpTime / jumpRate = 0.5, height is
        // airDropCurve(0.5) × 2 and the bottle is halfway from pos to posTo.
        height = airDropCurve.Evaluate(jumpTime / jumpRate) * (jumpPower * jumpHeightMultiplier);
        float distance = Vector2.Distance(pos, posTo) * (jumpTime / jumpRate);
        // Skips the move when the distance is NaN. The position is then set by LengthDirX/Y along
        // currentJumpDirection from pos.
        if (!float.IsNaN(distance))
        {
            rb.MovePosition(new Vector2(pos.x + CoolFunctions.LengthDirX(distance, currentJumpDirection), pos.y + CoolFunctions.LengthDirY(distance, currentJumpDirection)));
        }
    }

    protected virtual void DamageLogic()
    {
        if (sodaState == SodaBottleState.Air)
        {
            hurtbox.enabled = false;
            canDamagePlayers = false;
            canDamageRafts = false;
            return;
        }
        hurtbox.enabled = true;
        canDamagePlayers = true;
        // In Water, players are always damageable, but raft damage follows the content object's
        // DestroyRafts setting.
        canDamageRafts = enemyContentObject.DestroyRafts;
    }

    [Server]
    public void SetJump(Vector3 _target)
    {
        // The new jump starts from the previous landing point, while its direction is measured
        // from the current transform position toward the target.
        pos = posTo;
        targetPosition = _target;
        currentJumpDirection = CoolFunctions.GetAngleBetweenTwoPoints(trans.position, targetPosition);
        posTo = _target;
        targetPosY = targetPosition.y + -0.25f;
        warningTrans.position = new Vector2(targetPosition.x, targetPosY);
    }

    protected override void ShadowUpdate()
    {
        if (shadowSprite != null && sodaState == SodaBottleState.Air)
        {
            shadowSprite.enabled = true;
            shadowSprite.sprite = sr.sprite;
            shadowSprite.flipX = sr.flipX;
            shadowSprite.sortingOrder = sortingGroup.sortingOrder - 1;
            shadowTrans.localEulerAngles = srTrans.localEulerAngles;
            // For example, height 2 gives offset 2 / 24 ≈ 0.083, so the shadow sits at (0.25,
            // -0.54). Scale is 2 / 2 = 1, which adds 0.25 to the sprite's scale.
            float offset = height / 24f;
            if (!float.IsNaN(offset))
            {
                shadowTrans.localPosition = new Vector2(3f * offset, -6.5f * offset);
            }
            float scale = height / (jumpPower * jumpHeightMultiplier);
            if (!float.IsNaN(scale))
            {
                shadowTrans.localScale = new Vector3(srTrans.localScale.x + scale / 4f, srTrans.localScale.y + scale / 4f);
                return;
            }
        }
        else if (shadowSprite != null)
        {
            shadowSprite.enabled = false;
        }
    }

    public override void ExtraDeathEffect()
    {
        if (isServer)
        {
            // Dying in Water, or as the strong variant, spawns the full explosion. A weak bottle
            // dying in the air spawns the mini explosion.
            if (sodaState == SodaBottleState.Water || GetEnemyName() == EnemyName.SodaBottleStrong)
            {
                PoolManager.Instance.RpcSpawnSodaExplosion(centerTransform.position);
                return;
            }
            PoolManager.Instance.RpcSpawnMiniSodaExplosion(centerTransform.position);
        }
    }

    protected override void RaftCollide(RaftController _raft)
    {
        base.RaftCollide(_raft);
        // The base raft handling runs first. After that, a live bottle in Water dies on touching
        // any raft.
        if (_raft != null && !dead && sodaState == SodaBottleState.Water)
        {
            EnemyDie(false, -1);
        }
    }

    protected override void TriggerCollisionDetected(Collider2D _other)
    {
        if (!dead && sodaState == SodaBottleState.Water)
        {
            CheckForRaftCollide(_other);
            // Touching a player who can currently be damaged also kills a Water bottle. Air
            // bottles ignore all trigger contacts.
            if (_other.CompareTag("Player") && _other.GetComponentInParent<PlayerBase>() != null
                && _other.GetComponentInParent<PlayerBase>().CanBeDamaged(EnemyType.Blank))
            {
                EnemyDie(false, -1);
            }
        }
    }

    public void SetSodaBottleState(SodaBottleState _state)
    {
        sodaState = _state;
        if (offscreenIndicator != null)
        {
            offscreenIndicator.SetAbleToShow(_state == SodaBottleState.Water);
        }
    }

    [Header("Values")]
    [SyncVar]
    [SerializeField]
    protected Vector2 targetPosition = Vector2.zero;
    [SerializeField]
    protected float jumpHeightMultiplier = 4f;
    [SerializeField]
    protected float jumpPower = 0.5f;
    [SerializeField]
    protected float jumpRange = 2f;
    [SerializeField]
    protected float jumpSpeed = 0.05f;
    /// <summary>
    /// Stays at -1 until SetJump or LateUpdate computes it from targetPosition.
    /// </summary>
    private float targetPosY = -1f;
}
