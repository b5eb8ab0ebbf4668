// Stand-in for FMOD's Unity integration (FMODUnity): event references and the RuntimeManager that creates instances and buses; banks count as loaded at once.
using System;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    [Serializable]
    public struct EventReference
    {
        public Guid Guid;
        public string Path;

        public bool IsNull => Guid == Guid.Empty && string.IsNullOrEmpty(Path);
        public override string ToString() => string.IsNullOrEmpty(Path) ? Guid.ToString() : Path;
    }

    public static class RuntimeManager
    {
        // Instances that are still valid (not released and stopped), and the events played as one-shots (latest 256), for host and tests.
        internal static readonly List<EventInstance> Instances = new List<EventInstance>();
        internal static readonly List<string> OneShots = new List<string>();
        static readonly Dictionary<string, BusState> buses = new Dictionary<string, BusState>();

        static RuntimeManager() { Engine.Resetting += Reset; }

        public static bool HaveAllBanksLoaded => true;

        public static EventInstance CreateInstance(EventReference eventReference)
        {
            var e = new EventInstance { s = new EventState { Path = eventReference.ToString() } };
            Instances.Add(e);
            return e;
        }

        public static void PlayOneShot(EventReference eventReference, Vector3 position = default)
        {
            OneShots.Add(eventReference.ToString());
            if (OneShots.Count > 256) OneShots.RemoveAt(0);
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform)
        {
            if (instance.isValid()) instance.s.AttachedTo = transform;
        }

        public static Bus GetBus(string path)
        {
            if (!buses.TryGetValue(path, out var s)) buses[path] = s = new BusState();
            return new Bus { s = s };
        }

        internal static void Reset() { Instances.Clear(); OneShots.Clear(); buses.Clear(); }
    }
}
