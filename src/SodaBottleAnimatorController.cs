/*
 * Animates a soda bottle from a SodaBottleState at a fixed speed of 5, with a foam layer shown
 * only in the Water state. Each sprite update sets the foam renderer's visibility, so leaving
 * Water hides the foam on the next update.
 */
using UnityEngine;

public class SodaBottleAnimatorController : GeneralAnimatorController
{
    protected const float IDLE_SPEED = 5f;

    //-----
    [Header("References")]
    [ReadOnly]
    [SerializeField] protected SodaBottleState aniState;
    [SerializeField] private SodaBottleSpriteContentObject sodaBottleSpriteContent;
    [SerializeField] private SpriteRenderer foamSR;

    // -------------------------------------------

    protected override void Update()
    {
        base.Update();
    }

    // ------------------ SETTING STATES -------------
    public void SetAniState(SodaBottleState _aniState)
    {
        if (_aniState != aniState) ResetFrame();

        aniState = _aniState;
    }

    protected override void SpriteLogic()
    {
        sr.sprite = sodaBottleSpriteContent.GetSprite(aniState, currentFrame);
        // maxFrame comes from the bottle sprites, and the Water foam uses the same frame index, so
        // the foam frames follow the body frames.
        maxFrame = sodaBottleSpriteContent.GetSpriteLength(aniState);

        // Foam is hidden outside Water, so other states need no foam frames.
        if(aniState == SodaBottleState.Water)
        {
            foamSR.enabled = true;
            foamSR.sprite = sodaBottleSpriteContent.GetFoamSprite(aniState, currentFrame);
        }
        else
        {
            foamSR.enabled = false;
        }
    }

    protected override float GetAniSpeed()
    {
        return IDLE_SPEED;
    }
}
