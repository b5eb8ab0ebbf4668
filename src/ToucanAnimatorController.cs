/*
 * Animates a toucan whose only state is whether it holds a coconut. The sprite and sequence length
 * come from that flag. Playback runs at a fixed speed of 8.
 */
using UnityEngine;

public class ToucanAnimatorController : GeneralAnimatorController
{
    [Header("References")]
    [SerializeField] private ToucanSpriteContentObject toucanSpriteContent = default;

    [ReadOnly]
    [SerializeField] protected bool hasCoconut = true;

    protected const float IDLE_SPEED = 8f;

    protected override void Update()
    {
        base.Update();
    }

    public void SetAniState(bool _hasCoconut)
    {
        // Dropping or picking up the coconut restarts the sequence; repeating the same value keeps
        // the frame.
        if (_hasCoconut != hasCoconut)
        {
            ResetFrame();
        }
        hasCoconut = _hasCoconut;
    }

    protected override void SpriteLogic()
    {
        sr.sprite = toucanSpriteContent.GetSprite(hasCoconut, currentFrame);
        maxFrame = toucanSpriteContent.GetSpriteLength(hasCoconut);
    }

    protected override float GetAniSpeed()
    {
        return IDLE_SPEED;
    }
}
