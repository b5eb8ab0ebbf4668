/*
 * Makes a shark that hunts the nearest raft and chomps slowly, at 5% of its speed. FindTargetRaft
 * clears its target when the raft grid is empty and otherwise retargets to the closest raft. While
 * Idle with no rafts left, MovementLogic sends it along randomGameOverDirection at half speed;
 * outside Idle only knockback moves it.
 */
using UnityEngine;

public class BoneSharkEnemyController : SharkEnemyController
{
	[Header("Bone Shark References")]
	[SerializeField] private RaftController targetRaft;

	#region Setup

	public override void Activate()
	{
		base.Activate();
		chompSpeed = speed * 0.05f;
	}

	#endregion

	protected override void FindTargetRaft()
	{
		if (RaftManager.Instance.GetEmptyRaftGrid()) {
			SetEnemyTarget(null);
			targetRaft = null;
		}
		else {
			// && binds before ||, so this retargets when the shark has no target and is Idle, or
			// when the current raft has been destroyed.
			if (enemyTarget == null && sharkState == SharkState.Idle || targetRaft.GetRaftType() == RaftType.Null) {
				SetEnemyTarget(RaftManager.Instance.GetClosestRaftTransform(trans.position));
				if (enemyTarget != null) {
					targetRaft = enemyTarget.GetComponent<RaftController>();
				}
			}
		}
	}

	protected override void MovementLogic()
	{
		if (sharkState == SharkState.Idle) {
			if (enemyTarget == null && RaftManager.Instance.GetEmptyRaftGrid()) {
				float speedCalcFinal = GetFullSpeed(FullSpeedType.NoMod, speed * 0.5f);
				rb.velocity = randomGameOverDirection * speedCalcFinal + GetKnockbackValue(true);
			}
			else {
				base.MovementLogic();
			}
		}
		else {
			rb.velocity = GetKnockbackValue(true);
		}
	}
}
