/*
 * Asset for a player skin: the character it belongs to, its portrait and icon, and sprites for
 * each player animation state. GetSprite maps a state and frame to a sprite, and GetSpriteLength
 * tells the animator how many frames that state has. Multi-frame states index into arrays, while
 * one-pose states return a single sprite. Localized names come from terms built from Index.
 */
using DG.Tweening;
using I2.Loc;
using System;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "New Skin Content", menuName = "Content/Skin Content")]
public class SkinContentObject : ContentObject
{
    private const string TERM_SKIN = "game_skin";

    [Header("Properties")]
    public CharacterType PlayerCharacter;

    public Sprite Portrait;
    public Sprite Icon;

    public float CharacterItemScaleSize = 1f;

    [SerializeField]
    Sprite sprDead;
    [SerializeField]
    Sprite sprStunned;
    [SerializeField]
    Sprite sprInChest;

    [Header("Character Specific Sprites")]
    [SerializeField]
    Sprite sprHelvetiRoll;
    [SerializeField]
    Sprite sprUnderWater;
    [SerializeField]
    Sprite sprRobotoAngry;

    [SerializeField]
    Sprite sprBetaSlide;
    [SerializeField]
    Sprite sprBetaHiFive;

    [Header("Sprites")]
    [SerializeField]
    Sprite[] sprIdle = new Sprite[8];
    [SerializeField]
    Sprite[] sprRun = new Sprite[6];
    [SerializeField]
    Sprite[] sprSwim = new Sprite[2];

    [SerializeField]
    Sprite[] sprGhostIdle = new Sprite[8];
    [SerializeField]
    Sprite[] sprGhostRun = new Sprite[4];

    [SerializeField]
    Sprite[] sprChauncyEmerge = new Sprite[4];

    public Sprite GetSprite(PlayerAniState _aniState, int _frame)
    {
        switch (_aniState)
        {
            // The default case covers Idle and any state not listed below, so an unknown state
            // shows idle frames. Frames past the end hold on the last one; for example, Run with 6
            // sprites at frame 9 returns index 5.
            default:
                return sprIdle[Mathf.Min(sprIdle.Length - 1, _frame)];
            case PlayerAniState.Run:
                return sprRun[Mathf.Min(sprRun.Length - 1, _frame)];
            case PlayerAniState.Swim:
                return sprSwim[Mathf.Min(sprSwim.Length - 1, _frame)];
            case PlayerAniState.GhostIdle:
                return sprGhostIdle[Mathf.Min(sprGhostIdle.Length - 1, _frame)];
            case PlayerAniState.GhostRun:
                return sprGhostRun[Mathf.Min(sprGhostRun.Length - 1, _frame)];
            // Single-pose states ignore the frame. A character-specific pose that is not assigned
            // on this skin's asset returns null.
            case PlayerAniState.Dead:
                return sprDead;
            case PlayerAniState.Stunned:
                return sprStunned;
            case PlayerAniState.InChest:
                return sprInChest;
            case PlayerAniState.Roll:
                return sprHelvetiRoll;
            case PlayerAniState.Angry:
                return sprRobotoAngry;
            case PlayerAniState.Slide:
                return sprBetaSlide;
            case PlayerAniState.HiFive:
                return sprBetaHiFive;

            case PlayerAniState.Underwater:
                return sprUnderWater;

            // Emerge is the only one-off state with multiple frames. GetSpriteLength reports its
            // array length so that it animates.
            case PlayerAniState.Emerge:
                return sprChauncyEmerge[Mathf.Min(sprChauncyEmerge.Length - 1, _frame)];
        }
    }

    public int GetSpriteLength(PlayerAniState _aniState)
    {
        switch (_aniState)
        {
            case PlayerAniState.Idle:
                return sprIdle.Length;
            case PlayerAniState.Run:
                return sprRun.Length;
            case PlayerAniState.Swim:
                return sprSwim.Length;
            case PlayerAniState.GhostIdle:
                return sprGhostIdle.Length;
            case PlayerAniState.GhostRun:
                return sprGhostRun.Length;
            case PlayerAniState.Emerge:
                return sprChauncyEmerge.Length;
        }
        // Single-pose states and any unlisted state report 1 frame, so the animator stays on frame
        // 0. An unlisted state therefore shows only the first idle frame, even though GetSprite
        // would accept more.
        return 1;
    }

    public override string GetName()
    {
        return LocalizationManager.GetTranslation("content_" + Index + "_name");
    }

    public override string GetContentTypeName()
    {
        return LocalizationManager.GetTermTranslation(TERM_SKIN);
    }

    public override Sprite GetIcon(ContentIconType _contentIconType = ContentIconType.Default)
    {
        return Icon;
    }

    public override Sprite GetPortrait()
    {
        return Portrait;
    }

    public override ContentCategoryType GetContentType()
    {
        return ContentCategoryType.Skins;
    }
}
