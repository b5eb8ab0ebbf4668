// Stand-in for Unity's UnityEngine.PlayerPrefs: string/int/float preferences kept in PlayerPrefs.json under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Cache;
        static string s_File;

        internal static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Prefs
        {
            get
            {
                var f = FilePath;
                if (s_Cache != null && s_File == f) return s_Cache;
                s_File = f;
                s_Cache = new Dictionary<string, object>();
                if (File.Exists(f))
                {
                    try
                    {
                        foreach (var kv in JObject.Parse(File.ReadAllText(f)))
                            s_Cache[kv.Key] = kv.Value.Type == JTokenType.Integer ? (object)(int)kv.Value
                                : kv.Value.Type == JTokenType.Float ? (object)(float)kv.Value : (string)kv.Value;
                    }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                }
                return s_Cache;
            }
        }
        internal static void ResetCache() { s_Cache = null; s_File = null; }

        /// <summary>
        /// Every set writes the whole file at once, and DeleteKey and DeleteAll also save when they
        /// change anything, unlike Unity, which keeps changes in memory until Save is called or the
        /// application quits.
        /// </summary>
        static void Set(string key, object v) { Prefs[key] = v; Save(); }
        public static void Save() { if (s_Cache != null) File.WriteAllText(s_File, JsonConvert.SerializeObject(s_Cache, Formatting.Indented)); }
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
        public static void DeleteAll() { Prefs.Clear(); Save(); }
    }
}
