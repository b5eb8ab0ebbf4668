/*
 * Forwards prompt arrays to whichever PromptHandlerController last registered through
 * ConnectHandler. Each Prompt pairs a localization term with an input action.
 */
using UnityEngine;

public class PromptManager : Singleton<PromptManager>
{
    private PromptHandlerController promptHandlerController;

    public void ConnectHandler(PromptHandlerController _promptHandlerController)
    {
        promptHandlerController = _promptHandlerController;
    }

    public void Display(Prompt[] _prompts)
    {
        // Before any handler connects, prompts are dropped rather than queued.
        if (promptHandlerController != null)
        {
            promptHandlerController.Display(_prompts);
        }
    }
}

[System.Serializable]
public class Prompt
{
    public bool Showing;

    [Header("Prompt")]
    public string Index = "";
    public InputActionType Input = InputActionType.Interact;

    public Prompt(string _index, InputActionType _input)
    {
        Index = _index;
        Input = _input;
    }

    public string GetPrompt()
    {
        // Looks up the term on every call, so the text follows the current language.
        return I2.Loc.LocalizationManager.GetTranslation(Index);
    }
}
