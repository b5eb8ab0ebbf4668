// Stand-in for Steamworks.NET's SteamUserStats: leaderboards (ranked entries with details) and achievements kept in memory.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        static SteamUserStats() { UnityEngine.Engine.Resetting += Reset; }

        internal class Entry { public CSteamID User; public int Score; public int[] Details; }

        internal class Leaderboard
        {
            public string Name;
            public ELeaderboardSortMethod Sort;
            public ELeaderboardDisplayType Display;
            public readonly List<Entry> Entries = new List<Entry>(); // best first; rank = index + 1

            bool Better(int a, int b) => Sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending ? a > b : a < b;

            // Puts user's score on the board; keepBest keeps an older better (or equal) score. Answers whether it changed.
            public bool Set(CSteamID user, int score, int[] details, bool keepBest = false)
            {
                var old = Entries.Find(e => e.User == user);
                if (old != null && keepBest && !Better(score, old.Score)) return false;
                if (old != null) Entries.Remove(old);
                int at = Entries.FindIndex(e => Better(score, e.Score));
                Entries.Insert(at < 0 ? Entries.Count : at, new Entry { User = user, Score = score, Details = details ?? new int[0] });
                return true;
            }
        }

        const int MaxDetails = 64;
        internal static readonly List<Leaderboard> s_Boards = new List<Leaderboard>(); // handle = index + 1
        static readonly List<List<(LeaderboardEntry_t entry, int[] details)>> s_Downloads = new List<List<(LeaderboardEntry_t, int[])>>();
        internal static readonly HashSet<string> s_Achievements = new HashSet<string>();       // as the client sees them
        internal static readonly HashSet<string> s_StoredAchievements = new HashSet<string>(); // sent to Steam by StoreStats

        static Leaderboard Board(SteamLeaderboard_t h) => h.m_SteamLeaderboard > 0 && h.m_SteamLeaderboard <= (ulong)s_Boards.Count ? s_Boards[(int)h.m_SteamLeaderboard - 1] : null;

        // Finds or creates a board by name (descending) for tests that put other players' scores on it.
        internal static Leaderboard GetBoard(string name) => FindOrCreate(name, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);

        static Leaderboard FindOrCreate(string name, ELeaderboardSortMethod sort, ELeaderboardDisplayType display)
        {
            var b = s_Boards.Find(x => x.Name == name);
            if (b == null) s_Boards.Add(b = new Leaderboard { Name = name, Sort = sort, Display = display });
            return b;
        }

        public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
        {
            var b = FindOrCreate(pchLeaderboardName, eLeaderboardSortMethod, eLeaderboardDisplayType);
            var h = new SteamLeaderboard_t { m_SteamLeaderboard = (ulong)(s_Boards.IndexOf(b) + 1) };
            return SteamAPI.Post(new LeaderboardFindResult_t { m_hSteamLeaderboard = h, m_bLeaderboardFound = 1 });
        }

        // An unknown board answers the invalid call (0), whose result never comes.
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            var b = Board(hSteamLeaderboard);
            if (b == null) return default;
            int n = Math.Max(0, Math.Min(Math.Min(cScoreDetailsCount, MaxDetails), pScoreDetails?.Length ?? 0));
            var details = new int[n];
            if (n > 0) Array.Copy(pScoreDetails, details, n);
            bool changed = b.Set(SteamUser.s_Id, nScore, details, eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest);
            // Only the score and the changed flag are filled in; Steam also reports success, the
            // board handle and the new and previous global ranks, which stay at their defaults
            // here.
            return SteamAPI.Post(new LeaderboardScoreUploaded_t { m_nScore = nScore, m_bScoreChanged = (byte)(changed ? 1 : 0) });
        }

        // Global: ranks nRangeStart..nRangeEnd. Around user: offsets from the user's rank (none when the user has no entry).
        // Friends: the local user's own entry, the only user there is.
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            var b = Board(hSteamLeaderboard);
            if (b == null) return default;
            int me = b.Entries.FindIndex(e => e.User == SteamUser.s_Id), from, to;
            switch (eLeaderboardDataRequest)
            {
                case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal: from = nRangeStart; to = nRangeEnd; break;
                case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser:
                    if (me < 0) { from = 1; to = 0; } else { from = me + 1 + nRangeStart; to = me + 1 + nRangeEnd; }
                    break;
                default: from = to = me + 1; if (me < 0) to = 0; break;
            }
            var rows = new List<(LeaderboardEntry_t, int[])>();
            for (int rank = Math.Max(1, from); rank <= Math.Min(to, b.Entries.Count); rank++)
            {
                var e = b.Entries[rank - 1];
                // The entry's detail count is left at zero, whereas Steam sets it to the number of
                // stored details, so callers here cannot size their details array from it.
                rows.Add((new LeaderboardEntry_t { m_steamIDUser = e.User, m_nGlobalRank = rank, m_nScore = e.Score }, (int[])e.Details.Clone()));
            }
            s_Downloads.Add(rows);
            var h = new SteamLeaderboardEntries_t { m_SteamLeaderboardEntries = (ulong)s_Downloads.Count };
            return SteamAPI.Post(new LeaderboardScoresDownloaded_t { m_hSteamLeaderboardEntries = h, m_cEntryCount = rows.Count });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = default;
            ulong h = hSteamLeaderboardEntries.m_SteamLeaderboardEntries;
            if (h == 0 || h > (ulong)s_Downloads.Count) return false;
            var rows = s_Downloads[(int)h - 1];
            if (index < 0 || index >= rows.Count) return false;
            var (entry, details) = rows[index];
            pLeaderboardEntry = entry;
            int n = Math.Max(0, Math.Min(Math.Min(cDetailsMax, details.Length), pDetails?.Length ?? 0));
            if (n > 0) Array.Copy(details, pDetails, n);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            // Any non-empty name answers true, whether defined or not; Steam answers false for an
            // achievement it does not know, or before the user's stats have been received.
            pbAchieved = pchName != null && s_Achievements.Contains(pchName);
            return !string.IsNullOrEmpty(pchName);
        }

        public static bool SetAchievement(string pchName)
        {
            if (string.IsNullOrEmpty(pchName)) return false;
            s_Achievements.Add(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            // Achievements are stored at once and no result is posted, unlike Steam, where storing
            // is asynchronous and ends with a stats-stored callback.
            s_StoredAchievements.UnionWith(s_Achievements);
            return true;
        }

        internal static void Reset()
        {
            s_Boards.Clear();
            s_Downloads.Clear();
            s_Achievements.Clear();
            s_StoredAchievements.Clear();
        }
    }
}
