// Stand-in for Rewired's ReInput: the players that the input configuration defines and the connected controllers, with the disconnect event.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public static class ReInput
    {
        static ReInput() { UnityEngine.Engine.Resetting += Reset; }

        public static PlayerHelper players { get; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();

        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;

        // The players that Rewired's input configuration (an editor asset) defines: ids 0 .. count - 1.
        internal static void SetPlayerCount(int count)
        {
            players.m_Players.Clear();
            for (int i = 0; i < count; i++) players.m_Players.Add(new Player(i));
        }

        internal static Joystick ConnectJoystick()
        {
            var j = new Joystick(controllers.m_NextJoystickId++);
            controllers.m_Joysticks.Add(j);
            return j;
        }

        // Raises ControllerPreDisconnectEvent while the joystick is still assigned, then takes it from every player.
        internal static void DisconnectJoystick(Joystick joystick)
        {
            if (!controllers.m_Joysticks.Contains(joystick)) return;
            ControllerPreDisconnectEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick.type, joystick.id));
            foreach (var p in players.m_Players) p.controllers.m_List.Remove(joystick);
            controllers.m_Joysticks.Remove(joystick);
        }

        // No players and no joysticks; a fresh keyboard and mouse. Event subscriptions stay.
        internal static void Reset()
        {
            players.m_Players.Clear();
            controllers.m_Joysticks.Clear();
            controllers.m_NextJoystickId = 0;
            controllers.Keyboard = new Keyboard();
            controllers.Mouse = new Mouse();
        }

        public class PlayerHelper
        {
            internal readonly List<Player> m_Players = new List<Player>();
            public Player GetPlayer(int playerId) => m_Players.Find(p => p.id == playerId);
        }

        public class ControllerHelper
        {
            internal readonly List<Joystick> m_Joysticks = new List<Joystick>();
            internal int m_NextJoystickId;

            public Keyboard Keyboard { get; internal set; } = new Keyboard();
            internal Mouse Mouse { get; set; } = new Mouse();
            public IList<Joystick> Joysticks => m_Joysticks.AsReadOnly();
            public int joystickCount => m_Joysticks.Count;
            public IList<Controller> Controllers => new List<Controller> { Keyboard, Mouse }.Concat(m_Joysticks).ToList().AsReadOnly();
        }
    }
}
