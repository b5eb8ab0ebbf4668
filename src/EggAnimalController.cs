/*
 * A networked helper ally that starts as an egg, hatches after resting on land, and then wanders
 * and shoots. RpcSetEggAnimalContent loads content and sets the setup flag, and nothing runs per
 * frame until that flag is set. On the server, GroundLogic starts HatchTimer once the egg is on
 * land, which moves the state from Egg to Hatching to Idle or Swim and starts the
 * ChooseMovementAction loop. The synced state field then decides animation, weapon visibility,
 * water speed and whether MovementLogic moves the body.
 */
using System.Collections;
using Mirror;
using Torrolin.Works;
using UnityEngine;

public class EggAnimalController : HelperAllyController
{
	/// <summary>
	/// Seconds HatchTimer waits between entering Hatching and firing the hatch effect.
	/// </summary>
	private const float EGG_HATCH_ANI_TIME = 0.5f;

	/// <summary>
	/// Target cooldown passed to FindClosestEnemy through GetTargetCooldownMax.
	/// </summary>
	private const float EGG_TARGET_COOLDOWN_MAX = 0.25f;

	[Header("Egg Animal Values")]
	[SyncVar]
	[SerializeField]
	private EggAnimalState state;

	[SerializeField]
	private EggAnimalContentObject eggAnimalContent;

	[SerializeField]
	private EggAnimatorController eggAnimator;

	[Header("Images")]
	[SerializeField]
	private Sprite sprOffscreenEgg;

	[SerializeField]
	private Sprite sprOffscreenPaw;

	[Header("Audio")]
	[SerializeField]
	private FMODAudio audioEggHatch;

	[SerializeField]
	private FMODAudio audioEggDie;

	[Header("Debug")]
	[SerializeField]
	private Transform moveArrow;

	[SerializeField]
	private Transform movePosToSprite;

	/// <summary>
	/// Stops GroundLogic from starting a second HatchTimer while grounded; ResetValues clears it
	/// for a reused instance.
	/// </summary>
	private bool hatchTimerStarted;

	/// <summary>
	/// Set by LandFromAir; once true, OnTriggerStay2D no longer bumps the egg toward a raft.
	/// </summary>
	private bool landSuccess;

	protected override void Awake()
	{
		base.Awake();
		characterName = "Egg Animal";
	}

	protected override void Update()
	{
		// Update does nothing until SetupEggAnimal sets setup at the end of the content RPC.
		if (setup)
		{
			base.Update();
			ShootLogic();
			CheckWeaponState();
		}
	}

	protected override void AniStateLogic()
	{
		// Egg, Hatching and Dead keep their state, and in Air an active animal keeps its last
		// state too.
		if (GetEggStateActive())
		{
			if (CheckIfStunned())
			{
				SetEggAnimalState(EggAnimalState.Stunned);
			}
			else if (groundState == GroundState.Water)
			{
				SetEggAnimalState(EggAnimalState.Swim);
			}
			else if (groundState == GroundState.Land)
			{
				if (moving)
				{
					SetEggAnimalState(EggAnimalState.Run);
				}
				else
				{
					SetEggAnimalState(EggAnimalState.Idle);
				}
			}
		}
		if (eggAnimalContent != null)
		{
			eggAnimator.SetAniState(state, groundState);
		}
		FaceRightUpdate(shootAiming);
	}

	protected override void CheckWeaponState()
	{
		base.CheckWeaponState();
		// The weapon shows only in Idle or Run, so it is hidden for eggs, swimming, stunned and
		// dead animals.
		weaponSprite.enabled = state == EggAnimalState.Idle || state == EggAnimalState.Run;
	}

	public override float CalculateBaseDamageDealt()
	{
		return base.CalculateBaseDamageDealt() * 0.5f;
	}

	protected override void GroundLogic()
	{
		if (groundState == GroundState.Air)
		{
			return;
		}
		// The Air check above leaves the ground state alone while an air drop is in flight.
		if (raftChecker.GetOnGround())
		{
			SetGroundState(GroundState.Land);
			// Server only, once per life, and only after the entity has existed over 2 seconds.
			if (base.isServer && !hatchTimerStarted && existTime > 2f)
			{
				hatchTimerStarted = true;
				StartCoroutine(HatchTimer());
			}
		}
		else
		{
			SetGroundState(GroundState.Water);
		}
	}

	protected override void MoveWithWind(float _speed)
	{
		if (groundState == GroundState.Water)
		{
			// Content speeds are scaled by 0.1, so an EggWaterSpeed of 20 drifts at 2 while
			// unhatched.
			if (state == EggAnimalState.Egg || state == EggAnimalState.Hatching)
			{
				base.MoveWithWind(eggAnimalContent.EggWaterSpeed * 0.1f);
			}
			else
			{
				base.MoveWithWind(eggAnimalContent.SwimSpeed * 0.1f);
			}
		}
		else if (!moving)
		{
			// On land, an idle animal has its velocity zeroed so wind cannot slide it.
			rb.velocity = Vector2.zero;
		}
	}

