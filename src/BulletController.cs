/*
 * Drives a pooled player projectile from launch to removal. SetBulletInfo has to run first. It
 * resets the pooled state, reads the weapon content and the shooter's trinket counts to work out
 * scale, range, speed, knockback and damage, then sizes the collider and starts the tween,
 * deceleration and timed-destroy coroutines. Only at the end does it set setup, which gates the
 * growth in Update and the movement, lob and raft checks in FixedUpdate. SetBulletInfoGrenade adds
 * an arced lob that locks movement on arrival, after which the bullet lands or drifts with the
 * wind.
 */
using UnityEngine;
using DG.Tweening;

public class BulletController : PlayerAttackController
{
    [Header("Bullet Values")]
    [SerializeField]
    private bool movementLocked = false;
    /// <summary>
    /// Multiplier that Decelerate applies to currentSpeed on each tick: below 1 slows the bullet
    /// and above 1 speeds it up. ResetValues puts it back to 1.
    /// </summary>
    private float decel = 1f;

    [Header("References")]
    [SerializeField]
    private BulletAnimatorController bulletAni = null;
    [SerializeField]
    private StatusEffectController statusEffectController = null;

    /// <summary>
    /// Launch values from the latest SetBulletInfo call, returned by GetBulletValues.
    /// </summary>
    private BulletValues bulletValues = default;
    /// <summary>
    /// Starts at BulletValues.Speed, is multiplied by decel on every Decelerate tick and is zeroed
    /// by Decay. FixedUpdate scales it by trinketSpeed along angleVector.
    /// </summary>
    private float currentSpeed = 0f;

    // Size data that will be overriden for an edge casing, such as the portal
    // raft.
    private RaftType raftTypeEffect = RaftType.Null;
    /// <summary>
    /// Hitbox size and offset stored by SetupBulletCollider at trinketScale. TrinketScaleGrowLogic
    /// rebuilds the tiled collider's y from these stored values, so repeated growth frames don't
    /// compound.
    /// </summary>
    private Vector2 createdSizeScale = Vector2.one;
    private Vector2 createdSizeOffset = Vector2.one;
    /// <summary>
    /// Taken from the sprite content. It selects tiled drawing, the charge-length collider, the
    /// tiled tween and the box-shaped portal raft check.
    /// </summary>
    private bool tiledSprite = false;

    /// <summary>
    /// Length factor for charge bullets: a charge power of 0.5 gives a tiled width of 12.5 and a
    /// collider x of hitbox x times 12.5.
    /// </summary>
    private const float CHARGE_BULLET_X = 25f;
    /// <summary>
    /// Caps applied after all trinket equations in SetBulletInfo, so extra trinkets stop adding
    /// scale, growth or range past these values.
    /// </summary>
    private const float MAX_TRINKET_SCALE = 3.25f;
    private const float MAX_TRINKET_GROW_SCALE = 3.25f;
    private const float MAX_TRINKET_RANGE = 7f;

    // For lobbing
    private Vector3 startShootPoint = Vector3.zero;
    private Vector3 cursorEndPoint = Vector3.zero;
    /// <summary>
    /// Fraction of the lob from 0 to 1. Each physics step adds 0.05 times trinketSpeed, so at
    /// trinketSpeed 1 the arc lasts 20 steps.
    /// </summary>
    private float grenadeProgress = 0f;
    private float grenadeStepScale = 0.05f;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Update()
    {
        base.Update();

        // Re-sorted every frame because the sorting depends on the current y position.
        SortingOrderUpdate();
        // Checked whether or not setup is done, so a bullet that left the bounds returns to the
        // pool in any state.
        OffScreenDeath();

        if (setup == true)
        {
            // Runs only after SetBulletInfo has finished, so growth uses that shot's trinket
            // values rather than values left from a previous use.
            TrinketScaleGrowLogic();
        }
    }

    private void FixedUpdate()
    {
        if (setup == true)
        {
            if (movementLocked == false)
            {
                // Example: a speed of 10 with trinketSpeed 1.15 gives a velocity of 11.5 along
                // angleVector.
                rb.velocity = currentSpeed * trinketSpeed * angleVector;
            }
            else
            {
                rb.velocity = Vector2.zero;
            }

            // The the status effects with the bullet move it to the side
            if (weaponContentObject.Weapon == WeaponType.Sniper)
            {
                // The status effect transform is held 0.65 units along its local right for the
                // sniper, so its particles keep a fixed side offset; ResetValues puts it back at zero.
                statusEffectController.GetTransform().localPosition = Vector3.zero;
                statusEffectController.GetTransform().Translate(0.65f * Vector2.right);
            }

            // LobUpdate comes after the velocity line: for lobbed bullets it sets rb.position
            // directly. Once locked in water, its wind velocity replaces the zero set above.
            LobUpdate();
            // Checked on every physics step until one portal effect has been applied.
            RaftCollideLogic();
        }
    }

