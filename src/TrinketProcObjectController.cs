/*
 * Shows a pooled sprite that drifts away along a given angle while slowing down, and that scales
 * up, holds, then scales down using DOTween. Activate sets the sprite and direction, kills any
 * running tweens and starts the grow-and-shrink sequence from a zero scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TrinketProcObjectController : MonoBehaviour
{
	#region VALUES
	[Header("Values")]
	[SerializeField] private float speed = 4f;
	[SerializeField] private float decel = 0.75f;
	[SerializeField] private float scaleMax = 1f;

	[SerializeField] private float growTime = 0.25f;
	[SerializeField] private float shrinkTime = 0.25f;
	[SerializeField] private float stayTime = 0.25f;
	[Header("Tweening")]
	[SerializeField] private Ease growEase;
	[SerializeField] private Ease shrinkEase;
	#endregion

	#region VARIABLES
	private Vector3 direction = Vector3.zero;

	private SpriteRenderer sr;
	#endregion

	#region FUNCTIONS
	private void Awake()
	{
		sr = GetComponent<SpriteRenderer>();
		transform.localScale = Vector3.zero;
	}

	private void Update()
	{
		transform.position += direction * speed * Time.deltaTime;
		// Speed is multiplied by decel once per frame, so with the defaults it goes 4, 3, 2.25 and
		// so on. The slowdown therefore depends on the frame rate rather than on elapsed time.
		speed *= decel;
	}

	public void Activate(Sprite _sprite, float _angle)
	{
		sr.sprite = _sprite;
		direction = CoolFunctions.DegreeToVector2(_angle);
		// Killing earlier tweens stops a previous use's scale tween from fighting the new one when
		// the object is reused from the pool.
		transform.DOKill();
		transform.localScale = Vector3.zero;

		StartCoroutine(GrowShrink());
	}

	private IEnumerator GrowShrink()
	{
		transform.DOScale(scaleMax, growTime).SetEase(growEase);
		// With the defaults, the object grows over 0.25 s, holds at full scale until 0.5 s, then
		// shrinks to zero by 0.75 s.
		yield return CoolFunctions.GetWait(growTime + stayTime);
		transform.DOScale(0, shrinkTime).SetEase(shrinkEase);
	}
	#endregion
}
