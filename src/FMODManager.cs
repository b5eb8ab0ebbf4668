using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using Torrolin.Works;
using UnityEngine;

/// <summary>
/// Plays the game's FMOD events: effects (tracked so StopSoundEffects can end them), one music and
/// one ambience instance, and the volume of each bus that the options set. It tells LoadingManager
/// once the banks are loaded.
/// </summary>
public class FMODManager : Singleton<FMODManager>
{
    [Header("Buses")]
    [SerializeField] private string busMaster = "bus:/";
    [SerializeField] private string busMusic = "bus:/Music";
    [SerializeField] private string busEffects = "bus:/Effects";
    [SerializeField] private string busAmbience = "bus:/Ambience";
    [SerializeField] private string busWeapons = "bus:/Weapons";
    [SerializeField] private string busEnemies = "bus:/Enemies";
    [SerializeField] private string busUI = "bus:/UI";
    [SerializeField] private string busPings = "bus:/Pings";

    private readonly List<EventInstance> effectInstances = new List<EventInstance>();
    private EventInstance musicInstance;
    private EventInstance ambienceInstance;
    private EventInstance effectDrowningInstance;

    private void Start()
    {
        StartCoroutine(WaitForBanks());
    }

    // The loading scene waits on this when the settings say so (LoadingController.WaitForLoad).
    private IEnumerator WaitForBanks()
    {
        yield return new WaitUntil(() => RuntimeManager.HaveAllBanksLoaded && LoadingManager.Instance != null);
        LoadingManager.Instance.ToggleAudioBanksLoaded();
    }

    #region Playback

    // A fire-and-forget effect that StopSoundEffects can still end.
    public void Play(EventReference _event)
    {
        PlayInstance(_event).release();
    }

    public void PlayOneShot(EventReference _event)
    {
        RuntimeManager.PlayOneShot(_event, transform.position);
    }

    public EventInstance PlayInstance(EventReference _event)
    {
        EventInstance instance = RuntimeManager.CreateInstance(_event);
        instance.start();
        effectInstances.RemoveAll(i => !i.isValid());
        effectInstances.Add(instance);
        return instance;
    }

    public EventInstance PlaySpacialInstance(EventReference _event, Transform _trans)
    {
        EventInstance instance = PlayInstance(_event);
        RuntimeManager.AttachInstanceToGameObject(instance, _trans);
        return instance;
    }

    public void StopInstance(EventInstance _instance)
    {
        _instance.stop(STOP_MODE.ALLOWFADEOUT);
        _instance.release();
    }

    public void PlayMusic(EventReference _event)
    {
        musicInstance = Replace(musicInstance, _event);
    }

    public void PlayAmbience(EventReference _event)
    {
        ambienceInstance = Replace(ambienceInstance, _event);
    }

    // Stops the previous instance of a channel that holds one event at a time and starts the new one.
    private EventInstance Replace(EventInstance _old, EventReference _event)
    {
        if (_old.isValid())
            StopInstance(_old);

        EventInstance instance = RuntimeManager.CreateInstance(_event);
        instance.start();
        return instance;
    }

    public void SetEffectDrowningEventInstance(EventInstance _instance)
    {
        effectDrowningInstance = _instance;
    }

    // Ends every effect still playing (music and ambience go on), at once or with a fade-out.
    public void StopSoundEffects(bool _immediate)
    {
        STOP_MODE mode = _immediate ? STOP_MODE.IMMEDIATE : STOP_MODE.ALLOWFADEOUT;
        effectInstances.Add(effectDrowningInstance);
        foreach (EventInstance instance in effectInstances)
            if (instance.isValid())
            {
                instance.stop(mode);
                instance.release();
            }
        effectInstances.Clear();
    }

    // The StudioListener sits on this object.
    public void SetAudioListenerPosition(Vector3 _position)
    {
        transform.position = _position;
    }

    #endregion

    #region Volume

    public void SetVolumeMaster(float _volume) { SetBusVolume(busMaster, _volume); }
    public void SetVolumeMusic(float _volume) { SetBusVolume(busMusic, _volume); }
    public void SetVolumeEffects(float _volume) { SetBusVolume(busEffects, _volume); }
    public void SetVolumeAmbience(float _volume) { SetBusVolume(busAmbience, _volume); }
    public void SetVolumeWeapons(float _volume) { SetBusVolume(busWeapons, _volume); }
    public void SetVolumeEnemies(float _volume) { SetBusVolume(busEnemies, _volume); }
    public void SetVolumeUI(float _volume) { SetBusVolume(busUI, _volume); }
    public void SetVolumePings(float _volume) { SetBusVolume(busPings, _volume); }

    private void SetBusVolume(string _path, float _volume)
    {
        RuntimeManager.GetBus(_path).setVolume(_volume);
    }

    #endregion
}
