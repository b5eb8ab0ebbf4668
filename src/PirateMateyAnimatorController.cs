/*
 * Plays a single looping animation for the pirate matey at speed 8, with no states, and sets the
 * separate sword renderer's sprite once.
 */
using UnityEngine;

public class PirateMateyAnimatorController : GeneralAnimatorController
{
    protected const float IDLE_SPEED = 8f;

    [Header("References")]
    [SerializeField] private PirateMateySpriteContentObject pirateMateySpriteContent;
    [SerializeField] private SpriteRenderer swordSR;

    // -------------------------------------------

    protected override void Awake()
    {
        base.Awake();

        // set the sword sprite
        swordSR.sprite = pirateMateySpriteContent.GetSwordSprite();
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void SpriteLogic()
    {
        // sets the sprites
        sr.sprite = pirateMateySpriteContent.GetSprite(currentFrame);
        maxFrame = pirateMateySpriteContent.GetSpriteLength();
    }

    protected override float GetAniSpeed()
    {
        return IDLE_SPEED;
    }
}
