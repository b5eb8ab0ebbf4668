/*
 * Defines one mercenary character as content: stats, spawn and weapon settings, sprites per state,
 * held item offsets and localized texts. GetSprite and GetSpriteLength let a caller step through a
 * state's frames. For the same state and frame, GetOffset reads the matching item offset from the
 * linked EntityItemOffsetObject. Name and flavor text come from localization terms built from the
 * content Index.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "New Mercenary Content", menuName = "Content/Mercenary Content")]
public class MercenaryContentObject : ContentObject
{
    #region VARIABLES
    [Header("Properties")]
    public MercenaryType Character = MercenaryType.BirdM;
    public TrinketContentObject[] MercTrinkets = new TrinketContentObject[3];

    [Header("Stats")]
    public float Health = 3;
    public float GroundSpeed = 6;
    public float SwimSpeed = 2;
    public float BuildCooldown = 0.5f;

    [Header("Mercenary Values")]
    [Range(0, 1)]
    public float SpawnChance = 1;
    public float DamageMultiplier = 1;
    public float ShootEnemyRadius = 4;
    public Vector2 MovementActionTime = new Vector2(0.33f, 2);
    public WeaponContentObject DefaultWeapon;
    public bool CanShootOnWater;
    public int LoopsStartAppearing;

    [Header("Sprites")]
    [SerializeField] private Sprite[] sprIdle = new Sprite[8];
    [SerializeField] private Sprite[] sprRun = new Sprite[6];
    [SerializeField] private Sprite[] sprSwim = new Sprite[2];
    [SerializeField] private Sprite sprDead;
    [SerializeField] private Sprite sprStunned;
    [SerializeField] private Sprite[] sprTalk = new Sprite[2];
    [SerializeField] private Sprite sprExtra;

    [Header("Item Offsets")]
    [SerializeField] EntityItemOffsetObject entityItemOffsetObject;
    [SerializeField] private Vector3 extraWeaponOffset = Vector3.zero;

    [Header("FMOD Audio")]
    public FMODAudio AudioHurt;
    #endregion

    #region GETTERS
    public Sprite GetSprite(MercenaryState _aniState, bool _onGround, int _frame)
    {
        // Run, Swim, Talk and Idle clamp the frame to their array's last index, so run frame 8 of
        // six sprites reads index 5. Dead and Stunned ignore the frame, and unlisted states fall
        // through to idle.
        switch (_aniState)
        {
            case MercenaryState.Run:
                return sprRun[Mathf.Min(sprRun.Length - 1, _frame)];
            case MercenaryState.Swim:
                return sprSwim[Mathf.Min(sprSwim.Length - 1, _frame)];
            case MercenaryState.Dead:
                return sprDead;
            case MercenaryState.Stunned:
                return sprStunned;
            case MercenaryState.Talk:
                return sprTalk[Mathf.Min(sprTalk.Length - 1, _frame)];
            default:
                return sprIdle[Mathf.Min(sprIdle.Length - 1, _frame)];
        }
    }
    public int GetSpriteLength(MercenaryState _aniState)
    {
        // Dead, Stunned and unlisted states report 1, so a frame loop shows one sprite. For an
        // unlisted state, that sprite is idle frame 0 from GetSprite.
        switch (_aniState)
        {
            case MercenaryState.Idle:
                return sprIdle.Length;
            case MercenaryState.Run:
                return sprRun.Length;
            case MercenaryState.Swim:
                return sprSwim.Length;
            case MercenaryState.Talk:
                return sprTalk.Length;
            default:
                return 1;
        }
    }
    public Sprite GetExtraSprite()
    {
        return sprExtra;
    }
    public Vector3 GetExtraWeaponOffset()
    {
        return extraWeaponOffset;
    }
    public Vector3 GetOffset(MercenaryState _aniState, int _frame)
    {
        // The offset getters return Vector2, which Unity converts implicitly to a Vector3 with z =
        // 0.
        switch (_aniState)
        {
            case MercenaryState.Run:
                return entityItemOffsetObject.GetOffsetRun(_frame);
            case MercenaryState.Swim:
                return entityItemOffsetObject.GetOffsetSwim(_frame);
            case MercenaryState.Dead:
                return entityItemOffsetObject.GetOffsetDead();
            case MercenaryState.Stunned:
                return entityItemOffsetObject.GetOffsetStunned();
            case MercenaryState.Talk:
                return entityItemOffsetObject.GetOffsetStunned();
            default:
                return entityItemOffsetObject.GetOffsetIdle(_frame);
        }
    }

    /// <summary>
    /// The term is "content_" plus Index plus "_name", so an Index of 12 gives content_12_name.
    /// GetFlavorText follows the same pattern with "_flavor_text".
    /// </summary>
    public string GetCharacterName() { return LocalizationManager.GetTranslation("content_" + Index + "_name"); }
    public string GetFlavorText() { return LocalizationManager.GetTranslation("content_" + Index + "_flavor_text"); }
    #endregion
}
