/*
 * Abstract base for the content assets, each keyed by its Index string. The same Index feeds the
 * localization term, the remote-config switch Index_active and the save key UNLOCKED_Index.
 * Changing an asset's Index therefore detaches it from saved unlocks and remote settings.
 */
using Torrolin.Works;
using UnityEngine;

public abstract class ContentObject : ScriptableObject {
    [Header("Content")]
    public string Index = "";
    public int ShopCost = -1;
    public int SecondaryCost = -1;
    public string AchievmentIndex = "";

    [Header("Unlocks")]
    public bool UnlockedByDefault;
    public RarityType UnlockRarity;

    public bool IsActive() {
        // The config value is cast to bool with true as the fallback, so content stays active
        // unless the remote data holds false.
        if ((bool)RemoteConfigManager.Instance.GetData(Index + "_active", true) == false) {
            return false;
        }
        return true;
    }

    //Get
    public virtual string GetName() { return I2.Loc.LocalizationManager.GetTranslation($"content_{Index}_name"); }
    public virtual string GetContentTypeName() { return ""; }
    public string GetNamePlusContentName() { return GetName() + " " + GetContentTypeName(); }
    public virtual Sprite GetIcon(ContentIconType _contentIconType = ContentIconType.Default) { return null; }
    public virtual Sprite GetPortrait() { return null; }
    public virtual Sprite GetBannerSprite() { return null; }
    public virtual ContentCategoryType GetContentType() { return ContentCategoryType.Other; }

    //Unlocked
    public virtual bool GetUnlocked() { return SavingManager.Instance.GetDataAsBool(StatsManager.Instance.GetGameSaveFile(), "UNLOCKED_" + Index, UnlockedByDefault); }
    /// <summary>
    /// When _save is false, the flag is set but no Save call is made here.
    /// </summary>
    public virtual void UnlockContent(bool _save = true) { 
        SavingManager.Instance.SetData(StatsManager.Instance.GetGameSaveFile(), "UNLOCKED_" + Index, true);

        //Save
        if (_save) SavingManager.Instance.Save(StatsManager.Instance.GetGameSaveFile());
    }
}
