// Stand-in for FMOD's core and Studio API (FMOD, FMOD.Studio): event instances and buses that hold their state (playing, released, volume); nothing sounds.
namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    internal sealed class EventState
    {
        internal string Path;
        internal PLAYBACK_STATE State = PLAYBACK_STATE.STOPPED;
        internal bool Released;
        internal UnityEngine.Transform AttachedTo;
    }

    // A handle: valid until it is released and stopped (a released instance that plays goes on until it is stopped).
    public struct EventInstance
    {
        internal EventState s;

        internal string Path => s?.Path;
        internal PLAYBACK_STATE State => isValid() ? s.State : PLAYBACK_STATE.STOPPED;
        internal UnityEngine.Transform AttachedTo => s?.AttachedTo;

        public bool isValid() => s != null && !(s.Released && s.State == PLAYBACK_STATE.STOPPED);

        RESULT Set(PLAYBACK_STATE? state, bool release)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            if (state.HasValue) s.State = state.Value;
            s.Released |= release;
            if (!isValid()) FMODUnity.RuntimeManager.Instances.Remove(this);
            return RESULT.OK;
        }

        public RESULT start() => Set(PLAYBACK_STATE.PLAYING, false);
        /// <summary>
        /// This stub ignores the mode and sets STOPPED at once. In FMOD, an ALLOWFADEOUT stop lets
        /// the event fade out through STOPPING first.
        /// </summary>
        public RESULT stop(STOP_MODE mode) => Set(PLAYBACK_STATE.STOPPED, false);
        public RESULT release() => Set(null, true);

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = State;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public override bool Equals(object obj) => obj is EventInstance e && e.s == s;
        public override int GetHashCode() => s == null ? 0 : s.GetHashCode();
    }

    internal sealed class BusState { internal float Volume = 1f; }

    public struct Bus
    {
        internal BusState s;

        internal float Volume => s?.Volume ?? 0f;
        public RESULT setVolume(float volume)
        {
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.Volume = volume;
            return RESULT.OK;
        }
    }
}
