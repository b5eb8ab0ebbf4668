/*
 * Drives one pooled player attack object from spawn until it returns to its pool. A spawner sets
 * weapon content, entity and player index, then calls Activate. Activate copies the activation
 * values, scales damage by the owning player's base damage in a game room, starts the lifetime
 * timer and plays audio. When the lifetime ends, grenade and rocket launcher attacks explode,
 * attacks with a decay animation decay first, and the rest unspawn. Explode spawns a second attack
 * from the explosion pool and shakes the camera. Real Player attacks tell their entity, by attack
 * index, to destroy or explode the matching fake attacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using JamesFrowen.Spawning;

public enum PlayerAttackType { Player, PlayerItem }

/// <summary>
/// Bundles the flags and indices that Activate copies onto an attack; Explode builds one from its
/// own fields, so the spawned explosion inherits the projectile's real and local flags, player
/// index and attack index.
/// </summary>
public struct PlayerAttackActivationValues {
    public bool Real;
    public bool Local;
    public bool PlayAudio;
    public int AttackIndex;
    public int PlayerIndex;

    public PlayerAttackActivationValues(bool _real, bool _localPlayer, bool _playAudio, int _playerIndex, int _attackIndex) {
        Real = _real;
        Local = _localPlayer;
        PlayAudio = _playAudio;
        PlayerIndex = _playerIndex;
        AttackIndex = _attackIndex;
    }
}

public class PlayerAttackController : MonoBehaviour {
    protected const float BULLET_SPEED_ADJUSTER = 1f;
    public const float MAX_EXPLOSION_SHAKE_DISTANCE = 9f;

    [Header("Player Values")]
    [SerializeField]
    protected int playerIndex = -1;
    [SerializeField]
    protected int enemyIndex = -1;

    [Header("Values")]
    [SerializeField]
    protected bool real = true;
    [SerializeField]
    protected float damage = 2f;

    [SerializeField]
    protected int attackIndex = -1;

    [Header("References")]
    [SerializeField]
    protected PlayerAttackType playerAttackType;
    [SerializeField]
    protected WeaponContentObject weaponContentObject;
    [SerializeField]
    protected BulletSpriteContentObject bulletSpriteContentObject;
    [SerializeField]
    protected PrefabPoolBehaviour prefabPoolBehaviour;
    [SerializeField]
    protected SpriteRenderer sr;
    [SerializeField]
    protected SpriteRenderer shadowSprite;
    [SerializeField]
    protected LayerMask groundLayer;
    [SerializeField]
    protected Transform centerPoint;
    [SerializeField]
    protected Transform tipPoint;
    [SerializeField]
    protected EntityBase entity;
    [SerializeField]
    protected bool localPlayer;
    /// <summary>
    /// Set true at the end of Activate; ResetValues does not clear it.
    /// </summary>
    [SerializeField]
    protected bool setup;
    [SerializeField]
    protected StatusEffectState statusEffect;

    [Header("Colliders")]
    [SerializeField]
    protected BoxCollider2D bc;
    [SerializeField]
    protected CircleCollider2D cc;
    [SerializeField]
    protected SpriteRenderer boxVisual;
    [SerializeField]
    protected SpriteRenderer circleVisual;

    protected bool inWater;
    protected float angle;
    protected Vector2 angleVector;
    protected float knockback;
    protected bool critical;

    protected Animator ani;
    protected Rigidbody2D rb;

    protected float trinketRange;
    protected bool trinketPierceOn;

    /// <summary>
    /// A value of 1 means no change; Explode adds (trinketScale - 1) / 4 to the explosion's scale.
    /// </summary>
    protected float trinketScale = 1f;
    protected float trinketScaleGrowMax = -1f;
    protected float trinketScaleGrowSpeed = 1f;
    protected float trinketSpeed = 1f;

    //References
    protected Transform trans;
    protected Transform srTrans;
    Transform boxVisualTrans;
    Transform circleVisualTrans;

    //Starting functions
    protected virtual void Awake() {
        // Colliders fall back to components on this GameObject when none are assigned in the
        // inspector, and the visual transforms are cached only when their renderers exist, which
        // ShowColliderVisual relies on.
        rb = GetComponent<Rigidbody2D>();
        trans = transform;

        if(bc == null) {
            bc = GetComponent<BoxCollider2D>();
        }
        if (cc == null) {
            cc = GetComponent<CircleCollider2D>();
        }

        if (boxVisual) {
            boxVisualTrans = boxVisual.transform;
        }

        if (circleVisual) {
            circleVisualTrans = circleVisual.transform;
        }

        if(sr != null) {
            srTrans = sr.transform;
        }
    }

    /// <summary>
    /// Runs each frame so the debug collider visuals also turn off as soon as the debug option or
    /// the collider turns off.
    /// </summary>
    protected virtual void Update() {
        ShowColliderVisual();
    }

    public virtual void Explode() {
        // The explosion centres on the tip point, except for grenade launcher shots, which explode
        // at their centre point.
        Vector3 explosionPos = tipPoint.position;

        if(weaponContentObject.Weapon == WeaponType.GrenadeLauncher) {
            explosionPos = centerPoint.position;
        }

        // The pooled explosion is itself a PlayerAttackController; it gets the weapon's explosion
        // content, which also sets its base damage, plus this attack's entity and player index
        // before Activate runs.
        PlayerAttackController playerAttack = PoolManager.Instance.GetPlayerExplosionPool().Spawn(explosionPos).GetComponent<PlayerAttackController>();
        playerAttack.SetWeaponContent(weaponContentObject.ExplosionContent);
        playerAttack.SetEntity(entity);
        playerAttack.SetPlayerIndex(playerIndex);

        //Explosion Scaling
        float explosionScale = playerAttack.weaponContentObject.BulletScaleSize.x + (trinketScale - 1f) / 4f;
        // Only the x component of the explosion's BulletScaleSize is used, applied uniformly; for
        // example a base of 1.5 with trinketScale 2 gives 1.5 + 0.25 = 1.75.
        playerAttack.transform.localScale = Vector3.one * explosionScale;

        // PlayAudio is true, so the explosion plays its own activation sound.
        PlayerAttackActivationValues playerAttackActivater = new PlayerAttackActivationValues(real, localPlayer, true, playerIndex, attackIndex);
        playerAttack.Activate(playerAttackActivater);

        //Explosion ShakeAmount
        float shakeAmount = weaponContentObject.ExplosionContent.ShakeAmount;
        // In local multiplayer the camera shakes at a flat 20 percent of the amount, whatever the
        // distance; otherwise the shake depends on distance from the local game player, and
        // without one there is no shake.
        if(GameManager.Instance != null) {
            if (Singleton<MainManager>.Instance.CheckIfLocalMultiplayer()) {
                GameManager.Instance.GetMainCamera().CameraShake(shakeAmount * 0.2f);
            } else if (GameManager.Instance.GetLocalGamePlayer() != null) {
                // For example, at distance 1.5 the factor is 1 - 2.25 / 9 = 0.75, so three
                // quarters of the explosion's shake amount is applied.
                float distance = CoolFunctions.SmartDistance(trans.position, GameManager.Instance.GetLocalGamePlayer().GetTransform().position);
                // The squared distance is divided by 9, so the shake reaches zero at a distance of
                // 3. Beyond that the factor would go negative, for example at distance 4 it would be
                // 1 - 16/9, about -0.78, so it is clamped to zero.
                shakeAmount = shakeAmount * Mathf.Max(0f, 1 - Mathf.Pow(distance, 2f) / MAX_EXPLOSION_SHAKE_DISTANCE);
                GameManager.Instance.GetMainCamera().CameraShake(shakeAmount);
            }
        }

        // The fakers get the explode command, and CallDestroy(false) then skips DestroyFakers, so
        // the entity does not also receive a destroy command.
        ExplodeFakers();
        CallDestroy(false);
    }

    //Logic functions
    public void Activate(PlayerAttackActivationValues _playerAttackActivater) {
        // These are applied first because the damage lookup below reads playerIndex, and the
        // fake-attack commands later read real and attackIndex.
        SetReal(_playerAttackActivater.Real);
        SetLocalPlayer(_playerAttackActivater.Local);
        SetAttackIndex(_playerAttackActivater.AttackIndex);
        SetPlayerIndex(_playerAttackActivater.PlayerIndex);

        //Bullet sprite and collider
        if(weaponContentObject != null) {
            //Damage
            float newDamage = weaponContentObject.BulletDamage;
            // The owner is looked up through the game manager, or through the hub manager when no
            // game manager exists; base damage applies only while the room state is a game,
            // otherwise the raw BulletDamage is kept.
            PlayerBase playerBase = null;
            if(GameManager.Instance != null) {
                playerBase = GameManager.Instance.TryGetGamePlayer(playerIndex);
            } else if (HubManager.Instance != null) {
                playerBase = HubManager.Instance.TryGetHubPlayer(playerIndex);
            }
            if(playerBase != null && Singleton<MainManager>.Instance.GetGameRoomStateIsGame()) {
                newDamage *= playerBase.CalculateBaseDamageDealt();
            }
            SetDamage(newDamage);
            
            //Start destroy time
            if (weaponContentObject.DestroyTime != -1f) {
                // A DestroyTime of -1 starts no timer, so the attack stays until CallDestroy,
                // Explode or another caller unspawns it.
                StartCoroutine(DestroySelfAtTime(weaponContentObject.DestroyTime));
            }

            if (_playerAttackActivater.PlayAudio) {
                // The activation sound instance is stopped before it plays again, so it restarts
                // from the beginning at the centre point.
                weaponContentObject.AudioActivate.StopInstance();
                weaponContentObject.AudioActivate.PlaySpacialInstance(centerPoint, false);
            }

            //Explosions from other players use the ally bullet transparency
            if(weaponContentObject.Weapon == WeaponType.PlayerExplosion || weaponContentObject.Weapon == WeaponType.RobotoElectricExplode) {
                // White keeps the local player's own explosion fully opaque; the alpha from the
                // options applies only to explosions of other players.
                if (localPlayer) {
                    sr.color = Color.white;
                } else {
                    sr.color = new Color(1f, 1f, 1f, Singleton<OptionsManager>.Instance.GetAllyBulletTransparency());
                }
            }
        }
        
        setup = true;
    }

    /// <summary>
    /// Called by PoolDestroySelf before unspawning so that a reused attack does not start out
    /// critical; it is virtual so derived attacks can clear more state.
    /// </summary>
    protected virtual void ResetValues() {
        critical = false;
    }

    /// <summary>
    /// Does nothing while the GameObject is inactive. Explode passes false because it has already
    /// sent its fakers the explode command.
    /// </summary>
    public void CallDestroy(bool _callFakers = true) {
        if (gameObject.activeSelf) {
            if (_callFakers) {
                DestroyFakers();
            }

            if(this != null) {
                PoolDestroySelf();
            }
        }
    }

    protected void PoolDestroySelf() {
        // Only Player-type attacks count toward the pool manager's bullet count, so unspawning a
        // PlayerItem attack leaves it unchanged.
        if (playerAttackType == PlayerAttackType.Player) {
            PoolManager.Instance.AddBulletCount(-1);
        }

        ResetValues();
        prefabPoolBehaviour.Unspawn();
    }

    /// <summary>
    /// Unspawning from here skips DestroyFakers, unlike CallDestroy. Decay calls back into this
    /// coroutine with _decay true, so a decaying attack unspawns on its second pass instead of
    /// decaying again.
    /// </summary>
    protected IEnumerator DestroySelfAtTime(float _time, bool _decay = false) {
        yield return CoolFunctions.GetWait(_time);
        if(weaponContentObject.Weapon == WeaponType.GrenadeLauncher || weaponContentObject.Weapon == WeaponType.RocketLauncher) {
            Explode();
        } else {
            if (weaponContentObject.DecayAni && !_decay) {
                Decay();
            } else {
                PoolDestroySelf();
            }
        }
    }

    /// <summary>
    /// Turning off the box collider stops the decaying attack from touching anything; the
    /// one-second wait gives the animation time to play before the unspawn.
    /// </summary>
    protected virtual void Decay() {
        bc.enabled = false;
        if (ani != null) {
            // The animator state name is built as Base Layer.<BulletAniType> Decay Ani, so each
            // bullet animation type needs a matching decay state.
            ani.Play("Base Layer." + weaponContentObject.BulletAniType + " Decay Ani");
        }
        StartCoroutine(DestroySelfAtTime(1f, true));
    }

    /// <summary>
    /// Switches the box collider for an attack held by an entity and first recomputes its damage.
    /// The entity must carry a PlayerBase component, because pb is used without a null check.
    /// </summary>
    public void ActivatePlayerActive(bool _on, int _attackIndex) {
        if(entity != null) {
            PlayerBase pb = entity.GetComponent<PlayerBase>();
            float newDamage = weaponContentObject.BulletDamage * pb.CalculateBaseDamageDealt();
            SetAttackIndex(_attackIndex);
            SetDamage(newDamage);
            SetBoxCollider(_on);
        }
    }

    protected void DestroyFakers() {
        if(playerAttackType == PlayerAttackType.Player && entity != null && real) {
            entity.CmdDestroyFakeAttack(attackIndex);
        }
    }

    protected void ExplodeFakers() {
        if (playerAttackType == PlayerAttackType.Player && entity != null && real) {
            entity.CmdExplodeFakeAttack(attackIndex);
        }
    }

    /// <summary>
    /// Asks the owning entity to drop this attack from its list; nothing happens when there is no
    /// entity.
    /// </summary>
    protected void RemoveFromPlayerAttackList() {
        if (entity != null) {
            entity.RemoveAttackFromList(this);
        }
    }

    //Setters
    public void SetDamage(float _newValue) {
        // Negative values are ignored and the previous damage is kept; zero is accepted.
        if (_newValue >= 0) {
            damage = _newValue;
        }
    }

    public void SetBoxCollider(bool _on) {
        bc.enabled = _on;
    }

    public void SetCircleCollider(bool _on) {
        cc.enabled = _on;
    }

    public void CallDelaySetCircleCollider(bool _on, float _time) {
        StartCoroutine(DelaySetCircleCollider(_on, _time));
    }

    /// <summary>
    /// The activeSelf check skips the change when the GameObject became inactive during the wait.
    /// </summary>
    IEnumerator DelaySetCircleCollider(bool _on, float _time) {
        yield return CoolFunctions.GetWait(_time);
        if (gameObject.activeSelf) {
            SetCircleCollider(_on);
        }
    }
    
    //Setters
    public void SetEntity(EntityBase _entity) {        
        entity = _entity;
    }
    
    /// <summary>
    /// Angle, z rotation and normalized direction are set together so that they stay in step.
    /// </summary>
    public void SetAngle(float _angle) {
        angle = _angle;
        trans.localEulerAngles = new Vector3(0, 0, angle);
        angleVector = CoolFunctions.DegreeToVector2(angle).normalized;
    }
    
    /// <summary>
    /// A null weapon is ignored. Otherwise the sprite content and base damage follow the new
    /// weapon, and Activate later scales that damage for the owner.
    /// </summary>
    public void SetWeaponContent(WeaponContentObject _weapon) {
        if (_weapon != null) {
            weaponContentObject = _weapon;
            SetBulletSpriteContent(_weapon.BulletSpriteContent);
            SetDamage(weaponContentObject.BulletDamage);
        }
    }
    
    public void SetBulletSpriteContent(BulletSpriteContentObject _bulletSpriteContentObject) {
        bulletSpriteContentObject = _bulletSpriteContentObject;
    }
    
    public void SetPlayerIndex(int _num) {
        playerIndex = _num;
    }
    
    public void SetEnemyIndex(int _num) {
        enemyIndex = _num;
    }
    
    public void SetReal(bool _real) {
        real = _real;
    }
    
    public void SetLocalPlayer(bool _local) {
        localPlayer = _local;
    }

    public void SetColliderSize(Vector2 _size) {
        bc.size = _size;
    }
    /// <summary>
    /// Changes one axis of the box collider and keeps the other; the offset setter below works the
    /// same way.
    /// </summary>
    public void SetColliderSizeY(float _ySize) {
        bc.size = new Vector2(bc.size.x, _ySize);
    }
    public void SetColliderOffset(Vector2 _offset) {
        bc.offset = _offset;
    }
    public void SetColliderOffsetY(float _yOffset) {
        bc.offset = new Vector2(bc.offset.x, _yOffset);
    }

    public void SetAttackIndex(int _index) {
        attackIndex = _index;
    }

    public virtual void SetStatusEffect(StatusEffectState _statusEffect) {
        statusEffect = _statusEffect;
    }

    public void SetCritical(bool _on) {
        critical = _on;
    }
    
    //Getters

    public int GetPlayerIndex() {
        return playerIndex;
    }
    
    public int GetEnemyIndex() {
        return enemyIndex;
    }

    public EntityBase GetEntity() {
        return entity;
    }

    public WeaponContentObject GetWeaponContent() {
        return weaponContentObject;
    }

    public BulletSpriteContentObject GetBulletSpriteContent() {
        return bulletSpriteContentObject;
    }

    public bool GetReal() {
        return real;
    }

    public bool GetLocalPlayer() {
        return localPlayer;
    }

    public float GetDamage() {
        return damage;
    }

    public float GetAngle() {
        return angle;
    }

    /// <summary>
    /// srTrans is cached in Awake only when sr is assigned.
    /// </summary>
    public Vector3 GetSpritePosition() {
        return srTrans.position;
    }

    /// <summary>
    /// Falls back to the root transform when no centre point is set.
    /// </summary>
    public Vector3 GetCenterPosition() {
        if(centerPoint == null) {
            return trans.position;
        } else {
            return centerPoint.position;
        }
    }

    public Transform GetTransform() {
        return trans;
    }
    
    public BoxCollider2D GetBoxCollider() {
        return bc;
    }

    public int GetAttackIndex() {
        return attackIndex;
    }

    public PlayerAttackType GetPlayerAttackType() {
        return playerAttackType;
    }

    public StatusEffectState GetStatusEffect() {
        return statusEffect;
    }

    public float GetKnockback() {
        return knockback;
    }

    public SpriteRenderer GetSpriteRenderer() {
        return sr;
    }

    public bool GetCritical() {
        return critical;
    }

    public bool GetTrinketPierce() {
        return trinketPierceOn;
    }

    /// <summary>
    /// Combines the x scales of the root and the sprite; for example, a root of 2 and a sprite of
    /// 0.5 give 1.
    /// </summary>
    public float GetFullScale() {
        return trans.localScale.x * srTrans.localScale.x;
    }

    /// <summary>
    /// The box visual takes precedence, so an attack with both visuals shows only the box. A visual
    /// hides whenever its collider or the debug option is off. The circle visual's scale is set
    /// straight from the radius.
    /// </summary>
    private void ShowColliderVisual() {
        if (boxVisual != null) {
            if (bc.enabled && Singleton<DebugPlusManager>.Instance.GetShowColliderVisuals()) {
                boxVisualTrans.localScale = bc.size;
                boxVisualTrans.localPosition = bc.offset;
                boxVisual.enabled = true;
            } else {
                boxVisual.enabled = false;
            }
        } else if (circleVisual != null) {
            if (cc.enabled && Singleton<DebugPlusManager>.Instance.GetShowColliderVisuals()) {
                circleVisualTrans.localScale = cc.radius * Vector3.one;
                circleVisualTrans.localPosition = cc.offset;
                circleVisual.enabled = true;
            } else {
                circleVisual.enabled = false;
            }
        }
    }
}
