/*
 * Emote asset that reports the Emotes category. One sprite serves as icon and portrait for every
 * icon type, and a sound goes with it. The name comes from content_{Index}_name and the type label
 * from the game_emote term.
 */
using I2.Loc;
using UnityEngine;

[CreateAssetMenu(fileName = "New Emote Content", menuName = "Content/Emote Content")]
public class EmoteContentObject : ContentObject {
    [Header("Properties")]
    public Sprite EmoteSprite;
    public FMODAudio EmoteSound;

    private const string TERM_EMOTE = "game_emote";

    public override string GetName() {
        return LocalizationManager.GetTranslation($"content_{Index}_name");
    }
    public override Sprite GetIcon(ContentIconType _contentIconType = ContentIconType.Default) {
        return EmoteSprite;
    }
    public override Sprite GetPortrait() {
        return EmoteSprite;
    }
    public override ContentCategoryType GetContentType() {
        return ContentCategoryType.Emotes;
    }
    public override string GetContentTypeName() {
        return LocalizationManager.GetTermTranslation(TERM_EMOTE);
    }
}
