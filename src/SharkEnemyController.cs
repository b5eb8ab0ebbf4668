/*
 * Base shark logic. On the server a raft contact stores the raft and switches the synced state to
 * Chomp, and each frame SharkAniLogic slows and locks facing during Chomp and restores them
 * otherwise. Animation events drive the rest: CallAniDestroyRaft turns on player damage and
 * destroys the stored raft within 4 units. CallAniChompOver then either kills the shark once
 * DestroyRaftLimit is reached or returns it to Idle. WarningFlashColor and CallChompSound are
 * empty hooks for subclasses.
 */
using Mirror;
using UnityEngine;

public class SharkEnemyController : EnemyController
{
	protected const float RAFT_CHOMP_MIN_DISTANCE = 4f;

	[Header("Shark Values")]
	[SyncVar]
	[SerializeField] protected SharkState sharkState;
	[SerializeField] protected SharkAnimatorController sharkAni;
	[SerializeField] protected FMODAudio audioChomp;

	protected RaftController raftTarget;

	protected float originalSpeed;
	protected float chompSpeed;

	#region Setup

	protected override void Awake()
	{
		base.Awake();
	}

	public override void Activate()
	{
		base.Activate();

		raftTarget = null;

		CmdSetSharkState(SharkState.Idle);
		// Captured after base.Activate so each chomp can restore it; chomping runs at 12.5%, so a
		// speed of 8 gives 1.
		originalSpeed = speed;
		chompSpeed = speed * 0.125f;

		canDamagePlayers = false;

		SetupRepeatingWaterEffect(0.25f);
	}

	protected override void ResetValues(bool _unspawn)
	{
		base.ResetValues(_unspawn);

		raftTarget = null;
		if (_unspawn) {
			CmdSetSharkState(SharkState.Idle);
		}
	}

	#endregion

	protected override void Update()
	{
		base.Update();
		SharkAniLogic();
	}

	protected override void RaftCollide(RaftController _raft)
	{
		if (isServer) {
			if (enemyContentObject.DestroyRafts) {
				// Once the limit is reached, raft contacts no longer start a chomp.
				if (raftsDestroyed < enemyContentObject.DestroyRaftLimit) {
					raftTarget = _raft;
					CmdSetSharkState(SharkState.Chomp);
				}
			}
		}
	}

	public override void DamageAttempt()
	{
		CmdSetSharkState(SharkState.Chomp);
	}

	[Command(requiresAuthority = false)]
	protected void CmdSetSharkState(SharkState _sharkState)
	{
		sharkState = _sharkState;
	}

	protected virtual void SharkAniLogic()
	{
		if (sharkState == SharkState.Chomp) {
			speed = chompSpeed;
			lockFaceRight = true;
		}
		else {
			speed = originalSpeed;
			lockFaceRight = false;
			// CallAniDestroyRaft turns damage on, so the damage window lasts from that event until
			// the state leaves Chomp.
			canDamagePlayers = false;
		}

		sharkAni.SetAniState(sharkState);
	}

	public virtual void CallAniDestroyRaft()
	{
		canDamagePlayers = true;

		if (isServer) {
			if (raftTarget != null) {
				if (CoolFunctions.SmartDistance(centerTransform.position, raftTarget.GetTransform().position) < RAFT_CHOMP_MIN_DISTANCE) {
					raftTarget.DestroyRaft(this, enemyContentObject.FullDestroyMetalRaft);
					raftsDestroyed++;

					audioChomp.PlaySpacialInstance(centerTransform, false);
				}
			}
		}
	}

	public void CallAniChompOver()
	{
		if (isServer) {
			// With a limit of 3, the chomp that destroys the third raft ends with the shark dying
			// instead of going Idle.
			if (raftsDestroyed >= enemyContentObject.DestroyRaftLimit) {
				EnemyDie(false, -1);
			}
			else {
				CmdSetSharkState(SharkState.Idle);
			}
		}
	}

	public virtual void WarningFlashColor(WarningColorFillType _warningColorFillType)
	{
	}

	public virtual void CallChompSound()
	{
	}
}