    protected override void Decay()
    {
        base.Decay();

        // With currentSpeed at zero, any Decelerate coroutine still running keeps multiplying
        // zero, so the bullet stays still.
        bulletAni.SetAniState(BulletApperanceType.Decay);
        currentSpeed = 0f;
        statusEffectController.ToggleAllParticles(false);
    }

    //
    // Scales the bullet to be bigger
    //
    protected void TrinketScaleGrowLogic()
    {
        // trinketScaleGrowMax is -1 unless a Chrysalis was counted, so growth is off by default.
        // Example: one Chrysalis gives max 1.2 and speed 1.55, so the scale goes from 1 to 1.2 in
        // about 0.13 s. The last frame can step slightly past the max.
        if (trinketScaleGrowMax > 0 && trans.localScale.x < trinketScaleGrowMax)
        {
            trans.localScale += Vector3.one * trinketScaleGrowSpeed * Time.deltaTime;

            if (tiledSprite == true)
            {
                // Only tiled sprites resize the collider here: the y size and offset follow the
                // current uniform scale.
                SetColliderSizeY(createdSizeScale.y * trans.localScale.y);
                SetColliderOffsetY(createdSizeOffset.y * trans.localScale.y);
            }
        }
    }

    /// <summary>
    /// Restores the defaults so a pooled bullet carries no trinket, raft or lock state from its
    /// previous shot. SetBulletInfo calls this before anything else.
    /// </summary>
    protected override void ResetValues()
    {
        base.ResetValues();

        // Clearing setup stops the gated Update and FixedUpdate logic until SetBulletInfo finishes
        // again.
        setup = false;
        movementLocked = false;
        bulletAni.SetModifiedAniSpeed(1f);
        trinketScale = 1f;
        // A negative max fails the greater-than-zero test in TrinketScaleGrowLogic, which turns
        // growth off.
        trinketScaleGrowMax = -1f;
        trinketScaleGrowSpeed = 1.25f;
        trinketRange = 0f;
        trinketSpeed = 1f;
        // Undoes the sniper side offset applied in FixedUpdate.
        statusEffectController.GetTransform().localPosition = Vector3.zero;
        statusEffectController.ToggleAllParticles(false);
        // Lets RaftCollideLogic trigger a portal effect again on the next use.
        raftTypeEffect = RaftType.Null;
        inWater = false;
        decel = 1f;
    }

