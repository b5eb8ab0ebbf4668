using I2.Loc;
using UnityEngine;

/// <summary>
/// Unlock entry that grants one random locked trinket of UnlockRarity.
/// </summary>
[CreateAssetMenuAttribute(fileName = "New Trinket Unlock Content", menuName = "Content/Trinket Unlock Content")]
public class TrinketUnlockContentObject : ContentObject
{
    [Header("Properties")]
    public Sprite IconSprite;

    public override string GetName()
    {
        return LocalizationManager.GetTranslation("content_" + Index + "_name");
    }
    public override Sprite GetIcon(ContentIconType _contentIconType = ContentIconType.Default)
    {
        return IconSprite;
    }
    public override Sprite GetPortrait()
    {
        return IconSprite;
    }
    public override ContentCategoryType GetContentType()
    {
        return ContentCategoryType.Trinkets;
    }
    /// <summary>
    /// It counts as unlocked only when the hub reports none of this rarity left. Outside the hub it
    /// always reads as locked.
    /// </summary>
    public override bool GetUnlocked()
    {
        if (HubManager.Instance != null)
        {
            if (HubManager.Instance.GetHubShopMenuController().GetTrinketsLeftToUnlock(UnlockRarity) > 0) return false;
            else return true;
        }

        return false;
    }
    public override void UnlockContent(bool _save = true)
    {
        //Ok so just calling an unlock doesn't do anything yet, we need to let the hub shop decide what to pick and unlock
        //That way we can reveal them one by one and sequence is right
        //Let's pick something random here though just in case

        //Grab all trinkets
        var _trinkets = Singleton<ContentManager>.Instance.GetAllTrinketList();

        //Prevent infinite loop by limiting attempts
        int _tries = 100000;
        // If no locked trinket of this rarity exists, the loop runs out of tries and unlocks
        // nothing. An empty trinket list throws on the index.
        while (_tries > 0)
        {
            _tries--;
            int i = Random.Range(0, _trinkets.Count);

            //If this one is the correct rarity and is locked
            if (_trinkets[i].TrinketRarity == UnlockRarity && !_trinkets[i].GetUnlocked())
            {
                // Only the popup is called here. Persisting the unlock is left to that call.
                Singleton<MainManager>.Instance.CallUnlockPopup(_trinkets[i], null, true);

                if (HubManager.Instance != null)
                    HubManager.Instance.GetHubShopMenuController().DecrementTrinketsLeftToUnlock(UnlockRarity);

                break;
            }
        }
    }
}
