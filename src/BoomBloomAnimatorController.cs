/*
 * Runs the bloom's explosion when its one-shot sprite sequence ends, in addition to the base
 * end-of-animation handling.
 */
using UnityEngine;
using DG.Tweening;

public class BoomBloomAnimatorController : SingleAnimatorController {

	#region Main Functions

	protected override void EndOfAnimationActions() {
		base.EndOfAnimationActions();

		// If not already exploded
		if(boomBloomRef != null) {
			if(boomBloomRef.GetBoomBloomExploded() == false) {
				boomBloomRef.Explode();
			}
		}
	}

	#endregion

	#region References

	[Header("Boom Bloom")]

	[SerializeField] private BoomBloomController boomBloomRef = null;

	#endregion
}