    //
    // Sets all the values for the charge bullet and glove bullet
    //
    public void SetBulletInfo(EntityBase _entity, WeaponContentObject _weaponContentObject, BulletValues _bulletValues)
    {
        // Order matters: the pierce roll may swap the sprite content, black powder sets the scale
        // before Chrysalis multiplies it, the caps run before chargePower reads the range, and
        // damage is finished before the tweens and the destroy timer start. Setup is set only at
        // the very end.
        const float PIERCE_PROC_DAMAGE_CONSTANT = 0.5f;
        const float CRIT_PROC_DAMAGE_CONSTANT = 2f;
        const float GROW_SCALE_SPEED_CONSTANT = 0.3f;
        const float GROW_SCALE_CONSTANT = 0.2f;
        const float PROC_SCALE_CONSTANT = 0.15f;
        const float SCALE_CONSTANT = 0.15f;
        const float RANGE_CONSTANT = 0.15f;
        const float RANGE_MULTIPLIER_CONSTANT = 1.5f;
        const float SPEED_CONSTANT = 0.075f;
        const float SPEED_MULTIPLIER_CONSTANT = 0.4f;
        const float SPEED_REWARD_CONSTANT = 0.025f;
        const float KNOCKBACK_CONSTANT = 0.05f;
        const float RANGE_REWARD_CONSTANT = 0.15f;

        ResetValues();
        PoolManager.Instance.AddBulletCount(1);

        bulletValues = _bulletValues;

        SetEntity(_entity);
        SetPlayerIndex(_bulletValues.PlayerIndex);
        SetReal(bulletValues.Real);
        SetLocalPlayer(bulletValues.LocalPlayer);
        SetWeaponContent(_weaponContentObject);
        SetAttackIndex(bulletValues.AttackIndex);
        SetAngle(bulletValues.Angle);

        // Kills any scale tween left on srTrans from a previous use, so an old DOScale can't
        // overwrite the fresh scale set below.
        srTrans.DOKill(false);
        trans.localScale = Vector3.one;
        srTrans.localScale = Vector3.one;

        // BULLET SPRITE
        sr.sprite = weaponContentObject.BulletSprite;
        // Read from the sprite content already set on the bullet. It decides the draw mode and,
        // later, the collider and tween paths.
        tiledSprite = bulletSpriteContentObject.GetUsedTiledSprite();
        if (sr.sprite != null)
        {
            if (tiledSprite == true)
            {
                sr.drawMode = SpriteDrawMode.Tiled;
            }
            else
            {
                sr.drawMode = SpriteDrawMode.Simple;
            }
        }
        SetStatusEffect(bulletValues.StatusEffect); // Needs to be after so bullet contet can override proper

        // KNOCKBACK
        knockback = weaponContentObject.Knockback;

        // TRINKET VALUES
        {
            float procScale = _weaponContentObject.TrinketProcCoefficient;
            float bonusDamage = 0f;
            float bulletCritScale = CRIT_PROC_DAMAGE_CONSTANT;
            // This doesn't have the Gatling Bullet,
            bool weaponAccels = weaponContentObject.BulletDecel > 1f;
            int heavyBulletCount = 0;

            if (_entity != null)
            {
                // Bullet PIERCE
                int shoddyHarpoonCount = _entity.GetTrinketCount(TrinketType.ShoddyHarpoon);
                // Pierce succeeds when a uniform roll in 0 to 1 falls below the harpoon curve
                // value times the weapon's proc coefficient. A coefficient of 0 never pierces.
                if (Random.Range(0f, 1f) < (TrinketManager.EquationHyperbolicUp(shoddyHarpoonCount, PROC_SCALE_CONSTANT, false) * procScale))
                {
                    // Switches to the pierce sprite content, and the 0.5 bonus is later added to
                    // damage after the weapon multiplier.
                    SetBulletSpriteContent(bulletSpriteContentObject.GetPierceBullet());
                    trinketPierceOn = true;
                    bonusDamage = PIERCE_PROC_DAMAGE_CONSTANT;
                }
                else
                {
                    trinketPierceOn = false;
                }

                // Bullet Heavy
                heavyBulletCount = _entity.GetTrinketCount(TrinketType.HeavyBullet);

                // Everything else
                int blackPowderCount = _entity.GetTrinketCount(TrinketType.BlackPowder);
                int chrysalisCount = _entity.GetTrinketCount(TrinketType.Chrysalis);
                int watcherSpyCount = _entity.GetTrinketCount(TrinketType.WatchersSpyGlass);
                int boxingGloveCount = _entity.GetTrinketCount(TrinketType.BoxingGlove);
                int pirateGreatswordCount = _entity.GetTrinketCount(TrinketType.PiratesGreatsword);

                // Equations ---------------------------------------------------------------------
                if (blackPowderCount > 0)
                {
                    // Black Powder replaces trinketScale instead of multiplying it, so it has to
                    // come before the Chrysalis multiplier.
                    trinketScale = TrinketManager.EquationLinearUp(blackPowderCount, SCALE_CONSTANT, true);
                }
                if (chrysalisCount > 0)
                {
                    // Example: one Chrysalis multiplies the scale by 0.625 and sets growth max 1.2
                    // and speed 1.55. Four give a multiplier of 1.0 and a max of 1.8.
                    trinketScale *= (0.5f + chrysalisCount * 0.125f);
                    trinketScaleGrowMax = 1f + chrysalisCount * GROW_SCALE_CONSTANT;
                    trinketScaleGrowSpeed = 1.25f + chrysalisCount * GROW_SCALE_SPEED_CONSTANT;
                }
                if (watcherSpyCount > 0)
                {
                    trinketRange = TrinketManager.EquationHyperbolicUp(watcherSpyCount, RANGE_CONSTANT, false) * RANGE_MULTIPLIER_CONSTANT;
                }
                if (boxingGloveCount > 0)
                {
                    // Boxing Glove adds to both the speed multiplier and the weapon's knockback.
                    trinketSpeed += TrinketManager.EquationLinearUp(boxingGloveCount, SPEED_CONSTANT, false);
                    knockback += TrinketManager.EquationLinearUp(boxingGloveCount, KNOCKBACK_CONSTANT, false);
                }
                // Heavy Bullet slows only weapons that don't accelerate, trading speed for added
                // range.
                if (heavyBulletCount > 0 && !weaponAccels)
                {
                    trinketSpeed *= TrinketManager.EquationHyperbolicDown(heavyBulletCount, SPEED_MULTIPLIER_CONSTANT, false);
                    trinketRange += TrinketManager.EquationHyperbolicUp(heavyBulletCount, SPEED_REWARD_CONSTANT, true);
                }
                if (pirateGreatswordCount > 0)
                {
                    // Each Pirate's Greatsword adds 1 to the crit multiplier: one makes crits deal
                    // 3 times damage instead of 2.
                    bulletCritScale += pirateGreatswordCount;
                }    
            }

            // UTILITIES ---------------------------------------------------------------------
            if (trinketScale > MAX_TRINKET_SCALE)
            {
                // Clamps to the caps. Growth is capped separately from the starting scale.
                trinketScale = MAX_TRINKET_SCALE;
            }
            if (trinketScaleGrowMax > MAX_TRINKET_GROW_SCALE)
            {
                trinketScaleGrowMax = MAX_TRINKET_GROW_SCALE;
            }
            if (trinketRange > MAX_TRINKET_RANGE)
            {
                trinketRange = MAX_TRINKET_RANGE;
            }

            // INIT ---------------------------------------------------------------------
            currentSpeed = bulletValues.Speed;
            // Example: a charge of 0.6 with trinketRange 2 gives a charge power of 0.6 + 2 × 0.15
            // = 0.9.
            float chargePower = bulletValues.Charge + trinketRange * RANGE_REWARD_CONSTANT;
            SetupBulletCollider(tiledSprite, chargePower);
            bulletAni.SetAniState(BulletApperanceType.Idle);
            bulletAni.SetBulletSpriteContent(bulletSpriteContentObject);
            shadowSprite.enabled = weaponContentObject.BulletShadow;
            if (localPlayer == false)
            {
                // Bullets from other players take their transparency from the options, and the
                // local player's bullets stay opaque white.
                sr.color = new Color(1f, 1f, 1f, Singleton<OptionsManager>.Instance.GetAllyBulletTransparency());
            }
            else
            {
                sr.color = Color.white;
            }

            // DAMAGE ---------------------------------------------------------------------
            float damage = weaponContentObject.BulletDamage * bulletValues.BaseDamage + bonusDamage;
            if (weaponContentObject.ChargeShot == true)
            {
                float chargeShotMult;
                // Charge tiers: 1 or more gives full damage, 0.66 or more gives 80%, 0.33 or more
                // gives 60%, and anything lower gives 40%.
                if (bulletValues.Charge >= 1f)
                {
                    chargeShotMult = 1f;
                }
                else if (bulletValues.Charge >= 0.66f)
                {
                    chargeShotMult = 0.8f;
                }
                else if (bulletValues.Charge >= 0.33f)
                {
                    chargeShotMult = 0.6f;
                }
                else
                {
                    chargeShotMult = 0.4f;
                }

                damage *= chargeShotMult;
            }
            SetCritical(bulletValues.Critical);
            SetDamage(damage * (critical == true ? bulletCritScale : 1f));

            // With tweening on, the coroutine sets and animates the scale. Otherwise the scale is
            // set once from the weapon size times trinketScale.
            if (weaponContentObject.BulletTweenInOut.active == true)
            {
                if (tiledSprite == true)
                {
                    StartCoroutine(TiledBulletTweenInOut(weaponContentObject.BulletTweenInOut, chargePower));
                }
                else
                {
                    StartCoroutine(BulletTweenInOut(weaponContentObject.BulletTweenInOut, weaponContentObject.BulletScaleSize));
                }
            }
            else
            {
                srTrans.localScale = weaponContentObject.BulletScaleSize * trinketScale;
            }

            // A BulletDecel of exactly 1 would leave the speed unchanged, so no coroutine is
            // started.
            if (weaponContentObject.BulletDecel != 1f)
            {
                SetupDeceleration(weaponAccels, heavyBulletCount);
            }

            // trinketRange is added directly to DestroyTime, so a range of 2 keeps the bullet
            // alive 2 more seconds.
            StartCoroutine(DestroySelfAtTime(weaponContentObject.DestroyTime + trinketRange, false));
            setup = true;
        }
    }

