/*
 * Base frame-timer animator for a SpriteRenderer. While playing, each Update advances a time
 * counter by speed times delta time and takes its whole part as the frame. It then handles the end
 * of the sequence and calls the SpriteLogic and AnimationLogicActions hooks that subclasses fill
 * in. Subclasses supply the speed, the sprites and, in some cases, maxFrame. It also offers
 * DOTween fade-in and fade-out, plus coroutine helpers for delayed play and a timed
 * show-then-hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GeneralAnimatorController : MonoBehaviour {

	#region Main Functions

	protected virtual void Awake() {
		sr = GetComponent<SpriteRenderer>();
		trans = transform;
	}

	protected virtual void Update() {
		AnimationLogic();
	}

	protected virtual void AnimationLogic() {

		// On playing
		if (GetPlayingOn()) {

			// Speed is the subclass speed times the external modifier; for example, 10 × 1 at 60
			// fps adds about 0.17 per Update, so each frame lasts about six updates.
			aniSpeed = GetAniSpeed() * modifiedAniSpeed;
			prevFrame = currentFrame;

			currentTime += Time.deltaTime * aniSpeed;
			currentFrame = (int) currentTime;

			// On new frames
			if (currentTime >= maxFrame) {
				EndOfAnimation();
			}

			SpriteLogic();
			AnimationLogicActions(prevFrame);
		}
	}

	protected virtual void SpriteLogic() {

	}
	
	protected virtual void AnimationLogicActions(int _prevFrame) {

	}

	protected virtual void EndOfAnimation() {

		// End actions run on every end, looping or not; when not looping, currentTime keeps
		// growing, so this runs again on each Update while playing.
		EndOfAnimationActions();

		if (GetLoopingOn()) {
			// Carries the overshoot: maxFrame 8 and time 8.3 give 0.3 and frame 0.
			currentTime -= maxFrame;
			if (currentTime < 0) {
				currentTime = 0;
			}

			currentFrame = 0;
			// Setting -1 makes frame 0 count as a new frame for AnimationLogicActions after a
			// wrap.
			prevFrame = -1;
		} 
	}

	protected virtual void EndOfAnimationActions() {

	}

	#endregion

	#region Getter Functions

	public Transform GetTransform() {
		return trans;
	}

	public SpriteRenderer GetSpriteRenderer() {
		return sr;
	}

	public int GetCurrentFrame() {
		return currentFrame;
	}

	protected virtual float GetAniSpeed() {
		return ANI_DEFAULT_SPEED;
	}

	public float GetModifiedAniSpeed() {
		return modifiedAniSpeed;
	}

	public virtual bool GetPlayingOn() {
		return playingOn;
	}

	public virtual bool GetLoopingOn() {
		return loopingOn;
	}


	#endregion

	#region Setter Functions

	public void SetModifiedAniSpeed(float _speed) {
		modifiedAniSpeed = _speed;
	}

	public void SetPlaying(bool _playing) {
		playingOn = _playing;
	}

	public void SetLooping(bool _looping) {
		loopingOn = _looping;
	}

	/// <summary>
	/// This is a coroutine, so it must be started with StartCoroutine; it sets playing after the
	/// wait.
	/// </summary>
	public IEnumerator DelaySetPlaying(bool _playing, float _time) {
		yield return CoolFunctions.GetWait(_time);
		SetPlaying(_playing);
	}

	#endregion

	#region Hiding and Showing

	public void Show() {

		// Kills running tweens on the renderer so a show and a hide don't compete over alpha.
		sr.DOKill();

		// Restart Color
		sr.color = CoolFunctions.ChangeColorAlpha(sr.color, 0);
		sr.DOFade(1, showTime).SetEase(showEase);
	}

	public void Hide() {

		sr.DOKill();

		// Restart Color
		sr.color = CoolFunctions.ChangeColorAlpha(sr.color, 1);
		sr.DOFade(0, hideTime).SetEase(hideEase);
	}

	public IEnumerator ShowAndHide(float _persistTime) {
		Show();
		// Hide starts once the fade-in has finished and the persist time has passed.
		yield return CoolFunctions.GetWait(showTime + _persistTime);
		Hide();
	}

	#endregion

	#region Misc Functions

	public virtual void ResetFrame() {

		// Restart Animation
		currentTime = 0;
		currentFrame = 0;
		// Set to -1 so the restarted frame 0 reads as new.
		prevFrame = -1;
	}

	public void Toggle(bool _on) {
		sr.enabled = _on;
	}

	#endregion 

	#region Values

	[HeaderAttribute("Read Only")]

	[ReadOnly, SerializeField] protected float aniSpeed = 1f;
	/// <summary>
	/// Multiplies the subclass speed: 1 leaves it unchanged, and 0 freezes the clock while playing
	/// stays on.
	/// </summary>
	[ReadOnly, SerializeField] protected float modifiedAniSpeed = 1f;

	[HeaderAttribute("Animation Values")]

	[SerializeField] protected bool loopingOn = true;
	[SerializeField] protected bool playingOn = true;

	[SerializeField] protected float hideTime = 0.25f;
	[SerializeField] protected float showTime = 0.25f;

	/// <summary>
	/// Frame count that ends a cycle; content-driven subclasses overwrite it in SpriteLogic.
	/// </summary>
	protected int maxFrame = 8;
	protected int prevFrame = -1;

	protected const float ANI_DEFAULT_SPEED = 10f;

	[ReadOnly, SerializeField] protected int currentFrame = 0;
	[ReadOnly, SerializeField] protected float currentTime = 0;

	#endregion

	#region Referernces

	[Header("Tweens")]
	[SerializeField] protected Ease hideEase = default;
	[SerializeField] protected Ease showEase = default;

	protected SpriteRenderer sr;
	protected Transform trans;


	#endregion
}
