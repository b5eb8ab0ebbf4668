/*
 * Animates a lobby ghost from a skin content object keyed by PlayerAniState, starting in
 * GhostIdle. Every state plays at the inherited idle speed. The inherited footstep logic still
 * runs, but both sound hooks are empty, so no footstep is heard. The frame restarts only on an
 * actual state change.
 */
using UnityEngine;

public class LobbyGhostAnimatorController : EntityAnimatorController
{
    [Header("References")]
    [SerializeField] private CharacterType characterType = CharacterType.Loading;
    [SerializeField] private SkinContentObject skinContentObject = default;

    [ReadOnly]
    [SerializeField] private PlayerAniState aniState = PlayerAniState.GhostIdle;

    protected override void AnimationLogic()
    {
        // Base animation waits until SetCharacterContent provides a skin.
        if (skinContentObject != null)
        {
            base.AnimationLogic();
        }
    }

    protected override void SpriteLogic()
    {
        sr.sprite = skinContentObject.GetSprite(aniState, currentFrame);
        maxFrame = skinContentObject.GetSpriteLength(aniState);
    }

    protected override float GetAniSpeed()
    {
        // Returns the same speed whatever the state, 8 unless a subclass changes aniIdleSpeed.
        return aniIdleSpeed;
    }

    /// <summary>
    /// Left empty, so the frame 1 and 4 footstep triggers play nothing.
    /// </summary>
    protected override void PlayFootStepGround()
    {

    }

    protected override void PlayFootStepWater()
    {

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
