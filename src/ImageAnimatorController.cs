/*
 * UI counterpart of the sprite frame animator, driving an Image and its RectTransform with the
 * same time-based clock. While playing, time grows by speed times delta time, the whole part
 * becomes the frame, the end of the sequence is handled, and then the SpriteLogic and
 * AnimationLogicActions hooks run. Unlike the sprite version, it reads playing and looping from
 * the fields directly and keeps no previous-frame field. Its fade tweens and coroutine helpers
 * match the sprite version.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ImageAnimatorController : MonoBehaviour {

	#region Main Functions

	protected virtual void Awake() {
		im = GetComponent<Image>();
		rectTrans = GetComponent<RectTransform>();
	}

	protected virtual void Update() {
		AnimationLogic();
	}

	protected virtual void AnimationLogic() {

		// On playing
		if (playingOn) {

			// Taken before advancing and passed to the hook; after a wrap it still holds the
			// cycle's last frame rather than -1.
			int _prevFrame = currentFrame;

			// Example: speed 10 with a modifier of 0.5 gives 5 frames per second.
			aniSpeed = GetAniSpeed() * modifiedAniSpeed;
			currentTime += Time.deltaTime * aniSpeed;
			currentFrame = (int) currentTime;

			// On new frames
			if (currentTime >= maxFrame) {
				EndOfAnimation();
			}

			SpriteLogic();
			AnimationLogicActions(_prevFrame);
		}
	}

	protected virtual void SpriteLogic() {

	}

	protected virtual void AnimationLogicActions(int _prevFrame) {

	}

	protected virtual void EndOfAnimation() {

		// Runs on every end; without looping, time keeps growing past maxFrame and this repeats on
		// each Update.
		EndOfAnimationActions();

		if (loopingOn) {
			// Keeps the overshoot; for example, 8.4 with maxFrame 8 becomes 0.4.
			currentTime -= maxFrame;
			if (currentTime < 0) {
				currentTime = 0;
			}
			currentFrame = 0;
		}
	}

	protected virtual void EndOfAnimationActions() {

	}

	#endregion

	#region Getter Functions

	public RectTransform GetRectTransform() {
		return rectTrans;
	}

	public Image GetImage() {
		return im;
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
	/// This is a coroutine and needs StartCoroutine to run.
	/// </summary>
	public IEnumerator DelaySetPlaying(bool _playing, float _time) {
		yield return CoolFunctions.GetWait(_time);
		SetPlaying(_playing);
	}

	#endregion

	#region Hiding and Showing

	public void Show() {

		// Stops earlier fades before forcing alpha to 0 and fading in.
		im.DOKill();

		// Restart Color
		im.color = CoolFunctions.ChangeColorAlpha(im.color, 0);
		im.DOFade(1, showTime).SetEase(showEase);
	}

	public void Hide() {

		im.DOKill();

		// Restart Color
		im.color = CoolFunctions.ChangeColorAlpha(im.color, 1);
		im.DOFade(0, hideTime).SetEase(hideEase);
	}

	public IEnumerator ShowAndHide(float _persistTime) {
		Show();
		// Waits out the fade-in plus the persist time before fading out.
		yield return CoolFunctions.GetWait(showTime + _persistTime);
		Hide();
	}

	#endregion

	#region Misc Functions

	public virtual void ResetFrame() {

		// Restart Animation
		currentTime = 0;
		currentFrame = 0;
	}

	public void Toggle(bool _on) {
		im.enabled = _on;
	}

	#endregion 

	#region References

	[HeaderAttribute("Read Only")]

	[ReadOnly, SerializeField] protected float aniSpeed = 1f;
	[ReadOnly, SerializeField] protected float modifiedAniSpeed = 1f;

	[HeaderAttribute("Animation Values")]

	[SerializeField] protected bool loopingOn = true;
	[SerializeField] protected bool playingOn = true;

	[SerializeField] protected float hideTime = 0.25f;
	[SerializeField] protected float showTime = 0.25f;

	/// <summary>
	/// Subclasses with other frame counts must set this; the default is 8.
	/// </summary>
	protected int maxFrame = 8;
	protected const float ANI_DEFAULT_SPEED = 10f;

	[ReadOnly, SerializeField] protected int currentFrame = 0;
	[ReadOnly, SerializeField] protected float currentTime = 0;

	#endregion

	#region Referernces

	[Header("Tweens")]
	[SerializeField] protected Ease hideEase = default;
	[SerializeField] protected Ease showEase = default;

	protected Image im;
	protected RectTransform rectTrans;

	#endregion
}
