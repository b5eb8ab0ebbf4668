using UnityEngine;
using UnityEngine.EventSystems;

public class DataPromptPopupController : MessagePopupController
{
    // Locales
    private const string TERM_DATA_PROMPT = "menu_popup_data_request";
    private const string TERM_SRBT = "game_name_srbt";

    // Setup with initial event system button
    public override void Setup(EventSystem _eventSystem)
    {
        base.Setup(_eventSystem);

        // Create message
        string _srbt = I2.Loc.LocalizationManager.GetTermTranslation(TERM_SRBT);
        // The prompt text gets the translated game name as its argument.
        text.text = CoolFunctions.GetFormatedLocalizedText(TERM_DATA_PROMPT, _srbt);
    }

    // Opens the URL for the SRBT privacy policy
    public void OpenPrivacyPolicy()
    {
        Application.OpenURL("https://studio.example/privacy-policy/");
    }

    // Extend close to accept the data prompt
    public override void Close()
    {
        // If the title screen controller is assigned (should be)
        if (MainManager.Instance.GetTitleScreenController() != null)
        {
            // Show title screen
            MainManager.Instance.GetTitleScreenController().ShowTitleScreen(true, true);
        }

        // Accept the prompt
        OptionsManager.Instance.SetAcceptedDataPrompt(true);

        // Run base
        base.Close();
    }
}
