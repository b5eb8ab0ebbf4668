// Stand-in for Rewired's scene components and template interfaces (InputManager, ControlMapper, RewiredStandaloneInputModule, IControllerTemplate*).
namespace Rewired
{
    public class InputManager : UnityEngine.MonoBehaviour { }
    public interface IControllerTemplate { }
    public interface IControllerTemplateAxis { }
}

namespace Rewired.Data { internal static class NamespaceAnchor { } }

namespace Rewired.UI.ControlMapper
{
    // The key-binding screen: holds whether it is open; closing with save counts a save of the bindings.
    public class ControlMapper : UnityEngine.MonoBehaviour
    {
        internal int m_Saves;
        public bool isOpen { get; private set; }
        public void Open() => isOpen = true;
        public void Close(bool save)
        {
            if (isOpen && save) m_Saves++;
            isOpen = false;
        }
    }
}

namespace Rewired.Integration.UnityUI
{
    // The UI input module driven by Rewired players; holds the players and mouse setting it is given.
    public class RewiredStandaloneInputModule : UnityEngine.EventSystems.BaseInputModule
    {
        public int[] RewiredPlayerIds { get; set; } = { 0 };
        public bool allowMouseInput { get; set; } = true;
    }
}
