// Stand-in for Steamworks.NET's ids, handles, enums and callback structs (the fields that callers read).
namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public static explicit operator CSteamID(ulong value) => new CSteamID { m_SteamID = value };
        public static explicit operator ulong(CSteamID id) => id.m_SteamID;
        public static bool operator ==(CSteamID x, CSteamID y) => x.m_SteamID == y.m_SteamID;
        public static bool operator !=(CSteamID x, CSteamID y) => x.m_SteamID != y.m_SteamID;
        public override bool Equals(object other) => other is CSteamID id && id.m_SteamID == m_SteamID;
        public override int GetHashCode() => m_SteamID.GetHashCode();
        public override string ToString() => m_SteamID.ToString();
    }

    public struct SteamLeaderboard_t { public ulong m_SteamLeaderboard; }

    public struct SteamLeaderboardEntries_t
    {
        public ulong m_SteamLeaderboardEntries;
        public override string ToString() => m_SteamLeaderboardEntries.ToString();
    }

    public struct SteamAPICall_t { public ulong m_SteamAPICall; }

    public enum EResult { k_EResultOK = 1 }
    /// <summary>
    /// Steamworks.NET also has k_ELobbyTypeInvisible (3) and k_ELobbyTypePrivateUnique (4), which
    /// this stub leaves out.
    /// </summary>
    public enum ELobbyType { k_ELobbyTypePrivate = 0, k_ELobbyTypeFriendsOnly = 1, k_ELobbyTypePublic = 2 }
    /// <summary>
    /// Steamworks.NET also has k_ELobbyDistanceFilterClose (0), nearer than Default, which this
    /// stub leaves out.
    /// </summary>
    public enum ELobbyDistanceFilter { k_ELobbyDistanceFilterDefault = 1, k_ELobbyDistanceFilterFar = 2, k_ELobbyDistanceFilterWorldwide = 3 }
    public enum ELeaderboardDataRequest { k_ELeaderboardDataRequestGlobal = 0, k_ELeaderboardDataRequestGlobalAroundUser = 1, k_ELeaderboardDataRequestFriends = 2 }
    public enum ELeaderboardSortMethod { k_ELeaderboardSortMethodDescending = 2 }
    public enum ELeaderboardDisplayType { k_ELeaderboardDisplayTypeNumeric = 1 }
    public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodKeepBest = 1 }

    public struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
    public struct LobbyDataUpdate_t { public ulong m_ulSteamIDLobby; public ulong m_ulSteamIDMember; public byte m_bSuccess; }
    public enum EChatRoomEnterResponse { k_EChatRoomEnterResponseSuccess = 1, k_EChatRoomEnterResponseDoesntExist = 2, k_EChatRoomEnterResponseFull = 4 }
    public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; public uint m_EChatRoomEnterResponse; }
    public struct LobbyMatchList_t { public uint m_nLobbiesMatching; }
    public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; }
    public struct GameRichPresenceJoinRequested_t { public CSteamID m_steamIDFriend; }
    public struct LeaderboardEntry_t { public CSteamID m_steamIDUser; public int m_nGlobalRank; public int m_nScore; }
    public struct LeaderboardFindResult_t { public SteamLeaderboard_t m_hSteamLeaderboard; public byte m_bLeaderboardFound; }
    public struct LeaderboardScoreUploaded_t { public int m_nScore; public byte m_bScoreChanged; }
    public struct LeaderboardScoresDownloaded_t { public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries; public int m_cEntryCount; }
}
