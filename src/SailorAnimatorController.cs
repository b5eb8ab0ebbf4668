/*
 * Animates a sailor from a sailor content object by state, much like the player animator. Speed
 * depends on the state, footsteps play only while running or drowning, and nothing animates until
 * content is set.
 */
using UnityEngine;

public class SailorAnimatorController : EntityAnimatorController {

	protected override void Awake() {
		base.Awake();
		// Set after base.Awake so these values replace whatever the base assigned.
		aniSwimSpeed = 10f;
		aniRunSpeed = 7f;
	}

	#region Main Functions

	protected override void AnimationLogic() {
		// A null content skips the whole step, which keeps SpriteLogic from using it.
		if (sailorContentObject != null) {
			base.AnimationLogic();
		}
	}

	protected override void SpriteLogic() {
		sr.sprite = sailorContentObject.GetSprite(aniState, currentFrame);
		maxFrame = sailorContentObject.GetSpriteLength(aniState);
	}

	protected override float GetAniSpeed() {
		switch (aniState) {
			case SailorState.Idle: return aniIdleSpeed;
			// Drowning uses the swim speed, which is 10 after Awake; unlisted states use the run
			// speed, 7.
			case SailorState.Drowning: return aniSwimSpeed;
			default: return aniRunSpeed;
		}
	}

	protected override void FootstepLogic() {
		// Footstep in water
		if(aniState == SailorState.Run || aniState == SailorState.Drowning) {
			base.FootstepLogic();
		}
	}
	
	protected override bool GetOnGround() {
		// Drowning is the only off-ground state.
		return aniState != SailorState.Drowning;
	}

	#endregion

	#region Setter Functions

	public void SetAniState(SailorState _aniState) {

		// On state change
		if (_aniState != aniState) {
			// Setting the same state again leaves the frames running.
			ResetFrame();
		}

		aniState = _aniState;
	}
	
	public void SetSailorContent(SailorContentObject _sailorContentObject) {
		sailorContentObject = _sailorContentObject;
	}
	
	#endregion

	#region References

	[Header("References")]
	[SerializeField] private SailorContentObject sailorContentObject = null;
	[SerializeField, ReadOnly] private SailorState aniState = SailorState.Idle;

	#endregion
}
