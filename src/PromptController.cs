/*
 * Shows a prompt's label and the control that triggers it, drawn either as text on a backing image
 * or as a sprite. Setup stores the prompt and refreshes it. Refresh asks the input manager whether
 * keyboard or mouse is active for index 0, then shows a matching override icon, the bound key's
 * text, or the device icon. Update calls Refresh again whenever that device state differs from the
 * cached isKeyboard.
 */
using UnityEngine;
using UnityEngine.Video;
using TMPro;
using UnityEngine.UI;

public class PromptController : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    TMP_Text nameText;
    [SerializeField]
    TMP_Text buttonText;
    [SerializeField]
    Image buttonImage;
    [SerializeField]
    Image buttonBackImage;

    [Header("Binding Overrides")]
    [SerializeField]
    BindingTextIconOverride[] bindingOverrides;

    [System.Serializable]
    class BindingTextIconOverride
    {
        public Sprite Icon;
        public string Binding = "";
    }

    Prompt prompt;
    bool isKeyboard = true;

    public void Setup(Prompt _prompt)
    {
        prompt = _prompt;

        Refresh();
    }

    public void Refresh()
    {
        isKeyboard = InputHandlerManager.Instance.GetKeyboardOrMouseActive(0);
        // With no prompt set, only isKeyboard is updated and the display is left unchanged.
        if (prompt != null)
        {
            nameText.text = prompt.GetPrompt();
            if (isKeyboard)
            {
                // The binding text is upper-cased, so override Binding strings only match if they
                // are upper-case too.
                string finalText = InputHandlerManager.Instance.GetInputActionBind(prompt.Input, 0).ToUpper();

                Sprite iconSprite = null;
                // The loop never breaks, so when several overrides share a binding, the last one
                // wins.
                foreach (var ov in bindingOverrides)
                {
                    if (ov.Binding == finalText)
                        iconSprite = ov.Icon;
                }

                if (iconSprite != null)
                    DisplayBindingIcon(iconSprite);
                else
                    DisplayBindingText(finalText);
            }
            else
            {
                DisplayBindingIcon(InputHandlerManager.Instance.GetInputActionIcon(prompt.Input));
            }
        }
    }

    public void DisplayBindingText(string _text)
    {
        buttonBackImage.enabled = true;
        buttonImage.gameObject.SetActive(false);
        buttonText.text = _text;
    }

    public void DisplayBindingIcon(Sprite _sprite)
    {
        buttonBackImage.enabled = false;
        buttonImage.gameObject.SetActive(true);
        // The label is cleared so that stale key text is not left showing beside the icon.
        buttonText.text = "";
        buttonImage.overrideSprite = _sprite;
    }

    void Update()
    {
        // Comparing with the cached flag means Refresh runs only when the device switches, not
        // every frame.
        if (isKeyboard != InputHandlerManager.Instance.GetKeyboardOrMouseActive(0))
        {
            Refresh();
        }
    }
}
