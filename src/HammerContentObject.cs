/*
 * Hammer cosmetic asset in the Hammers category. The UI sprite serves as both icon and portrait
 * for any icon type, and HammerSprite and HammerSound are public fields. The name comes from
 * content_{Index}_name and the type label from the game_hammer term.
 */
using I2.Loc;
using UnityEngine;

[CreateAssetMenu(fileName = "New Hammer Content", menuName = "Content/Hammer Content")]
public class HammerContentObject : ContentObject {
    [Header("Properties")]
    public Sprite HammerSprite;
    public Sprite HammerUISprite;
    public FMODAudio HammerSound;

    private const string TERM_HAMMER = "game_hammer";

    public override string GetName() {
        return LocalizationManager.GetTranslation($"content_{Index}_name");
    }
    public override Sprite GetIcon(ContentIconType _contentIconType = ContentIconType.Default) {
        return HammerUISprite;
    }
    public override Sprite GetPortrait() {
        return HammerUISprite;
    }
    public override ContentCategoryType GetContentType() {
        return ContentCategoryType.Hammers;
    }
    public override string GetContentTypeName() {
        return LocalizationManager.GetTermTranslation(TERM_HAMMER);
    }
}
