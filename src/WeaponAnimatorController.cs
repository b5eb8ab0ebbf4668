/*
 * Animates a weapon from a sprite content object by weapon state, which supplies the frames, frame
 * count, speed and looping. The renderer may sit on a child object, and looping can come from
 * either the local flag or the content.
 */
using UnityEngine;
using DG.Tweening;

public class WeaponAnimatorController : GeneralAnimatorController {

	#region Main Functions

	protected override void Awake() {
		base.Awake();
		// Replaces the renderer found by base.Awake; Unity's GetComponentInChildren checks this
		// object first, then its children.
		sr = GetComponentInChildren<SpriteRenderer>();
	}

	protected override void SpriteLogic() {

		if(weaponSpriteContent != null) {
			// Without content, the sprite and maxFrame stay as they are.
			sr.sprite = weaponSpriteContent.GetSprite(aniState, currentFrame);
			maxFrame = weaponSpriteContent.GetSpriteLength(aniState);
		}
	}

	public WeaponAniState GetAniState() {
		return aniState;
	}

	protected override float GetAniSpeed() {
		
		// Weapon Sprite Exists
		if (weaponSpriteContent != null) {
			return weaponSpriteContent.GetAniSpeed();
		}

		return ANI_DEFAULT_SPEED;
	}

	public override bool GetLoopingOn() {
		// Uses only the looping flag when no content object is set.
		return loopingOn || (weaponSpriteContent != null && weaponSpriteContent.GetAniLoop());
	}

	#endregion

	#region Setter Functions

	public void SetAniState(WeaponAniState _aniState) {

		// On state change
		if (_aniState != aniState || (int) _aniState == 0) {
			ResetFrame();
		}

		aniState = _aniState;
	}

	public void SetWeaponSpriteContent(WeaponSpriteContentObject _weaponSpriteContent) {
		weaponSpriteContent = _weaponSpriteContent;
		// Copies the content's loop flag into loopingOn; a null content keeps the current flag.
		if (_weaponSpriteContent != null) {
			loopingOn = _weaponSpriteContent.GetAniLoop();
		}
	}

	#endregion

	#region References

	[Header("References")]
	[SerializeField] private WeaponSpriteContentObject weaponSpriteContent = null;

	[SerializeField, ReadOnly] protected WeaponAniState aniState = WeaponAniState.Idle;

	#endregion
}
