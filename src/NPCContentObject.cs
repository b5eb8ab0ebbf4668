/*
 * Asset describing an NPC: its type, shop settings, portrait, dialogues, audio and idle animation
 * frames. The first shop slot is picked from a per-day seed combined with this asset's offset.
 * Localized names and the hub rescue flag in StatsManager are keyed by the asset's Index, so each
 * NPC asset has its own.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

[CreateAssetMenu(fileName = "New NPC Content", menuName = "Content/NPC Content")]
public class NPCContentObject : ContentObject
{
    private const string SAVE_HUB_RESCUE_DIALOGUE_SHOWN = "save_hub_rescue_dialogue_shown";

    [Header("Type")]
    public NPCType NpcType;
    public string ServiceTerm = "";

    [Header("Shop")]
    public CurrencyType MoneyType = CurrencyType.Coins;
    public List<ContentObject> AvailableCosmeticContent = new List<ContentObject>();

    public int ShopSeedOffset;

    public Sprite ShopItemBoxBacking;

    [Header("Images")]
    public Sprite Portrait;
    public Sprite Icon;

    [Header("Text")]
    public string DialogueCommand = "";
    public string TermDefaultMessage = "";
    public string TermBuyMessage = "";

    [Header("Dialogue")]
    public Dialogue TermRescueInitial;
    public Dialogue TermRescueShipTalk;
    public Dialogue TermRescueHubReturn;

    [Header("Dialogue Offset")]
    public Vector2 DialoguePortraitOffset = Vector2.zero;

    [Header("FMOD Audio")]
    public FMODAudio AudioTypewriter;

    [Header("Sprites")]
    [SerializeField]
    Sprite[] sprIdle = new Sprite[8];


    /// <summary>
    /// Caps the frame at the last sprite, so a counter past the end holds on the final frame. With
    /// 8 sprites, frame 11 returns index 7.
    /// </summary>
    public Sprite GetSprite(int _frame)
    {
        return sprIdle[Mathf.Min(sprIdle.Length - 1, _frame)];
    }
    public int GetSpriteLength()
    {
        return sprIdle.Length;
    }

    public override Sprite GetIcon(ContentIconType _contentIconType = ContentIconType.Default)
    {
        return Icon;
    }

    public override ContentCategoryType GetContentType()
    {
        return ContentCategoryType.Npc;
    }

    public bool GetHubRescueDialogueShown()
    {
        return StatsManager.Instance.GetHubRescueDialogueShown(SAVE_HUB_RESCUE_DIALOGUE_SHOWN + "_" + Index);
    }

    public void SetHubRescueDialogueShown(bool _on)
    {
        StatsManager.Instance.SetHubRescueDialogueShown(SAVE_HUB_RESCUE_DIALOGUE_SHOWN + "_" + Index, _on);
    }

    //* This will give the NPC content a shared Item to sell/give between them
    public ContentObject GetDailyCosmeticShopItem(int _itemCount)
    {
        // -1 remains the seed for every slot except the first; only slot 0 is tied to the daily
        // seed.
        int seed = -1;
        //* Only if we are looking at Item 1 of the shop
        if(_itemCount == 0)
        {
            // Adding ShopSeedOffset gives each NPC asset its own seed for the same day. For
            // example, a daily seed of 500 and an offset of 3 give 503.
            seed = HubManager.Instance.GetLocalDailySeed() + ShopSeedOffset;
        }
        int pickItemIndex = RandomSeedManager.GetRandomIntRaw(seed, 0, AvailableCosmeticContent.Count);
        // The drawn index is used directly, so AvailableCosmeticContent must hold at least one
        // item.
        return AvailableCosmeticContent[pickItemIndex];
    }

    public override string GetName()
    {
        // The display name comes from ServiceTerm, while GetCharacterName reads
        // content_{Index}_name; Index 4 looks up content_4_name.
        return LocalizationManager.GetTranslation(ServiceTerm);
    }
    public string GetCharacterName()
    {
        return LocalizationManager.GetTranslation("content_" + Index + "_name");
    }
    public string GetFlavorText()
    {
        return LocalizationManager.GetTranslation("content_" + Index + "_flavor_text");
    }
}
