/*
 * Playable-character asset holding stats, default and ghost gear, skins, UI icons, audio and
 * display offsets. Every text getter builds a localization term at call time: name and flavor text
 * use Index, while the ability, super raft, passive and breath texts use CharacterName. Renaming
 * either field therefore needs matching terms under the new key. GetOffset forwards to the
 * assigned EntityItemOffsetObject and picks a lookup from the animation state.
 */
using Torrolin.Works;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Character Content", menuName = "Content/Character Content")]
public class CharacterContentObject : ContentObject {
    [Header("Properties")]
    public bool Playable = true;
    public int CharacterOrder;
    public CharacterType Character;
    /// <summary>
    /// Used as the key fragment in the menu_info_* terms below; for example, CharacterName "x"
    /// makes GetAbilityName look up menu_info_ability_x_name.
    /// </summary>
    public string CharacterName = "";
    public Color Color = Color.white;

    [Header("Stats")]
    public float Health = 3;
    public int RaftStock = 3;
    public int Difficulty = 3;
    public float GhostSpeed = 7;
    public float GroundSpeed = 6;
    public float SwimSpeed = 2;
    public float BuildCooldown = 0.5f;
    public float ActiveAbilityCooldown = 3f;
    public Color GhostColor = Color.white;

    [Header("Content Objects")]
    public RaftContentObject DefaultSuperRaft;
    public WeaponContentObject DefaultWeapon;
    public WeaponContentObject AlternateWeapon;
    public bool CanShootOnWater;

    [Header("Images")]
    public List<SkinContentObject> Skins;
    public Sprite AirBubbleFull;
    public Sprite AirBubbleHalf;

    [Header("UI Icons")]
    [SerializeField] private Sprite abilityIcon;
    [SerializeField] private Sprite superRaftIcon;
    [SerializeField] private Sprite passiveIcon;
    [SerializeField] private Sprite breathIcon;

    [Header("FMOD Audio")]
    public FMODAudio AudioChoose;
    public FMODAudio AudioHurt;
    public FMODAudio AudioSpecial1;
    public FMODAudio AudioSpecial2;
    public FMODAudio AudioSpecial3;

    [Header("Ghost")]
    public WeaponContentObject GhostWeapon;
    public HammerContentObject GhostHammer;
    public Color[] GhostPortalColors;

    [Header("Item Offsets")]
    [SerializeField] private EntityItemOffsetObject entityItemOffsetObject;

    [Header("Other")]
    public WeaponContentObject SpecialWeaponContent1;
    public WeaponContentObject SpecialWeaponContent2;
    public Sprite SpecialImage1;
    public Sprite SpecialImage2;
    public GameObject CharacterParticleEffect1;
    public GameObject CharacterParticleEffect2;

    [Header("Prompts")]
    public Prompt PromptActiveAbility;

    [Header("UI Values")]
    public Vector2 PortraitDisplayOffset = Vector2.zero;
    public Vector4 BannerPortraitDisplayOffset = Vector4.zero;
    public Vector2 PunchCardDisplayOffset = Vector2.zero;
    public Vector2 PunchCardDisplaySize = Vector2.zero;

    /// <summary>
    /// Reads content_{Index}_name, the same term the inherited GetName uses, since this class does
    /// not override GetName.
    /// </summary>
    public string GetCharacterName() {
        return I2.Loc.LocalizationManager.GetTranslation($"content_{Index}_name");
    }
    public string GetFlavorText() {
        return I2.Loc.LocalizationManager.GetTranslation($"content_{Index}_flavor_text");
    }
    /// <summary>
    /// The eight ability, super raft, passive and breath getters share the pattern
    /// menu_info_{section}_{CharacterName}_{name or info}.
    /// </summary>
    public string GetAbilityName() {
        return I2.Loc.LocalizationManager.GetTranslation($"menu_info_ability_{CharacterName}_name");
    }
    public string GetAbilityInfo() {
        return I2.Loc.LocalizationManager.GetTranslation($"menu_info_ability_{CharacterName}_info");
    }
    public string GetSuperRaftName() {
        return I2.Loc.LocalizationManager.GetTranslation($"menu_info_super_raft_{CharacterName}_name");
    }
    public string GetSuperRaftInfo() {
        return I2.Loc.LocalizationManager.GetTranslation($"menu_info_super_raft_{CharacterName}_info");
    }
    public string GetPassiveName() {
        return I2.Loc.LocalizationManager.GetTranslation($"menu_info_passive_{CharacterName}_name");
    }
    public string GetPassiveInfo() {
        return I2.Loc.LocalizationManager.GetTranslation($"menu_info_passive_{CharacterName}_info");
    }
    public string GetBreathName() {
        return I2.Loc.LocalizationManager.GetTranslation($"menu_info_breath_{CharacterName}_name");
    }
    public string GetBreathInfo() {
        return I2.Loc.LocalizationManager.GetTranslation($"menu_info_breath_{CharacterName}_info");
    }
    public Sprite GetAbilityIcon() {
        return abilityIcon;
    }
    public Sprite GetSuperRaftIcon() {
        return superRaftIcon;
    }
    public Sprite GetPassiveIcon() {
        return passiveIcon;
    }
    public Sprite GetBreathIcon() {
        return breathIcon;
    }
    /// <summary>
    /// Run, Swim and the default branch pass _frame to a per-frame lookup. GhostRun, Dead, Stunned,
    /// Roll and Angry each use a single offset and ignore _frame.
    /// </summary>
    public Vector3 GetOffset(PlayerAniState _aniState, int _frame) {
        switch (_aniState) {
            case PlayerAniState.Run:
                return entityItemOffsetObject.GetOffsetRun(_frame);

            case PlayerAniState.Swim:
                return entityItemOffsetObject.GetOffsetSwim(_frame);

            case PlayerAniState.GhostRun:
                return entityItemOffsetObject.GetOffsetGhostRun();

            case PlayerAniState.Dead:
                return entityItemOffsetObject.GetOffsetDead();

            case PlayerAniState.Stunned:
                return entityItemOffsetObject.GetOffsetStunned();

            case PlayerAniState.Roll:
                return entityItemOffsetObject.GetOffsetHelvetiRoll();

            case PlayerAniState.Angry:
                return entityItemOffsetObject.GetOffsetRobotoAngry();

            // Idle and any state not listed above land here.
            default:
                return entityItemOffsetObject.GetOffsetIdle(_frame);
        }
    }
}
