/*
 * Shows an idle sprite until SetIdle(false) starts a one-shot run through a sprite array, then
 * returns to idle when the run ends.
 */
using UnityEngine;
using DG.Tweening;

public class TwoAnimatorController : GeneralAnimatorController {

	#region Main Functions

	protected override void Awake() {
		base.Awake();
		maxFrame = sprites.Length;
	}

	protected override void SpriteLogic() {
		if(idle == true) {
			sr.sprite = idleSprite;
		} else {
			sr.sprite = sprites[Mathf.Min(sprites.Length - 1, currentFrame)];
		}
	}

	protected override float GetAniSpeed() {
		return speed;
	}

	/// <summary>
	/// Replaces the base end handling entirely: it ignores the looping flag and skips
	/// EndOfAnimationActions.
	/// </summary>
	protected override void EndOfAnimation() {
		currentTime -= maxFrame;
		currentFrame = 0;

		// SetIdle also resets the frame clock, so the next run starts from 0.
		SetIdle(true);
	}

	/// <summary>
	/// Calling this with false restarts the sequence from its first sprite.
	/// </summary>
	public void SetIdle(bool _idle) {
		ResetFrame();
		idle = _idle;
	}

	#endregion

	#region Referernces

	[Header("References")]
	[SerializeField] private Sprite idleSprite = null;
	[SerializeField] private Sprite[] sprites = new Sprite[5];

	[Header("Values")]
	[SerializeField] private bool idle = true;
	[SerializeField] private float speed = 5;

	#endregion
}
