using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class DemoPopupController : MessagePopupController
{
    private const string POPUP_KRAKEN_MESSAGE = "demo_kraken_message";

    public override void Close()
    {
        base.Close();
    }

    public void Setup(DemoPopupType _demoPopupType)
    {
        switch (_demoPopupType)
        {

            case DemoPopupType.Kraken:
                {
                    text.text = LocalizationManager.GetTermTranslation(POPUP_KRAKEN_MESSAGE);
                    break;
                }
        }
        
        if (firstSelectedButton != null)
        {
            MainManager.Instance.SetEventSystemButton(firstSelectedButton);
        }

        // When shown while the game is paused, CallPause is invoked once more, which presumably
        // toggles the pause state off; the switch only sets text for Kraken, so other types leave the
        // current text unchanged.
        if (PauseManager.Instance.Paused)
        {
            PauseManager.Instance.CallPause();
        }
    }

    public void ClickTwitter()
    {
        MainManager.Instance.OpenTwitter();
    }

    public void ClickDiscord()
    {
        MainManager.Instance.OpenDiscord();
    }

    public void ClickSteam()
    {
        MainManager.Instance.OpenSteam();
    }
}
