/*
 * Drives a bubble sprite that rests on its first frame until it is popped and then plays through
 * its frames. Spawning stops playback and shows the first sprite again.
 */
using UnityEngine;
using DG.Tweening;

public class BubbleHelmetAnimatorController : SingleAnimatorController {
	
	#region Main Functions

	/// <summary>
	/// The bubble counts as showing only while it rests on frame 0, visible and not animating.
	/// </summary>
	public bool IsShowingBubble() {

		// If showing
		if(currentFrame == 0 && sr.enabled == true && playingOn == false) {
			return true;
		}
		return false;
	}

	public void PopBubble() {

		audioBubblePop.PlaySpacialInstance(trans, false);

		SetPlaying(true);
	}

	public void SpawnBubble() {
		SetPlaying(false);
		ResetFrame();
		Toggle(true);

		// SpriteLogic only runs while playing, so the first sprite is set here directly; the index
		// is clamped to the last sprite.
		sr.sprite = sprites[Mathf.Min(sprites.Length - 1, currentFrame)];
	}

	public void SetOffset(Vector2 _offset) {
		trans.localPosition = defaultOffset + _offset;
	}

	public void SetScale(float _scale) {

		// Skips the write when the x scale already matches.
		if(trans.localScale.x != _scale) {
			trans.localScale = Vector2.one * _scale;
		}
	}

	#endregion

	#region Values

	[Header("Bubble")]

	[SerializeField] private Vector2 defaultOffset = Vector2.zero;

	#endregion

	#region References

	[SerializeField] private FMODAudio audioBubblePop = null;

	#endregion
}
