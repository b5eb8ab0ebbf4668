/*
 * Animates a bullet from a sprite content object chosen by appearance state, which supplies the
 * frames, frame count, speed and looping. Without content the sprite is left as it is and the
 * default speed is used.
 */
using UnityEngine;
using DG.Tweening;

public class BulletAnimatorController : GeneralAnimatorController {

	#region Main Functions

	protected override void SpriteLogic() {
		// maxFrame is refreshed after the frame is drawn, so a new state's length takes effect at
		// the next end check.
		if(bulletSpriteContent != null) {
			sr.sprite = bulletSpriteContent.GetSprite(aniState, currentFrame);
			maxFrame = bulletSpriteContent.GetSpriteLength(aniState);
		}
	}

	public BulletApperanceType GetAniState() {
		return aniState;
	}

	protected override float GetAniSpeed() {
		if (bulletSpriteContent != null) {
			return bulletSpriteContent.GetAniSpeed();
		}
		return ANI_DEFAULT_SPEED;
	}

	#endregion

	#region Setter Functions

	public void SetAniState(BulletApperanceType _aniState) {

		// On state change
		if (_aniState != aniState || (int) _aniState == 0) {
			ResetFrame();
		}

		aniState = _aniState;
	}

	public void SetBulletSpriteContent(BulletSpriteContentObject _bulletSpriteContent) {
		bulletSpriteContent = _bulletSpriteContent;
		// A null content leaves loopingOn as it was.
		if (_bulletSpriteContent != null) {
			loopingOn = _bulletSpriteContent.GetAniLoop();
		}
	}

	#endregion

	#region References

	[Header("References")]
	[SerializeField] private BulletSpriteContentObject bulletSpriteContent = null;
	[SerializeField, ReadOnly] protected BulletApperanceType aniState = BulletApperanceType.Idle;

	#endregion
}
