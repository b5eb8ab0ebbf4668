/*
 * Bobs a sprite up and down around a fixed local start position by sampling an animation curve.
 * Depending on bobType, it instead shows a still sprite at that position or clears the sprite. The
 * bob sprite comes from a virtual getter so subclasses can swap it.
 */
using UnityEngine;
using DG.Tweening;

public class GeneralBobbingController : MonoBehaviour {

	#region Main Functions

	private void Awake() {
		trans = transform;
		sr = GetComponent<SpriteRenderer>();
		rate = 0;
	}

	private void Update() {

		// If bobbing
		if(bobType == BobType.Bob) {
			sr.sprite = GetBobSprite();
			BobLogic();

		// If still
		} else if (bobType == BobType.Still) {
			sr.sprite = sprStill;
			// Snaps back to startPos so the still sprite doesn't keep a bob offset.
			trans.localPosition = startPos;

		// If none
		} else {
			sr.sprite = null;
		}
	}

	private void BobLogic() {
		// rate runs from 0 to just over 1; a speed of 4 gives a cycle of about 0.25 seconds.
		rate += Time.deltaTime * speed;

		trans.localPosition = startPos + new Vector3(0, aniCurve.Evaluate(rate) * rangeMultiplier, 0);
		// Reset after evaluating, so one sample per cycle can lie slightly past 1.
		if(rate > 1) {
			rate = 0;
		}
	}

	#endregion

	#region Main Functions

	public void SetBobType(BobType _bobType) {
		bobType = _bobType;
	}

	public virtual Sprite GetBobSprite() {
		return sprBob;
	}

	#endregion

	#region Values

	[SerializeField] private float speed = 4.0f;
	[SerializeField] private float rangeMultiplier = 1.0f;

	/// <summary>
	/// Local position set in the Inspector; the transform's starting position is not read.
	/// </summary>
	[SerializeField] private Vector3 startPos = Vector3.zero;

	#endregion

	#region References

	[Header("Values")]
	[SerializeField] private BobType bobType = BobType.Bob;

	[Header("References")]
	[SerializeField] private AnimationCurve aniCurve = null;

	[Header("Sprites")]
	[SerializeField] private Sprite sprBob = null;
	[SerializeField] private Sprite sprStill = null;

	/// <summary>
	/// Not reset when the bob type changes, so bobbing resumes from where it stopped.
	/// </summary>
	private float rate;

	private Transform trans;
	private SpriteRenderer sr;

	#endregion
}
