// Stand-in for Unity's Animator: keeps the state last played and the triggers set; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        internal int stateHash;
        internal string stateName;
        internal readonly HashSet<string> triggers = new HashSet<string>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        // CRC-32 of the name: a stable string hash.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { this.stateName = stateName; stateHash = StringToHash(stateName); }
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1) { stateName = null; stateHash = stateHashName; }
        public void SetTrigger(string name) => triggers.Add(name);
    }
}
