/*
 * Drives a shark through a synced SharkState. Touching a raft, or a damage attempt while Idle,
 * moves it to Emerge, and an animation event moves it on to Chomp. Each frame SharkAniLogic lets
 * it damage players only in Chomp and passes the state to the animator. chompLimitTimer counts
 * time spent in Chomp, and on the server, once it passes chompLimitMax, the shark drops back to
 * Idle. Raft contacts, player hits and damage attempts reset the timer, so steady contact keeps it
 * chomping.
 */
using Mirror;
using UnityEngine;

public class BigSharkEnemyController : EnemyController
{
	[Header("Big Shark Values")]
	[SyncVar]
	[SerializeField] protected SharkState sharkState;
	[SerializeField] private BigSharkAnimatorController bigSharkAni;
	[SerializeField] protected FMODAudio audioChomp;

	// chomp limitations - make this funtion like a faux wait for chomp over
	[SerializeField] private float chompLimitTimer;
	/// <summary>
	/// Seconds of chomping without a reset before the server returns the shark to Idle.
	/// </summary>
	private float chompLimitMax = 1.0f;

	#region Setup

	public override void Activate()
	{
		base.Activate();
		CmdSetSharkState(SharkState.Idle);
		SetupRepeatingWaterEffect(0.25f);
		ResetChompLimitTimer();

		canDamagePlayers = false;
	}

	protected override void ResetValues(bool _unspawn)
	{
		base.ResetValues(_unspawn);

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

	protected override void CheckForRaftCollide(Collider2D _other)
	{
		if (_other.CompareTag("Raft")) {
			RaftController _raft = _other.GetComponent<RaftController>();
			if (_raft != null) {
				BigSharkRaftCollide(_raft);
			}
		}
	}

	private void BigSharkRaftCollide(RaftController _raft)
	{
		if (_raft.GetRaftType() != RaftType.Null) {
			RaftCollide(_raft);
			ResetChompLimitTimer();
			audioChomp.PlaySpacialInstance(centerTransform, false);

			// Only Idle moves on, so contacts during Emerge or Chomp don't restart the animation.
			if (sharkState == SharkState.Idle) {
				CmdSetSharkState(SharkState.Emerge);
			}
		}
	}

	public override void HitPlayer()
	{
		base.HitPlayer();
		ResetChompLimitTimer();
	}

	public override void DamageAttempt()
	{
		if (sharkState == SharkState.Idle) {
			ResetChompLimitTimer();
			CmdSetSharkState(SharkState.Emerge);
		}
	}

	/// <summary>
	/// requiresAuthority false lets any peer call this; the state is set on the server and reaches
	/// clients through the SyncVar.
	/// </summary>
	[Command(requiresAuthority = false)]
	protected void CmdSetSharkState(SharkState _sharkState)
	{
		sharkState = _sharkState;
	}

	public void CallAniEmergeToChomp()
	{
		if (sharkState == SharkState.Idle || sharkState == SharkState.Emerge) {
			CmdSetSharkState(SharkState.Chomp);
		}
	}

	protected void SharkAniLogic()
	{
		// For example, after 1.02 s in Chomp with no contact the timer exceeds 1.0 and the server
		// sets Idle; clients never take this branch and only mirror the state.
		if (isServer && chompLimitTimer > chompLimitMax && sharkState != SharkState.Idle) {
			canDamagePlayers = false;
			CmdSetSharkState(SharkState.Idle);
		}
		else if (sharkState == SharkState.Chomp) {
			canDamagePlayers = true;
			chompLimitTimer += Time.deltaTime;
		}
		else {
			canDamagePlayers = false;
		}

		bigSharkAni.SetAniState(sharkState);
	}

	private void ResetChompLimitTimer()
	{
		chompLimitTimer = 0f;
	}
}
