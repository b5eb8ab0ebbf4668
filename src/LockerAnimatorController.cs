/*
 * Animates a locker by state from a sprite content object, and also sets a backing sprite on a
 * second renderer.
 */
using UnityEngine;

public class LockerAnimatorController : GeneralAnimatorController {

	#region Main Functions

	public void SetAniState(LockerAniState _aniState) {

		// On state change
		if (_aniState != aniState) {
			ResetFrame();
		}

		aniState = _aniState;
	}

	protected override void SpriteLogic() {
		// lockerSpriteContent is used without a null check, so it has to be set before the
		// animation plays.
		sr.sprite = lockerSpriteContent.GetSprite(aniState, currentFrame);
		backingSR.sprite = lockerSpriteContent.GetBackingSprite();
		// The frame count comes from the content for the current state and applies at the next end
		// check.
		maxFrame = lockerSpriteContent.GetSpriteLength(aniState);
	}

	public void SetLockerSpriteContent(LockerSpriteContentObject _lockerSpriteContent) {
		lockerSpriteContent = _lockerSpriteContent;
	}

	#endregion

	#region References

	[Header("Locker Values")]
	[SerializeField] private LockerSpriteContentObject lockerSpriteContent = null;

	[SerializeField] private SpriteRenderer backingSR = null;

	[SerializeField, ReadOnly] private LockerAniState aniState = LockerAniState.Closed;

	#endregion
}
