/*
 * Drives one networked boss tentacle. The server decides state through synced fields, and every
 * client turns that state each frame into sprite angle, flip, material, sorting, animation,
 * hitboxes and slam warning. FixedUpdate moves the body, but only on the server. The tentacle
 * binds itself to its boss through Setup, which is called directly or lazily from TrySetupLogic
 * once the server has assigned its side. Attacks are public Call methods that read the shootAngle
 * computed beforehand by GenerateShootAngle, and a slam reads the target position captured when
 * OversetTentacleState enters Slam_WindUp.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using JamesFrowen.Spawning;
using Mirror;
using UnityEngine;
using UnityEngine.Rendering;

public class SuperKrakenTentacleController : NetworkBehaviour
{
	[Header("Values")]
	[SerializeField]
	private bool setup;
	[SerializeField]
	[SyncVar]
	private bool assignedIsRightTentacle;

	[SerializeField]
	[SyncVar(hook = "OnTentacleStateChange")]
	private SuperKrakenTentacleState tentacleState = SuperKrakenTentacleState.Emerge;

	[SerializeField]
	[SyncVar]
	private bool isRightTentacle = true;

	[SerializeField]
	[SyncVar]
	private bool facingRight;
	[SerializeField]
	[SyncVar]
	private bool phaseSubmerged;
	[SerializeField]
	private float shootScale = 1f;
	[SerializeField]
	private float speed = 5f;
	[SyncVar]
	private Vector3 slamOnPosition = Vector3.zero;
	
	[Header("References")]
	[SerializeField]
	private SuperKrakenBossController krakenBossRef;
	[SerializeField]
	private EnemyContentObject enemyContentObject;

	[Header("Sprites")]
	[SerializeField]
	private SuperKrakenTentacleAnimatorController tentacleAni;
	[SerializeField]
	private SpriteRenderer tentacleSR;
	[SerializeField]
	private SpriteRenderer foamSR;
	[SerializeField]
	private SortingGroup sortingGroup;
	[SerializeField]
	private SpriteRenderer slamWarningSR;
	[SerializeField]
	private SingleAnimatorController laserChargeBallAni;
	
	[Header("Hitboxes")]
	[SerializeField]
	private EnemyHurtHitBoxController slamHitbox;
	[SerializeField]
	private EnemyHurtHitBoxController hitbox;
	[SerializeField]
	private EnemyHurtHitBoxController hurtbox;

	[Header("Transform References")]
	[SerializeField]
	private Transform inkShootTrans;
	[SerializeField]
	private Transform laserShootTrans;
	[SerializeField]
	private Transform centerTransform;
	[SerializeField]
	private Transform returnTransform;

	[Header("Materials")]
	[SerializeField]
	protected Shader enemyShader;
	[SerializeField]
	protected Material normalMat;
	[SerializeField]
	protected Material flashMat;
	/// <summary>
	/// Either a new instance built from enemyShader or the normalMat asset itself, chosen in
	/// EnemyShaderSetup.
	/// </summary>
	protected Material enemyMat;

	[Header("Tweenings")]
	[SerializeField]
	private Ease showEase;
	[SerializeField]
	private float showTime = 0.5f;
	[SerializeField]
	private Ease hideEase;
	[SerializeField]
	private float hideTime = 0.5f;

	[Header("Audio")]
	[SerializeField]
	private FMODAudio audioEmerge;
	[SerializeField]
	private FMODAudio audioSubmerge;
	[SerializeField]
	private FMODAudio audioSlam;
	[SerializeField]
	private FMODAudio audioShoot;
	[SerializeField]
	private FMODAudio audioSmallLaserCharge;
	[SerializeField]
	private FMODAudio audioSmallLaserShoot;

	//COMPONENTS
	private Rigidbody2D rb;
	private Transform trans;

	//GET COMPONENTS
	private Transform tentacleSRTrans;
	private Transform slamWarningTrans;
	private Transform laserChargeBallTrans;
	private PrefabPoolBehaviour poolBehaviour;
	
	//VALUES
	private float shootAngle;
	private Vector2 facingDirection = Vector2.zero;

	//BOOLS
	private bool slamWarningActive;
	private bool flashing;

	//FLASH COOLDOWN
	private float flashCooldown;

	private const float BACK_TO_IDLE_TIME = 0.4f;

	private void Awake()
	{
		tentacleSRTrans = tentacleSR.transform;
		slamWarningTrans = slamWarningSR.transform;
		laserChargeBallTrans = laserChargeBallAni.transform;

		rb = GetComponent<Rigidbody2D>();
		poolBehaviour = GetComponent<PrefabPoolBehaviour>();
		trans = transform;
		// Must run before the first Update, because FlashLogic assigns enemyMat every frame.
		EnemyShaderSetup();
	}

	private void Update()
	{
		AngleLogic();
		FlashLogic();
		SpriteFlipLogic();
		SortingOrderLogic();
		AniLogic();
		HitboxLogic();
		SlamWarningLogic();
		// Runs last, so a tentacle whose side was just assigned binds to the boss at the end of
		// that same frame.
		TrySetupLogic();
	}

	private void FixedUpdate()
	{
		MovementLogic();
	}

	#region Damage
	protected virtual void OnTriggerStay2D(Collider2D _other)
	{
		// Runs on every frame of contact while the boss is alive: the boss is told about the
		// collider first, then a raft is destroyed if either damaging box touches it.
		if (krakenBossRef != null && !krakenBossRef.GetDying())
		{
			Hurt(_other);

			if (hitbox != null)
			{
				if (hitbox.GetBoxCollider().IsTouching(_other))
				{
					DestroyRaft(_other);
					// Return stops a raft touching both the hitbox and the slam hitbox from being
					// destroyed twice in one call.
					return;
				}
			}

			if (slamHitbox != null)
			{
				if (slamHitbox.GetBoxCollider().IsTouching(_other))
				{
					DestroyRaft(_other);
				}
			}
		}
	}

	protected void Hurt(Collider2D _other)
	{
		krakenBossRef.Hurt(_other);
	}

	protected void DestroyRaft(Collider2D _other)
	{
		if (_other.CompareTag("Raft"))
		{
			RaftController raft = _other.GetComponent<RaftController>();
			// Only the server applies the self damage and destroys the raft. Clients still reach
			// this point but change nothing.
			if (isServer)
			{
				RaftDamaged(raft.GetRaftValues(), enemyContentObject.DestroyRaftSelfDamage);

				raft.DestroyRaft(krakenBossRef, enemyContentObject.FullDestroyMetalRaft);
			}
		}
	}

	[Server]
	protected virtual void RaftDamaged(RaftValues _raftValues, float _damage)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void SuperKrakenTentacleController::RaftDamaged(RaftValues,System.Single)' called when server was not active");
			return;
		}

		if (krakenBossRef != null)
		{
			if (_damage > 0f)
			{
				RaftContentObject raftContentObject = ContentManager.Instance.GetRaftOfType(_raftValues.Type);
				// Worked example: base damage 10 with a raft multiplier of 1.5 gives 15; a metal
				// raft with health 3 then gives 45, with health 2 gives 30, and with health 1
				// stays 15.
				_damage *= raftContentObject.DamageMultiplier;

				if (_raftValues.Type == RaftType.Metal)
				{
					if (_raftValues.Health > 2)
					{
						_damage *= 3f;
					}
					else if (_raftValues.Health > 1)
					{
						_damage *= 2f;
					}
				}

				krakenBossRef.Damaged(_damage, DamageNumberType.Default, _raftValues.PlayerIndex);
			}
		}
	}
	#endregion Damage

	#region Slow Update
	protected IEnumerator SlowUpdate()
	{
		while (true)
		{
			// Loops until the coroutine is stopped, running SlowUpdateActions every half second.
			yield return CoolFunctions.GetWait(0.5f);
			SlowUpdateActions();
		}
	}

	protected virtual void SlowUpdateActions()
	{
		AccessibilityChangeLogic();
	}
	#endregion Slow Update

	#region Logic Functions
	private void AngleLogic()
	{
		if (tentacleState != SuperKrakenTentacleState.Slam_Action)
		{
			// The sprite tilts toward slamOnPosition only during Slam_Action and is held level in
			// every other state.
			tentacleSRTrans.localEulerAngles = Vector3.zero;
		}
		else
		{
			tentacleSRTrans.localEulerAngles = new Vector3(0f, 0f, GetSlamAngle());
		}
	}

	protected void FlashLogic()
	{
		// With flashing turned off in the options, the flash material is never shown even while a
		// flash is active.
		if (flashing && Singleton<OptionsManager>.Instance.GetFlashing())
		{
			tentacleSR.material = flashMat;
		}
		else
		{
			tentacleSR.material = enemyMat;
		}

		if (flashCooldown > 0f)
		{
			flashCooldown -= Time.deltaTime;
		}
	}

	//Change the shader colors
	protected void AccessibilityChangeLogic()
	{
		if (gameObject.activeSelf == true && enemyShader != null && enemyMat != null)
		{
			// SetColor is only called when the option differs from the material's current outline
			// color.
			if (Singleton<OptionsManager>.Instance.GetOutlineEnemyColor() != enemyMat.GetColor("_LineColor"))
			{
				enemyMat.SetColor("_LineColor", Singleton<OptionsManager>.Instance.GetOutlineEnemyColor());
			}
		}
	}

	protected void SpriteFlipLogic()
	{
		if (tentacleState != SuperKrakenTentacleState.Shoot && tentacleState != SuperKrakenTentacleState.Laser &&
		    tentacleState != SuperKrakenTentacleState.Slam_WindUp && tentacleState != SuperKrakenTentacleState.Slam_Action)
		{
			facingRight = !isRightTentacle;
		}

		// During a slam with a live target, FaceTowardsSlam sets the flip from slamOnPosition;
		// every other case flips both renderers from facingRight.
		if (tentacleState == SuperKrakenTentacleState.Slam_Action && krakenBossRef != null && krakenBossRef.GetEnemyTarget() != null)
		{
			FaceTowardsSlam();
		}
		else
		{
			tentacleSR.flipX = !facingRight;
			foamSR.flipX = !facingRight;
		}
	}

	protected virtual void SortingOrderLogic()
	{
		CoolFunctions.SortingOrderUpdate(sortingGroup, trans.position.y);
	}

	protected void MovementLogic()
	{
		// Movement runs only on the server, and clients follow the body's synced transform.
		if (isServer && krakenBossRef != null)
		{
			if (tentacleState == SuperKrakenTentacleState.Underwater_TargetPlayer)
			{
				// Chases the boss's current target by at most speed units per physics step.
				Vector2 pos = Vector2.MoveTowards(trans.position, krakenBossRef.GetEnemyTarget().position, speed);
				rb.MovePosition(pos);
			}
			else if (returnTransform != null && krakenBossRef.GetSuperKrakenState() != SuperKrakenState.Bite && !krakenBossRef.CheckIfMoveBackFromBite() &&
			         (tentacleState == SuperKrakenTentacleState.Underwater_Return || tentacleState == SuperKrakenTentacleState.Idle ||
			          (tentacleState == SuperKrakenTentacleState.Underwater_Stay && phaseSubmerged)))
			{
				// Returns to returnTransform at 1.25 times speed, for example 5 becomes 6.25 per
				// step. This applies only while the boss is neither biting nor moving back from a
				// bite.
				Vector2 pos = Vector2.MoveTowards(trans.position, returnTransform.position, speed * 1.25f);
				rb.MovePosition(pos);
			}
			else
			{
				// Any other state holds the body still.
				rb.velocity = Vector2.zero;
			}
		}
	}

	protected void AniLogic()
	{
		tentacleAni.SetAniState(tentacleState);
	}

	protected void HitboxLogic()
	{
		// The hurtbox and hitbox switch off while the tentacle is underwater, warning or in either
		// slam phase, and only the slam hitbox is live during Slam_Action.
		hurtbox.SetBoxColliderEnabled(!IsKrakenUnderwaterOrWarning() && !IsKrakenSlamming());
		hitbox.SetBoxColliderEnabled(!IsKrakenUnderwaterOrWarning() && !IsKrakenSlamming());
		slamHitbox.SetBoxColliderEnabled(tentacleState == SuperKrakenTentacleState.Slam_Action);
	}

	protected void SlamWarningLogic()
	{
		if (tentacleState == SuperKrakenTentacleState.Slam_WindUp)
		{
			// slamWarningActive detects the change of state, so each fade starts once per
			// transition and not every frame.
			if (!slamWarningActive)
			{
				slamWarningActive = true;
				// DOKill stops an unfinished show or hide fade so the two tweens never compete
				// over the alpha.
				slamWarningSR.DOKill();
				EnemyController.WarningFlashColor(slamWarningSR, WarningColorFillType.Clear);
				slamWarningSR.DOFade(0.5f, showTime).SetEase(showEase);
			}
		}
		else
		{
			if (slamWarningActive)
			{
				slamWarningActive = false;
				slamWarningSR.DOKill();
				EnemyController.WarningFlashColor(slamWarningSR, WarningColorFillType.Fifty);
				slamWarningSR.DOFade(0f, hideTime).SetEase(hideEase);
			}
		}

		// Rotated every frame, even while hidden, so the warning already points at the slam spot
		// when it fades in.
		slamWarningTrans.localEulerAngles = new Vector3(0f, 0f, GetSlamAngle());
	}
	#endregion Logic Functions

	#region Call Functions
	public void CallSingleShootBall()
	{
		// Uses the shootAngle stored by the last GenerateShootAngle call, so that call has to come
		// first.
		GameObject spit = PoolManager.Instance.GetKrakenSpitPool().Spawn(GetInkShootPoint());
		spit.GetComponent<EnemyBulletController>().Activate(isServer, GetShootAngle(), GetShootScale());

		// Stopping the previous instance keeps rapid shots from stacking the same sound.
		audioShoot.StopInstance();
		audioShoot.PlaySpacialInstance(centerTransform, false);
	}

	public void CallSingleTriShootBall()
	{
		for (int i = 0; i < 3; i++)
		{
			// i = 0, 1 and 2 give offsets of -45, 0 and +45 degrees around the stored angle.
			float shootAngle = GetShootAngle() + 45f * (i - 1);
			GameObject spit = PoolManager.Instance.GetKrakenSpitPool().Spawn(GetInkShootPoint());
			spit.GetComponent<EnemyBulletController>().Activate(isServer, shootAngle, GetShootScale());
		}

		audioShoot.StopInstance();
		audioShoot.PlaySpacialInstance(centerTransform, false);
	}

	/// <summary>
	/// Shows the charge ball at the laser point, fires after 0.5 s, plays the shot sound 0.5 s
	/// later, then after 1.75 s more hides the ball and resumes the tentacle animator, about 2.75 s
	/// in all.
	/// </summary>
	public IEnumerator CallSingleInkLaser()
	{
		laserChargeBallTrans.position = GetLaserShootPoint();
		laserChargeBallAni.ResetFrame();
		laserChargeBallAni.GetSpriteRenderer().enabled = true;
		
		audioSmallLaserCharge.PlaySpacialInstance(laserChargeBallTrans, false);

		yield return CoolFunctions.GetWait(0.5f);
		// The laser takes the stored angle plus 90 degrees, while ink balls use the stored angle
		// as it is.
		float shootAngle = GetShootAngle() + 90f;
		KrakenInkLaserController laser = PoolManager.Instance.GetKrakenSmallLaserPool().Spawn(GetLaserShootPoint()).GetComponent<KrakenInkLaserController>();
		laser.Activate(isServer, shootAngle, 1f);
		
		yield return CoolFunctions.GetWait(0.5f);

		audioSmallLaserShoot.PlaySpacialInstance(laserChargeBallTrans, false);
		
		yield return CoolFunctions.GetWait(1.75f);

		laserChargeBallAni.GetSpriteRenderer().enabled = false;
		tentacleAni.SetPlaying(true);
	}

	public void CallSlamAction()
	{
		// Without a boss or a target this does nothing, and the slam then plays with no sound and
		// no re-aim.
		if (krakenBossRef != null && krakenBossRef.GetEnemyTarget() != null)
		{
			audioSlam.PlaySpacialInstance(centerTransform, false);
			FaceTowardsSlam();
			tentacleSRTrans.localEulerAngles = new Vector3(0f, 0f, GetSlamAngle());
		}
	}
	#endregion Call Functions

	#region Get / Set
	public Vector3 GetInkShootPoint()
	{
		// The shoot transform is placed for facing right. Facing left mirrors its local x, so
		// local (0.5, 1, 0) is used as (-0.5, 1, 0) and then converted to world space.
		if (facingRight)
			return inkShootTrans.position;
		else
			return trans.TransformPoint(new Vector3(-inkShootTrans.localPosition.x, inkShootTrans.localPosition.y, inkShootTrans.localPosition.z));
	}

	public Vector3 GetLaserShootPoint()
	{
		if (facingRight)
			return laserShootTrans.position;
		else
			return trans.TransformPoint(new Vector3(-laserShootTrans.localPosition.x, laserShootTrans.localPosition.y, laserShootTrans.localPosition.z));
	}
	
	public Transform GetCenterTransform() { return centerTransform; }
	public float GetShootAngle() { return shootAngle; }
	public float GetShootScale() { return shootScale; }

	public Collider2D GetHurtBoxCollider() { return hurtbox.GetBoxCollider(); }
	public EnemyHurtHitBoxController GetHitbox() { return hitbox; }
	public EnemyHurtHitBoxController GetHurtbox() { return hurtbox; }
	public SuperKrakenTentacleState GetTentacleState() { return tentacleState; }
	public SuperKrakenTentacleAnimatorController GetTentacleAnimator() { return tentacleAni; }

	public bool IsKrakenUnderwaterOrWarning() { return tentacleState == SuperKrakenTentacleState.Underwater_Stay ||
	                                       tentacleState == SuperKrakenTentacleState.Underwater_TargetPlayer ||
	                                       tentacleState == SuperKrakenTentacleState.Underwater_Return ||
	                                       tentacleState == SuperKrakenTentacleState.Warning; }

	private bool IsKrakenSlamming() { return tentacleState == SuperKrakenTentacleState.Slam_WindUp || tentacleState == SuperKrakenTentacleState.Slam_Action; }

	public bool GetSetup() { return setup; }
	
	public float GetSlamAngle()
	{
		// The vector runs from the slam spot to the tentacle, and its y is negated before the
		// angle is taken, the same convention GenerateShootAngle uses.
		Vector2 position = ((Vector2)trans.position - (Vector2)slamOnPosition);
		position = new Vector2(position.x, -position.y).normalized;

		return CoolFunctions.Angle(position) - 180f;
	}

	[Server]
	public void SetIsRightTentacle(bool _isRightTentacle)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void SuperKrakenTentacleController::SetIsRightTentacle(System.Boolean)' called when server was not active");
			return;
		}

		isRightTentacle = _isRightTentacle;
		// Marks the side as known, which lets TrySetupLogic call Setup.
		assignedIsRightTentacle = true;
	}
	/// <summary>
	/// Changes state only, while OversetTentacleState also restarts the animation and, on the
	/// server, captures the slam target.
	/// </summary>
	public void SetTentacleState(SuperKrakenTentacleState _state, bool _override = false)
	{
		if (!_override && phaseSubmerged && _state != SuperKrakenTentacleState.Underwater_Stay)
			return;

		tentacleState = _state;
	}
	public void OversetTentacleState(SuperKrakenTentacleState _state, bool _override = false)
	{
		if (!_override && phaseSubmerged && _state != SuperKrakenTentacleState.Underwater_Stay)
			return;

		// The slam spot is stored before the state changes, so both synced values describe the
		// same slam.
		if (_state == SuperKrakenTentacleState.Slam_WindUp && isServer)
			CreateSlamOnPosition();

		tentacleState = _state;
		tentacleAni.ResetFrame();
	}
	public void SetShootScale(float _scale) { shootScale = _scale; }
	public void SetReturnTransform(Transform _trans) { returnTransform = _trans; }
	[Server]
	public void SetPhaseSubmerged(bool _on)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void SuperKrakenTentacleController::SetPhaseSubmerged(System.Boolean)' called when server was not active");
			return;
		}

		phaseSubmerged = _on;
	}
	public void SetEnemyMatColor(Color _color) { enemyMat.SetColor("_Color", _color); }
	public void CallFlash()
	{
		// The 0.3 s cooldown is longer than the 0.125 s flash, so each flash ends before another
		// can begin.
		if (flashCooldown <= 0f)
		{
			StartCoroutine(Flash());
			flashCooldown = 0.3f;
		}
	}

	protected virtual IEnumerator Flash()
	{
		SetFlashing(true);
		yield return CoolFunctions.GetWait(0.125f);
		SetFlashing(false);
	}

	protected void SetFlashing(bool _on) { flashing = _on; }

	public void TentacleWarningFlashColor(WarningColorFillType _warningColorFillType)
	{
		EnemyController.WarningFlashColor(tentacleAni.GetWarningSprite(), _warningColorFillType);
	}
	#endregion Get / Set

	#region Setup Functions

	public void Setup(SuperKrakenBossController _kraken)
	{
		krakenBossRef = _kraken;
		facingRight = !isRightTentacle;
		// Registers this tentacle with the boss on its side and makes the boss the enemy
		// controller of all three boxes, so hits on them report to the boss.
		krakenBossRef.SetTentacle(this, isRightTentacle);
		hurtbox.SetEnemyController(_kraken);
		hitbox.SetEnemyController(_kraken);
		slamHitbox.SetEnemyController(_kraken);

		tentacleAni.Activate();
		laserChargeBallAni.GetSpriteRenderer().enabled = false;

		slamWarningActive = false;
		EnemyController.WarningFlashColor(slamWarningSR, WarningColorFillType.Clear);

		// The return point is chosen by side, so isRightTentacle must already be final here.
		SetReturnTransform(_kraken.GetTentacleReturnPoint(isRightTentacle));

		setup = true;
	}

	private void TrySetupLogic()
	{
		if (krakenBossRef == null)
			setup = false;

		if (!setup && assignedIsRightTentacle)
		{
			// Looks the boss up on each frame while unbound. If the current boss has no
			// SuperKrakenBossController, supKraBossRef is null and the attempt repeats on the next
			// frame.
			SuperKrakenBossController supKraBossRef = GameManager.Instance.GetCurrentBoss().GetComponent<SuperKrakenBossController>();

			if (supKraBossRef != null)
				Setup(supKraBossRef);
		}
	}
	#endregion Setup Functions

	#region Face Target

	public void FaceTowardsTarget()
	{
		//Bounces the sprite to face the target
		if (krakenBossRef.GetEnemyTarget() != null)
		{
			// When both x values are equal, the tentacle faces right.
			if(trans.position.x > krakenBossRef.GetEnemyTarget().position.x)
				facingRight = false;
			else
				facingRight = true;
		}
	}

	private void FaceTowardsSlam()
	{
		//Bounces the sprite to face the target
		if (trans.position.x > slamOnPosition.x)
			facingRight = false;
		else
			facingRight = true;

		bool flip = !facingRight;
		tentacleSR.flipX = flip;
		foamSR.flipX = flip;
	}

	[Server]
	private void CreateSlamOnPosition()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void SuperKrakenTentacleController::CreateSlamOnPosition()' called when server was not active");
			return;
		}

		// With no boss or no target, the previous slamOnPosition stays in place.
		if (krakenBossRef != null)
		{
			if (krakenBossRef.GetEnemyTarget() != null)
				slamOnPosition = krakenBossRef.GetEnemyTarget().position;
		}
	}
	#endregion Face Target

	#region Generate Shooting Angle
	public void GenerateShootAngle(bool _inkBall)
	{
		//Set the shooting angle of this boss
		FaceTowardsTarget();

		if (_inkBall)
		{
			// Direction from the target to the shoot point with y negated, converted to an angle
			// and offset by 270 degrees. The result is stored for the Call methods to read.
			facingDirection = GetInkShootPoint() - krakenBossRef.GetEnemyTarget().position;
			facingDirection = new Vector2(facingDirection.x, -facingDirection.y).normalized;

			shootAngle = CoolFunctions.Angle(facingDirection) - 270f;

			EnemyController.CreateShootWarningLine(GetInkShootPoint(), shootAngle, 0.35f, 0.075f);
		}
		else
		{
			facingDirection = GetLaserShootPoint() - krakenBossRef.GetEnemyTarget().position;
			facingDirection = new Vector2(facingDirection.x, -facingDirection.y).normalized;

			shootAngle = CoolFunctions.Angle(facingDirection) - 270f;

			// The laser warning line gets larger values than the ink warning line, 1.25 and 0.4
			// against 0.35 and 0.075.
			EnemyController.CreateShootWarningLine(GetLaserShootPoint(), shootAngle, 1.25f, 0.4f);
		}
	}
	#endregion Generate Shooting Angle

	#region On Change
	//On Tentacle State Change
	private void OnTentacleStateChange(SuperKrakenTentacleState _oldState, SuperKrakenTentacleState _newState)
	{
		// Mirror calls this hook with the old and new values when a synced state change arrives.
		// Before Setup has set krakenBossRef, no sound plays.
		if (krakenBossRef != null)
		{
			// Emerge and submerge sounds are skipped when the boss itself is emerging or submerging as
			// a whole, which avoids stacking them with the boss's own audio.
			if (_newState == SuperKrakenTentacleState.Emerge && krakenBossRef.GetSuperKrakenState() != SuperKrakenState.Emerge)
			{
				audioEmerge.PlayOneShot();
			}
			else if (_newState == SuperKrakenTentacleState.Submerge && krakenBossRef.GetSuperKrakenState() != SuperKrakenState.Submerge)
			{
				audioSubmerge.PlayOneShot();
			}
		}
	}
	#endregion On Change

	#region Setup
    protected void EnemyShaderSetup()
    {
        if (enemyShader != null)
        {
        	// A new material per tentacle lets outline and color changes on enemyMat affect only
        	// this instance.
        	enemyMat = new Material(enemyShader);
			tentacleSR.material = enemyMat;
			enemyMat.SetColor("_LineColor", Singleton<OptionsManager>.Instance.GetOutlineEnemyColor());
        }
        else
        {
        	// Without a shader the normalMat asset is used directly, and the outline is not set
        	// up.
        	enemyMat = normalMat;
        }
    }

	public void PoolDestroySelf()
	{
		// Clearing both flags makes a reused pooled instance wait for a new side assignment before
		// it binds again.
		setup = false;
		assignedIsRightTentacle = false;
		// Underwater_Stay passes the phaseSubmerged check, so this change always applies.
		SetTentacleState(SuperKrakenTentacleState.Underwater_Stay);
		poolBehaviour.Unspawn();
		NetworkServer.UnSpawn(gameObject);
	}
	#endregion Setup

	#region Animation Events
	public void FadeShadowSprite()
	{
		// Fades the animator's shadow sprite to transparent over 0.75 s using the hide easing.
		GetTentacleAnimator().GetShadowSprite().DOFade(0f, 0.75f).SetEase(hideEase);
	}
	#endregion Animation Events
}
