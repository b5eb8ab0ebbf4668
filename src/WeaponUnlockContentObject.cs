/*
 * Represents an unlockable weapon entry whose state lives in the game save under keys built from
 * UnlockIndex1 and UnlockIndex2. GetUnlocked reads one key, and UnlockContent writes both, saving
 * the file if asked.
 */
using I2.Loc;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "New Weapon Unlock Content", menuName = "Content/Weapon Unlock Content")]
public class WeaponUnlockContentObject : ContentObject
{
    private const string TERM_WEAPON = "menu_info_weapon";

    [Header("Properties")]
    public bool AllWeaponsUnlocked = false;
    public Sprite IconSprite;

    public string UnlockIndex1 = "";
    public string UnlockIndex2 = "";

    public override string GetName()
    {
        // With AllWeaponsUnlocked set, the term drops the "_name" suffix and is just content_ plus
        // Index.
        if (AllWeaponsUnlocked)
            return LocalizationManager.GetTranslation("content_" + Index);
        else return LocalizationManager.GetTranslation("content_" + Index + "_name");
    }
    public override string GetContentTypeName()
    {
        return LocalizationManager.GetTermTranslation(TERM_WEAPON);
    }
    public override Sprite GetIcon(ContentIconType _contentIconType = ContentIconType.Default)
    {
        return IconSprite;
    }
    public override ContentCategoryType GetContentType()
    {
        return ContentCategoryType.Weapons;
    }
    public override bool GetUnlocked()
    {
        // Only UnlockIndex1 decides the result: an index of "A" reads the key UNLOCKED_A, with
        // UnlockedByDefault passed along.
        return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetGameSaveFile(),
            "UNLOCKED_" + UnlockIndex1, UnlockedByDefault);
    }
    public override void UnlockContent(bool _save = true)
    {
        // Empty indexes are skipped, so no bare UNLOCKED_ key is written. Passing false for _save
        // leaves the data unsaved, so a caller can batch several unlocks into one Save.
        if (UnlockIndex1 != "") Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetGameSaveFile(),
            "UNLOCKED_" + UnlockIndex1, true);

        if (UnlockIndex2 != "") Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetGameSaveFile(),
            "UNLOCKED_" + UnlockIndex2, true);

        if (_save) Singleton<Torrolin.Works.SavingManager>.Instance.Save(Singleton<StatsManager>.Instance.GetGameSaveFile());
    }
}
