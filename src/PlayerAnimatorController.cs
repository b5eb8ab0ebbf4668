/*
 * Animates a player character from a skin content object by animation state, with the speed chosen
 * by state. Footstep handling from the entity base is limited to running and swimming. Nothing
 * animates until SetCharacterContent provides a skin.
 */
using UnityEngine;
using DG.Tweening;
using Mirror;

public class PlayerAnimatorController : EntityAnimatorController {

	#region Main Functions

	protected override void AnimationLogic() {
		// Skipping the whole base step while the skin is null is what lets SpriteLogic use it
		// without a check.
		if(skinContentObject != null) {
			base.AnimationLogic();
		}
	}

	protected override void SpriteLogic() {
		sr.sprite = skinContentObject.GetSprite(aniState, currentFrame);
		maxFrame = skinContentObject.GetSpriteLength(aniState);
	}

	protected override float GetAniSpeed() {
		// Emerge uses a fixed 8 frames per second; every state not listed falls back to the run
		// speed.
		switch (aniState) {
			case PlayerAniState.Idle: return aniIdleSpeed;
			case PlayerAniState.Swim: return aniSwimSpeed;
			case PlayerAniState.Emerge: return ANI_CHAUNCY_EMERGE_SPEED;
			default: return aniRunSpeed;
		}
	}

	protected override void FootstepLogic() {
		// Footstep in water
		if(aniState == PlayerAniState.Run || aniState == PlayerAniState.Swim) {
			base.FootstepLogic();
		}
	}

	protected override void PlayFootStepWater() {
		// Robot characters play no water footstep.
		if (characterType != CharacterType.Robot) {
			base.PlayFootStepWater();
		}
	}

	protected override bool GetOnGround() {
		// Only swimming counts as off the ground.
		return aniState != PlayerAniState.Swim;
	}

	#endregion

	#region Setter Functions

	public void SetAniState(PlayerAniState _aniState) {

		// On state change
		if (_aniState != aniState) {
			// Frames restart only on a real change, so repeated calls with the same state keep the
			// sequence going.
			ResetFrame();
		}

		aniState = _aniState;
	}

	public void SetCharacterContent(CharacterType _characterType, SkinContentObject _skinContentObject) {

		// Set together; passing a null skin pauses the animation.
		characterType = _characterType;
		skinContentObject = _skinContentObject;
	}
	
	#endregion

	#region References

	[Header("References")]
	[SerializeField] private CharacterType characterType = CharacterType.Loading;

	[SerializeField] private SkinContentObject skinContentObject = null;
	[SerializeField, ReadOnly] private PlayerAniState aniState = PlayerAniState.Idle;

	private const float ANI_CHAUNCY_EMERGE_SPEED = 8f;

	#endregion
}
