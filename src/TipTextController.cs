/*
 * On start, shows one random localized tip by joining a term prefix with a number and looking the
 * key up.
 */
using UnityEngine;
using I2.Loc;
using TMPro;
using Rewired;

public class TipTextController : MonoBehaviour
{
    private const string TERM_TIP_PREFIX = "menu_tip_";
    private const int TIP_AMOUNT = 48;

    [Header("References")]
    [SerializeField] private TMP_Text tipText;

    private void Start() {
        ShowNewTip();
    }

    private void Update() {

    }

    public void ShowNewTip() {
        //Pick Random Tip
        int tipNumber = Random.Range(0, TIP_AMOUNT) + 1;
        // The integer Random.Range excludes its maximum, so the number is 1 to 48. A roll of 0
        // gives "menu_tip_1" and 47 gives "menu_tip_48".
        string tipKey = TERM_TIP_PREFIX + tipNumber.ToString();

        //Set Text Tip
        this.tipText.text = LocalizationManager.GetTermTranslation(tipKey);
    }
}
