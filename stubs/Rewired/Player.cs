// Stand-in for Rewired's Player: actions read from its own values and those of its assigned controllers while its maps are enabled.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Combines the values set on the player with those of each assigned controller, and reads
    /// nothing while maps are disabled. GetButtonDown holds only when some source has a press edge
    /// this frame and no source was already holding the button. GetButtonUp holds only when no
    /// source still holds it.
    /// </summary>
    public class Player
    {
        internal readonly int id;
        internal readonly InputValues m_Input = new InputValues(); // values set on the player directly

        internal Player(int id) { this.id = id; controllers = new ControllerHelper(this); }

        public ControllerHelper controllers { get; }

        IEnumerable<InputValues> Sources =>
            controllers.maps.m_Enabled ? controllers.m_List.Select(c => c.m_Input).Prepend(m_Input) : Enumerable.Empty<InputValues>();

        public bool GetButton(string actionName) => Sources.Any(s => s.Get(actionName));
        public bool GetButtonDown(string actionName) => Sources.Any(s => s.Down(actionName)) && !Sources.Any(s => s.Get(actionName) && !s.Down(actionName));
        public bool GetButtonUp(string actionName) => Sources.Any(s => s.Up(actionName)) && !GetButton(actionName);
        public bool GetAnyButtonDown() => Sources.Any(s => s.AnyDown);

        // The value of largest size among the sources.
        public float GetAxis(string actionName)
        {
            float v = 0f;
            foreach (var s in Sources) { float a = s.Axis(actionName); if (Mathf.Abs(a) > Mathf.Abs(v)) v = a; }
            return v;
        }
        public Vector2 GetAxis2D(string xAxisActionName, string yAxisActionName) => new Vector2(GetAxis(xAxisActionName), GetAxis(yAxisActionName));

        internal void SetButton(string action, bool pressed) => m_Input.SetButton(action, pressed);
        internal void SetAxis(string action, float value) => m_Input.SetAxis(action, value);

        public class ControllerHelper
        {
            readonly Player m_Player;
            internal readonly List<Controller> m_List = new List<Controller>();

            internal ControllerHelper(Player player) { m_Player = player; maps = new MapHelper(this); }

            public MapHelper maps { get; }
            public Keyboard Keyboard => ReInput.controllers.Keyboard;
            public Mouse Mouse => ReInput.controllers.Mouse;

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null) return;
                if (removeFromOtherPlayers)
                    foreach (var p in ReInput.players.m_Players) if (p != m_Player) p.controllers.m_List.Remove(controller);
                if (!m_List.Contains(controller)) m_List.Add(controller);
            }
            public void ClearAllControllers() => m_List.Clear();
            public bool ContainsController(Controller controller) => controller != null && m_List.Contains(controller);
            public bool ContainsController(ControllerType controllerType, int controllerId) => m_List.Exists(c => c.type == controllerType && c.id == controllerId);

            public class MapHelper
            {
                readonly ControllerHelper m_Owner;
                internal bool m_Enabled = true;

                internal MapHelper(ControllerHelper owner) { m_Owner = owner; }

                public void SetAllMapsEnabled(bool state) => m_Enabled = state;

                // The binding of the action in the maps of the player's controllers, in the order they were added; null if none.
                public ActionElementMap GetFirstElementMapWithAction(string actionName, bool skipDisabledMaps)
                {
                    if (skipDisabledMaps && !m_Enabled) return null;
                    foreach (var c in m_Owner.m_List)
                        if (c.m_Bindings.TryGetValue(actionName, out var element)) return new ActionElementMap(element);
                    return null;
                }
            }
        }
    }
}
