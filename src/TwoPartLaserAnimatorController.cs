using UnityEngine;

/// <summary>
/// Animates a laser as a top sprite plus a bottom sprite that is tiled to laserSize.
/// </summary>
public class TwoPartLaserAnimatorController : GeneralAnimatorController
{
    [Header("Laser Values")]
    [SerializeField]
    private TwoPartLaserState aniState;
    [SerializeField]
    private Vector2 laserSize = new Vector2(2, 50);

    [Header("Laser References")]
    [SerializeField]
    private KrakenInkLaserController laserBulletRef;
    [SerializeField]
    private SpriteRenderer laserBotSR;
    [SerializeField]
    private TwoPartLaserSpriteContentObject laserSpriteContent;

    // Setters

    public void SetAniState(TwoPartLaserState _aniState)
    {
        if (_aniState != aniState)
        {
            ResetFrame();
        }
        aniState = _aniState;
    }

    public void SetupLaserStretch()
    {
        laserBotSR.drawMode = SpriteDrawMode.Tiled;
        laserBotSR.size = laserSize;
    }

    // Handling

    protected override void SpriteLogic()
    {
        // Normal Sprite
        sr.sprite = laserSpriteContent.GetTopSprite(aniState, currentFrame);

        // Real Sprite
        laserBotSR.sprite = laserSpriteContent.GetBotSprite(aniState, currentFrame);
        maxFrame = laserSpriteContent.GetSpriteLength(aniState);

        // Has Laser Sprite, Setup Stretch
        if (laserBotSR.sprite != null)
        {
            // Resizes only when the size differs, since the tiled setup does not need redoing
            // every frame.
            if (laserBotSR.size != laserSize)
            {
                SetupLaserStretch();
            }
        }
    }

    /// <summary>
    /// Flash runs into Start, then Start into Idle; only reaching Idle turns the hitbox on, so
    /// damage waits for the start animation to finish. Idle itself loops with no change.
    /// </summary>
    protected override void EndOfAnimationActions()
    {
        switch (aniState)
        {
            case TwoPartLaserState.Flash:
                {
                    SetAniState(TwoPartLaserState.Start);
                    break;
                }

            case TwoPartLaserState.Start:
                {
                    SetAniState(TwoPartLaserState.Idle);
                    laserBulletRef.SetHitboxEnabled(true);
                    break;
                }
        }
    }
}
