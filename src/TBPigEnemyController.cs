/*
 * Runs a pig enemy that walks toward its target until it is inside a random stop distance. It then
 * charges, aiming an arrow at the target, and after the charge dashes along the last aimed angle
 * before going back to Idle. The server sets pigState, a synced value whose hook plays the charge
 * and dash effects on clients. PigAniLogic runs on every instance and drives the timers, arrow,
 * damage flag and animation from that state. Touching a raft or taking a damage attempt while Idle
 * starts a charge; hitting a raft while dashing destroys it.
 */
using UnityEngine;
using Mirror;

public class TBPigEnemyController : EnemyController
{
	/// <summary>
	/// Multiplier on speed for the dash velocity in MovementLogic.
	/// </summary>
	protected const float PIG_DASH_SPEED_BOOST = 2;
	protected const float PIG_DASH_TIME = 1.5f;
	protected const float PIG_CHARGE_TIME = 0.75f;
	/// <summary>
	/// Compared directly with SmartDistance, whose result this class elsewhere compares with a
	/// squared stop distance.
	/// </summary>
	protected const float RAFT_DASH_MIN_DISTANCE = 4;

	[Header("Pig References")]
	[SerializeField] protected TBPigAnimatorController pigAni;
	[SerializeField] private SpriteRenderer dashArrowSprite;
	[SerializeField] private SpriteRenderer foamSR;
	[SerializeField] private ParticleMaterialEditController smokeParticle;

	[Header("Pig Values")]
	[SyncVar(hook = nameof(OnPigStateChange))][SerializeField] protected TBPigState pigState;
	/// <summary>
	/// Minimum and maximum for the random stop distance chosen on activation.
	/// </summary>
	[SerializeField] protected Vector2 stopDistanceRange = new Vector2(6, 8);

	[Header("Pig Audio")]
	[SerializeField] protected FMODAudio audioRaftDestroy;
	[SerializeField] protected FMODAudio audioCharge;
	[SerializeField] protected FMODAudio audioDash;

	private Transform dashArrowTrans;
	protected RaftController raftTarget;
	protected float originalSpeed;
	protected float dashSpeed;
	private float stopDistance;
	private float dashAngle;
	private float dashTime;
	private float chargeTime;

	protected override void Awake()
	{
		base.Awake();

		dashArrowTrans = dashArrowSprite.transform;
	}

	public override void Activate()
	{
		base.Activate();

		raftTarget = null;
		SetPigState(TBPigState.Idle);

		originalSpeed = speed;
		// Dash speed is an eighth of the speed rather than PIG_DASH_SPEED_BOOST; the dash velocity
		// below uses the boost constant instead.
		dashSpeed = speed * 0.125f;

		canDamagePlayers = false;

		// For example, a roll of 7 with the default range makes an Idle pig stop once it is within
		// 7 units.
		stopDistance = Random.Range(stopDistanceRange.x, stopDistanceRange.y);
		// Both timers are zeroed so a reused pig does not start mid-charge or mid-dash.
		ResetDashTime();
		ResetChargeTime();

		dashArrowSprite.color = MainManager.Instance.GetUIColor();

		SetupRepeatingWaterEffect(0.25f);
	}

	protected override void ResetValues(bool _unspawn)
	{
		base.ResetValues(_unspawn);

		raftTarget = null;
		smokeParticle.StopParticle(ParticleSystemStopBehavior.StopEmittingAndClear);

		if (_unspawn)
		{
			// A command that needs no authority, so this reset reaches the server even when called
			// off the server.
			CmdSetPigState(TBPigState.Idle);
		}
	}

	protected override void Update()
	{
		base.Update();

		PigAniLogic();
	}

	protected override void MovementLogic()
	{
		// Off the server, or with no target, only knockback moves the body.
		if (enemyTarget != null && isServer)
		{
			if (pigState != TBPigState.Dash)
			{
				// Facing is frozen during a dash so the sprite keeps its direction.
				FaceRightUpdate();
			}
			if (pigState == TBPigState.Dash)
			{
				// Dash velocity follows the locked dashAngle plus knockback. The return skips the
				// knockback-only line below.
				rb.velocity = GetFullSpeed(FullSpeedType.NoMod, speed * PIG_DASH_SPEED_BOOST) * CoolFunctions.DegreeToVector2(dashAngle) + GetKnockbackValue();
				return;
			}
			else if (pigState == TBPigState.Idle)
			{
				// Keeps walking while SmartDistance exceeds stopDistance squared (7 gives 49), or
				// at any distance once the game is over.
				if (CoolFunctions.SmartDistance(trans.position, enemyTarget.position) > Mathf.Pow(stopDistance, 2) || GameManager.Instance.GetGameOver())
				{
					base.MovementLogic();
					return;
				}
				StartCharge();
			}
			// Reached when Idle just started a charge, or during Charge, so the pig stands still
			// apart from knockback.
			rb.velocity = GetKnockbackValue();
		}
		else
		{
			rb.velocity =  GetKnockbackValue();
		}
	}

