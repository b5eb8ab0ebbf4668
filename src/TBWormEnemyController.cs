/*
 * Switches a worm enemy between running and swimming each frame depending on whether it is over
 * raft land. In water it lowers speed to 70% of the value saved at activation.
 */
using UnityEngine;

public class TBWormEnemyController : EnemyController
{
	private const float SWIM_SPEED_REDUCTION = 0.7f;

	[Header("Worm")]
	[SerializeField] protected TBWormState wormState = TBWormState.Run;
	[SerializeField] protected TBWormAnimatorController wormAni;
	protected float originalSpeed;

	public override void Activate()
	{
		base.Activate();

		originalSpeed = speed;
	}

	protected override void Update()
	{
		base.Update();

		// This check runs every frame without a setup guard.
		if (RaftCheckerController.CheckForRaftLand(groundLayer, trans.position))
		{
			SetWormState(TBWormState.Run);
			speed = originalSpeed;
		}
		else
		{
			SetWormState(TBWormState.Swim);
			// For example, a saved speed of 4 becomes 2.8 in water.
			speed = originalSpeed * SWIM_SPEED_REDUCTION;
		}
	}

	public void SetWormState(TBWormState _wormState)
	{
		wormState = _wormState;
		wormAni.SetAniState(wormState);
	}
}
