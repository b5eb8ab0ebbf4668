// Stand-in for Rewired's controllers (Controller, Keyboard, Mouse, Joystick, ControllerType): action values and bindings set by the host or tests.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2 }

    // Button and axis values by action name. A button change made during or between frames is seen from the next frame on,
    // and the Down/Up edge only in that frame (input is read at the start of a frame).
    internal class InputValues
    {
        class Button { public bool prev, cur; public int frame; }
        readonly Dictionary<string, Button> m_Buttons = new Dictionary<string, Button>();
        readonly Dictionary<string, float> m_Axes = new Dictionary<string, float>();

        static bool Seen(Button b) => Time.frameCount >= b.frame ? b.cur : b.prev;
        static bool Edge(Button b, bool down) => Time.frameCount == b.frame && b.cur == down && b.prev != down;

        public void SetButton(string action, bool pressed)
        {
            if (!m_Buttons.TryGetValue(action, out var b)) m_Buttons[action] = b = new Button();
            b.prev = Seen(b);
            b.cur = pressed;
            b.frame = Time.frameCount + 1;
        }
        public void SetAxis(string action, float value) => m_Axes[action] = value;

        public bool Get(string action) => m_Buttons.TryGetValue(action, out var b) && Seen(b);
        public bool Down(string action) => m_Buttons.TryGetValue(action, out var b) && Edge(b, true);
        public bool Up(string action) => m_Buttons.TryGetValue(action, out var b) && Edge(b, false);
        public float Axis(string action) => m_Axes.TryGetValue(action, out var v) ? v : 0f;
        public bool Any => m_Buttons.Values.Any(Seen);
        public bool AnyDown => m_Buttons.Values.Any(b => Edge(b, true));
    }

    public class Controller
    {
        internal readonly InputValues m_Input = new InputValues();
        internal readonly Dictionary<string, string> m_Bindings = new Dictionary<string, string>(); // action -> element name in its map
        internal readonly int id;

        internal Controller(ControllerType type, int id) { this.type = type; this.id = id; }

        public ControllerType type { get; }

        public bool GetAnyButton() => m_Input.Any;
        public bool GetAnyButtonDown() => m_Input.AnyDown;

        // The host or a test presses/moves what this controller's map binds to the action.
        internal void SetButton(string action, bool pressed) => m_Input.SetButton(action, pressed);
        internal void SetAxis(string action, float value) => m_Input.SetAxis(action, value);
        internal void Bind(string action, string elementIdentifierName) => m_Bindings[action] = elementIdentifierName;
    }

    public sealed class Keyboard : Controller { internal Keyboard() : base(ControllerType.Keyboard, 0) { } }
    public sealed class Mouse : Controller { internal Mouse() : base(ControllerType.Mouse, 0) { } }
    public sealed class Joystick : Controller { internal Joystick(int id) : base(ControllerType.Joystick, id) { } }

    public class ControllerStatusChangedEventArgs : System.EventArgs
    {
        internal ControllerStatusChangedEventArgs(ControllerType type, int id) { controllerType = type; controllerId = id; }
        public ControllerType controllerType { get; }
        public int controllerId { get; }
    }

    public class ActionElementMap
    {
        internal ActionElementMap(string element) { elementIdentifierName = element; }
        public string elementIdentifierName { get; }
    }
}
