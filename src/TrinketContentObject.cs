/*
 * Asset defining a trinket: its type, rarity, spawn chance, stack limit and icon, plus localized
 * name and info text built from Index. GetTrinketInfo can splice one extra term into the info
 * text.
 */
using DG.Tweening;
using I2.Loc;
using System;
using UnityEngine;


[CreateAssetMenuAttribute(fileName = "New Trinket Content", menuName = "Content/Trinket Content")]
public class TrinketContentObject : ContentObject
{
    private const string TERM_TRINKET = "game_trinkets";

    [Header("Properties")]
    public TrinketType Trinket;

    public RarityType TrinketRarity;
    public TrinketExtraType ExtraType;


    [Range(0, 1)]
    public float SpawnChance = 1f;

    public int StackMax = 20;

    public bool MultiplayerOnly;

    [Header("Extra Text")]
    public bool translateInsertTerm;
    public string insertTerm = "";

    [Header("References")]
    public Sprite Icon;

    public override string GetName()
    {
        return LocalizationManager.GetTranslation("content_" + Index + "_name");
    }

    public override ContentCategoryType GetContentType()
    {
        return ContentCategoryType.Trinkets;
    }
    public override string GetContentTypeName()
    {
        return LocalizationManager.GetTermTranslation(TERM_TRINKET);
    }
    public string GetTrinketInfo()
    {
        string infoText = LocalizationManager.GetTranslation("content_" + Index + "_info");

        //* Add terms if applicable
        if (insertTerm != "")
        {
            string translatedTerm = insertTerm;
            if (translateInsertTerm)
            {
                translatedTerm = LocalizationManager.GetTranslation(insertTerm);
            }

            // For example, info text "Gain {0}" with insertTerm "abc" and translateInsertTerm off
            // gives "Gain abc".
            infoText = string.Format(infoText, translatedTerm);
        }

        return infoText;
    }

    public override Sprite GetPortrait()
    {
        return Icon;
    }
    public override Sprite GetIcon(ContentIconType _contentIconType = ContentIconType.Default)
    {
        return Icon;
    }
}
