/*
 * Moves a snail enemy sideways in one fixed direction while it drifts up or down toward its
 * target. The side of x = 0 it spawns on chooses the direction. WaterLogic checks each frame for
 * raft land and slows the snail in water. MovementLogic runs on the server and builds the velocity
 * from speed, vSpeed and knockback.
 */
using UnityEngine;

public class TBSnailEnemyController : EnemyController
{
	private const float SWIM_SPEED_REDUCTION = 0.75f;

	[Header("Worm")]
	[SerializeField] protected TBSnailState snailState = TBSnailState.Run;
	[SerializeField] protected TBSnailAnimatorController snailAni;
	protected float vSpeed;
	protected float originalSpeed;
	protected bool inWater = false;

	public override void Activate()
	{
		base.Activate();

		// SnailSetup runs 0.05 s after activation and reads the position at that moment.
		Invoke(nameof(SnailSetup), 0.05f);

		originalSpeed = speed;
		if (isServer)
		{
			// Vertical speed is rolled only on the server, which is also where it is used.
			vSpeed = Random.Range(0.4f, 2f);
		}
	}

	private void SnailSetup()
	{
		// A snail right of x = 0 moves left and one on the left moves right, so it heads toward
		// the centre.
		if (trans.position.x > 0f)
		{
			facingRight = false;
		}
		else
		{
			facingRight = true;
		}
	}

	protected override void Update()
	{
		base.Update();
		WaterLogic();
	}

	protected void WaterLogic()
	{
		if (setup)
		{
			if (RaftCheckerController.CheckForRaftLand(groundLayer, trans.position))
			{
				SetSnailState(TBSnailState.Run);
				speed = originalSpeed;
				inWater = false;
			}
			else
			{
				SetSnailState(TBSnailState.Swim);
				speed = originalSpeed * SWIM_SPEED_REDUCTION;
				inWater = true;
			}
		}
	}

	protected override void MovementLogic()
	{
		if (enemyTarget != null && !CheckIfStunned() && isServer)
		{
			float _hSpeedX = GetFullSpeed(FullSpeedType.NoMod, speed);
			float _hSpeedY = 0;

			float _divideFloat = 1;
			// In water the vertical speed is also scaled by 0.75: a vSpeed of 2 becomes 1.5.
			// Horizontal speed is already reduced through speed.
			if (inWater) _divideFloat = SWIM_SPEED_REDUCTION;

			if (!facingRight) _hSpeedX = -_hSpeedX;
			// The sign follows whether the target is below or above; the size stays vSpeed.
			if(enemyTarget.position.y < trans.position.y)
			{
				_hSpeedY = -vSpeed;
			}
			else
			{
				_hSpeedY = vSpeed;
			}
			rb.velocity = new Vector2(_hSpeedX, _hSpeedY * _divideFloat) + GetKnockbackValue();
		}
	}

	public void SetSnailState(TBSnailState _snailState)
	{
		snailState = _snailState;
		snailAni.SetAniState(snailState);
	}
}
