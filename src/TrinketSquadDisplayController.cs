/*
 * One panel of the squad trinket screen, showing a player's icon, money and coins plus a row of
 * pooled trinket icons with stack counts. UpdateTrinketDisplay adds or stacks one trinket
 * instance. trinketCount tracks how many instances the row represents. The squad screen compares
 * that count with TrinketManager totals, calling AddTrinketCount to follow count changes and
 * ResetTrinkets to wipe the row when they diverge.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrinketSquadDisplayController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private CanvasGroup canvasGroup = null;
    [SerializeField] private Image playerIcon = null;
    [SerializeField] private TMP_Text moneyText = null;
    [SerializeField] private TMP_Text coinText = null;
    [SerializeField] private Transform trinketParent = null;
    /// <summary>
    /// This counts trinket instances, not icons; ResetTrinkets sets it back to zero.
    /// </summary>
    [SerializeField] private int trinketCount = 0;

    /* ========================= VARIABLES ========================= */

    private List<TrinketType> trinketsObtained = new List<TrinketType>();
    private List<TrinketObtainedDisplayController> trinketsObtainedDisplays = new List<TrinketObtainedDisplayController>();

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    /* ========================= EVENT METHODS ========================= */

    public void ResetTrinkets(int _statIndex)
    {
        // The index is used only in this log line; the reset is the same for every index.
        Debug.Log("Resetting stats for index " + _statIndex);

        trinketCount = 0;
        // With trinketsObtained empty, the next refresh treats every trinket as new and rebuilds
        // the row.
        trinketsObtained.Clear();

        for (int i = 0; i < trinketsObtainedDisplays.Count; i++)
        {
            if (trinketsObtainedDisplays[i] != null)
            {
                trinketsObtainedDisplays[i].Unspawn();
            }
        }

        trinketsObtainedDisplays = new List<TrinketObtainedDisplayController>();
    }

    /* ========================= SIMPLE METHODS ========================= */

    public void ToggleCanvasGroup(bool _on)
    {
        CoolFunctions.DisplayCanvasGroup(canvasGroup, _on, true);
    }

    public void SetPlayerIcon(Sprite _sprite)
    {
        playerIcon.sprite = _sprite;
    }

    public void SetMoney(int _money)
    {
        moneyText.text = _money.ToString();
    }

    public void SetCoins(int _coins)
    {
        coinText.text = _coins.ToString();
    }

    /* ========================= TRINKET DISPLAY METHODS ========================= */

    public void UpdateTrinketDisplay(TrinketContentObject _trinket)
    {
        if (_trinket != null)
        {
            if (trinketsObtained.Contains(_trinket.Trinket) == false)
            {
                // There is no SetCount call here: a pooled display starts at 1 because its field
                // defaults to 1 and Unspawn resets it to 1.
                TrinketObtainedDisplayController _trinketDisplay = PoolManager.Instance.GetTrinketObtainedDisplayPool().Spawn().GetComponent<TrinketObtainedDisplayController>();
                _trinketDisplay.SetTrinketContent(_trinket);
                _trinketDisplay.SetImage(_trinket.Icon);
                _trinketDisplay.SetTrinketScreen(TrinketManager.Instance.GetTrinketScreen());
                _trinketDisplay.SetTransformParent(trinketParent);
                _trinketDisplay.SetHighlightPointType(TrinketHighlightPointType.Squad);

                trinketsObtainedDisplays.Add(_trinketDisplay);
            }
            else
            {
                // Every display of this type is incremented, and this method creates at most one
                // display per type between resets.
                for (int i = 0; i < trinketsObtainedDisplays.Count; i++)
                {
                    if (trinketsObtainedDisplays[i].GetTrinketContent().Trinket == _trinket.Trinket)
                    {
                        trinketsObtainedDisplays[i].IncrementCount();
                    }
                }
            }

            // Each call counts one instance, so two calls with the same trinket leave one icon
            // showing 2 and trinketCount at 2.
            trinketsObtained.Add(_trinket.Trinket);
            trinketCount++;
        }
    }

    /* ========================= TRINKET COUNT ========================= */

    public void AddTrinketCount(int _add)
    {
        // This takes a signed difference, so when the screen lowers a display from 3 to 2 it
        // passes -1.
        trinketCount += _add;
    }

    public List<TrinketType> GetTrinketsObtained()
    {
        // Returns the live list, not a copy; callers use it for Contains checks.
        return trinketsObtained;
    }

    public int GetTrinketCount()
    {
        return trinketCount;
    }

    public TrinketObtainedDisplayController GetTrinketDisplayItem(TrinketType _trinketType)
    {
        for (int i = 0; i < trinketsObtainedDisplays.Count; i++)
        {
            if (trinketsObtainedDisplays[i].GetTrinketContent().Trinket == _trinketType)
            {
                return trinketsObtainedDisplays[i];
            }
        }

        // Returns null when no display of that type exists, which callers check before use.
        return null;
    }
}
