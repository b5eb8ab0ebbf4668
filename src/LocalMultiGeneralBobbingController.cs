/*
 * Bobbing controller that swaps in a separate bob sprite while MainManager reports local
 * multiplayer.
 */
using UnityEngine;
using DG.Tweening;

public class LocalMultiGeneralBobbingController : GeneralBobbingController {

	#region Main Functions

	public override Sprite GetBobSprite() {

		// If local multiplayer
		if(MainManager.Instance.CheckIfLocalMultiplayer()) {
			return sprBobLocal;
		}

		return base.GetBobSprite();
	}

	#endregion

	#region Referernces

	[Header("Local Override")]
	[SerializeField] private Sprite sprBobLocal = null;

	#endregion
}
