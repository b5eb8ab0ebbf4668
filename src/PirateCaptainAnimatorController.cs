using UnityEngine;

/// <summary>
/// Runs two frame tracks: the body, and a gun that spins on its own counter.
/// </summary>
public class PirateCaptainAnimatorController : DoubleAnimatorController
{
    protected const float IDLE_SPEED = 8f;
    protected const float GUN_SPIN_SPEED = 40f;

    [Header("References")]
    [SerializeField] private PirateCaptainSpriteContentObject pirateSpriteContent;

    [Header("Values")]
    [ReadOnly]
    [SerializeField] protected bool moving;
    [ReadOnly]
    [SerializeField] protected bool spinning;

    // -------------------------------------------

    protected override void Update()
    {
        base.Update();
    }

    // ------------------ SETTING STATES -------------
    public void SetAniState(bool _moving, bool _spinning)
    {
        // resets the check frame if the value does not match
        if (_moving != moving) ResetFrame();
        //  resets doubleframe if animaiton value does not match
        if (_spinning != spinning) ResetDoubleFrame();

        // set the values
        moving = _moving;
        spinning = _spinning;
    }

    protected override void SpriteLogic()
    {
        // sets the sprites
        sr.sprite = pirateSpriteContent.GetSprite(moving, currentFrame);
        maxFrame = pirateSpriteContent.GetSpriteLength(moving);
        // sets the doublesprites
        DOUBLE_sr.sprite = pirateSpriteContent.GetGunSprite(spinning, DOUBLE_currentFrame);
        DOUBLE_maxFrame = pirateSpriteContent.GetGunSpriteLength(spinning);
    }

    protected override float GetAniSpeed()
    {
        return IDLE_SPEED;
    }

    protected override float GetDoubleAniSpeed()
    {
        // The gun spins at 40 frames per second, five times the body speed.
        return GUN_SPIN_SPEED;
    }
}
