/*
 * Two-step confirmation for wiping save data: the first confirm swaps in a second warning and
 * refocuses the first button, and only the second confirm wipes and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class ResetSaveDataPopupController : MessagePopupController
{
    private const string TERM_RESET_SAVE_DATA_1 = "menu_reset_save_data_1";
    private const string TERM_RESET_SAVE_DATA_2 = "menu_reset_save_data_2";

    private int tryToReset = 0;

    public void Setup()
    {
        // The counter and first warning are reset only when a first button is assigned; without
        // one, an earlier first step carries over.
        if (firstSelectedButton != null)
        {
            tryToReset = 0;
            MainManager.Instance.SetEventSystemButton(firstSelectedButton);
            text.text = LocalizationManager.GetTermTranslation(TERM_RESET_SAVE_DATA_1);
        }
    }

    public void ResetSaveDate()
    {
        if (tryToReset == 0)
        {
            text.text = LocalizationManager.GetTermTranslation(TERM_RESET_SAVE_DATA_2);
            MainManager.Instance.SetEventSystemButton(firstSelectedButton);
            tryToReset = 1;
        }
        else
        {
            MainManager.Instance.WipeSaveData();
            Close();
        }
    }
}