    public void SetBulletInfoGrenade(EntityBase _entity, WeaponContentObject _weaponContentObject, BulletValues _bulletValues)
    {
        // Runs the full setup first, then records the arc's start and target. The shadow is shown
        // for every lob, whatever the weapon's shadow setting.
        SetBulletInfo(_entity, _weaponContentObject, _bulletValues);

        startShootPoint = trans.position;
        cursorEndPoint = _bulletValues.OffsetPos;
        grenadeProgress = 0f;
        shadowSprite.enabled = true;
    }

    //
    // Moves the collider box
    //
    protected void SetupBulletCollider(bool _tiledSprite, float _chargePower)
    {
        // The hitbox size and offset start from the weapon values times trinketScale and are
        // stored for later growth updates.
        bc = GetComponent<BoxCollider2D>();
        bc.enabled = true;

        createdSizeScale = weaponContentObject.BulletHitboxSize * trinketScale;
        createdSizeOffset = weaponContentObject.BulletHitboxOffset * trinketScale;

        if (_tiledSprite == true)
        {
            // Charge bullets get a length from their charge power, with the offset at half that
            // length so the box spans from the origin forward. Example: hitbox x 0.4 at power 1
            // gives 10 with offset 5.
            createdSizeScale.x = weaponContentObject.BulletHitboxSize.x * _chargePower * CHARGE_BULLET_X;
            createdSizeOffset.x = createdSizeScale.x * 0.5f;
        }

        SetColliderSize(createdSizeScale);
        SetColliderOffset(createdSizeOffset);
    }

