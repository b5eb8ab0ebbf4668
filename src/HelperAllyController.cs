/*
 * Defines a network-synchronised helper ally that follows players, targets nearby enemies and
 * fires its weapon, plus a small per-enemy damage tally record. Update and FixedUpdate do nothing
 * until the synced setup flag is true; the server then runs movement, magnet pull, wind, damage
 * cooldown and offscreen checks, while every peer runs the visual logic. ShootLogic drives aiming
 * each frame by steering the facing angle toward an enemy found through the enemy searcher, then
 * either charging or firing once cooldown and aim tolerance allow. Firing builds a bullet package
 * on the server and sends it to clients through RPCs. Removal goes through RpcPoolDestroySelf,
 * which resets state on each peer and returns the object to the pool on the server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Rewired;
using Mirror;
using JamesFrowen.Spawning;

/// <summary>
/// Running damage total for one enemy name, starting at zero when created.
/// </summary>
[System.Serializable]
public class EnemyDamageData
{
    public EnemyName Enemy;
    public float TotalDamage;

    public EnemyDamageData(EnemyName _enemy) {
        Enemy = _enemy;
        TotalDamage = 0f;
    }
}

public class HelperAllyController : EntityBase
{
    // Values
    protected string characterName = "Helper";

    /// <summary>
    /// Default height cap returned by GetHeightMax for every drop style other than EggBump.
    /// </summary>
    protected const float HEIGHT_MAX = 16f;
    protected const float LOOK_RANGE = 0.5f; // Make sure this is half the Camera horizontal size
    /// <summary>
    /// Used as lerp factors scaled by Time.deltaTime in ShootLogic: at 60 fps, 30 closes about half
    /// the remaining angle each frame while aiming at a target, 15 about a quarter while idle.
    /// </summary>
    protected const float WEAPON_SHOOT_AIM_SPEED = 30;
    protected const float WEAPON_IDLE_AIM_SPEED = 15;
    /// <summary>
    /// Aim tolerance in degrees: a shot only fires when the facing angle is within this of the
    /// target angle.
    /// </summary>
    protected const float WEAPON_AIM_MIN = 20;

    /// <summary>
    /// Invulnerability window after a hit and the length of the white hit flash, since
    /// GetDamageCooldownMax returns it.
    /// </summary>
    protected const float HELPER_DAMAGE_COOLDOWN = 1f;

    // Targets

    [Header("Targets")]
    [SerializeField] protected Transform closestPlayer;
    [SerializeField] protected EnemyController closestEnemy;

    // Battle Values

    [Header("Battle Values")]
    [SerializeField] protected EnemySearchController enemySearcher;
    /// <summary>
    /// Angle the facing angle eases toward; points at the target while aiming, otherwise 0 or 180
    /// to match the current facing side.
    /// </summary>
    [SerializeField] protected float facingAngleGoTo = 0;
    [SyncVar][SerializeField] protected bool shootAiming = false;
    /// <summary>
    /// Synced so clients can flip the sprite from it in FaceRightUpdate when not aiming.
    /// </summary>
    [SyncVar] protected float moveDirection = 0;

    protected float currentSpeed = 0f;
    protected bool shooting = false;
    protected float shootCooldownMax;
    /// <summary>
    /// Charge level a charge-shot weapon must reach before ShootAction fires instead of
    /// HoldShootAction.
    /// </summary>
    protected float shootChargeTarget = 0.5f;

    /// <summary>
    /// Seconds since the current target was set; gates both picking a new target and dropping one
    /// that left range.
    /// </summary>
    protected float targetCooldown;
    /// <summary>
    /// Seconds alive since the last reset; OffScreenDeath ignores position until this passes 10.
    /// </summary>
    protected float existTime = 0;

    // Magnet

    [Header("Magnet")]
    [SerializeField] protected MagnetValues magnetValues = new MagnetValues();

    protected PrefabPoolBehaviour poolBehaviour;
    /// <summary>
    /// Cleared on reset together with movePosCheck; other code fills them.
    /// </summary>
    protected Vector2 movePosGo = Vector2.zero;
    protected Vector2 movePosCheck = Vector2.zero;

    /// <summary>
    /// Synced gate: while false, Update, FixedUpdate and TriggerCollide skip all logic, so a pooled
    /// or just-reset helper stays inert.
    /// </summary>
    [SyncVar] protected bool setup = false;

    protected override void Awake()
    {
        base.Awake();
        // Cached for RpcPoolDestroySelf, which hands the object back to the pool on the server.
        poolBehaviour = GetComponent<PrefabPoolBehaviour>();
        magnetValues.SetupMagnetStrengthStart();
    }

    protected override void Update() {
        if (setup) {
            base.Update();
            GroundLogic();
            AirLogic();
            AniStateLogic();
            ColorFlashLogic();
            SortingOrderUpdate();

            // Damage cooldown, death checks and offscreen removal run only on the server, so
            // clients never decide health or despawning.
            if (isServer) {
                DamageCooldownUpdate();
                CheckToDie();
                OffScreenDeath();
            }

            // Movement
            DecayKnockback();
        }
    }

    protected override void FixedUpdate() {
        if (setup) {
            base.FixedUpdate();
            // Movement
            if (isServer) {
                // Physics-rate steps are server-only; the three calls run in this order each fixed
                // step.
                MovementLogic();
                MagnetLogic();
                MoveWithWind(0);
            }
            // Visual Methods
            ScaleUpdate();
        }
    }

    /// <summary>
    /// Returns the helper to a clean pooled state: targets, shooting, charge, facing, status
    /// effects, flash, overheat and magnet data are cleared, and setup is set false so the update
    /// loops stop until the helper is set up again.
    /// </summary>
    protected virtual void ResetValues() {
        setup = false;
        livingState = LivingState.Normal;

        if (enemySearcher != null) {
            enemySearcher.ClearEnemyList();
        }
        existTime = 0;
        // Magnet
        closestEnemy = null;
        closestPlayer = null;
        targetCooldown = 0;
        moving = false;
        movePosGo = Vector2.zero;
        movePosCheck = Vector2.zero;
        shooting = false;
        shootAiming = false;
        shootCharge = 0;
        shootChargeTarget = SHOOT_CHARGE_MIN;

        if(weaponChargeBallTrans != null) {
            weaponChargeBallTrans.localScale = Vector3.zero;
        }

        currentSpeed = 0;
        SetFacingAngle(0);
        facingAngleGoTo = 0;

        damageCooldown = 0;
        statusEffectController.ClearStatusEffects();
        statusEffectController.ToggleAllParticles(false);
        flashState = FlashState.NoFlash;
        overheated = false;

        magnetValues.ResetMagnetValues();
    }

    /// <summary>
    /// Assigns the weapon as both original and current, then places the weapon pieces from its
    /// offsets: x offset on the weapon object, y offset plus any extra offset on the parent, and
    /// shoot, muzzle and back points from their 2D offsets.
    /// </summary>
    protected virtual void HelperWeaponSetup(WeaponContentObject _weapon) {
        // Original Weapon
        weaponContentObject = _weapon;
        // Current Weapon
        currentWeaponContentObject = _weapon;
        // Move stuff in place
        weaponController.SetWeapon(currentWeaponContentObject);
        weaponObject.localPosition = new Vector3(currentWeaponContentObject.WeaponOffset.x, 0, 0);
        // Note: We don't need the y-offset as it plays no part in any weapon controllers.
        weaponParent.localPosition = new Vector3(0, currentWeaponContentObject.WeaponOffset.y, 0) + GetExtraWeaponParentOffset();
        weaponShootPoint.localPosition = CoolFunctions.GetVector3FromVector2(currentWeaponContentObject.ShootPointOffset);
        muzzleFlashFrontPoint.localPosition = CoolFunctions.GetVector3FromVector2(currentWeaponContentObject.WeaponFrontPointOffset);
        muzzleFlashBackPoint.localPosition = CoolFunctions.GetVector3FromVector2(currentWeaponContentObject.WeaponBackPointOffset);
        weaponBackPoint.localPosition = CoolFunctions.GetVector3FromVector2(currentWeaponContentObject.WeaponBackPointOffset);


        // Runs after the points are positioned so the particle effects use the new layout.
        SetupWeaponParticleEffects();
    }

    protected virtual void AniStateLogic() {
    }

    /// <summary>
    /// Chooses facing side from movement direction when not aiming, otherwise from the facing
    /// angle; an absolute angle below 90 or above 270 counts as right, so -100 gives 100 and faces
    /// left, while 300 faces right.
    /// </summary>
    protected void FaceRightUpdate(bool _shootAiming) {

        if (!_shootAiming) {
            if (Mathf.Abs(moveDirection) < 90 || Mathf.Abs(moveDirection) > 270) {
                SetFacingRight(true);
            } else {
                SetFacingRight(false);
            }
        } else {
            if (Mathf.Abs(GetFacingAngle()) < 90 || Mathf.Abs(GetFacingAngle()) > 270) {
                SetFacingRight(true);
            } else {
                SetFacingRight(false);
            }
        }



        // Sprite art faces right by default, so flipping follows directly from the facing side.
        sr.flipX = !GetFacingRight();



    }

    // In the air
    [Server]
    protected virtual void MovementLogic() {

    }

    /// <summary>
    /// Runs only on the server and stops entirely while stunned or in a cutscene, leaving the
    /// facing angle where it was.
    /// </summary>
    protected virtual void ShootLogic() {
        if (isServer && !CheckIfStunned() && !Singleton<CutsceneManager>.Instance.GetInCutscene()) {
            // Facing the shooting angle
            SetFacingAngle(Mathf.LerpAngle(GetFacingAngle(), facingAngleGoTo, Time.deltaTime * (shootAiming ? WEAPON_SHOOT_AIM_SPEED : WEAPON_IDLE_AIM_SPEED)));
            // Keeps the stored angle in range after LerpAngle, which can return values outside 0
            // to 360.
            SetFacingAngle(CoolFunctions.ClampAngle360(GetFacingAngle()));

            // If we can shoot, do we want to?
            if (GetStateIsRunOrIdle()) {
                FindClosestEnemy(GetShootEnemyRadius(), GetTargetCooldownMax());
                ShootCooldown();
                // Runs before the fire decision so an overheat reached this frame blocks the shot
                // below.
                Overheat();
                // If we decided to shoot, let's do it!
                if (closestEnemy != null && !overheated && currentWeaponContentObject != null) {
                    shootAiming = true;
                    facingAngleGoTo = CoolFunctions.GetAngleBetweenTwoPoints(centerTransform.position, closestEnemy.GetCenterTransform().position);
                    facingAngleGoTo = CoolFunctions.ClampAngle360(facingAngleGoTo);
                    // Then we shoot!
                    if (shootCooldown >= shootCooldownMax && Mathf.Abs(GetFacingAngle() - facingAngleGoTo) < WEAPON_AIM_MIN) {
                        if (currentWeaponContentObject.ChargeShot && shootCharge < shootChargeTarget) {
                            HoldShootAction();
                        } else {
                            ShootAction();
                        }
                    } else {
                        shooting = false;
                    }
                } else {
                    NotShooting();
                }
            } else {
                NotShooting();
            }
        }
    }

    [Server]
    protected void ShootAction() {
        // Server-side shot: builds every bullet for one trigger pull, sends them to clients in one
        // package, then clears the charge.
        shooting = true;
        // Reset the shoot cooldown.
        shootCooldown = 0;
        // Initialize values
        float bulletAngle = GetFacingAngle();
        int bulletAmount = currentWeaponContentObject.BulletAmount;
        // YVBlessing multiplies the count by stacks plus 0.3, rounded up: 3 bullets with one stack
        // gives ceil(3.9) = 4, with two stacks ceil(6.9) = 7.
        if(GetTrinketCount(TrinketType.YVBlessing) > 0) {
            bulletAmount = Mathf.CeilToInt(currentWeaponContentObject.BulletAmount * (GetTrinketCount(TrinketType.YVBlessing) + 0.3f));
        }
        // Shoot
        BulletPackage _bp = new BulletPackage();
        _bp.BulletValues = new BulletValues[bulletAmount];
        for (int i = 0; i < bulletAmount; i++) {
            // Crits
            bool _crit = false;
            // Each bullet rolls its own crit, so one volley can mix crit and normal bullets.
            if (Random.Range(0f, 1f) < CalculateCriticalChance()) {
                _crit = true;
            }
            // Get values
            float bulletSpread = currentWeaponContentObject.BulletOffshoot;
            if (GetTrinketCount(TrinketType.YVBlessing) > 0) {
                // One stack widens spread by 2.5 degrees each side, two stacks by 4.
                bulletSpread += GetTrinketCount(TrinketType.YVBlessing) * 1.5f + 1f;
            }
            float newBulletAngle = bulletAngle + Random.Range(-bulletSpread, bulletSpread);
            float _bulletSpeed = currentWeaponContentObject.BulletSpeed + Random.Range(-currentWeaponContentObject.BulletOffspeed, currentWeaponContentObject.BulletOffspeed);
            // Create a separate bullet outside of this if-statement just so we can make weapons that can charge and not charge in an equation
            BulletValues _bulletValues = CreateBulletValues(weaponShootPoint.position, CalculateBaseDamageDealt(), _bulletSpeed, newBulletAngle, shootCharge, _crit);
            if (currentWeaponContentObject.Weapon == WeaponType.GrenadeLauncher) {
                float _spread = currentWeaponContentObject.BulletOffshoot;
                if (GetTrinketCount(TrinketType.YVBlessing) > 0) {
                    _spread += GetTrinketCount(TrinketType.YVBlessing) * 0.2f + 1f; // +1.2 with one, +1.4 with two
                }
                // Grenades land around grenadeEndPoint, scattered on both axes by the spread, and
                // carry that point in OffsetPos.
                Vector2 _newPos = grenadeEndPoint + new Vector2(Random.Range(-_spread, _spread), Random.Range(-_spread, _spread));
                _bulletValues.OffsetPos = _newPos;
            }
            _bp.BulletValues[i] = _bulletValues;
        }
        // Grenades go through their own RPC so clients can treat OffsetPos as a landing point.
        if (currentWeaponContentObject.Weapon == WeaponType.GrenadeLauncher) {
            RpcBulletShootGrenade(_bp);
        }
        else {
            RpcBulletShoot(_bp);
        }
        // Weapon Appearance
        RpcWeaponShootAppearance(GetFacingAngle());
        // Shoot Charge reset
        shootCharge = 0;
        // Resets the charge goal so ShootCooldown picks a fresh random target once the next
        // cooldown completes.
        shootChargeTarget = SHOOT_CHARGE_MIN;
        weaponChargeBallTrans.localScale = Vector3.zero;
    }

    protected void NotShooting() {
        shooting = false;
        shootAiming = false;
        // Eases the weapon back to horizontal on the side the helper already faces.
        facingAngleGoTo = (GetFacingRight()) ? 0 : 180;
    }

    [Server]
    protected void ShootCooldown() {
        // Only adds time while below the maximum; once full, a target at or below 0.25 is replaced
        // by a random value from 0.5 to 1, giving each charge shot a varying hold.
        if (shootCooldown < shootCooldownMax) {
            shootCooldown += Time.deltaTime;
        } else {
            if(shootChargeTarget <= 0.25f) {
                shootChargeTarget = Random.Range(0.5f, 1f);
            }
        }
    }

    /// <summary>
    /// Heats the meter while shooting and cools it otherwise; water without canShootOnWater cools
    /// 1.25 times faster, and a cooling frame returns early so heating never runs in the same
    /// frame.
    /// </summary>
    protected override void Overheat() {
        if (currentWeaponContentObject != null && currentWeaponContentObject.Overheat) {
            // Are we stopping to shoot?
            if (!GetIsShooting() || (GetIsShooting() && ((commandState == CommandState.Shoot && groundState == GroundState.Water && !canShootOnWater) || commandState != CommandState.Shoot) || overheated))
            {
                // Cool down
                if (overheatMeter > 0) {
                    float rateMultiplier = 1;
                    if (groundState == GroundState.Water && !canShootOnWater) {
                        rateMultiplier = 1.25f;
                    }
                    if (overheated) {
                        // Cooling while overheated is sixty times faster than normal cooling: with
                        // OverheatRate 0.5 on land the meter drops 1.5 per second instead of
                        // 0.025.
                        overheatMeter = overheatMeter - (currentWeaponContentObject.OverheatRate * rateMultiplier * 3f) * Time.deltaTime;
                    } else {
                        // Heating adds 1.5 times the rate per second, so with OverheatRate 0.5 an
                        // empty meter passes 1 after about 1.33 seconds of firing.
                        overheatMeter = overheatMeter - (currentWeaponContentObject.OverheatRate * rateMultiplier * 0.05f) * Time.deltaTime;
                    }
                    return;
                }
            }
            // Or are we shooting?
            if (GetIsShooting() && commandState == CommandState.Shoot && !GetOnEventShip()) {
                // Is there a reason why overheat meter didn't use CoolFunctions.ClampValueF? We have that method for a reason.
                overheatMeter = overheatMeter + (currentWeaponContentObject.OverheatRate * 1.5f) * Time.deltaTime;
                // Are we overheated?
                if (overheatMeter > 1f) {
                    SetOverheat(true);
                }
            }
            // If not, let's cool down IF we're currently overheated like a nerd.
            else if (overheated) {
                SetOverheat(false);
            }
        }
    }

    /// <summary>
    /// Scales the inherited damage by a BuddyBanner factor from the squad's trinket count; with no
    /// banners the base value is returned as is.
    /// </summary>
    public override float CalculateBaseDamageDealt() {
        float damage = base.CalculateBaseDamageDealt();
        int squadCount = TrinketManager.Instance.GetTrinketSquadCount(TrinketType.BuddyBanner);
        if(squadCount > 0) {
            damage *= TrinketManager.EquationLinearUp(squadCount, 0.3f, true);
        }
        return damage;
    }

    // Magnet Logic
    [Server]
    protected void FindClosestPlayer() {
        // Starts at index 0, so with one player, or no closer Normal player found, the first entry
        // is used.
        int playerID = 0;
        float closestDistance = Mathf.Infinity;
        // Players not in the Normal living state are skipped when picking the nearest.
        if (GameManager.Instance.GetFullGamePlayersCount() > 1) {
            for (int i = 0; i < GameManager.Instance.GetFullGamePlayersCount(); i++)
            {
                GamePlayer player = GameManager.Instance.GetGamePlayers()[i];
                if (player != null)
                {
                    if (player.GetLivingState() == LivingState.Normal) {
                        float _playerDist = CoolFunctions.SmartDistance(trans.position, player.GetTransform().position);
                        if (closestDistance > _playerDist) {
                            closestDistance = _playerDist;
                            playerID = i;
                        }
                    }
                }
            }
        }
        closestPlayer = GameManager.Instance.GetGamePlayers()[playerID].GetCenterTransform();
        // Adds up to 20 degrees of random drift either way so helpers do not all head straight
        // along the same line.
        moveDirection = CoolFunctions.GetAngleBetweenTwoPoints(trans.position, closestPlayer.position) + Random.Range(-20f, 20f);
    }

    /// <summary>
    /// Keeps closestEnemy current: drops a target whose hurtbox is off or that is dead, picks the
    /// nearest non-Lightning enemy once the target cooldown allows, and drops a non-boss target
    /// that is disabled or out of range after the cooldown.
    /// </summary>
    protected virtual void FindClosestEnemy(float _shootRadius, float _targetCooldownMax) {
        // Advances the target timer first so both the pick and drop checks see this frame's time.
        TargetCooldown(_targetCooldownMax);
        // First we need to make sure the last enemy isn't an enemy that is burrowed
        if (closestEnemy != null) {
            if (!closestEnemy.GetHurtboxActive() || closestEnemy.GetDead()) {
                enemySearcher.RemoveEnemy(closestEnemy);
                SetTargetEnemy(null);
                // Returns at once so a new target is not picked in the same frame as the old one
                // is dropped.
                return;
            }
        }
        // Next we find the enemy
        if (closestEnemy == null && enemySearcher.GetEnemyCount() > 0 && targetCooldown >= _targetCooldownMax) {
            int closestIndex = 0;
            float closestDistance = Mathf.Infinity;
            for (int i = 0; i < enemySearcher.GetEnemyCount(); i++)
            {
                EnemyController _enemy = enemySearcher.GetEnemyList()[i];
                if (_enemy != null) {
                    // Lightning enemies are never chosen by this distance scan.
                    if (_enemy.GetEnemyType() != EnemyType.Lightning) {
                        float _enemyDist = CoolFunctions.SmartDistance(trans.position, _enemy.GetCenterTransform().position);
                        if (closestDistance > _enemyDist) {
                            closestDistance = _enemyDist;
                            closestIndex = i;
                        }
                    }
                }
            }
            // SetTargetEnemy zeroes the target timer, so the new target cannot be dropped for
            // range until the timer fills again.
            SetTargetEnemy(enemySearcher.GetEnemyList()[closestIndex]);
        }
        // If the enemy is still alive, we remove the enemy from the list
        else if (closestEnemy != null) {

            if (!closestEnemy.isActiveAndEnabled ||
                (targetCooldown >= _targetCooldownMax &&
                CoolFunctions.SmartDistance(trans.position, closestEnemy.GetCenterTransform().position) > Mathf.Pow(_shootRadius, 2)))
            {
                // Bosses stay targeted even when disabled or beyond range.
                if (!closestEnemy.GetIsBoss())
                {
                    enemySearcher.RemoveEnemy(closestEnemy);
                    SetTargetEnemy(null);
                }
            } 
        }
    }

    /// <summary>
    /// Caps accumulation at the maximum, so the timer stops growing once it reaches the threshold.
    /// </summary>
    protected void TargetCooldown(float _targetMax) {
        if (targetCooldown < _targetMax) {
            targetCooldown += Time.deltaTime;
        }
    }

    [Server]
    protected virtual void MagnetLogic() {
        // Going to a target
        bool magnetStillOn = magnetValues.GetHasMagnetTarget();
        if (GetGroundState() == GroundState.Water && magnetValues.GetHasMagnetTarget()) {
            if (CoolFunctions.SmartDistance(trans.position, magnetValues.GetMagnetTargetPosition()) > IPickup.MAGNET_MIN_DISTANCE) {
                Vector2 dir = (magnetValues.GetMagnetTargetPosition() - trans.position).normalized;
                rb.velocity = new Vector2(dir.x, dir.y) * magnetValues.GetMagnetStrength();
                magnetValues.MagnetStrengthLogic();
            }
        }
        // Setting the velocity back to 0 when the target is gone
        if (magnetStillOn && !magnetValues.GetHasMagnetTarget()) {
            StopMagnetForce();
        }
    }

    /// <summary>
    /// Zeroes velocity and restores magnet strength so the next pull starts from its initial
    /// strength.
    /// </summary>
    protected void StopMagnetForce() {
        rb.velocity = Vector2.zero;
        magnetValues.SetupMagnetStrength();
    }

    [Server]
    protected virtual void OffScreenDeath() {
        existTime += Time.deltaTime;
        // The 10-second grace lets a newly spawned helper start outside the bounds without being
        // removed at once.
        if (isServer && existTime > 10f) {
            // Either axis past its offscreen limit, on the positive or negative side, triggers
            // removal.
            if (Mathf.Abs(trans.position.x) > GameManager.Instance.GetOffscreenDistance().x
                || Mathf.Abs(trans.position.y) > GameManager.Instance.GetOffscreenDistance().y)
            {
                Debug.Log(characterName + " has been destroyed off screen.");
                RpcPoolDestroySelf();
            }
        }
    }

    [Server]
    protected IEnumerator DieDestroySelf() {
        yield return CoolFunctions.GetWait(0.75f);
        PoolManager.Instance.RpcSpawnPoofEffect(trans.position, true, 1f);
        RpcPoolDestroySelf();
    }

    /// <summary>
    /// Each peer resets its own copy; only the server unspawns from the prefab pool and the
    /// network.
    /// </summary>
    [ClientRpc]
    protected virtual void RpcPoolDestroySelf() {
        ResetValues();
        if (isServer) {
            poolBehaviour.Unspawn();
            NetworkServer.UnSpawn(gameObject);
        }
    }

    /// <summary>
    /// Parks the helper at (200, 200), far outside the play area.
    /// </summary>
    protected void PoolOffscreenPosition() {
        trans.position = Vector2.one * 200;
    }

    protected override void TriggerCollide(Collider2D _other) {
        // Collision damage is only resolved on the server, for a set-up helper that is alive and
        // not invulnerable.
        if (setup && isServer && livingState == LivingState.Normal && !invulnerable) {
            if (_other.CompareTag("Enemy")) {
                // Attempt to get enemy controller component
                EnemyController _enemy = CheckForEnemyController(_other);
                if (_enemy != null) {
                    EnemyHurt(_enemy, 1f, false);
                }
            }
            else if (_other.CompareTag("EnemyBullet")) {
                EnemyBulletController _enemyBulletController = CheckForEnemyBulletController(_other);
                if(_enemyBulletController != null) {
                    EnemyBulletHurt(_enemyBulletController, 1f, false);
                }
            }
            // PlayerAttack section
            else if (_other.CompareTag("PlayerAttack")) {
                // Player attacks only hurt helpers outside safe biomes, and only weapons flagged
                // HurtPlayers deal their fixed 0.5 damage.
                if (!GameManager.Instance.IsSafeBiome()) {
                    PlayerAttackController _playerAttackController = _other.gameObject.GetComponentInParent<PlayerAttackController>();
                    if (_playerAttackController != null) {
                        if (_playerAttackController.GetWeaponContent().HurtPlayers) {
                            Damaged(EnemyType.Other, _playerAttackController.GetWeaponContent().EnemyAttackName, 0.5f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A hit lands when the normal check passes or the enemy name is let through; zero damage is
    /// ignored so it never starts cooldowns or the flash.
    /// </summary>
    public override void Damaged(EnemyType _enemyType, EnemyName _enemyName, float _damage) {
        if (CanBeDamaged(_enemyType) || LetDamageThrough(_enemyName)) {
            if (_damage != 0) {
                base.Damaged(_enemyType, _enemyName, _damage);

                CmdAddHealth(-_damage);
                ResetDamageCooldowns();
                StopFlash();
                // The flash lasts exactly the damage cooldown, so the white flash marks the
                // invulnerable window.
                flashCoroutine = StartCoroutine(Flash(FlashState.FullWhite, GetDamageCooldownMax()));
            }
        }
    }

    public override bool CanBeDamaged(EnemyType _enemyHurtBy = EnemyType.Blank)
    {
        // Adds the helper's own cooldown: no damage while damageCooldown is above zero.
        return base.CanBeDamaged(_enemyHurtBy) && damageCooldown <= 0;
    }

    protected override void DamageCooldownUpdate() {
        // Keeps counting below zero with no clamp; CanBeDamaged only checks that it is at or below
        // zero.
        damageCooldown = damageCooldown - Time.deltaTime;
    }

    protected override float GetDamageCooldownMax() {
        return HELPER_DAMAGE_COOLDOWN;
    }

    public override bool GetIsShooting() {
        return shooting && !overheated;
    }

    protected override float GetHeightMax() {
        // EggBump drops use a height cap of 4 instead of HEIGHT_MAX.
        if(airDropValues.GetSpawnDropObjectStyle() == SpawnDropObjectStyle.EggBump) {
            return 4f;
        } else {
            return HEIGHT_MAX;
        }
    }

    public override bool CanBeBounced()
    {
        return false;
    }

    /// <summary>
    /// Base returns false so ShootLogic never targets or fires unless a subclass overrides this.
    /// </summary>
    protected virtual bool GetStateIsRunOrIdle() {
        return false; // This should never be called
    }

    protected virtual float GetShootEnemyRadius() {
        return 1f;
    }

    protected virtual float GetTargetCooldownMax() {
        return 1f;
    }

    public float GetMagnetRadiusDistance() {
        return magnetValues.GetMagnetRadiusDistance();
    }

    /// <summary>
    /// Resets the target timer with every assignment, including clearing to null, so the next pick
    /// waits the full target cooldown.
    /// </summary>
    public void SetTargetEnemy(EnemyController _target) {
        closestEnemy = _target;
        targetCooldown = 0;
    }

    /// <summary>
    /// Returns true only when the magnet data accepted the target and the helper is in water; a
    /// target accepted on land is kept but reports false.
    /// </summary>
    public bool SetMagnetTarget(MagnetType _magnetType, Transform _targetTrans, bool _on, int _magnetIndex = -1) {
        if (magnetValues.TrySetupNewTarget(_magnetType, _targetTrans, _on, _magnetIndex)) {
            if (GetGroundState() == GroundState.Water) {
                return true;
            }
        }
        return false;
    }

    public void RemoveSelfAsMagnetTarget(MagnetType _magnetType, int _magnetIndex) {
        magnetValues.RemoveIndexAsTarget(_magnetType, _magnetIndex);
    }
}
