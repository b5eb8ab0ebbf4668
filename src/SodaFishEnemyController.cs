/*
 * Switches the fish into its soda-jump animation and sound during the middle of each jump, between
 * 30% and 70% of jumpRate by default. Outside that window, or underwater, it returns to Idle.
 */
using UnityEngine;

public class SodaFishEnemyController : FishEnemyController {
	[Header("Soda Fish Values")]
	[SerializeField] private SodaFishState sodaFishState;
	[SerializeField] private SodaFishAnimatorController sodaFishAni;
	[SerializeField] private Transform sodaBurstTrans;
	[SerializeField] protected FMODAudio audioSodaJump;
	[SerializeField] protected Vector2 movementCurveSodaJumpMinMax = new Vector2(0.3f, 0.7f);

	public override void Activate() {
		base.Activate();
		SetSodaFishState(SodaFishState.Idle);
	}

	protected override void Update() {
		base.Update();

		if(setup) {
			SodaFishStateLogic();
		}
	}

	protected void SetSodaFishState(SodaFishState _sodaFishState) {
		sodaFishState = _sodaFishState;
	}
	
	private void SodaFishStateLogic() {
		if(jumpTime >= jumpRate * movementCurveSodaJumpMinMax.x && jumpTime <= jumpRate * movementCurveSodaJumpMinMax.y && !underWater) {
			// The sound starts only when the fish enters the soda state, and not if an instance is
			// still playing.
			if(sodaFishState != SodaFishState.SodaJump && !audioSodaJump.IsInstancePlaying()) {
				audioSodaJump.PlaySpacialInstance(fishTrans);
			}
			SetSodaFishState(SodaFishState.SodaJump);
		} else {
			SetSodaFishState(SodaFishState.Idle);
		}

		// Set ani state
		sodaFishAni.SetAniState(sodaFishState);
	}

	protected override void RotateLogic() {
		base.RotateLogic();
		// The burst's local angles are set to the negative of the sprite's, so they counter its
		// spin.
		sodaBurstTrans.localEulerAngles = -srTrans.localEulerAngles;
	}
}
