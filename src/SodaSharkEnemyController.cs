using UnityEngine;
using Mirror;

public class SodaSharkEnemyController : EnemyController
{
	protected const float SHARK_DASH_SPEED_BOOST = 2;
	protected const float SHARK_DASH_TIME = 1.5f;
	protected const float SHARK_CHARGE_TIME = 0.75f;

	protected const float RAFT_DASH_MIN_DISTANCE = 4; //if you are this close to the turtle, the turle will absorb the damage

	[SerializeField] protected Vector2 stopDistanceRange = new Vector2(6,8); //shark will move to this then begin charge

	[Header("Soda Shark Values")]
	[SyncVar(hook = "OnSodaSharkStateChange")][SerializeField] protected SodaSharkState sharkState;
	[SerializeField] protected SodaSharkAnimatorController sharkAni;
	[SerializeField] private SpriteRenderer dashArrowSprite;
	[SerializeField] private SpriteRenderer foamSR;

	[Header("Soda Shar Audio")]
	[SerializeField] protected FMODAudio audioChomp;
	[SerializeField] protected FMODAudio audioCharge;
	[SerializeField] protected FMODAudio audioDash;

	private Transform dashArrowTrans;

	protected RaftController raftTarget;

	protected float originalSpeed;
	protected float dashSpeed;
	
	private float stopDistance;
	private float dashAngle;

	private float dashTime; //after dashing for x amount, it will die
	private float chargeTime; //once charge begins, charge for a short amount

	protected override void Awake()
	{
		base.Awake();
		dashArrowTrans = dashArrowSprite.transform;
	}

	public override void Activate()
    {
		base.Activate();

		raftTarget = null;

		//set the start
		SetSodaSharkState(SodaSharkState.Idle);

		originalSpeed = speed; //dash speed is not 1:1
		dashSpeed = speed * 0.125f;

		canDamagePlayers = false;

		//generate a stop distance
		stopDistance = Random.Range(stopDistanceRange.x, stopDistanceRange.y);

		ResetDashTime();
		ResetChargeTime();

		dashArrowSprite.color = MainManager.Instance.GetUIColor();

		SetupRepeatingWaterEffect(0.25f);
	}

	protected override void ResetValues(bool _unspawn)
	{
		base.ResetValues(_unspawn);
		raftTarget = null;
		if (_unspawn)
			CmdSetSodaSharkState(SodaSharkState.Idle);
	}

	protected override void Update()
	{
		base.Update();
		SharkAniLogic();
	}

	protected override void MovementLogic()
	{
		if (enemyTarget != null && isServer)
		{
			if (sharkState != SodaSharkState.Dash)
				FaceRightUpdate();

			if(sharkState == SodaSharkState.Dash)
            {
				// Dash ignores normal steering: it moves along the dashAngle fixed during Charge
				// at twice the base speed, plus any knockback.
				rb.velocity = GetFullSpeed(FullSpeedType.NoMod, speed * SHARK_DASH_SPEED_BOOST) * CoolFunctions.DegreeToVector2(dashAngle) + GetKnockbackValue(true);
			}
            else if(sharkState == SodaSharkState.Idle)
            {
				//move toward, but to a distance
				if (CoolFunctions.SmartDistance(trans.position, enemyTarget.position) > Mathf.Pow(stopDistance, 2) || GameManager.Instance.GetGameOver())
					base.MovementLogic();
                else
                {
					// Once inside stopDistance the shark stops and only knockback moves it;
					// StartCharge does nothing unless the state is still Idle, so repeated frames
					// here cause no re-trigger.
					StartCharge();
					rb.velocity = GetKnockbackValue(true);
				}
			}
            else
            {
				//movement stops, unless knocked back
				rb.velocity = GetKnockbackValue(true);
			}
		}
        else
        {
			rb.velocity = GetKnockbackValue(true);
		}
	}

	protected override void SpriteFlipUpdate()
	{
		sr.flipX = !facingRight;
		foamSR.flipX = !facingRight;
	}

