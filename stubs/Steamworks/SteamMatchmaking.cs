// Stand-in for Steamworks.NET's SteamMatchmaking: lobbies kept in memory, lists filtered by type, distance and count, data and member data.
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public static class SteamMatchmaking
    {
        static SteamMatchmaking() { UnityEngine.Engine.Resetting += Reset; }

        internal class Lobby
        {
            public CSteamID Id, Owner;
            public ELobbyType Type;
            public int MaxMembers;
            public ELobbyDistanceFilter Distance = ELobbyDistanceFilter.k_ELobbyDistanceFilterDefault; // how far from the local user
            public readonly List<CSteamID> Members = new List<CSteamID>();
            public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
            public readonly Dictionary<CSteamID, Dictionary<string, string>> MemberData = new Dictionary<CSteamID, Dictionary<string, string>>();
        }

        const int DefaultResultCount = 50;
        const ulong FirstLobbyId = 109775240917155840UL;
        internal static readonly List<Lobby> s_Lobbies = new List<Lobby>();
        static readonly List<CSteamID> s_Matches = new List<CSteamID>();
        static ELobbyDistanceFilter s_Distance = ELobbyDistanceFilter.k_ELobbyDistanceFilterDefault;
        static int s_ResultCount = DefaultResultCount;
        static ulong s_NextId = FirstLobbyId;

        internal static Lobby Find(CSteamID id) => s_Lobbies.Find(l => l.Id == id);

        // A lobby hosted by owner (another player, or the local user), with the owner as its one member.
        internal static Lobby AddLobby(CSteamID owner, ELobbyType type, int maxMembers, ELobbyDistanceFilter distance = ELobbyDistanceFilter.k_ELobbyDistanceFilterDefault)
        {
            var lobby = new Lobby { Id = (CSteamID)(++s_NextId), Owner = owner, Type = type, MaxMembers = maxMembers, Distance = distance };
            lobby.Members.Add(owner);
            s_Lobbies.Add(lobby);
            return lobby;
        }

        /// <summary>
        /// Steam refuses a lobby of more than 250 members; this stub takes cMaxMembers as given,
        /// with no upper limit.
        /// </summary>
        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            var lobby = AddLobby(SteamUser.s_Id, eLobbyType, cMaxMembers);
            var call = SteamAPI.Post(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = lobby.Id.m_SteamID });
            SteamAPI.Post(new LobbyEnter_t { m_ulSteamIDLobby = lobby.Id.m_SteamID, m_EChatRoomEnterResponse = (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess });
            return call;
        }

        // Filters apply to the next RequestLobbyList only.
        public static void AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter eLobbyDistanceFilter) => s_Distance = eLobbyDistanceFilter;
        public static void AddRequestLobbyListResultCountFilter(int cMaxResults) => s_ResultCount = cMaxResults;

        // Public lobbies within the distance, nearest first, at most the result count.
        public static SteamAPICall_t RequestLobbyList()
        {
            var found = s_Lobbies.Where(l => l.Type == ELobbyType.k_ELobbyTypePublic && l.Distance <= s_Distance)
                .OrderBy(l => l.Distance).Take(s_ResultCount < 0 ? 0 : s_ResultCount).Select(l => l.Id).ToList();
            s_Distance = ELobbyDistanceFilter.k_ELobbyDistanceFilterDefault;
            s_ResultCount = DefaultResultCount;
            s_Matches.Clear();
            s_Matches.AddRange(found);
            return SteamAPI.Post(new LobbyMatchList_t { m_nLobbiesMatching = (uint)found.Count });
        }

        public static CSteamID GetLobbyByIndex(int iLobby) => iLobby >= 0 && iLobby < s_Matches.Count ? s_Matches[iLobby] : default;

        // Answers with a LobbyDataUpdate_t; m_bSuccess is 0 when no such lobby exists.
        public static bool RequestLobbyData(CSteamID steamIDLobby)
        {
            if (steamIDLobby.m_SteamID == 0) return false;
            byte ok = (byte)(Find(steamIDLobby) != null ? 1 : 0);
            SteamAPI.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_ulSteamIDMember = steamIDLobby.m_SteamID, m_bSuccess = ok });
            return true;
        }

        /// <summary>
        /// Any existing lobby's data is answered here. Steam answers only for lobbies the user is
        /// in or has had returned by RequestLobbyList or RequestLobbyData, and gives an empty
        /// string otherwise.
        /// </summary>
        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            var lobby = Find(steamIDLobby);
            return lobby != null && pchKey != null && lobby.Data.TryGetValue(pchKey, out var v) ? v : "";
        }

        // Only the owner may set lobby data; a change is announced to the members.
        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            var lobby = Find(steamIDLobby);
            if (lobby == null || lobby.Owner != SteamUser.s_Id || pchKey == null) return false;
            pchValue ??= "";
            if (!lobby.Data.TryGetValue(pchKey, out var old) || old != pchValue)
            {
                lobby.Data[pchKey] = pchValue;
                SteamAPI.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = lobby.Id.m_SteamID, m_ulSteamIDMember = lobby.Id.m_SteamID, m_bSuccess = 1 });
            }
            return true;
        }

        public static void SetLobbyMemberData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            var lobby = Find(steamIDLobby);
            var me = SteamUser.s_Id;
            if (lobby == null || !lobby.Members.Contains(me) || pchKey == null) return;
            if (!lobby.MemberData.TryGetValue(me, out var d)) lobby.MemberData[me] = d = new Dictionary<string, string>();
            pchValue ??= "";
            if (d.TryGetValue(pchKey, out var old) && old == pchValue) return;
            d[pchKey] = pchValue;
            SteamAPI.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = lobby.Id.m_SteamID, m_ulSteamIDMember = me.m_SteamID, m_bSuccess = 1 });
        }

        public static bool SetLobbyType(CSteamID steamIDLobby, ELobbyType eLobbyType)
        {
            var lobby = Find(steamIDLobby);
            if (lobby == null || lobby.Owner != SteamUser.s_Id) return false;
            lobby.Type = eLobbyType;
            return true;
        }

        // The local user becomes a member when the lobby exists and has room; LobbyEnter_t follows either way, as Steam sends it, with the answer.
        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            var lobby = Find(steamIDLobby);
            if (lobby != null && !lobby.Members.Contains(SteamUser.s_Id) && lobby.Members.Count < lobby.MaxMembers) lobby.Members.Add(SteamUser.s_Id);
            var response = lobby == null ? EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist
                : lobby.Members.Contains(SteamUser.s_Id) ? EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess : EChatRoomEnterResponse.k_EChatRoomEnterResponseFull;
            return SteamAPI.Post(new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_EChatRoomEnterResponse = (uint)response });
        }

        // The owner's leaving hands the lobby to the next member; the last member's leaving ends it.
        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            var lobby = Find(steamIDLobby);
            var me = SteamUser.s_Id;
            if (lobby == null || !lobby.Members.Remove(me)) return;
            lobby.MemberData.Remove(me);
            if (lobby.Members.Count == 0) s_Lobbies.Remove(lobby);
            else if (lobby.Owner == me) lobby.Owner = lobby.Members[0];
        }

        internal static void Reset()
        {
            s_Lobbies.Clear();
            s_Matches.Clear();
            s_Distance = ELobbyDistanceFilter.k_ELobbyDistanceFilterDefault;
            s_ResultCount = DefaultResultCount;
            s_NextId = FirstLobbyId;
        }
    }
}
