// Stand-in for Steamworks.NET's SteamManager sample script: made on first use, kept across scenes, runs SteamAPI.RunCallbacks every frame.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static SteamManager s_Instance;
    internal static bool s_Available = true; // tests set false to play without Steam

    static SteamManager() { Engine.Resetting += () => s_Available = true; }

    public static bool Initialized
    {
        get
        {
            if (s_Instance == null) new GameObject("SteamManager").AddComponent<SteamManager>();
            return s_Available;
        }
    }

    void Awake()
    {
        if (s_Instance != null) { Destroy(gameObject); return; }
        s_Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update() { if (s_Available) SteamAPI.RunCallbacks(); }

    void OnDestroy() { if (s_Instance == this) s_Instance = null; }
}