    //
    // When set, decelerates the bullet
    //
    private System.Collections.IEnumerator Decelerate(float _decel, float _decelRate = 0.1f)
    {
        // Loops until its coroutines are stopped. Example: decel 0.9 every 0.1 s leaves about 35%
        // of the speed after one second, because 0.9 to the tenth power is about 0.349.
        decel = _decel;

        while (true)
        {
            yield return CoolFunctions.GetWait(_decelRate);
            currentSpeed *= decel;
        }
    }

    protected void SetupDeceleration(bool _doesAccel, int _heavyBulletCount)
    {
        const float HEAVY_BULLET_MULTIPLIER_CONSTANT = 0.25f;
        const float RANGE_MULTIPLIER_CONSTANT = 0.075f;
        const float SPEED_TRINKET_SLOW_CONSTANT = 0.05f;
        const float DEFAULT_DECEL_RATE = 0.1f;

        // Accelerating weapons keep their BulletDecel, and the other weapons have range pull their
        // decel toward 1.
        float newStartDecel = weaponContentObject.BulletDecel;
        float startCallRate = DEFAULT_DECEL_RATE; // How fast wait between each decel apply

        if (_doesAccel == true)
        {
            if (_heavyBulletCount > 0)
            {
                trinketSpeed *= TrinketManager.EquationHyperbolicDown(_heavyBulletCount, SPEED_TRINKET_SLOW_CONSTANT, false);
                // Heavy Bullet on accelerating weapons lowers the speed and lengthens the tick.
                // Example: two stacks give 0.1 × 1.5 = 0.15 s between ticks.
                startCallRate *= _heavyBulletCount * HEAVY_BULLET_MULTIPLIER_CONSTANT + 1f;
            }
        }
        else
        {
            // Example: decel 0.85 with range 1 becomes 0.925, and the Min keeps range from ever
            // turning slowing into speeding up.
            newStartDecel = Mathf.Min(weaponContentObject.BulletDecel + (trinketRange * RANGE_MULTIPLIER_CONSTANT), 1f);
        }

        StartCoroutine(Decelerate(newStartDecel, startCallRate));
    }

