/*
 * A shopkeeper that waits a quarter second after setup, asks the hub manager to generate the daily
 * shop items, and then each frame shows an exclamation point while any daily item is still locked
 * and the player's coins cover its cost.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CosmeticShopKeepController : HubShopKeepController {
    [Header("Cosmetic Shopkeep")]
    [SerializeField] private SpriteRenderer srExclamationPoint;

    private ContentObject dailyItemChecking;

    private bool setup = false;

    protected override void Setup() {
        base.Setup();
        // Coroutines can't start on an inactive object, so an inactive shopkeep never generates
        // daily items and never shows the point.
        if (gameObject.activeSelf) {
            StartCoroutine(SetupDailyItems());
        }
    }
    private IEnumerator SetupDailyItems() {
        // setup stays false until generation has run, so Update skips the exclamation check until
        // then.
        yield return CoolFunctions.GetWait(0.25f);
        HubManager.Instance.GenerateDailyShopItems(npcContentObject);
        setup = true;
    }

    protected override void Update() {
        base.Update();

        if (setup) {
            ExclamationPointLogic();
        }
    }

    private void ExclamationPointLogic() {
        bool showPoint = false;
        for (int i = 0; i < HubManager.COSMETIC_SHOP_ITEM_COUNT; i++) {
            dailyItemChecking = HubManager.Instance.GetDailyShopItem(npcContentObject.NpcType, i);
            if (dailyItemChecking != null) {
                // The loop stops at the first locked, affordable item, and null slots are skipped,
                // so with no items the point stays hidden.
                if (!dailyItemChecking.GetUnlocked() && StatsManager.Instance.GetCoins() >= dailyItemChecking.ShopCost) {
                    showPoint = true;
                    break;
                }
            }
        }
        srExclamationPoint.enabled = showPoint;
    }
}
