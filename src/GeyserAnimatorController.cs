/*
 * Animates a geyser and its warning marker from a GeyserState, choosing water or soda sprites by
 * the current biome. In Warning the main sprite is hidden and the two warning renderers show fixed
 * sprites at speed 5 instead of 10. Their colour is set to a full fill on reaching frame 1 and to
 * a thirty fill when the loop ends. Every sprite and sound lookup goes through
 * geyserSpriteContent, which SetupGeyserSpriteContent replaces.
 */
using UnityEngine;

public class GeyserAnimatorController : GeneralAnimatorController
{
    protected const int WARNING_FLASH_FRAME = 1;
    protected const float WARNING_FLASH_SPEED = 5f;
    protected const float IDLE_SPEED = 10f;

    [SerializeField] private GeyserSpriteContentObject geyserSpriteContent;
    [SerializeField] private GeyserSpriteContentObject waterGeyserSpriteContent;
    [SerializeField] private GeyserSpriteContentObject sodaGeyserSpriteContent;

    [Header("Sprite Renderers")]
    [SerializeField] protected SpriteRenderer warningSR;
    [SerializeField] protected SpriteRenderer warningOutlineSR;

    [Header("References")]
    [ReadOnly]
    [SerializeField] protected GeyserState aniState = GeyserState.Idle;

    // -------------------------------------------

    protected override void Update()
    {
        base.Update();
    }

    // ------------------ SETTING STATES -------------
    public void SetAniState(GeyserState _aniState)
    {
        if (_aniState != aniState) ResetFrame();

        aniState = _aniState;
    }

    public void DisableMainSprites()
    {
        sr.enabled = false;
    }

    public void SetupGeyserSpriteContent()
    {
        // Without a GameManager instance the water set is used, so a geyser still gets sprites in
        // a scene that has none.
        if(GameManager.Instance != null && GameManager.Instance.GetCurrentBiome().Biome == BiomeType.SodaSea)
        {
            geyserSpriteContent = sodaGeyserSpriteContent;
        }
        else
        {
            geyserSpriteContent = waterGeyserSpriteContent;
        }
    }

    public void PlayGeyserSound(Transform _trans)
    {
        geyserSpriteContent.GetGeyserSound().PlaySpacialInstance(_trans, false);
    }

    public void WarningFlashColor(WarningColorFillType _warningColorFillType)
    {
        EnemyController.WarningFlashColor(warningSR, _warningColorFillType, true);
        EnemyController.WarningFlashColor(warningOutlineSR, _warningColorFillType, false);
    }

    protected override void SpriteLogic()
    {
        // maxFrame still comes from the state's sprite length in Warning. It sets how long each
        // flash cycle lasts, even though the warning sprites don't change per frame.
        maxFrame = geyserSpriteContent.GetSpriteLength(aniState);

        if (aniState == GeyserState.Warning)
        {
            warningSR.enabled = true;
            warningOutlineSR.enabled = true;
            sr.enabled = false;

            warningSR.sprite = geyserSpriteContent.GetWarningSprite(false);
            warningOutlineSR.sprite = geyserSpriteContent.GetWarningSprite(true);
        }
        else
        {
            warningSR.enabled = false;
            warningOutlineSR.enabled = false;
            sr.enabled = true;

            sr.sprite = geyserSpriteContent.GetSprite(aniState, currentFrame);
        }
    }

    protected override void AnimationLogicActions(int _prevFrame)
    {
        // warning frame change
        if (aniState == GeyserState.Warning && currentFrame == WARNING_FLASH_FRAME && _prevFrame != currentFrame)
        {
            WarningFlashColor(WarningColorFillType.Full);
        }
    }

    protected override float GetAniSpeed()
    {
        if(aniState == GeyserState.Warning)
        {
            return WARNING_FLASH_SPEED;
        }
        else
        {
            return IDLE_SPEED;
        }
    }

    protected override void EndOfAnimationActions()
    {
        // warning flash timer
        if (aniState == GeyserState.Warning)
        {
            WarningFlashColor(WarningColorFillType.Thirty);
        }
    }
}