    //
    // All bullets change sizes based gun charge (even the ones like hammer that don't charge)
    //
    private System.Collections.IEnumerator BulletTweenInOut(TweenInOut _tweener, Vector2 _defaultSize)
    {
        // Scales in, holds for the delay plus a range bonus, then scales out and turns the
        // collider off on completion. The bonus reaches its 0.75 s cap at a range of 3.
        const float BULLET_RANGE_CONSTANT = 0.25f;

        float bulletRange = Mathf.Min(trinketRange * BULLET_RANGE_CONSTANT, 0.75f);

        if (_tweener.effectX == true && _tweener.effectY == true)
        {
            srTrans.localScale = Vector3.one * _tweener.valueStart * trinketScale;
            srTrans.DOScale(_tweener.valueGo * trinketScale, _tweener.inTime).SetEase(_tweener.inEase);

            yield return CoolFunctions.GetWait(_tweener.delayTime + bulletRange);
            srTrans.DOScale(_tweener.valueEnd * trinketScale, _tweener.outTime).SetEase(_tweener.outEase).OnComplete(() =>
            {
                SetBoxCollider(false);
            });
        }
        else if (_tweener.effectX == true)
        {
            // Only x is tweened. y is held at the weapon's default size without trinketScale.
            srTrans.localScale = new Vector3(_tweener.valueStart, _defaultSize.y);
            srTrans.DOScaleX(_tweener.valueGo * trinketScale, _tweener.inTime).SetEase(_tweener.inEase);

            yield return CoolFunctions.GetWait(_tweener.delayTime + bulletRange);
            srTrans.DOScaleX(_tweener.valueEnd * trinketScale, _tweener.outTime).SetEase(_tweener.outEase).OnComplete(() =>
            {
                SetBoxCollider(false);
            });
        }
        else if (_tweener.effectY == true)
        {
            srTrans.localScale = new Vector3(_defaultSize.x, _tweener.valueStart);
            srTrans.DOScaleY(_tweener.valueGo * trinketScale, _tweener.inTime).SetEase(_tweener.inEase);

            yield return CoolFunctions.GetWait(_tweener.delayTime + bulletRange);
            srTrans.DOScaleY(_tweener.valueEnd * trinketScale, _tweener.outTime).SetEase(_tweener.outEase).OnComplete(() =>
            {
                SetBoxCollider(false);
            });
        }
    }

    //
    // For the tiled sprites which are used by the charge bullets
    //
    private System.Collections.IEnumerator TiledBulletTweenInOut(TweenInOut _tweener, float _chargePower)
    {
        // Same three branches as BulletTweenInOut, but range adds no hold time.
        float bulletRange = 0f;

        if (_tweener.effectX == true && _tweener.effectY == true)
        {
            srTrans.localScale = Vector3.one * _tweener.valueStart * trinketScale;
            srTrans.DOScale(_tweener.valueGo * trinketScale, _tweener.inTime).SetEase(_tweener.inEase);

            yield return CoolFunctions.GetWait(_tweener.delayTime + bulletRange);
            srTrans.DOScale(_tweener.valueEnd * trinketScale, _tweener.outTime).SetEase(_tweener.outEase).OnComplete(() =>
            {
                SetBoxCollider(false);
            });
        }
        else if (_tweener.effectX == true)
        {
            srTrans.localScale = new Vector3(_tweener.valueStart, 1.0f);
            srTrans.DOScaleX(_tweener.valueGo * trinketScale, _tweener.inTime).SetEase(_tweener.inEase);

            yield return CoolFunctions.GetWait(_tweener.delayTime + bulletRange);
            srTrans.DOScaleX(_tweener.valueEnd * trinketScale, _tweener.outTime).SetEase(_tweener.outEase).OnComplete(() =>
            {
                SetBoxCollider(false);
            });
        }
        else if (_tweener.effectY == true)
        {
            // Only the y-only branch sets the tiled width from charge power, using the same length
            // factor as the collider.
            sr.size = new Vector2(_chargePower * CHARGE_BULLET_X, 1f);
            srTrans.localScale = new Vector3(1f, _tweener.valueStart);
            srTrans.DOScaleY(_tweener.valueGo * trinketScale, _tweener.inTime).SetEase(_tweener.inEase);

            yield return CoolFunctions.GetWait(_tweener.delayTime + bulletRange);
            srTrans.DOScaleY(_tweener.valueEnd * trinketScale, _tweener.outTime).SetEase(_tweener.outEase).OnComplete(() =>
            {
                SetBoxCollider(false);
            });
        }
    }

    protected void SortingOrderUpdate()
    {
        CoolFunctions.SortingOrderUpdate(sr, trans.position.y);
        // The shadow sorts one step below the bullet. Negating the bullet's local angles on the
        // shadow counters the bullet's rotation.
        CoolFunctions.SortingOrderUpdate(shadowSprite, trans.position.y, -1);
        shadowSprite.transform.localEulerAngles = -trans.localEulerAngles;
    }

