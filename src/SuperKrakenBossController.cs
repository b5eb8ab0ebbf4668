/*
 * Drives a networked, multi-phase sea boss made of a body and two separately spawned tentacle
 * objects. The server picks the attacks, and clients follow through two synced values: the boss
 * state and the phase. After Activate, the server runs an intro emerge and screech. BackToIdle
 * then sets Idle and calls ChooseAction, and each attack schedules another BackToIdle, which forms
 * the attack loop. Health thresholds move the boss into Phase2 and then Phase3; each change
 * submerges it, spawns small enemies and counts down until it surfaces. Update also handles bites,
 * hitboxes, camera shake and the big laser warning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using DG.Tweening;
using Torrolin;
using Torrolin.Works;

public class SuperKrakenBossController : EnemyController
{
	/// <summary>
	/// Passed to the boss intro as its duration. The outtro constant below both sets the outro
	/// length and spans the death explosions in BossDeathEffect.
	/// </summary>
	public const float KRAKEN_BOSS_INTRO_TIME = 6.0f;
	public const float KRAKEN_BOSS_OUTTRO_TIME = 6.0f;
	// Kraken Other
	public const float SMALL_LASER_UNTIL_IDLE_TIME = 1.0f;
	/// <summary>
	/// The small laser commands wait transitionTime + SHOOT_BETWEEN_TIME + this value before
	/// BackToIdle, which is 0.45 + 1.0 + 2.25 = 3.7 seconds.
	/// </summary>
	public const float SMALL_LASER_END_TIME = 2.25f;
	public const float SMALL_LASER_BALL_CHARGE_TIME = 0.5f;
	/// <summary>
	/// CallBigLaser keeps the beam alive this long after its 0.5 second charge, so one big laser
	/// lasts 4.5 seconds before BackToIdle is scheduled.
	/// </summary>
	public const float BIG_LASER_END_TIME = 4.0f;
	public const float BIG_LASER_BALL_CHARGE_TIME = 0.5f;

	/// <summary>
	/// In slam timing, each submerge or emerge step waits this long, while each underwater trip and
	/// each slam wind-up waits TENTACLE_WATER_TRAVEL_TIME.
	/// </summary>
	private const float TENTACLE_WATER_CHANGE_TIME = 0.75f;
	private const float TENTACLE_WATER_TRAVEL_TIME = 1.5f;
	/// <summary>
	/// IntroEmerge waits this long before emerging and then waits EMERGE_TIME minus this, so the
	/// intro screech starts 2.0 seconds after the coroutine begins.
	/// </summary>
	private const float INTRO_EMERGE_TIME = 1.0f;
	private const float PRE_EMERGE_TIME = 0.1f;
	private const float EMERGE_TIME = 2.0f;
	private const float SUBMERGE_TIME = 2.0f;
	/// <summary>
	/// The longest stay underwater after a phase change. UnderwaterLogic counts underWaterTime down
	/// from this value and resets it when the boss emerges.
	/// </summary>
	private const float PHASE_UNDERWATER_TIME = 25.0f;
	/// <summary>
	/// The gap between ball shots. It is also the base of BackToIdle's second wait, which adds one
	/// second, so an action is chosen 2 seconds after the boss goes Idle.
	/// </summary>
	private const float SHOOT_BETWEEN_TIME = 1.0f;
	private const float EMERGE_TO_SCREECH_TIME = 1.0f;
	private const float SCREECH_FINISH_TIME = 3.0f;
	// Bite
	private const float BITE_COOLDOWN = 5.0f;
	/// <summary>
	/// Downward lunge speed in Phase2. Phase3 multiplies it by 1.5 to give 6 units per second, and
	/// in Phase1 the boss does not move during a bite.
	/// </summary>
	private const float BITE_SPEED = 4.0f;
	/// <summary>
	/// The maximum distance per MovementLogic call that Vector2.MoveTowards uses to pull the boss
	/// back toward startPos after a bite, without overshooting.
	/// </summary>
	private const float BITE_RETURN_SPEED = 0.25f;
	private const float RETURN_MIN_DISTANCE = 0.1f; // smallest distance away from startPos is allowed

	/// <summary>
	/// Camera shake applied each frame while Idle or submerging; the laser value is used instead
	/// during the big laser.
	/// </summary>
	private const float SHAKE_AMOUNT = 0.3f;
	private const float LASER_SHAKE_AMOUNT = 0.1f;

	[Header("Kraken Values")]
	[SyncVar(hook = nameof(OnKrakenStateChange))][SerializeField] private SuperKrakenState krakenState;
	/// <summary>
	/// Synced phase. Only the server advances it, in PhaseLogic, and its hook swaps the bite
	/// checker collider.
	/// </summary>
	[SyncVar(hook = nameof(OnBossPhaseStateChange))][SerializeField] private BossPhaseState bossPhase = BossPhaseState.Phase1;
	/// <summary>
	/// Seconds left underwater in Phase2 or Phase3. It is set to PHASE_UNDERWATER_TIME on submerge
	/// and counted down by UnderwaterLogic.
	/// </summary>
	[SerializeField] private float underWaterTime = 0;

	[Header("Bite Values")]
	[SerializeField] private float biteCooldown = 0;
	/// <summary>
	/// canBite is true only while the state last seen by the hook is Idle. biteInRange comes from
	/// SetBiteInRange, and biteMove turns on through CallBiteMove and drives the downward lunge.
	/// </summary>
	[SerializeField] private bool canBite = false;
	[SerializeField] private bool biteInRange = false;
	[SerializeField] private bool biteMove = false;

	[Header("References")]
	[SerializeField] protected EnemyContentObject smallKrakenContent = null;
	[SerializeField] private SuperKrakenAnimatorController superKrakenAni = null;
	[SerializeField] private SuperKrakenTentacleController leftTentacle = null;
	[SerializeField] private SuperKrakenTentacleController rightTentacle = null;
	[SerializeField] private SuperKrakenBiteCheckerController biteChecker = null;
	[SerializeField] private SingleAnimatorController laserChargeBallAni = null;
	[SerializeField] private SpriteRenderer bigLaserWarningSR = null;

	[Header("Transforms")]
	[SerializeField] private Transform shootPoint = null;
	[SerializeField] private Transform bitePoint = null;
	[SerializeField] private Transform leftTentaclePoint = null;
	[SerializeField] private Transform rightTentaclePoint = null;

	[Header("Tweens")]
	[SerializeField] private float showTime = 0.5f;
	[SerializeField] private float hideTime = 0.5f;
	[SerializeField] private Ease showEase;
	[SerializeField] private Ease hideEase;

	[Header("Audio")]
	[SerializeField] private FMODAudio audioScreechIntro = null;
	[SerializeField] private FMODAudio audioScreechDeath = null;
	[SerializeField] private FMODAudio audioFullEmerge = null;
	[SerializeField] private FMODAudio audioFullSubmerge = null;
	[SerializeField] private FMODAudio audioBigLaserStartup = null;
	[SerializeField] private FMODAudio audioBigLaserCharge = null;
	[SerializeField] private FMODAudio audioBigLaserLoop = null;
	[SerializeField] private FMODAudio audioBite = null;

	private Vector2 facingDirection = Vector2.zero;
	/// <summary>
	/// The position captured in Activate. After a bite, the boss is pulled back here until it is
	/// within RETURN_MIN_DISTANCE.
	/// </summary>
	private Vector2 startPos = Vector2.zero;
	/// <summary>
	/// An extra delay added to the BackToIdle calls made by the intro, emerge, slam and big laser
	/// sequences and by every attack command except CmdSingleSlam and CmdSlamAndShoot, whose next
	/// BackToIdle comes from SlamTime.
	/// </summary>
	private float transitionTime = 0.45f;

	/// <summary>
	/// The last spawned big laser, kept so InterruptKrakenBigLaser can return it to its pool.
	/// </summary>
	private KrakenInkLaserController krakenBigInkLaser;
	private float shootAngle = 0;
	/// <summary>
	/// An edge flag so BigLaserWarningLogic starts a fade only when the Laser state is entered or
	/// left, not on every frame.
	/// </summary>
	private bool bigLaserWarningActive = false;

	/// <summary>
	/// Gameplay logic runs only after setup, while the facing angle and the animator state update
	/// on every frame.
	/// </summary>
	protected override void Update()
	{
		if (setup)
		{
			FlashLogic();
			SortingOrderUpdate();
			ExistTimeLogic();
			BiteLogic();
			PhaseLogic();
			UnderwaterLogic();
			HitboxLogic();
			ShakeLogic();
			BossAirDropKickLogic();
			BigLaserWarningLogic();
			ThirdEyeLogic();
		}
		AngleLogic();
		AniLogic();
	}

	/// <summary>
	/// Sends a hit flash to whichever tentacle's hurtbox the collider touches, checking the left
	/// tentacle first, and otherwise flashes the body. A null collider flashes nothing.
	/// </summary>
	protected override void CallFlash(Collider2D _other)
	{
		if (_other != null)
		{
			if (leftTentacle != null && _other.IsTouching(leftTentacle.GetHurtBoxCollider()))
			{
				leftTentacle.CallFlash();
			}
			else if (rightTentacle != null && _other.IsTouching(rightTentacle.GetHurtBoxCollider()))
			{
				rightTentacle.CallFlash();
			}
			else
			{
				base.CallFlash(_other);
			}
		}
	}

	/// <summary>
	/// Uses the same tentacle-first routing as CallFlash, so damage effects appear at the center of
	/// the tentacle that was hit.
	/// </summary>
	protected override Vector3 GetDamagedPosition(Collider2D _other)
	{
		if (leftTentacle != null && _other.IsTouching(leftTentacle.GetHurtBoxCollider()))
		{
			return leftTentacle.GetCenterTransform().position;
		}
		else if (rightTentacle != null && _other.IsTouching(rightTentacle.GetHurtBoxCollider()))
		{
			return rightTentacle.GetCenterTransform().position;
		}
		else
		{
			return base.GetDamagedPosition(_other);
		}
	}

	/// <summary>
	/// Tints both tentacles along with the body, so color effects cover the whole boss.
	/// </summary>
	public override void SetEnemyMatColor(Color _color)
	{
		base.SetEnemyMatColor(_color);
		if (leftTentacle != null)
		{
			leftTentacle.SetEnemyMatColor(_color);
		}
		if (rightTentacle != null)
		{
			rightTentacle.SetEnemyMatColor(_color);
		}
	}

	/// <summary>
	/// Tests range against the body with a 54 unit radius and against each existing tentacle with
	/// 36, and returns true on the first one in range.
	/// </summary>
	protected override bool CheckForFocusCleaver(Transform _otherEntityCenterTrans)
	{
		// focus cleaver 
		if (CoolFunctions.SmartDistance(centerTransform.position, _otherEntityCenterTrans.position) <= 54.0f)
		{
			return true;
		}
		else if (leftTentacle != null && CoolFunctions.SmartDistance(leftTentacle.GetCenterTransform().position, _otherEntityCenterTrans.position) <= 36.0f)
		{
			return true;
		}
		else if (rightTentacle != null && CoolFunctions.SmartDistance(rightTentacle.GetCenterTransform().position, _otherEntityCenterTrans.position) <= 36.0f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only the server sets the state, phase and tentacles and starts the intro. Every peer records
	/// startPos and resets the bite fields, the foam color and the laser visuals.
	/// </summary>
	public override void Activate()
	{
		base.Activate();
		if (isServer)
		{
			// The override lets the state be set even while it is still Death.
			SetSuperKrakenState(SuperKrakenState.Underwater, true);
			SetBossPhase(BossPhaseState.Phase1);
			CreateTentacles();
			StartCoroutine(IntroEmerge(INTRO_EMERGE_TIME));
		}
		startPos = trans.position;
		biteChecker.SetActive(false);
		biteChecker.SetPhaseCollider(BossPhaseState.Phase1);
		biteCooldown = 0;
		biteMove = false;
		biteInRange = false;
		canBite = false;
		// foam
		superKrakenAni.GetFoamSprite().color = Color.white;
		// big laser
		laserChargeBallAni.GetSpriteRenderer().enabled = false;
		EnemyController.WarningFlashColor(bigLaserWarningSR, WarningColorFillType.Clear, true);
	}

	/// <summary>
	/// Takes two tentacles from the pool at the side anchor points, network-spawns them, and tells
	/// each one which side it is on.
	/// </summary>
	[Server]
	public void CreateTentacles()
	{
		if(!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void SuperKrakenBossController::CreateTentacles()' called when server was not active");
			return;
		}
		//left
		leftTentacle = PoolManager.Instance.GetSuperKrakenTentaclePool().Spawn(leftTentaclePoint.position).GetComponent<SuperKrakenTentacleController>();
		NetworkServer.Spawn(leftTentacle.gameObject);
		//right
		rightTentacle = PoolManager.Instance.GetSuperKrakenTentaclePool().Spawn(rightTentaclePoint.position).GetComponent<SuperKrakenTentacleController>();
		NetworkServer.Spawn(rightTentacle.gameObject);

		leftTentacle.SetIsRightTentacle(false);
		rightTentacle.SetIsRightTentacle(true);
	}

	/// <summary>
	/// Stores a tentacle reference for one side, replacing whatever was there.
	/// </summary>
	public void SetTentacle(SuperKrakenTentacleController _tentacle, bool _isRight)
	{
		if (_isRight)
		{
			rightTentacle = _tentacle;
		}
		else
		{
			leftTentacle = _tentacle;
		}
	}

	/// <summary>
	/// Outro timeline: the outro starts at 0 s and explosions at 1 s. The white flash tweens in at
	/// 1.25 s over 0.75 s, and at 4.0 s the body, foam and tentacle shadows fade out over 0.75 s.
	/// </summary>
	public override IEnumerator BossDeathEffect(bool _scoreCount, int _playerIndex)
	{
		StopKrakenBigLaserSound();
		GameManager.Instance.BossOuttroStart(this, _scoreCount, _playerIndex, KRAKEN_BOSS_OUTTRO_TIME, CameraTargetType.Boss);
		yield return CoolFunctions.GetWait(1.0f);
		//start big explosions
		StartCoroutine(CreateBossDeathExplosionEffect(KRAKEN_BOSS_OUTTRO_TIME, 0.75f));
		yield return CoolFunctions.GetWait(0.25f);
		//flash white
		SetEnemyMatColorOverride(Color.white, 0f);
		// Tweens the material's override value from 0 to 1, so the body turns fully to the white
		// set just above.
		StartCoroutine(CoolFunctions.TweenMaterialFloat(enemyMat, "_Overide", 0f, 1f, 0.75f));
		yield return CoolFunctions.GetWait(2.75f);
		//sink and fade
		StartCoroutine(CoolFunctions.TweenMaterialColor(enemyMat, "_Color", Color.clear, 0.75f));
		superKrakenAni.GetFoamSprite().DOFade(0, 0.75f).SetEase(hideEase);
		if (leftTentacle != null)
		{
			leftTentacle.FadeShadowSprite();
		}
		if (rightTentacle != null)
		{
			rightTentacle.FadeShadowSprite();
		}
	}

	/// <summary>
	/// The achievement and laser shutdown run on every call. The Death state, projectile wipe,
	/// tentacle sinking and base death only run while dead is false.
	/// </summary>
	public override void EnemyDie(bool _scoreCount, int _playerIndex)
	{
		CallKrakenAchievement();
		InterruptKrakenBigLaser();
		if (!dead)
		{
			// Once this is set, GetDying is true, so later state and tentacle changes made without
			// an override are ignored.
			SetSuperKrakenState(SuperKrakenState.Death, true);
			GameManager.Instance.OnEnemyProjectileWipe?.Invoke();
			StartCoroutine(SubmergeDeadTentacles());
			base.EnemyDie(_scoreCount, _playerIndex);
		}
	}

	/// <summary>
	/// Returns both tentacles to the pool alongside the body's own death effect.
	/// </summary>
	public override void ExtraDeathEffect()
	{
		base.ExtraDeathEffect();
		if (leftTentacle != null)
		{
			leftTentacle.PoolDestroySelf();
		}
		if (rightTentacle != null)
		{
			rightTentacle.PoolDestroySelf();
		}
	}

	/// <summary>
	/// Sinks the left tentacle 1.5 s after death and the right one 1.5 s after that.
	/// </summary>
	private IEnumerator SubmergeDeadTentacles()
	{
		yield return CoolFunctions.GetWait(1.5f);
		if (leftTentacle != null)
		{
			leftTentacle.SetTentacleState(SuperKrakenTentacleState.Submerge, true);
		}
		yield return CoolFunctions.GetWait(1.5f);
		if (rightTentacle != null)
		{
			rightTentacle.SetTentacleState(SuperKrakenTentacleState.Submerge, true);
		}
	}

	/// <summary>
	/// Server only. During a bite with biteMove set, the boss lunges straight down. While Idle and
	/// away from startPos, it eases back. In every other case the body stops.
	/// </summary>
	protected override void MovementLogic()
	{
		if (isServer)
		{
			//bite
			if (krakenState == SuperKrakenState.Bite && biteMove)
			{
				// move depending on phase
				if (bossPhase == BossPhaseState.Phase2)
				{
					rb.velocity = Vector2.down * BITE_SPEED;
				}
				else if (bossPhase == BossPhaseState.Phase3)
				{
					rb.velocity = Vector2.down * (BITE_SPEED * 1.5f);
				}
				else
				{
					rb.velocity = Vector2.zero;
				}
				return;
			}
			else if (krakenState == SuperKrakenState.Idle && CheckIfMoveBackFromBite())
			{
				Vector2 newPos = Vector2.MoveTowards(trans.position, startPos, BITE_RETURN_SPEED);
				rb.MovePosition(newPos);
				return;
			}
			else
			{
				rb.velocity = Vector2.zero;
			}
		}
	}

	/// <summary>
	/// facingDirection is the vector from the target to the shoot point with its y axis negated,
	/// then normalized. shootAngle is CoolFunctions.Angle of it minus 270.
	/// </summary>
	private void AngleLogic()
	{
		if (enemyTarget != null)
		{
			// facing dir
			FaceRightUpdate();
			// shoot dir
			facingDirection = shootPoint.position - enemyTarget.position;
			facingDirection = new Vector2(facingDirection.x, -facingDirection.y).normalized;
			shootAngle = CoolFunctions.Angle(facingDirection) - 270;
		}
	}

	/// <summary>
	/// Both boxes are off only in the Underwater state, so the boss still hits and can be hit while
	/// submerging or emerging.
	/// </summary>
	protected void HitboxLogic()
	{
		//underwater check
		hurtbox.enabled = !GetUnderwater();
		hitbox.enabled = !GetUnderwater();
	}

	/// <summary>
	/// Phase2 is tested first, so a big drop from Phase1 moves to Phase2 on one frame and Phase3 on
	/// the next, and each starts its own submerge. With healthMax 300 and health 90, frame one
	/// gives 90 &lt; 198 and Phase2; frame two gives 90 &lt; 99 and Phase3.
	/// </summary>
	private void PhaseLogic() // this method checks for phase change
	{
		if (isServer)
		{
			if (bossPhase == BossPhaseState.Phase2 && health < healthMax * 0.33f)
			{
				SetBossPhase(BossPhaseState.Phase3);
			}
			else if (bossPhase == BossPhaseState.Phase1 && health < healthMax * 0.66f)
			{
				SetBossPhase(BossPhaseState.Phase2);
			}
		}
	}

	[Server]
	private void SetBossPhase(BossPhaseState _bossPhase)
	{
		if(!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void SuperKrakenBossController::SetBossPhase(BossPhaseState)' called when server was not active");
			return;
		}
		// Setting Phase1 starts no submerge; only Phase2 and Phase3 do.
		bossPhase = _bossPhase;
		if(_bossPhase == BossPhaseState.Phase2 || _bossPhase == BossPhaseState.Phase3)
		{
			StartCoroutine(SpawnPlusSubmerge());
		}
	}

	/// <summary>
	/// The core of the attack loop. After the delay, the boss goes Idle unless it is mid-bite,
	/// waits 2 more seconds, and then picks the next action. The checks repeat after each wait
	/// because the boss may have submerged or died in between.
	/// </summary>
	public IEnumerator BackToIdle(float _time)
	{
		yield return CoolFunctions.GetWait(_time);
		if (!IsKrakenUnderWaterOrSubmerging() && !GetDying())
		{
			if(krakenState != SuperKrakenState.Bite)
			{
				SetSuperKrakenState(SuperKrakenState.Idle);
			}
			yield return CoolFunctions.GetWait(SHOOT_BETWEEN_TIME + 1.0f);
			if (isServer && !IsKrakenUnderWaterOrSubmerging() && !GetDying())
			{
				Debug.Log("KRAKEN CHOOSES ACTION!");
				ChooseAction();
			}
		}
	}

	[Server]
	private void ChooseAction()
	{
		if(!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void SuperKrakenBossController::ChooseAction()' called when server was not active");
			return;
		}
		// Any phase other than Phase2 or Phase3 uses the Phase1 table.
		switch (bossPhase)
		{
			case BossPhaseState.Phase1:
			default:
				Phase1Action();
				break;
			case BossPhaseState.Phase2:
				Phase2Action();
				break;
			case BossPhaseState.Phase3:
				Phase3Action();
				break;
		}
	}

	[Server]
	private void Phase1Action()
	{
		if(!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void SuperKrakenBossController::Phase1Action()' called when server was not active");
			return;
		}
		// Integer Random.Range excludes the upper bound, so rand is 0 to 8. Values 0-2 slam, 3-5
		// fire the ink laser and 6-8 shoot balls, one third each, with a random side.
		int rand = UnityEngine.Random.Range(0, 9);
		if (rand < 3)
		{
			CmdSingleSlam(CoolFunctions.RandomBoolean());
		}
		else if (rand < 6)
		{
			CmdSingleInkLaser(CoolFunctions.RandomBoolean());
		}
		else
		{
			CmdSingleShootBall(CoolFunctions.RandomBoolean());
		}
	}

	[Server]
	private void Phase2Action()
	{
		if(!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void SuperKrakenBossController::Phase2Action()' called when server was not active");
			return;
		}
		// Of the nine values, 0 fires the big laser (1 in 9) and 1-3 slam and shoot (3 in 9).
		// Values 4-5 fire the ink laser with a tri-shot from the other tentacle (2 in 9), and 6-8
		// double shoot (3 in 9).
		int rand = UnityEngine.Random.Range(0, 9);
		if (rand == 0)
		{
			CmdBigLaser();
		}
		else if (rand < 4)
		{
			CmdSlamAndShoot(CoolFunctions.RandomBoolean());
		}
		else if (rand < 6)
		{
			CmdInkLaserAndTriShoot(CoolFunctions.RandomBoolean());
		}
		else
		{
			CmdDoubleShootBall();
		}
	}

	[Server]
	private void Phase3Action()
	{
		if(!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void SuperKrakenBossController::Phase3Action()' called when server was not active");
			return;
		}
		// Same odds as Phase2, except that 4-5 fire ink lasers from both tentacles.
		int rand = UnityEngine.Random.Range(0, 9);
		if (rand == 0)
		{
			CmdBigLaser();
		}
		else if (rand < 4)
		{
			CmdSlamAndShoot(CoolFunctions.RandomBoolean());
		}
		else if (rand < 6)
		{
			CmdDoubleInkLaser();
		}
		else
		{
			CmdDoubleShootBall();
		}
	}

	/// <summary>
	/// A Mirror command that needs no authority; its body runs on the server and schedules
	/// BackToIdle 3.7 s later.
	/// </summary>
	[Command(requiresAuthority = false)]
	private void CmdSingleInkLaser(bool _useRightTentacle)
	{
		SetTentacleState(_useRightTentacle, SuperKrakenTentacleState.Laser);
		StartCoroutine(BackToIdle(transitionTime + SHOOT_BETWEEN_TIME + SMALL_LASER_END_TIME));
	}

	[Command(requiresAuthority = false)]
	private void CmdDoubleInkLaser()
	{
		SetTentacleState(true, SuperKrakenTentacleState.Laser);
		SetTentacleState(false, SuperKrakenTentacleState.Laser);
		StartCoroutine(BackToIdle(transitionTime + SHOOT_BETWEEN_TIME + SMALL_LASER_END_TIME));
	}

	[Command(requiresAuthority = false)]
	private void CmdInkLaserAndTriShoot(bool _useRightTentacle)
	{
		SetTentacleState(_useRightTentacle, SuperKrakenTentacleState.Laser);
		TriShootBall(!_useRightTentacle);
		StartCoroutine(BackToIdle(transitionTime + SHOOT_BETWEEN_TIME + SMALL_LASER_END_TIME));
	}

	[Command(requiresAuthority = false)]
	private void CmdSingleShootBall(bool _useRightTentacle)
	{
		// Three shots at one per second take 3 s, so BackToIdle is scheduled at 3.45 s.
		int amount = 3;
		float shootTime = SHOOT_BETWEEN_TIME * amount;
		StartCoroutine(ShootBall(_useRightTentacle, amount));
		StartCoroutine(BackToIdle(transitionTime + shootTime));
	}

	[Command(requiresAuthority = false)]
	private void CmdDoubleShootBall()
	{
		// Both tentacles fire six shots in parallel, so BackToIdle waits 6.45 s.
		int amount = 6;
		float shootTime = SHOOT_BETWEEN_TIME * amount;
		StartCoroutine(ShootBall(true, amount));
		StartCoroutine(ShootBall(false, amount));
		StartCoroutine(BackToIdle(transitionTime + shootTime));
	}

	/// <summary>
	/// Each pass fires only if the tentacle is in Shoot or Idle and the boss is not dying, then
	/// waits one second. A pass that does not fire skips the wait, so the loop can end early.
	/// </summary>
	[Server]
	private IEnumerator ShootBall(bool _useRightTentacle, int _amount)
	{
		if(!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Collections.IEnumerator SuperKrakenBossController::ShootBall(System.Boolean,System.Int32)' called when server was not active");
			yield break;
		}
		for(int i = 0; i < _amount; i++)
		{
			if(!GetDying() && (GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Shoot || GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Idle))
			{
				float shootScale = 1;
				if (_useRightTentacle)
				{
					OversetTentacleState(true, SuperKrakenTentacleState.Shoot);
					rightTentacle.SetShootScale(shootScale);
				}
				else
				{
					OversetTentacleState(false, SuperKrakenTentacleState.Shoot);
					leftTentacle.SetShootScale(shootScale);
				}
				yield return CoolFunctions.GetWait(SHOOT_BETWEEN_TIME);
			}
		}
	}

	/// <summary>
	/// Sets TriShoot with the death-gated setter and fixes the shot scale at 1.
	/// </summary>
	private void TriShootBall(bool _useRightTentacle)
	{
		float shootScale = 1;
		if (_useRightTentacle)
		{
			SetTentacleState(true, SuperKrakenTentacleState.TriShoot);
			rightTentacle.SetShootScale(shootScale);
		}
		else
		{
			SetTentacleState(false, SuperKrakenTentacleState.TriShoot);
			leftTentacle.SetShootScale(shootScale);
		}
	}

	/// <summary>
	/// Only sets the Laser state. The warning comes from BigLaserWarningLogic, and the charge and
	/// beam from CallBigLaser.
	/// </summary>
	[Command(requiresAuthority = false)]
	private void CmdBigLaser()
	{
		SetSuperKrakenState(SuperKrakenState.Laser);
	}

	/// <summary>
	/// Charges the ball for 0.5 s, fires the beam for 4 s, then calls BackToIdle. Each stage acts
	/// only if the boss is alive, surfaced and still in Laser, while the loop sound is stopped
	/// either way.
	/// </summary>
	public IEnumerator CallBigLaser()
	{
		if (!GetDying() && !IsKrakenUnderWaterOrSubmerging() && krakenState == SuperKrakenState.Laser)
		{
			laserChargeBallAni.ResetFrame();
			laserChargeBallAni.GetSpriteRenderer().enabled = true;
			audioBigLaserCharge.PlayOneShot();
		}
		yield return CoolFunctions.GetWait(BIG_LASER_BALL_CHARGE_TIME);
		if (!GetDying() && !IsKrakenUnderWaterOrSubmerging() && krakenState == SuperKrakenState.Laser)
		{
			krakenBigInkLaser = PoolManager.Instance.GetKrakenBigLaserPool().Spawn(shootPoint.position).GetComponent<KrakenInkLaserController>();
			krakenBigInkLaser.Activate(isServer, 0, 1);
			audioBigLaserStartup.PlayOneShot();
			audioBigLaserLoop.PlayInstance();
		}
		yield return CoolFunctions.GetWait(BIG_LASER_END_TIME);
		StopKrakenBigLaserSound();
		if (!GetDying() && !IsKrakenUnderWaterOrSubmerging() && krakenState == SuperKrakenState.Laser)
		{
			laserChargeBallAni.GetSpriteRenderer().enabled = false;
			superKrakenAni.SetPlaying(true);
			StartCoroutine(BackToIdle(transitionTime));
		}
	}

	/// <summary>
	/// Fades the warning sprite to half alpha on entering Laser and back to clear on leaving.
	/// DOKill stops any fade still running so the two fades never overlap.
	/// </summary>
	private void BigLaserWarningLogic()
	{
		if (krakenState == SuperKrakenState.Laser && !bigLaserWarningActive)
		{
			bigLaserWarningActive = true;
			bigLaserWarningSR.DOKill();
			EnemyController.WarningFlashColor(bigLaserWarningSR, WarningColorFillType.Clear, true);
			bigLaserWarningSR.DOFade(0.5f, showTime).SetEase(showEase);
		}
		else if (krakenState != SuperKrakenState.Laser && bigLaserWarningActive)
		{
			bigLaserWarningActive = false;
			bigLaserWarningSR.DOKill();
			EnemyController.WarningFlashColor(bigLaserWarningSR, WarningColorFillType.Fifty, true);
			bigLaserWarningSR.DOFade(0, hideTime).SetEase(hideEase);
		}
	}

	/// <summary>
	/// Returns the beam to its pool, hides the charge ball, resumes the animator and stops the loop
	/// sound. EnemyDie calls this on every death call.
	/// </summary>
	public void InterruptKrakenBigLaser()
	{
		if (krakenBigInkLaser != null)
		{
			krakenBigInkLaser.PoolDestroySelf();
		}
		laserChargeBallAni.GetSpriteRenderer().enabled = false;
		superKrakenAni.SetPlaying(true);
		StopKrakenBigLaserSound();
	}

	private void StopKrakenBigLaserSound()
	{
		if (audioBigLaserLoop.IsInstancePlaying())
		{
			audioBigLaserLoop.StopInstance();
		}
	}

	/// <summary>
	/// Server only, and only while Idle. A bite starts when the hook has allowed biting, a target
	/// is in range and the cooldown has run out. Since the cooldown ticks only here, time spent
	/// attacking or underwater does not count toward it.
	/// </summary>
	private void BiteLogic()
	{
		// check if can bite
		if (isServer && krakenState == SuperKrakenState.Idle)
		{
			if (canBite && biteInRange && biteCooldown <= 0)
			{
				SetSuperKrakenState(SuperKrakenState.Bite);
				biteCooldown = BITE_COOLDOWN;
			}
			if (biteCooldown > 0)
			{
				biteCooldown -= Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// Acts only in the Bite state. It clears the in-range flag, spawns the bite projectile at the
	/// bite point, restarts the cooldown and ends the lunge so MovementLogic stops moving the boss
	/// down.
	/// </summary>
	public void CallBiteAction()
	{
		if (krakenState == SuperKrakenState.Bite)
		{
			SetBiteInRange(false);
			EnemyBulletController krakenBite = PoolManager.Instance.GetKrakenBitePool().Spawn(bitePoint.position).GetComponent<EnemyBulletController>();
			krakenBite.Activate(isServer, 0, 1);
			krakenBite.GetComponentInChildren<SingleAnimatorController>().ResetFrame();
			biteCooldown = BITE_COOLDOWN;
			biteMove = false;
		}
	}

	public void CallBiteMove()
	{
		biteMove = true;
	}

	public void CallBiteSound()
	{
		audioBite.PlaySpacialInstance(bitePoint);
	}

	public void SetBiteInRange(bool _on)
	{
		biteInRange = _on;
	}

	/// <summary>
	/// Stays true while the boss is farther than RETURN_MIN_DISTANCE from startPos, which keeps
	/// MovementLogic pulling it back while Idle.
	/// </summary>
	public bool CheckIfMoveBackFromBite()
	{
		return CoolFunctions.SmartDistance(trans.position, startPos) > RETURN_MIN_DISTANCE;
	}

	[Command(requiresAuthority = false)]
	private void CmdSingleSlam(bool _useRightTentacle)
	{
		StartCoroutine(SlamTime(_useRightTentacle));
	}

	/// <summary>
	/// Runs a chain of tentacle steps: submerge, travel toward the target, warn for 1 s, emerge,
	/// slam once (twice in Phase3), submerge, travel back, emerge, then BackToIdle. After each wait
	/// the tentacle state is checked, and if something else changed it, the chain stops there.
	/// </summary>
	[Server]
	private IEnumerator SlamTime(bool _useRightTentacle)
	{
		if(!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Collections.IEnumerator SuperKrakenBossController::SlamTime(System.Boolean)' called when server was not active");
			yield break;
		}
		//start slam
		SetTentacleState(_useRightTentacle, SuperKrakenTentacleState.Submerge);
		yield return CoolFunctions.GetWait(TENTACLE_WATER_CHANGE_TIME);
		if (GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Submerge || GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Underwater_Stay)
		{
			SetTentacleState(_useRightTentacle, SuperKrakenTentacleState.Underwater_TargetPlayer);
			yield return CoolFunctions.GetWait(TENTACLE_WATER_TRAVEL_TIME);
			if (GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Underwater_TargetPlayer)
			{
				SetTentacleState(_useRightTentacle, SuperKrakenTentacleState.Warning);
				yield return CoolFunctions.GetWait(1);
				if (GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Warning)
				{
					SetTentacleState(_useRightTentacle, SuperKrakenTentacleState.Emerge);
					yield return CoolFunctions.GetWait(TENTACLE_WATER_CHANGE_TIME);
					// GetSlamCount is read on every pass, so a phase change mid-slam changes the
					// count.
					for (int i = 0; i < GetSlamCount(); i++)
					{
						if (GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Emerge || GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Idle || GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Slam_WindUp || GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Slam_Action)
						{
							OversetTentacleState(_useRightTentacle, SuperKrakenTentacleState.Slam_WindUp);
							yield return CoolFunctions.GetWait(TENTACLE_WATER_TRAVEL_TIME);
						}
						else
						{
							yield break;
						}
					}
					if (GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Slam_Action || GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Slam_WindUp)
					{
						SetTentacleState(_useRightTentacle, SuperKrakenTentacleState.Submerge);
						yield return CoolFunctions.GetWait(TENTACLE_WATER_CHANGE_TIME);
						if (GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Submerge || GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Underwater_Stay)
						{
							SetTentacleState(_useRightTentacle, SuperKrakenTentacleState.Underwater_Return);
							yield return CoolFunctions.GetWait(TENTACLE_WATER_TRAVEL_TIME);
							if (GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Underwater_Return)
							{
								SetTentacleState(_useRightTentacle, SuperKrakenTentacleState.Emerge);
								yield return CoolFunctions.GetWait(TENTACLE_WATER_CHANGE_TIME);
								if (GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Emerge || GetTentacleState(_useRightTentacle) == SuperKrakenTentacleState.Idle)
								{
									// Reached 8.5 s after the slam began with one slam, or 10 s
									// with two: 0.75 + 1.5 + 1 + 0.75 + 1.5 per slam + 0.75 + 1.5
									// + 0.75.
									StartCoroutine(BackToIdle(transitionTime));
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Slams with one tentacle while the other fires eight shots. Only SlamTime schedules the next
	/// BackToIdle.
	/// </summary>
	[Command(requiresAuthority = false)]
	public void CmdSlamAndShoot(bool _useRightTentacle)
	{
		StartCoroutine(SlamTime(_useRightTentacle));
		StartCoroutine(ShootBall(!_useRightTentacle, 8));
	}

	/// <summary>
	/// Does nothing if the boss is already Idle. Otherwise it surfaces the body and both tentacles,
	/// and after 2 s sets Idle and restarts the attack loop.
	/// </summary>
	[Server]
	private IEnumerator Emerge()
	{
		if(!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Collections.IEnumerator SuperKrakenBossController::Emerge()' called when server was not active");
			yield break;
		}
		if (krakenState != SuperKrakenState.Idle)
		{
			SetSuperKrakenState(SuperKrakenState.Emerge);
			leftTentacle.SetPhaseSubmerged(false);
			rightTentacle.SetPhaseSubmerged(false);
			SetTentacleState(true, SuperKrakenTentacleState.Emerge, true);
			SetTentacleState(false, SuperKrakenTentacleState.Emerge, true);
			yield return CoolFunctions.GetWait(EMERGE_TIME);
			SetSuperKrakenState(SuperKrakenState.Idle);
			Debug.Log("DONE EMERGING, BACK TO IDLE");
			StartCoroutine(BackToIdle(transitionTime));
		}
	}

	/// <summary>
	/// Runs on entering Phase2 or Phase3. After 0.1 s, unless dying, it submerges the body, sends
	/// each tentacle under or keeps it there, and spawns 6 small enemies (9 in Phase3). After 2
	/// more seconds it marks the boss Underwater.
	/// </summary>
	[Server]
	private IEnumerator SpawnPlusSubmerge()
	{
		if(!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Collections.IEnumerator SuperKrakenBossController::SpawnPlusSubmerge()' called when server was not active");
			yield break;
		}
		yield return CoolFunctions.GetWait(PRE_EMERGE_TIME);
		if (!GetDying())
		{
			underWaterTime = PHASE_UNDERWATER_TIME;
			SetSuperKrakenState(SuperKrakenState.Submerge);
			if (!leftTentacle.IsKrakenUnderwaterOrWarning())
			{
				SetTentacleState(false, SuperKrakenTentacleState.Submerge, true);
			}
			else
			{
				SetTentacleState(false, SuperKrakenTentacleState.Underwater_Stay, true);
			}
			if (!rightTentacle.IsKrakenUnderwaterOrWarning())
			{
				SetTentacleState(true, SuperKrakenTentacleState.Submerge, true);
			}
			else
			{
				SetTentacleState(true, SuperKrakenTentacleState.Underwater_Stay, true);
			}
			leftTentacle.SetPhaseSubmerged(true);
			rightTentacle.SetPhaseSubmerged(true);
			for (int i = 0; i < GetSmallKrakenCountToSpawn(); i++)
			{
				Vector3 pos = GameManager.Instance.GetEnemySpawnController().CreateEnemySpawnPosition(smallKrakenContent.SpawnType);
				GameManager.Instance.GetEnemySpawnController().SpawnEnemy(EnemyTokenType.Enemy, smallKrakenContent.TypeName, pos);
			}
			yield return CoolFunctions.GetWait(SUBMERGE_TIME);
			SetSuperKrakenState(SuperKrakenState.Underwater);
		}
	}

	/// <summary>
	/// Applies only underwater in Phase2 or Phase3. The boss emerges when the 25 s timer ends or
	/// when the spawn controller counts one enemy or fewer, and the timer is reset first.
	/// </summary>
	private void UnderwaterLogic()
	{
		if (isServer && krakenState == SuperKrakenState.Underwater && !(bossPhase == BossPhaseState.Phase1))
		{
			underWaterTime -= Time.deltaTime;
			if (underWaterTime <= 0 || GameManager.Instance.GetEnemySpawnController().GetEnemyDictionaryCount() <= 1)
			{
				underWaterTime = PHASE_UNDERWATER_TIME;
				StartCoroutine(Emerge());
			}
		}
	}

	/// <summary>
	/// Shake is applied on every frame of these states, and nothing shakes while time is stopped.
	/// </summary>
	private void ShakeLogic()
	{
		if (!TimeManager.Instance.GetTimeStopped())
		{
			if (krakenState == SuperKrakenState.Idle || krakenState == SuperKrakenState.Submerge)
			{
				GameManager.Instance.GetMainCamera().CameraShake(SHAKE_AMOUNT);
			}
			else if (krakenState == SuperKrakenState.Laser)
			{
				GameManager.Instance.GetMainCamera().CameraShake(LASER_SHAKE_AMOUNT);
			}
		}
	}

	protected override void CallBossIntro()
	{
		GameManager.Instance.BossIntroStart(this, KRAKEN_BOSS_INTRO_TIME, CameraTargetType.Boss, true);
	}

	/// <summary>
	/// The intro waits 1 s, emerges the body and tentacles with full overrides, screeches 1 s
	/// later, and 3 s after that calls BackToIdle to start the attack loop.
	/// </summary>
	[Server]
	private IEnumerator IntroEmerge(float _preEmergeTime)
	{
		if(!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Collections.IEnumerator SuperKrakenBossController::IntroEmerge(System.Single)' called when server was not active");
			yield break;
		}
		yield return CoolFunctions.GetWait(_preEmergeTime);
		SetSuperKrakenState(SuperKrakenState.Emerge);
		leftTentacle.SetPhaseSubmerged(false);
		rightTentacle.SetPhaseSubmerged(false);
		SetTentacleState(true, SuperKrakenTentacleState.Emerge, true, true);
		SetTentacleState(false, SuperKrakenTentacleState.Emerge, true, true);
		yield return CoolFunctions.GetWait(EMERGE_TIME - INTRO_EMERGE_TIME);
		SetSuperKrakenState(SuperKrakenState.Screech);
		SetTentacleState(true, SuperKrakenTentacleState.Screech, true, true);
		SetTentacleState(false, SuperKrakenTentacleState.Screech, true, true);
		yield return CoolFunctions.GetWait(SCREECH_FINISH_TIME);
		StartCoroutine(BackToIdle(transitionTime));
	}

	public void CallIntroScreechSound()
	{
		audioScreechIntro.PlayOneShot();
	}

	/// <summary>
	/// Ignored while dying unless overridden. Entering Underwater destroys the third eye portal.
	/// </summary>
	public void SetSuperKrakenState(SuperKrakenState _state, bool _override = false)
	{
		if (!GetDying() || _override)
		{
			krakenState = _state;
			if (GetUnderwater())
			{
				DestroyThirdEyePortal();
			}
		}
	}

	/// <summary>
	/// A compare-and-set: the state changes only if it still equals _prevState, and the result
	/// reports whether it did, so a late caller cannot undo a change made in between.
	/// </summary>
	public bool ReturnToState(SuperKrakenState _prevState, SuperKrakenState _newState)
	{
		//returns to state is current state is old state, to make sure something else didnt happen in between
		if (_prevState == krakenState)
		{
			SetSuperKrakenState(_newState);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tentacle changes are dropped while dying unless _fullOverride is set; _animationOverride is
	/// passed on to the tentacle.
	/// </summary>
	public void SetTentacleState(bool _rightTentacle, SuperKrakenTentacleState _state, bool _animationOverride = false, bool _fullOverride = false)
	{
		if (!GetDying() || _fullOverride)
		{
			if (_rightTentacle)
			{
				rightTentacle.SetTentacleState(_state, _animationOverride);
			}
			else
			{
				leftTentacle.SetTentacleState(_state, _animationOverride);
			}
		}
	}

	/// <summary>
	/// Unlike SetTentacleState, this method makes no dying check of its own.
	/// </summary>
	public void OversetTentacleState(bool _rightTentacle, SuperKrakenTentacleState _state, bool _override = false)
	{
		if (_rightTentacle)
		{
			rightTentacle.OversetTentacleState(_state, _override);
		}
		else
		{
			leftTentacle.OversetTentacleState(_state, _override);
		}
	}

	private void AniLogic()
	{
		superKrakenAni.SetAniState(krakenState);
	}

	/// <summary>
	/// Returns the anchor point each tentacle was spawned at for that side.
	/// </summary>
	public Transform GetTentacleReturnPoint(bool _isRightTentacle)
	{
		if (_isRightTentacle)
		{
			return rightTentaclePoint;
		}
		return leftTentaclePoint;
	}

	/// <summary>
	/// Only SpawnPlusSubmerge reads this, and it runs in Phase2 or Phase3, so the result is 6 in
	/// Phase2 and 9 in Phase3.
	/// </summary>
	public int GetSmallKrakenCountToSpawn()
	{
		if (bossPhase == BossPhaseState.Phase3)
		{
			return 9;
		}
		return 6;
	}

	public int GetSlamCount()
	{
		if (bossPhase == BossPhaseState.Phase3)
		{
			return 2;
		}
		return 1;
	}

	public override bool GetUnderwater()
	{
		return krakenState == SuperKrakenState.Underwater;
	}

	private bool IsKrakenUnderWaterOrSubmerging()
	{
		return GetUnderwater() || krakenState == SuperKrakenState.Submerge;
	}

	/// <summary>
	/// A missing tentacle reads as Idle, which the shooting and slam checks accept as ready.
	/// </summary>
	public SuperKrakenTentacleState GetTentacleState(bool _isRight)
	{
		if (_isRight && rightTentacle != null)
		{
			return rightTentacle.GetTentacleState();
		}
		else if (!_isRight && leftTentacle != null)
		{
			return leftTentacle.GetTentacleState();
		}
		return SuperKrakenTentacleState.Idle;
	}

	public SuperKrakenState GetSuperKrakenState()
	{
		return krakenState;
	}

	/// <summary>
	/// Dying means the synced state is Death, so each peer reads it from the same SyncVar.
	/// </summary>
	public override bool GetDying()
	{
		return krakenState == SuperKrakenState.Death;
	}

	/// <summary>
	/// Biting is allowed and the bite checker enabled only in Idle. Entering Idle, Submerge or
	/// Death plays the matching sound, and Death also records the achievement and a win statistic.
	/// </summary>
	private void OnKrakenStateChange(SuperKrakenState _oldState, SuperKrakenState _newState)
	{
		if (_newState == SuperKrakenState.Idle)
		{
			canBite = true;
			biteChecker.SetActive(true);
		}
		else
		{
			canBite = false;
			biteChecker.SetActive(false);
		}
		if (_newState == SuperKrakenState.Idle)
		{
			audioFullEmerge.PlayOneShot();
		}
		else if (_newState == SuperKrakenState.Submerge)
		{
			audioFullSubmerge.PlayOneShot();
		}
		else if (_newState == SuperKrakenState.Death)
		{
			audioScreechDeath.PlayOneShot();
			CallKrakenAchievement();
			StatsManager.Instance.GainKrakenSwarmWins(1);
		}
	}

	private void OnBossPhaseStateChange(BossPhaseState _oldPhase, BossPhaseState _newPhase)
	{
		biteChecker.SetPhaseCollider(_newPhase);
	}

	/// <summary>
	/// The HasAchievement check avoids a repeated unlock, since both EnemyDie and the Death hook
	/// call this method.
	/// </summary>
	private void CallKrakenAchievement()
	{
		if (!AchievementManager.Instance.HasAchievement("beat_kraken"))
		{
			AchievementManager.Instance.UnlockAchievement("beat_kraken");
		}
		StatsManager.Instance.SetBeatSuperKraken(true);
	}
}
