/*
 * Plays a player skin animation on a UI image rather than a sprite renderer, taking sprites and
 * lengths from a skin content object keyed by PlayerAniState. Callers set the character content
 * and then the state. The speed is picked per state, and a sequence restarts only when the state
 * actually changes.
 */
using UnityEngine;

public class ImagePlayerAnimatorController : ImageAnimatorController
{
    [Header("References")]
    [SerializeField] private CharacterType characterType = CharacterType.Loading;
    [SerializeField] private SkinContentObject skinContentObject = default;

    [ReadOnly]
    [SerializeField] private PlayerAniState aniState = default;

    /// <summary>
    /// These speeds are declared here because the image base class does not provide the entity
    /// speed fields.
    /// </summary>
    protected float aniIdleSpeed = 8f;
    protected float aniRunSpeed = 10f;
    protected float aniSwimSpeed = 4f;

    protected override void AnimationLogic()
    {
        // Animation is held until SetCharacterContent supplies a skin object.
        if (skinContentObject != null)
        {
            base.AnimationLogic();
        }
    }

    protected override void SpriteLogic()
    {     
        // im is the UI image from the image animator base; each update it gets the sprite for the
        // current frame.
        im.sprite = skinContentObject.GetSprite(aniState, currentFrame);
        maxFrame = skinContentObject.GetSpriteLength(aniState);
    }

    protected override float GetAniSpeed()
    {
        // Idle plays at 8, Swim at 4, and every other state at 10.
        switch (aniState)
        {
            case PlayerAniState.Idle:
                return aniIdleSpeed;
            case PlayerAniState.Swim:
                return aniSwimSpeed;
            default:
                return aniRunSpeed;
        }
    }

    public void SetAniState(PlayerAniState _aniState)
    {
        if (_aniState != aniState)
        {
            ResetFrame();
        }
        aniState = _aniState;
    }

    public void SetCharacterContent(CharacterType _characterType, SkinContentObject _skinContentObject)
    {
        characterType = _characterType;
        skinContentObject = _skinContentObject;
    }
}
