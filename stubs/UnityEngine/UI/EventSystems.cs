// Stand-in for Unity's UnityEngine.EventSystems: EventSystem (current and selected object, select/deselect calls), input module base, event data, handler interfaces.
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerMoveHandler : IEventSystemHandler { void OnPointerMove(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem != null ? eventSystem.currentInputModule : null; }
        public BaseInputModule currentInputModule { get; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public abstract class BaseInputModule : UIBehaviour { }

    public class EventSystem : UIBehaviour
    {
        GameObject selected;
        bool selecting;

        // The first enabled EventSystem.
        public static EventSystem current
        {
            get { foreach (var e in FindAll<EventSystem>()) if (e.isActiveAndEnabled) return e; return null; }
        }
        public GameObject firstSelectedGameObject { get; set; }
        public GameObject currentSelectedGameObject => selected;
        public BaseInputModule currentInputModule { get { var m = GetComponent<BaseInputModule>(); return m != null && m.isActiveAndEnabled ? m : null; } }
        public bool alreadySelecting => selecting;

        // Whether the mouse lies on a raycast-target graphic (canvases taken as screen-space overlay) not under a CanvasGroup that blocks no raycasts.
        public bool IsPointerOverGameObject()
        {
            // This stub tests every graphic against the mouse at the moment of the call and needs
            // no input module, while Unity asks the current input module, answering false when
            // there is none.
            foreach (var g in FindAll<Graphic>())
            {
                var rt = g.rectTransform;
                if (!g.isActiveAndEnabled || !g.raycastTarget || rt == null || !rt.rect.Contains((Vector2)rt.InverseTransformPoint(Input.mousePosition))) continue;
                bool blocks = true;
                for (var t = rt.transform; t != null && blocks; t = t.parent)
                    foreach (var cg in t.GetComponents<CanvasGroup>()) if (cg.enabled && !cg.blocksRaycasts) blocks = false;
                if (blocks) return true;
            }
            return false;
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        // Deselects the old object (IDeselectHandler.OnDeselect on its components), then selects the new one (ISelectHandler.OnSelect).
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting) { Debug.LogError("Attempting to select " + selected + "while already selecting an object."); return; }
            selecting = true;
            try
            {
                if (selected == this.selected) return;
                if (this.selected != null) foreach (var h in this.selected.GetComponents<IDeselectHandler>()) if (Live(h)) h.OnDeselect(pointer);
                this.selected = selected;
                if (selected != null) foreach (var h in selected.GetComponents<ISelectHandler>()) if (Live(h)) h.OnSelect(pointer);
            }
            finally { selecting = false; }
        }

        // As the engine's event dispatch: only enabled behaviours on active objects get the call.
        static bool Live(object handler) => !(handler is Behaviour b) || b.isActiveAndEnabled;
    }
}
