// Stand-in for TextMesh Pro (TMPro): text components keep text and colour; TMP_InputField's events really fire.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_SpriteAsset : ScriptableObject { }

    // Focus comes with selection; leaving it (deselect) ends the edit, as the engine's input field does.
    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public class SelectionEvent : UnityEvent<string> { }

        string value = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();
        public bool isFocused { get; private set; }

        public string text { get => value; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);
        void SetText(string input, bool notify)
        {
            // The text is kept as given, with no character limit or content-type validation,
            // unlike TextMesh Pro's input field, which applies them.
            input ??= "";
            if (value == input) return;
            value = input;
            if (notify) onValueChanged.Invoke(value);
        }

        public void ActivateInputField() => isFocused = IsActive() && IsInteractable();
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(value);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            onSelect.Invoke(value);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            onDeselect.Invoke(value);
        }

        // The player presses Enter in the focused field.
        internal void Submit()
        {
            if (!isFocused) return;
            DeactivateInputField();
            onSubmit.Invoke(value);
        }
    }
}
