/*
 * Plays a fixed sprite array at a set speed, taking the frame count from the array length at
 * Awake.
 */
using UnityEngine;

public class SingleAnimatorController : GeneralAnimatorController {

	#region Main Functions

	protected override void Awake() {
		base.Awake();
		maxFrame = sprites.Length;
	}

	protected override void SpriteLogic() {
		// Clamped so that, when not looping, time past the end holds the last sprite; for example,
		// frame 5 of 4 sprites shows sprite 3.
		sr.sprite = sprites[Mathf.Min(sprites.Length - 1, currentFrame)];
	}

	protected override float GetAniSpeed() {
		return speed;
	}

	#endregion

	#region Values

	[Header("References")]
	[SerializeField] protected Sprite[] sprites = new Sprite[4];
	[SerializeField] protected float speed = 5;

	#endregion
}
