// Stand-in for Unity's UI (UnityEngine.UI graphics and selectables, Canvas, CanvasGroup, RectTransformUtility): values held, events really fire, nothing drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public static class RectTransformUtility
    {
        // Overlay canvases (no camera) have world space in screen pixels; otherwise the camera maps the point.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
            localPoint = rect.InverseTransformPoint(world);
            // Always true in this stub; Unity returns false when the ray through the screen point
            // misses the rectangle's plane.
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_Default;
        Material mat;
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
        public virtual Material defaultMaterial => s_Default ??= new Material((Shader)null) { name = "Default UI Material" };
        public virtual Material material { get => mat != null ? mat : defaultMaterial; set => mat = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
        public virtual void RecalculateMasking() { }
    }

    public class Image : MaskableGraphic
    {
        Sprite over; float fill = 1f;
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get => over != null ? over : sprite; set => over = value; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public bool fillClockwise { get; set; } = true;
    }

    public class Text : MaskableGraphic
    {
        /// <summary>
        /// A null set here stays null, while Unity's Text stores an empty string instead.
        /// </summary>
        public virtual string text { get; set; } = "";
    }

    public class Outline : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        internal bool isPointerInside, hasSelection;
        /// <summary>
        /// Switching this off leaves the object selected in this stub; Unity deselects it in the
        /// current EventSystem.
        /// </summary>
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }

        protected override void Awake() { if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); }

        // Interactable unless switched off here or by a CanvasGroup above.
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>()) if (g.enabled && !g.interactable) return false;
            return true;
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => isPointerInside = true;
        public virtual void OnPointerExit(PointerEventData eventData) => isPointerInside = false;
        public virtual void OnSelect(BaseEventData eventData) => hasSelection = true;
        public virtual void OnDeselect(BaseEventData eventData) => hasSelection = false;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>
        /// Any click fires here; Unity's Button answers only the left mouse button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool on;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
        public void SetIsOnWithoutNotify(bool value) => on = value;
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float v;
        /// <summary>
        /// Changing the range reclamps nothing and fires no onValueChanged in this stub, as Unity's
        /// Slider setters do.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public virtual float value { get => v; set => Set(value, true); }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);
        void Set(float input, bool notify)
        {
            float n = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers) n = Mathf.Round(n);
            if (v == n) return;
            v = n;
            if (notify) onValueChanged.Invoke(n);
        }
    }

    public class Scrollbar : Selectable
    {
        float v;
        /// <summary>
        /// Unity's Scrollbar fires onValueChanged when its value changes; this stub has no such
        /// event.
        /// </summary>
        public float value { get => v; set => v = Mathf.Clamp01(value); }
        public float size { get; set; } = 0.2f;
    }

    // Holds the normalised scroll position; with scrollbars it is theirs, as the engine keeps them in step.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        Vector2 pos = new Vector2(0f, 1f);
        public RectTransform content { get; set; }
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public float horizontalNormalizedPosition
        {
            get => horizontalScrollbar != null ? horizontalScrollbar.value : pos.x;
            // Setting the position moves no content in this stub, unlike Unity.
            set { pos.x = value; if (horizontalScrollbar != null) horizontalScrollbar.value = value; }
        }
        public float verticalNormalizedPosition
        {
            get => verticalScrollbar != null ? verticalScrollbar.value : pos.y;
            set { pos.y = value; if (verticalScrollbar != null) verticalScrollbar.value = value; }
        }
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }
    }
}
