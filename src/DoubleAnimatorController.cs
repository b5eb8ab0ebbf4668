/*
 * Adds a second frame clock, independent of the base animator, aimed at a second sprite renderer.
 * It advances every Update after the base logic, ignores the playing flag and the speed modifier,
 * and always wraps at DOUBLE_maxFrame. Subclasses fill in the sprite and per-frame hooks.
 */
using UnityEngine;
using DG.Tweening;

public class DoubleAnimatorController : GeneralAnimatorController {

	#region Main Functions

	protected override void Awake() {
		base.Awake();

		// DOUBLE_sr is expected to be assigned in the Inspector; its transform is cached here.
		DOUBLE_trans = DOUBLE_sr.transform;
	}

	protected override void Update() {
		base.Update();

		DoubleAnimationLogic();
	}

	protected virtual void DoubleAnimationLogic() {

		// Captured before advancing so the hook can compare the old and new frames.
		int _prevFrame = DOUBLE_currentFrame;
		DOUBLE_aniSpeed = GetDoubleAniSpeed();

		DOUBLE_currentTime += Time.deltaTime * DOUBLE_aniSpeed;
		DOUBLE_currentFrame = (int)DOUBLE_currentTime;

		// Example: with speed 10 and maxFrame 8, a time of 8.2 wraps to 0.2 and frame 0.
		if(DOUBLE_currentTime >= DOUBLE_maxFrame) {
			EndOfDoubleAnimation();
		}

		DoubleSpriteLogic();
		DoubleAnimationLogicActions(_prevFrame);
	}

	protected virtual void EndOfDoubleAnimation() {

		// Keeps the overshoot so timing stays steady across loops.
		DOUBLE_currentTime -= DOUBLE_maxFrame;
		if(DOUBLE_currentTime < 0) {
			DOUBLE_currentTime = 0;
		}

		DOUBLE_currentFrame = 0;
	}

	protected virtual void DoubleSpriteLogic() {

	}

	protected virtual void DoubleAnimationLogicActions(int _prevFrame) {

	}

	protected virtual float GetDoubleAniSpeed() {
		return DOUBLE_ANI_DEFAULT_SPEED;
	}

	protected void ResetDoubleFrame() {
		DOUBLE_currentTime = 0;
		DOUBLE_currentFrame = 0;
	}

	#endregion

	#region Values

	protected UnityEngine.Transform DOUBLE_trans;

	protected int DOUBLE_maxFrame = 8;

	protected const float DOUBLE_ANI_DEFAULT_SPEED = 10f;

	#endregion

	#region Referernces

	[Header("Double Animation Values")]
	[SerializeField] protected SpriteRenderer DOUBLE_sr;
	[ReadOnly, SerializeField] protected int DOUBLE_currentFrame = 0;
	[ReadOnly, SerializeField] protected float DOUBLE_currentTime = 0;
	[ReadOnly, SerializeField] protected float DOUBLE_aniSpeed = 1f;

	#endregion
}
