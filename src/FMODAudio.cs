/*
 * Wraps one serialized FMOD event reference and forwards playback requests to the FMODManager
 * singleton, skipping each request with a warning when no event is assigned. The instance methods
 * keep the returned EventInstance in a field, so later calls can check whether it is still
 * playing, stop it, or release it before starting another. Play, PlayOneShot, PlayMusic and
 * PlayAmbience keep no handle.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

[System.Serializable]
public class FMODAudio
{
    [Header("Audio")]
    public EventReference Event;
    [HideInInspector]
    public FMOD.Studio.EventInstance EventInstance;

    #region Functions
    public void Play()
    {
        if (!IsEmpty(true))
            Singleton<FMODManager>.Instance.Play(Event);
    }

    public void PlayOneShot()
    {
        if (!IsEmpty(true))
           Singleton<FMODManager>.Instance.PlayOneShot(Event);
    }

    public void PlayInstance(bool _drowns = false)
    {
        if (!IsEmpty(true))
        {
            PLAYBACK_STATE state;

            EventInstance.getPlaybackState(out state);
            // If the previous instance is still playing or starting, the call returns without
            // doing anything, so repeated calls do not stack copies. A valid but finished instance
            // is released before it is replaced.
            if (EventInstance.isValid())
            {
                if (state == PLAYBACK_STATE.PLAYING || state == PLAYBACK_STATE.STARTING)
                    return;

                EventInstance.release();
            }

            EventInstance = Singleton<FMODManager>.Instance.PlayInstance(Event);
            // With _drowns set, the new instance is also handed to the manager's drowning effect.
            if(_drowns)
                Singleton<FMODManager>.Instance.SetEffectDrowningEventInstance(EventInstance);

        }
    }

    public void PlaySpacialInstance(Transform _trans, bool _drowns = false)
    {
        if (!IsEmpty(true))
        {
            PLAYBACK_STATE state;

            EventInstance.getPlaybackState(out state);
            // Same reuse rule as PlayInstance, but the new instance is placed at the given
            // transform.
            if (EventInstance.isValid())
            {
                if (state == PLAYBACK_STATE.PLAYING || state == PLAYBACK_STATE.STARTING)
                    return;

                EventInstance.release();
            }

            EventInstance = Singleton<FMODManager>.Instance.PlaySpacialInstance(Event, _trans);
            if (_drowns)
                Singleton<FMODManager>.Instance.SetEffectDrowningEventInstance(EventInstance);

        }
    }

    public void StopInstance()
    {
        if (!IsEmpty(true))
        {
            // A handle that was never created or was already released is invalid, and stopping is
            // then skipped.
            if (EventInstance.isValid())
                Singleton<FMODManager>.Instance.StopInstance(EventInstance);
        }
    }

    public bool IsInstancePlaying()
    {
        if (!IsEmpty(true))
        {
            if (EventInstance.isValid())
            {
                PLAYBACK_STATE state;

                EventInstance.getPlaybackState(out state);
                // SUSTAINING, STOPPING and STOPPED all count as not playing.
                if (state == PLAYBACK_STATE.PLAYING || state == PLAYBACK_STATE.STARTING)
                    return true;
            }
        }
        return false;
    }

    public void PlayMusic()
    {
        if (!IsEmpty(true))
            Singleton<FMODManager>.Instance.PlayMusic(Event);
    }

    public void PlayAmbience()
    {
        if (!IsEmpty(true))
            Singleton<FMODManager>.Instance.PlayAmbience(Event);
    }

    /// <summary>
    /// _warn only controls logging; the result is the same either way.
    /// </summary>
    public bool IsEmpty(bool _warn = false)
    {
        if (Event.IsNull)
        {
            if (_warn)
                Debug.LogWarning("An FMOD Audio Source is empty and trying to be played!");
            return true;
        }
        return false;
    }
    #endregion
}