    //
    // From monster manual
    //
    protected System.Collections.IEnumerator SpeedUpAnimation(float _time, float _increaseRate)
    {
        // Compounds the animation speed on every wait. Example: a rate of 1.1 every 0.5 s gives
        // about 1.46 times the speed after 2 s.
        while (true)
        {
            yield return CoolFunctions.GetWait(_time);
            bulletAni.SetModifiedAniSpeed(bulletAni.GetModifiedAniSpeed() * _increaseRate);
        }
    }

    //
    // All grenade logic
    //
    private void LobUpdate()
    {
        // Only weapons with a positive MaxLobHeight take this path. The arc moves the body
        // directly until the progress reaches 1, and after that the bullet either fades on land or
        // drifts and fades in water.
        const float MAX_PROGRESS = 0.5f;
        const float PROGRESS_NORMALIZE = 4f;

        if (weaponContentObject != null && weaponContentObject.MaxLobHeight > 0f)
        {
            if (movementLocked == false)
            {
                grenadeProgress = Mathf.Min(grenadeProgress + grenadeStepScale * trinketSpeed, 1f);

                // f(x) = 1 - 4(x - 0.5)^2
                float h = 1f - PROGRESS_NORMALIZE * ((grenadeProgress - MAX_PROGRESS) * (grenadeProgress - MAX_PROGRESS));

                // h is a parabola in progress: 0 at both ends, 0.75 at 0.25 and 1 at the midpoint.
                // It lifts the body above the straight path by h times MaxLobHeight.
                Vector3 destination = Vector3.Lerp(startShootPoint, cursorEndPoint, grenadeProgress);
                Vector3 rbPos = destination;

                rbPos.y += h * weaponContentObject.MaxLobHeight;
                // The position is set directly each step, so the arc doesn't depend on velocity.
                rb.position = rbPos;

                // The shadow follows the flat ground path under the arc.
                shadowSprite.transform.position = destination;

                // On arrival the shadow hides and movement locks, so the next steps take the
                // landing branch.
                if (grenadeProgress >= 1f)
                {
                    shadowSprite.enabled = false;
                    movementLocked = true;
                }
            }
            else
            {
                // Once landed, the collider offset and centre point return to the body origin.
                bc.offset = new Vector2(0f, 0f);
                centerPoint.localPosition = Vector3.zero;

                // If over the raft, continue at where you got stopped at
                if (RaftCheckerController.CheckForRaftOrLand(groundLayer, rb.position) == true)
                {
                    // Fade state is set only once so the animation doesn't restart every step.
                    inWater = false;
                    if (bulletAni.GetAniState() != BulletApperanceType.FadeLand)
                    {
                        bulletAni.SetAniState(BulletApperanceType.FadeLand);
                    }
                }
                else // If in the water, get pushed drown by wind
                {
                    inWater = true;

                    if(weaponContentObject.MoveWindInWater == true)
                    {
                        Vector2 windDirection = Vector2.zero;
                        float windSpeed = 0f;

                        // Wind is only read while the room is in a game
                        if (Singleton<MainManager>.Instance.GetGameRoomStateIsGame() == true)   
                        {
                            // Rotates straight down by the wind angle in degrees about z. For
                            // example, 90 turns (0,-1) into (1,0).
                            windDirection = Quaternion.Euler(new Vector3(0, 0, GameManager.Instance.GetWindDirection())) * new Vector3(0, -1, 0);
                            windSpeed = GameManager.Instance.GetWindSpeed(false);
                        }

                        // Outside the game state the direction and speed stay zero, so the bullet
                        // stays still.
                        rb.velocity = windDirection * windSpeed;
                    }

                    if (bulletAni.GetAniState() != BulletApperanceType.FadeWater)
                    {
                        bulletAni.SetAniState(BulletApperanceType.FadeWater);

                        // Make up facing since falling to bottom
                        trans.localEulerAngles = Vector3.zero;
                        srTrans.localEulerAngles = Vector3.zero;
                    }
                }
            }
        }
    }

