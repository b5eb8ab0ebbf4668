/*
 * Asset defining a raft: its type, level, rarity, stats, attached weapon, art and sound. Animation
 * frames are stored per phase (Idle, Ready, Action) in a main set and an extra set. Callers pair
 * GetSpriteLength with GetSprite, or the Extra versions, to step through a phase. A phase outside
 * those three falls back to the idle frames and a length of 1. Localized name and info text are
 * looked up by terms built from Index.
 */
using DG.Tweening;
using I2.Loc;
using System;
using UnityEngine;


[CreateAssetMenuAttribute(fileName = "New Raft Content", menuName = "Content/Raft Content")]
public class RaftContentObject : ContentObject
{
    private const string TERM_SUPER_RAFT = "menu_info_super_raft";

    [Header("Properties")]
    public RaftType RaftType;

    public RaftLevel RaftLevel;
    public RaftBuildPoofType BuildPoofType;

    public RarityType Rarity;

    public int RaftOrder = -1;

    public WeaponContentObject RaftWeapon;

    [Header("Values")]
    public int Health = 1;

    public float RaftCost = 1;
    public float DamageMultiplier = 1;
    public float EffectPower;
    public float Cooldown;

    public Color ExtraSpriteColor = Color.white;

    public bool AnimateLoop;
    public bool UseExtraSprite;
    public bool FacingRotateExtraSprite;

    public Vector2 ExtraSpriteOffset = Vector2.zero;

    [Header("Art")]
    [SerializeField]
    Sprite Icon;

    [SerializeField]
    Sprite fullSprite;

    [SerializeField]
    Material raftBreakMaterial;

    [Header("Gameplay")]
    [SerializeField]
    protected Sprite[] sprIdle = new Sprite[2];
    [SerializeField]
    protected Sprite[] sprReady = new Sprite[2];
    [SerializeField]
    protected Sprite[] sprAction = new Sprite[2];

    [Header("Other Sprites")]
    [SerializeField]
    protected Sprite[] sprExtraIdle = new Sprite[2];
    [SerializeField]
    protected Sprite[] sprExtraReady = new Sprite[2];
    [SerializeField]
    protected Sprite[] sprExtraAction = new Sprite[2];

    [Header("Sounds")]
    [SerializeField]
    protected FMODAudio audioProc;

    public Sprite GetSprite(RaftPhase _phase, int _frame)
    {
        switch (_phase)
        {
            case RaftPhase.Idle:
                // Idle clamps the frame at both ends, so a negative frame returns index 0. Ready
                // and Action only cap the top, so frame 5 with 2 sprites returns index 1.
                return sprIdle[Mathf.Clamp(_frame, 0, sprIdle.Length - 1)];
            case RaftPhase.Ready:
                return sprReady[Mathf.Min(sprReady.Length - 1, _frame)];
            case RaftPhase.Action:
                return sprAction[Mathf.Min(sprAction.Length - 1, _frame)];
        }
        // Reached only for a phase that no case matches. It returns an idle frame so the caller
        // still gets a sprite.
        return sprIdle[Mathf.Clamp(_frame, 0, sprIdle.Length - 1)];
    }
    public int GetSpriteLength(RaftPhase _phase)
    {
        switch (_phase)
        {
            case RaftPhase.Idle:
                return sprIdle.Length;
            case RaftPhase.Ready:
                return sprReady.Length;
            case RaftPhase.Action:
                return sprAction.Length;
        }
        // A length of 1 for an unmatched phase keeps the frame counter at 0, which the idle
        // fallback in GetSprite accepts.
        return 1;
    }

    public Sprite GetExtraSprite(RaftPhase _phase, int _frame)
    {
        switch (_phase)
        {
            case RaftPhase.Idle:
                return sprExtraIdle[Mathf.Min(sprExtraIdle.Length - 1, _frame)];
            case RaftPhase.Ready:
                return sprExtraReady[Mathf.Min(sprExtraReady.Length - 1, _frame)];
            case RaftPhase.Action:
                return sprExtraAction[Mathf.Min(sprExtraAction.Length - 1, _frame)];
        }
        // Extra frames cap only the top, like Ready and Action above. An unmatched phase uses the
        // extra idle frames.
        return sprExtraIdle[Mathf.Min(sprExtraIdle.Length - 1, _frame)];
    }
    public int GetExtraSpriteLength(RaftPhase _phase)
    {
        switch (_phase)
        {
            case RaftPhase.Idle:
                return sprExtraIdle.Length;
            case RaftPhase.Ready:
                return sprExtraReady.Length;
            case RaftPhase.Action:
                return sprExtraAction.Length;
        }
        return 1;
    }

    public Material GetRaftBreakMaterial()
    {
        return raftBreakMaterial;
    }

    public override string GetName()
    {
        return LocalizationManager.GetTranslation("content_" + Index + "_name");
    }
    public override string GetContentTypeName()
    {
        return LocalizationManager.GetTermTranslation(TERM_SUPER_RAFT);
    }
    public string GetRaftInfo()
    {
        return LocalizationManager.GetTranslation("content_" + Index + "_info");
    }

    /// <summary>
    /// Portrait and icon both return the same Icon sprite. fullSprite is exposed only through
    /// GetFullSprite.
    /// </summary>
    public override Sprite GetPortrait()
    {
        return Icon;
    }
    public override Sprite GetIcon(ContentIconType _contentIconType = ContentIconType.Default)
    {
        return Icon;
    }
    public Sprite GetFullSprite()
    {
        return fullSprite;
    }

    public FMODAudio GetAudioProc()
    {
        return audioProc;
    }
}
