/*
 * Banner cosmetic asset. Its name comes from the term content_{Index}, which lacks the _name
 * suffix the base class uses, and its type label comes from the game_banner term. IconSprite
 * serves as both icon and portrait, and BannerSprite is handed out through GetBannerSprite.
 */
using I2.Loc;
using UnityEngine;

[CreateAssetMenu(fileName = "New Banner Content", menuName = "Content/Banner Content")]
public class BannerContentObject : ContentObject {
    [Header("Properties")]
    public Sprite BannerSprite;
    public Sprite IconSprite;

    private const string TERM_BANNER = "game_banner";

    public override string GetName() {
        return LocalizationManager.GetTranslation($"content_{Index}");
    }
    public override string GetContentTypeName() {
        return LocalizationManager.GetTermTranslation(TERM_BANNER);
    }
    /// <summary>
    /// The icon type argument is ignored, so every request gets IconSprite.
    /// </summary>
    public override Sprite GetIcon(ContentIconType _contentIconType = ContentIconType.Default) {
        return IconSprite;
    }
    public override Sprite GetPortrait() {
        return IconSprite;
    }
    public override Sprite GetBannerSprite() {
        return BannerSprite;
    }
    public override ContentCategoryType GetContentType() {
        return ContentCategoryType.Banners;
    }
}