	[ClientRpc]
	public void RpcSetEggAnimalContent(int _animalIndex, int _playerNumber, GroundState _groundState, int _weaponIndex)
	{
		// Resetting first returns a reused instance to the Egg state with its hatch flags cleared.
		ResetValues();
		SetPlayerIndex(_playerNumber);
		SetGroundState(_groundState);
		eggAnimalContent = Singleton<ContentManager>.Instance.GetEggAnimal(_animalIndex);
		SetupEggAnimal(_weaponIndex);
	}

	[ClientRpc]
	public void RpcSetEggAnimalContent(EggAnimalType _eggAnimalType, int _playerNumber, GroundState _groundState, int _weaponIndex)
	{
		ResetValues();
		SetPlayerIndex(_playerNumber);
		SetGroundState(_groundState);
		eggAnimalContent = Singleton<ContentManager>.Instance.GetEggAnimal(_eggAnimalType);
		SetupEggAnimal(_weaponIndex);
	}

	private void SetupEggAnimal(int _weaponIndex)
	{
		EntitySetup();
		eggAnimator.SetEggContent(eggAnimalContent);
		// Health is truncated to an int for the maximum.
		healthMax = (int)eggAnimalContent.Health;
		health = healthMax;
		// An index past the end picks the last option, so with 3 options an index of 5 uses option
		// 2.
		HelperWeaponSetup(eggAnimalContent.WeaponOptions[Mathf.Min(eggAnimalContent.WeaponOptions.Length - 1, _weaponIndex)]);
		enemySearcher.SetRadius(eggAnimalContent.ShootEnemyRadius);
		offscreenIndicator.Activate(OffscreenIndicatorType.Egg);
		offscreenIndicator.SetIconImage(sprOffscreenEgg);
		setup = true;
	}

	protected override void ResetValues()
	{
		base.ResetValues();
		hatchTimerStarted = false;
		landSuccess = false;
		SetEggAnimalState(EggAnimalState.Egg);
	}

	[Server]
	private IEnumerator HatchTimer()
	{
		yield return CoolFunctions.GetWait(eggAnimalContent.EggHatchTime);
		if (base.isServer)
		{
			SetEggAnimalState(EggAnimalState.Hatching);
		}
		yield return CoolFunctions.GetWait(EGG_HATCH_ANI_TIME);
		// Sent to all clients, so every client plays the hatch sound and swaps the offscreen icon
		// to the paw.
		RpcHatchEffect();
		if (base.isServer)
		{
			// Health is refilled to full when the egg hatches.
			health = eggAnimalContent.Health;
			StartCoroutine(ChooseMovementAction());
			if (groundState == GroundState.Land)
			{
				SetEggAnimalState(EggAnimalState.Idle);
			}
			else
			{
				SetEggAnimalState(EggAnimalState.Swim);
			}
		}
	}

	[ClientRpc]
	private void RpcHatchEffect()
	{
		GameStatsManager.Instance.AddEggsRescued(1);
		audioEggHatch.PlayOneShot();
		offscreenIndicator.SetIconImage(sprOffscreenPaw);
	}

	protected override void HelperWeaponSetup(WeaponContentObject _weapon)
	{
		base.HelperWeaponSetup(_weapon);
		// Fires 1.5 times slower than the weapon's base, so a 0.4 cooldown becomes 0.6.
		shootCooldownMax = currentWeaponContentObject.ShootCooldown * 1.5f;
	}

	[Server]
	protected override void MovementLogic()
	{
		if (!Singleton<TimeManager>.Instance.GetPaused() && GetEggStateActive() && livingState == LivingState.Normal && groundState == GroundState.Land && !CheckIfStunned())
		{
			if (moving)
			{
				// GroundSpeed is divided by 100 and eased in with MOVE_ACCEL, and eased back down
				// with MOVE_DECEL.
				currentSpeed = Mathf.Lerp(currentSpeed, eggAnimalContent.GroundSpeed / 100f, MOVE_ACCEL);
			}
			else
			{
				currentSpeed = Mathf.Lerp(currentSpeed, 0f, MOVE_DECEL);
			}
			moveDirection = CoolFunctions.ClampAngle360(moveDirection);
			float step = currentSpeed * GetStatusSlowSpeed();
			// A probe point 0.5 units ahead is tested for raft land before moving by the actual
			// step.
			float x = trans.position.x + CoolFunctions.LengthDirX(0.5f, moveDirection);
			float y = trans.position.y + CoolFunctions.LengthDirY(0.5f, moveDirection);
			float x2 = trans.position.x + CoolFunctions.LengthDirX(step, moveDirection);
			float y2 = trans.position.y + CoolFunctions.LengthDirY(step, moveDirection);
			movePosCheck = new Vector2(x, y);
			movePosGo = new Vector2(x2, y2);
			movePosToSprite.position = movePosCheck;
			if (RaftCheckerController.CheckForRaftLand(groundLayer, movePosCheck))
			{
				rb.MovePosition(movePosGo);
			}
			else
			{
				// If the probe misses the raft, the animal turns instead of moving: turnRange is
				// 50 to 99, and the turn is a random offset within plus or minus that.
				int turnRange = Random.Range(50, 100);
				moveDirection = moveDirection + Random.Range(-turnRange, turnRange);
			}
		}
		// The debug arrow follows moveDirection even when no movement happened.
		moveArrow.localEulerAngles = new Vector3(0f, 0f, moveDirection);
	}

