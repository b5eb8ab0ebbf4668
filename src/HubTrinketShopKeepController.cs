/*
 * Adds an exclamation mark to the hub shopkeeper that shows when the player's bottles can buy a
 * trinket of some rarity that still has items left. Once the base setup leaves the object active,
 * the shop menu controller is fetched after a short delay. Each frame the mark is then recomputed
 * from that menu and the bottle count. Until the menu is found, the mark stays hidden.
 */
using System.Collections;
using UnityEngine;

public class HubTrinketShopKeepController : HubShopKeepController
{
    [Header("Cosmetic Shopkeep")]
    [SerializeField] SpriteRenderer srExclamationPoint;

    HubShopMenuController hubShopMenu = null;

    protected override void Setup()
    {
        base.Setup();
        // Only fetch the shop menu if the shopkeep is open.
        if (gameObject.activeSelf)
        {
            // Setup runs from Awake, so the menu is fetched a quarter second later rather than
            // immediately.
            StartCoroutine(SetupHubShopMenu());
        }
    }

    IEnumerator SetupHubShopMenu()
    {
        yield return CoolFunctions.GetWait(0.25f);

        hubShopMenu = HubManager.Instance.GetHubShopMenuController();
    }

    protected override void Update()
    {
        base.Update();

        ExclamationPointLogic();
    }

    void ExclamationPointLogic()
    {
        bool display = false;

        int bottleCount = Singleton<StatsManager>.Instance.GetBottles();

        // If the shop menu has been found.
        if (hubShopMenu != null)
        {
            // Rarities are tried in order: common, rare, epic, cursed. Suppose common trinkets
            // remain but bottles are below the common cost. The check then moves on to rare, and
            // the first tier that is both left and affordable shows the mark.
            if (hubShopMenu.GetCommonTrinketsLeftToUnlock() == true && bottleCount >= HubShopMenuController.TRINKET_COMMON_BASE_COST)
            {
                display = true;
            } else if (hubShopMenu.GetRareTrinketsLeftToUnlock() == true && bottleCount >= HubShopMenuController.TRINKET_RARE_BASE_COST)
            {
                display = true;
            } else if (hubShopMenu.GetEpicTrinketsLeftToUnlock() == true && bottleCount >= HubShopMenuController.TRINKET_EPIC_BASE_COST)
            {
                display = true;
            } else if (hubShopMenu.GetCursedTrinketsLeftToUnlock() == true && bottleCount >= HubShopMenuController.TRINKET_CURSED_BASE_COST)
            {
                display = true;
            }
        }

        srExclamationPoint.enabled = display;
    }
}