	protected override void SpriteFlipUpdate()
	{
		sr.flipX = !facingRight;
		foamSR.flipX = !facingRight;
	}

	protected void PigAniLogic()
	{
		if (isServer)
		{
			// dashTime only grows during Dash, so this fires once a dash passes 1.5 s. Both timers
			// are reset so the next cycle starts fresh.
			if (dashTime > PIG_DASH_TIME && pigState != TBPigState.Idle)
			{
				ResetDashTime();
				ResetChargeTime();
				canDamagePlayers = false;

				SetPigState(TBPigState.Idle);
			}
		}
		if (pigState == TBPigState.Dash)
		{
			canDamagePlayers = true;
			dashTime += Time.deltaTime;
		}
		else
		{
			canDamagePlayers = false;
		}

		if (pigState == TBPigState.Charge && enemyTarget != null)
		{
			chargeTime += Time.deltaTime;
			// The aim is refreshed every charge frame, so the dash keeps whatever angle was set on
			// the frame the state flips.
			dashAngle = CoolFunctions.GetAngleBetweenTwoPoints(centerTransform.position, enemyTarget.position);
			dashAngle = CoolFunctions.ClampAngle360(dashAngle);
			dashArrowTrans.localEulerAngles = new Vector3(0f, 0f, dashAngle);
			dashArrowSprite.enabled = true;

			// After 0.75 s of charging, the server switches to Dash.
			if (chargeTime > PIG_CHARGE_TIME)
			{
				if (isServer)
				{
					SetPigState(TBPigState.Dash);
					CallDashSound();
				}
			}
		}
		else
		{
			dashArrowSprite.enabled = false;
		}

		pigAni.SetAniState(pigState);
	}

	private void OnPigStateChange(TBPigState _oldState, TBPigState _newState)
	{
		// Only Dash and Charge have effects: the smoke plays while charging and stops emitting
		// when the dash begins.
		if (_newState == TBPigState.Dash)
		{
			CallDashSound();
			smokeParticle.StopParticle(ParticleSystemStopBehavior.StopEmitting);
		}
		else if (_newState == TBPigState.Charge)
		{
			CallChargeSound();
			smokeParticle.PlayParticle();
		}
	}

	protected void StartCharge()
	{
		if (isServer && pigState == TBPigState.Idle)
		{
			SetPigState(TBPigState.Charge);
		}
	}

	protected override void RaftCollide(RaftController _raft)
	{
		// Rafts of type Null are ignored, and so are collisions while charging.
		if (_raft.GetRaftType() != RaftType.Null)
		{
			if (pigState == TBPigState.Idle)
			{
				StartCharge();
			}
			else if (pigState == TBPigState.Dash)
			{
				base.RaftCollide(_raft);
				CallRaftDestroySound();
			}
		}
	}

	public override void HitPlayer()
	{
		base.HitPlayer();
	}

	public override void DamageAttempt()
	{
		if (pigState == TBPigState.Idle)
		{
			StartCharge();
		}
	}

	[Command(requiresAuthority = false)]
	protected void CmdSetPigState(TBPigState _pigState)
	{
		SetPigState(_pigState);
	}

	protected void SetPigState(TBPigState _pigState)
	{
		pigState = _pigState;
	}

	private void ResetDashTime()
	{
		dashTime = 0;
	}

	private void ResetChargeTime()
	{
		chargeTime = 0;
	}

	public virtual void CallAniDestroyRaft()
	{
		canDamagePlayers = true;
		if (isServer)
		{
			// Acts only when a raft target is set and near enough; the destroy call also counts
			// toward raftsDestroyed.
			if (raftTarget != null && CoolFunctions.SmartDistance(centerTransform.position, raftTarget.GetTransform().position) < RAFT_DASH_MIN_DISTANCE)
			{
				raftTarget.DestroyRaft(this, enemyContentObject.FullDestroyMetalRaft);
				raftsDestroyed++;
				CallRaftDestroySound();
			}
		}
	}

	public void CallRaftDestroySound()
	{
		audioRaftDestroy.PlaySpacialInstance(centerTransform);
	}

	public void CallChargeSound()
	{
		// Skipped while an instance is still playing, so the calls from here and from the hook do
		// not stack.
		if (!audioCharge.IsInstancePlaying())
		{
			audioCharge.PlaySpacialInstance(centerTransform);
		}
	}

	public void CallDashSound()
	{
		if (!audioDash.IsInstancePlaying())
		{
			audioDash.PlaySpacialInstance(centerTransform);
		}
	}
}
