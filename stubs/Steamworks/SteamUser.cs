// Stand-in for Steamworks.NET's SteamUser, SteamFriends and SteamApps: one local user, names, rich presence, overlay requests, language.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUser
    {
        static SteamUser() { UnityEngine.Engine.Resetting += Reset; }

        internal static readonly CSteamID DefaultId = (CSteamID)76561197960265729UL;
        internal static CSteamID s_Id = DefaultId;

        public static CSteamID GetSteamID() => s_Id;

        internal static void Reset() => s_Id = DefaultId;
    }

    public static class SteamFriends
    {
        static SteamFriends() { UnityEngine.Engine.Resetting += Reset; }

        internal static string s_PersonaName = "Player";
        internal static readonly Dictionary<CSteamID, string> s_Names = new Dictionary<CSteamID, string>(); // other users
        internal static readonly Dictionary<CSteamID, Dictionary<string, string>> s_Presence = new Dictionary<CSteamID, Dictionary<string, string>>();
        internal static readonly List<CSteamID> s_InviteDialogs = new List<CSteamID>(); // lobbies the invite overlay was opened for

        public static string GetPersonaName() => s_PersonaName;

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (steamIDFriend == SteamUser.s_Id) return s_PersonaName;
            return s_Names.TryGetValue(steamIDFriend, out var name) ? name : "";
        }

        public static string GetFriendRichPresence(CSteamID steamIDFriend, string pchKey) =>
            s_Presence.TryGetValue(steamIDFriend, out var d) && d.TryGetValue(pchKey, out var v) ? v : "";

        // A null or empty value removes the key.
        public static bool SetRichPresence(string pchKey, string pchValue)
        {
            // Steam also returns false for a key or value past its length limits, or when its cap
            // on keys is reached; this stub rejects only an empty key.
            if (string.IsNullOrEmpty(pchKey)) return false;
            SetPresence(SteamUser.s_Id, pchKey, pchValue);
            return true;
        }

        /// <summary>
        /// No overlay opens, unlike Steam; the lobby is only recorded.
        /// </summary>
        public static void ActivateGameOverlayInviteDialog(CSteamID steamIDLobby) => s_InviteDialogs.Add(steamIDLobby);

        internal static void SetPresence(CSteamID user, string key, string value)
        {
            if (!s_Presence.TryGetValue(user, out var d)) s_Presence[user] = d = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(value)) d.Remove(key); else d[key] = value;
        }

        // As if the user accepted an invite to a lobby or chose Join on a friend, through the Steam overlay.
        internal static void RequestLobbyJoin(CSteamID lobby) => SteamAPI.Post(new GameLobbyJoinRequested_t { m_steamIDLobby = lobby });
        internal static void RequestRichPresenceJoin(CSteamID friend) => SteamAPI.Post(new GameRichPresenceJoinRequested_t { m_steamIDFriend = friend });

        internal static void Reset()
        {
            s_PersonaName = "Player";
            s_Names.Clear();
            s_Presence.Clear();
            s_InviteDialogs.Clear();
        }
    }

    public static class SteamApps
    {
        static SteamApps() { UnityEngine.Engine.Resetting += Reset; }

        internal static string s_Language = "english";
        internal static string s_LaunchCommandLine = "";

        public static string GetCurrentGameLanguage() => s_Language;

        // Copies at most cubCommandLine - 1 characters and answers how many were copied.
        public static int GetLaunchCommandLine(out string pszCommandLine, int cubCommandLine)
        {
            string s = s_LaunchCommandLine ?? "";
            // This counts characters, where Steam counts bytes of the UTF-8 string, so non-ASCII
            // text fits more here.
            int max = cubCommandLine > 0 ? cubCommandLine - 1 : 0;
            pszCommandLine = s.Length > max ? s.Substring(0, max) : s;
            return pszCommandLine.Length;
        }

        internal static void Reset() { s_Language = "english"; s_LaunchCommandLine = ""; }
    }
}