	protected void SharkAniLogic()
    {
		if(isServer)
        {
			// Only the server ends a dash, after SHARK_DASH_TIME (1.5 s) of Dash, returning to
			// Idle with both timers cleared so the next cycle starts from zero.
			if (dashTime > SHARK_DASH_TIME && sharkState != SodaSharkState.Idle)
			{
				ResetDashTime();
				ResetChargeTime();
				canDamagePlayers = false;
				SetSodaSharkState(SodaSharkState.Idle);
			}
		}

		// Clients also run this, so canDamagePlayers follows the synced state on every machine and
		// is true only while dashing.
		if(sharkState == SodaSharkState.Dash)
        {
			canDamagePlayers = true;
			dashTime += Time.deltaTime;
		}
        else
        {
			canDamagePlayers = false;
		}

		if(sharkState == SodaSharkState.Charge)
        {
			//charge must have a target to charge towards
			if(enemyTarget != null)
            {
				// The aim keeps tracking the target for the whole charge; the angle left after
				// SHARK_CHARGE_TIME (0.75 s) is the one the dash keeps.
				chargeTime += Time.deltaTime;
				dashAngle = CoolFunctions.GetAngleBetweenTwoPoints(centerTransform.position, enemyTarget.position);
				dashAngle = CoolFunctions.ClampAngle360(dashAngle);

				dashArrowTrans.localEulerAngles = new Vector3(0, 0, dashAngle);
				dashArrowSprite.enabled = true;

				// Clients advance chargeTime too, but only the server may switch to Dash; the hook
				// then brings the dash sound to clients.
				if (chargeTime > SHARK_CHARGE_TIME && isServer)
                {
					SetSodaSharkState(SodaSharkState.Dash);
					CallDashSound();
				}
			}
            else
            {
				dashArrowSprite.enabled = false;
            }
		}
		else
        {
			dashArrowSprite.enabled = false;
		}

		sharkAni.SetAniState(sharkState);
	}

	void OnSodaSharkStateChange(SodaSharkState _oldState, SodaSharkState _newState)
    {
		//move this here so it is only called once per server

		if(_newState == SodaSharkState.Dash)
        {
			// Runs on clients when the synced state arrives; CallDashSound skips playback if the
			// instance is already playing, so a host does not hear it twice.
			CallDashSound();
		}
	}

	protected void StartCharge()
	{
		//called a little bit after the dash attempt
		if (isServer && sharkState == SodaSharkState.Idle)
		{
			SetSodaSharkState(SodaSharkState.Emerge);
		}
	}

	protected override void RaftCollide(RaftController _raft)
	{
		// While Idle, touching a real raft starts the surface-and-charge cycle; only a dash passes
		// on to the base raft attack.
		if(_raft.GetRaftType() != RaftType.Null)
        {
			if (sharkState == SodaSharkState.Idle)
            {
				StartCharge();
			}
            else if(sharkState == SodaSharkState.Dash)
            {
				//do the regular attempt to get to the raft
				base.RaftCollide(_raft);
				audioChomp.PlaySpacialInstance(centerTransform, false);
			}
		}
	}

	public override void HitPlayer()
	{
		base.HitPlayer();
	}

	public override void DamageAttempt()
	{
		if(sharkState == SodaSharkState.Idle)
        {
			// Called from any client, hence the command without authority; the shark only surfaces
			// from Idle.
			CmdSetSodaSharkState(SodaSharkState.Emerge); //gets him up
		}
	}

	#region Network Stuff

	[Command(requiresAuthority = false)]
	protected void CmdSetSodaSharkState(SodaSharkState _sharkState)
    {
		SetSodaSharkState(_sharkState);
	}

	protected void SetSodaSharkState(SodaSharkState _sharkState)
    {
		sharkState = _sharkState;
    }

	#endregion

	private void ResetDashTime()
    {
		dashTime = 0;
    }

	private void ResetChargeTime()
    {
		chargeTime = 0;
    }

	//animation events
	public virtual void CallAniDestroyRaft()
    {
		//sodashark has to hit the raft but not the player since the raft will take the damage
		canDamagePlayers = true;

		if(isServer)
        {
			// SmartDistance is compared to squared distance in MovementLogic, so
			// RAFT_DASH_MIN_DISTANCE may act as a squared value here; check before changing it.
			if(raftTarget != null && CoolFunctions.SmartDistance(centerTransform.position, raftTarget.GetTransform().position) < RAFT_DASH_MIN_DISTANCE) //if they are a raft away, the raft will absorb the punishment
            {
				raftTarget.DestroyRaft(this, enemyContentObject.FullDestroyMetalRaft);
				raftsDestroyed += 1;

				//this sound will not be played twice
				CallChompSound();
			}
		}
	}

	public void CallAniEmergeToCharge()
    {
		// Accepts Idle as well as Emerge so an animation event arriving before the Emerge state
		// syncs still advances to Charge.
		if(sharkState == SodaSharkState.Idle || sharkState == SodaSharkState.Emerge)
        {
			CmdSetSodaSharkState(SodaSharkState.Charge); //now move him to halt

			//only one charge sound should play
			CallChargeSound();
		}
	}

	public void CallChompSound()
    {
		audioChomp.PlaySpacialInstance(centerTransform, false);
	}

	public void CallChargeSound()
    {
		if(!audioCharge.IsInstancePlaying())
			audioCharge.PlaySpacialInstance(centerTransform, false);
	}

	public void CallDashSound()
    {
		if (!audioDash.IsInstancePlaying())
			audioDash.PlaySpacialInstance(centerTransform, false);
	}
}