    //
    // Explodes like grenade against wall
    //
    private void OnTriggerEnter2D(Collider2D _other)
    {
        // Sniper bullets ignore walls. Other bullets explode, or spawn an impact flash and are
        // destroyed when their sprite content has an impact colour.
        if(weaponContentObject != null && _other.gameObject.tag == "Wall" && weaponContentObject.Weapon != WeaponType.Sniper)
        {
            if (weaponContentObject.Explode == true)
            {
                Explode();
            }
            else if (bulletSpriteContentObject != null && bulletSpriteContentObject.GetBulletImpactColor() != BulletImpactColor.None)
            {
                // Spawns a little sparkling ball that goes off like a flip phone
                const float IMPACT_BALL_OFFSET = 0.15f;

                // The flash lands within 0.15 on each axis of the bullet's centre.
                Vector3 randomOffset = new Vector3(Random.Range(-IMPACT_BALL_OFFSET, IMPACT_BALL_OFFSET), Random.Range(-IMPACT_BALL_OFFSET, IMPACT_BALL_OFFSET), 0f);
                Vector3 centerPos = GetCenterPosition();
                PoolManager.Instance.SpawnBulletImpactFlash(bulletSpriteContentObject.GetBulletImpactColor(), centerPos + randomOffset);
                CallDestroy(false);
            }
        }
    }

    //
    // Modify bullet
    //
    protected void RaftCollideLogic()
    {
        // No addition once triggered
        if (raftTypeEffect == RaftType.Null)
        {
            RaftController openRaft = null;

            if (tiledSprite == true)    // Charge bullets, check fully covered
            {
                // Charge bullets test a box at 95% of their drawn size, rotated by angle, so they
                // must lie almost entirely over the portal.
                openRaft = RaftCheckerController.CheckForRaftType(RaftType.Portal, groundLayer, (Vector2)trans.position, sr.size * (Vector2)srTrans.localScale * 0.95f, angle);
            }
            else                        // Any bullet not a charge, just use the shoot anchor
            {
                // Other bullets test at centerPoint with a size of 0.75 times the sprite's x
                // scale.
                openRaft = RaftCheckerController.CheckForRaftType(RaftType.Portal, groundLayer, srTrans.localScale.x * 0.75f, centerPoint.position);
            }

            // Putting the raft into the Action phase makes any other bullet skip this raft while
            // it remains in that phase.
            if (openRaft != null && openRaft.GetRaftPhase() != RaftPhase.Action)
            {
                RaftManager.Instance.SetRaftPhase(openRaft.GetGridIndex(), RaftPhase.Action);
                AmplifyPortalRaftBullet();
            }
        }
    }

    private void AmplifyPortalRaftBullet()
    {
        // Marking the effect stops RaftCollideLogic from amplifying this bullet again until
        // ResetValues.
        raftTypeEffect = RaftType.Portal;
        // Applied to the finished damage, including crit. Example: 12 becomes 18. The body scale
        // also grows by half.
        SetDamage(GetDamage() * 1.5f);
        trans.localScale *= 1.5f;
        RaftContentObject portal = Singleton<ContentManager>.Instance.GetRaftOfType(RaftType.Portal);
        if (portal != null)
        {
            // Stopping before playing restarts the portal sound at this bullet's centre rather
            // than layering it.
            portal.GetAudioProc().StopInstance();
            portal.GetAudioProc().PlaySpacialInstance(centerPoint);
        }
    }

    //
    // Getters and setters
    //
    public BulletValues GetBulletValues()
    {
        return bulletValues;
    }

    public override void SetStatusEffect(StatusEffectState _statusEffect)
    {
        base.SetStatusEffect(_statusEffect);

        // A Normal state keeps the current sprite and particles.
        if (statusEffect != StatusEffectState.Normal)
        {
            if (bulletSpriteContentObject != null)
            {
                SetBulletSpriteContent(bulletSpriteContentObject.GetStatusBullet(statusEffect));  // Needs to be for true so show up red
            }

            if (bulletSpriteContentObject.GetUsedTiledSprite() == false)
            {
                // Tiled charge bullets get the status sprite but no status particle.
                statusEffectController.ToggleStatusParticle(statusEffect, true, 1);
            }
        }
    }

    //
    // This shows the proper way to delete an enabled object
    //
    private void OffScreenDeath()
    {
        if (GameManager.Instance != null)
        {
            // Bounds are checked by absolute value on each axis, so the off-screen region is
            // symmetric around the world origin.
            if (Mathf.Abs(trans.position.x) > GameManager.Instance.GetOffscreenDistance().x || Mathf.Abs(trans.position.y) > GameManager.Instance.GetOffscreenDistance().y)
            {
                PoolDestroySelf();
            }
        }
    }
}