	[Server]
	private IEnumerator ChooseMovementAction()
	{
		// Ends only when the state becomes Dead.
		while (state != EggAnimalState.Dead)
		{
			yield return CoolFunctions.GetWait(Random.Range(eggAnimalContent.MovementActionTime.x, eggAnimalContent.MovementActionTime.y));
			FindClosestPlayer();
			// There is a one in three chance to walk on each pick, and the animal never walks in a
			// safe biome.
			if (Random.Range(0, 3) == 0 && !GameManager.Instance.IsSafeBiome())
			{
				moving = true;
			}
			else
			{
				moving = false;
			}
		}
	}

	protected override void FindClosestEnemy(float _shootRadius, float _targetCooldownMax)
	{
		// The caller's radius and cooldown are ignored in favor of the content radius and the egg
		// cooldown.
		base.FindClosestEnemy(eggAnimalContent.ShootEnemyRadius, GetTargetCooldownMax());
	}

	[Command(requiresAuthority = false)]
	protected override void CmdDie()
	{
		SetEggAnimalState(EggAnimalState.Dead);
		livingState = LivingState.Dead;
		audioEggDie.PlayOneShot();
		StartCoroutine(DieDestroySelf());
	}

	[ClientRpc]
	protected override void RpcPoolDestroySelf()
	{
		// This RPC runs on every client, so only the server decrements the egg count, once.
		if (base.isServer)
		{
			PoolManager.Instance.AddEggAnimalCount(-1);
		}
		base.RpcPoolDestroySelf();
	}

	public override bool GetIsShooting()
	{
		if (shooting)
		{
			return !overheated;
		}
		return false;
	}

	public bool GetEggStateActive()
	{
		// Active means past hatching and alive.
		if (state != 0 && state != EggAnimalState.Dead)
		{
			return state != EggAnimalState.Hatching;
		}
		return false;
	}

	public EggAnimalState GetEggAnimalState()
	{
		return state;
	}

	protected override bool GetStateIsRunOrIdle()
	{
		if (state != EggAnimalState.Idle)
		{
			return state == EggAnimalState.Run;
		}
		return true;
	}

	protected override float GetShootEnemyRadius()
	{
		return eggAnimalContent.ShootEnemyRadius;
	}

	protected override float GetTargetCooldownMax()
	{
		return EGG_TARGET_COOLDOWN_MAX;
	}

	public override Vector3 GetItemOffset()
	{
		return eggAnimalContent.GetOffset(state, eggAnimator.GetCurrentFrame());
	}

	protected override Vector3 GetExtraWeaponParentOffset()
	{
		return eggAnimalContent.GetExtraWeaponOffset();
	}

	public override void SetGroundState(GroundState _groundState)
	{
		// The emerge or submerge sound plays only when the ground state actually changes.
		if (_groundState != groundState)
		{
			if (_groundState == GroundState.Land)
			{
				eggAnimator.PlayAudioEmerge();
			}
			else if (_groundState == GroundState.Water)
			{
				eggAnimator.PlayAudioSubmerge();
			}
		}
		base.SetGroundState(_groundState);
	}

	private void SetEggAnimalState(EggAnimalState _state)
	{
		state = _state;
	}

	protected override void OnHealthChange(float _oldHealth, float _newHealth)
	{
		// Damage plays the hurt sound and squishes the sprite, while healing past the maximum is
		// clamped back.
		if (_newHealth < _oldHealth)
		{
			eggAnimalContent.AudioHurt.PlaySpacialInstance(centerTransform, false);
			currentScaleSize = squishSize;
		}
		else if (health > healthMax)
		{
			health = healthMax;
		}
	}

	protected override void OnTriggerStay2D(Collider2D _other)
	{
		base.OnTriggerStay2D(_other);
		// On the server, an unhatched egg touching a raft that has a type is air-dropped to the
		// closest raft until a landing succeeds.
		if (base.isServer && state == EggAnimalState.Egg && groundState != GroundState.Air && !landSuccess && _other.CompareTag("Raft") && (bool)_other.GetComponent<RaftController>() && _other.GetComponent<RaftController>().GetRaftType() != RaftType.Null)
		{
			RpcAirDrop(SpawnDropStyle.ClosestRaft, trans.position, SpawnDropObjectStyle.EggBump);
		}
	}

	protected override void LandFromAir()
	{
		base.LandFromAir();
		landSuccess = true;
	}
}
