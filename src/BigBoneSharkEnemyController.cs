/*
 * Makes a shark chomp a two-by-two block of rafts instead of one. On the server, touching a raft
 * collects that raft and its horizontal, vertical and diagonal neighbours on the side away from
 * the shark. It then shows a warning sprite at the block's centre, waits, switches to Chomp, and
 * waits again before another block can be chosen. The animation callback CallAniDestroyRaft then
 * destroys every collected raft if the shark is close enough. warningOn and chompWarningPos are
 * SyncVars that SharkAniLogic copies onto the sprites every frame, so every peer shows the same
 * warning.
 */
using Mirror;
using System.Collections;
using UnityEngine;

public class BigBoneSharkEnemyController : SharkEnemyController
{
	private const float CHOMP_BEFORE_WAIT_TIME = 0.75f;
	private const float CHOMP_AFTER_WAIT_TIME = 0.75f;

	[Header("Big Bone Shark Values")]
	[SyncVar]
	[SerializeField] private Vector2 chompWarningPos = Vector2.zero;
	[SyncVar]
	[SerializeField] private bool warningOn;

	[SerializeField] private SpriteRenderer srWarning;
	[SerializeField] private SpriteRenderer srWarningOutline;
	[SerializeField] private bool canGridChomp;

	/// <summary>
	/// Slot 0 is the touched raft, 1 its horizontal neighbour, 2 its vertical neighbour and 3 the
	/// diagonal one reached through slot 1; any slot but 0 may be null at the edge of the grid.
	/// </summary>
	private RaftController[] raftTargets4 = new RaftController[4];
	private Transform warningTrans;

	#region Setup

	protected override void Awake()
	{
		base.Awake();

		srWarning.enabled = false;
		srWarningOutline.enabled = false;
		warningTrans = srWarning.transform;
	}

	public override void Activate()
	{
		base.Activate();

		canGridChomp = false;

		chompSpeed = 0f;
		warningOn = false;
		srWarning.enabled = false;
		srWarningOutline.enabled = false;
		chompWarningPos = Vector2.zero;

		for (int r = 0; r < raftTargets4.Length; r++) {
			raftTargets4[r] = null;
		}
	}

	#endregion

	protected override void SharkAniLogic()
	{
		base.SharkAniLogic();

		// While a block chomp is pending the shark is held still and its facing locked; otherwise
		// facing is unlocked only outside Chomp, so an ordinary chomp keeps the base class lock.
		if (canGridChomp) {
			speed = 0f;
			lockFaceRight = true;
		}
		else {
			if (sharkState != SharkState.Chomp) {
				lockFaceRight = false;
			}
		}


		// Set every frame from the synced fields, so clients follow the server's warning.
		srWarning.enabled = warningOn;
		srWarningOutline.enabled = warningOn;
		warningTrans.position = chompWarningPos;
	}

	protected override void CheckForRaftCollide(Collider2D _other)
	{
		if (isServer) {
			// canGridChomp stays true while the coroutine runs, so further raft contacts cannot
			// start a second one.
			if (!canGridChomp) {
				if (enemyContentObject.DestroyRafts) {
					if (_other.CompareTag("Raft")) {
						if (raftsDestroyed < enemyContentObject.DestroyRaftLimit) {
							raftTarget = _other.GetComponent<RaftController>();
							StartCoroutine(CreateRaftGridToChomp());
						}
					}
				}
			}
		}
	}

	[Server]
	private IEnumerator CreateRaftGridToChomp()
	{
		if (raftTarget != null) {
			if (raftTarget.GetRaftType() != RaftType.Null) {
				canGridChomp = true;

				raftTargets4[0] = raftTarget;
				// Decides which side the block grows toward: a shark at x 5 touching a raft at x 3
				// gives _fromRight true, so slot 1 takes the raft to the left.
				bool _fromRight = (trans.position.x > raftTarget.GetTransform().position.x);
				bool _fromAbove = (trans.position.y > raftTarget.GetTransform().position.y);

				if (_fromRight) {
					raftTargets4[1] = raftTarget.GetRaftLeft();
				}
				else {
					raftTargets4[1] = raftTarget.GetRaftRight();
				}

				// Cleared first because slot 3 is only filled when slot 1 exists.
				raftTargets4[3] = null;
				if (_fromAbove) {
					raftTargets4[2] = raftTarget.GetRaftBelow();
					if (raftTargets4[1] != null) {
						raftTargets4[3] = raftTargets4[1].GetRaftBelow();
					}
				}
				else {
					raftTargets4[2] = raftTarget.GetRaftAbove();
					if (raftTargets4[1] != null) {
						raftTargets4[3] = raftTargets4[1].GetRaftAbove();
					}
				}

				warningOn = true;
				chompWarningPos = GenerateWarningPosition(raftTarget.GetTransform().position, _fromRight, _fromAbove);
				// The warning shows for 0.75 s before the chomp, then 0.75 s more pass before
				// canGridChomp clears and a new block can be picked.
				yield return CoolFunctions.GetWait(CHOMP_BEFORE_WAIT_TIME);
				CmdSetSharkState(SharkState.Chomp);
				yield return CoolFunctions.GetWait(CHOMP_AFTER_WAIT_TIME);
				canGridChomp = false;
			}
		}
	}

	public override void CallAniDestroyRaft()
	{
		canDamagePlayers = true;

		if (isServer) {
			if (raftTarget != null) {
				if (raftTarget.GetRaftType() != RaftType.Null) {
					// Range is checked against the touched raft alone, then each live raft in the
					// block is destroyed and counted, so one chomp can raise raftsDestroyed by up
					// to four.
					if (CoolFunctions.SmartDistance(centerTransform.position, raftTarget.GetTransform().position) < 4.0f) {
						for (int r = 0; r < raftTargets4.Length; r++) {
							if (raftTargets4[r] != null) {
								if (raftTargets4[r].GetRaftType() != RaftType.Null) {
									raftTargets4[r].DestroyRaft(this, enemyContentObject.FullDestroyMetalRaft);
									raftsDestroyed++;
								}
							}
						}

						// The warning is only switched off when the chomp lands in range.
						warningOn = false;
					}
				}
			}
		}
	}

	public override void CallChompSound()
	{
		// Stopping the instance first restarts the sound instead of layering a second one.
		audioChomp.StopInstance();
		audioChomp.PlaySpacialInstance(centerTransform, false);
	}

	#region Warning

	[Server]
	private Vector3 GenerateWarningPosition(Vector2 _initialPos, bool _fromRight, bool _fromAbove)
	{
		// Offsets by half a raft toward the block: with raft size 2, sizeMod is 1, so a shark from
		// the right and above puts the warning at the raft position plus (-1, -1), the corner
		// shared by the four rafts.
		float sizeMod = RaftManager.Instance.GetRaftSize() * 0.5f;
		return _initialPos + new Vector2(_fromRight ? -sizeMod : sizeMod, _fromAbove ? -sizeMod : sizeMod);
	}

	public override void WarningFlashColor(WarningColorFillType _warningColorFillType)
	{
		WarningFlashColor(srWarning, _warningColorFillType, true);
		WarningFlashColor(srWarningOutline, _warningColorFillType, false);
	}

	#endregion
}
