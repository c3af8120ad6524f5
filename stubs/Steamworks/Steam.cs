// Stand-in for Steamworks.NET: the Steam client's interfaces for one local user, who has no friends, owns and buys
// nothing, and keeps stats and achievements in memory. The user comes from STEAM_ACCOUNT_ID and STEAM_PERSONA_NAME.
using System;
using System.Collections.Generic;

namespace Steamworks {
	public static class SteamUser {
		/// <summary>An individual account in the public universe; the account number is STEAM_ACCOUNT_ID, default 1.</summary>
		public static CSteamID GetSteamID() {
			uint account;
			if (!uint.TryParse(Environment.GetEnvironmentVariable("STEAM_ACCOUNT_ID"), out account)) account = 1;
			return new CSteamID(0x0110000100000000UL | account);
		}
	}

	public static class SteamFriends {
		/// <summary>The last store page asked for through the overlay (null if none); nothing is bought.</summary>
		public static AppId_t? lastStoreRequest;

		public static string GetPersonaName() { return Environment.GetEnvironmentVariable("STEAM_PERSONA_NAME") ?? "Player"; }
		public static int GetFriendCount(EFriendFlags iFriendFlags) { return 0; }
		public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags) { return new CSteamID(0); }
		public static string GetFriendPersonaName(CSteamID steamIDFriend) { return ""; }
		public static EPersonaState GetFriendPersonaState(CSteamID steamIDFriend) { return EPersonaState.k_EPersonaStateOffline; }
		public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag) { lastStoreRequest = nAppID; }
	}

	public static class SteamUserStats {
		static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
		static readonly HashSet<string> achieved = new HashSet<string>();

		/// <summary>Answers with UserStatsReceived_t; only the local user has stats.</summary>
		public static void RequestUserStats(CSteamID steamIDUser) {
			SteamAPI.Post(new UserStatsReceived_t { m_eResult = steamIDUser == SteamUser.GetSteamID() ? EResult.k_EResultOK : EResult.k_EResultFail });
		}
		public static bool GetStat(string pchName, out int pData) { stats.TryGetValue(pchName, out pData); return true; }
		public static bool SetStat(string pchName, int nData) { stats[pchName] = nData; return true; }
		public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = achieved.Contains(pchName); return true; }
		public static bool SetAchievement(string pchName) { achieved.Add(pchName); return true; }
		public static bool ClearAchievement(string pchName) { achieved.Remove(pchName); return true; }
		public static bool StoreStats() { return true; }
		public static bool ResetAllStats(bool bAchievementsToo) {
			stats.Clear();
			if (bAchievementsToo) achieved.Clear();
			return true;
		}
	}

	public static class SteamMatchmaking {
		internal class Lobby { public CSteamID owner; public readonly Dictionary<string, string> data = new Dictionary<string, string>(); }
		internal static readonly Dictionary<CSteamID, Lobby> lobbies = new Dictionary<CSteamID, Lobby>();
		static ulong lastLobby;

		/// <summary>Makes a lobby owned by the local user and enters it (LobbyEnter_t).</summary>
		public static void CreateLobby(ELobbyType eLobbyType, int cMaxMembers) {
			CSteamID id = new CSteamID(0x0186000000000000UL | ++lastLobby);
			lobbies[id] = new Lobby { owner = SteamUser.GetSteamID() };
			SteamAPI.Post(new LobbyEnter_t { m_ulSteamIDLobby = id.m_SteamID });
		}
		public static void JoinLobby(CSteamID steamIDLobby) { SteamAPI.Post(new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID }); }
		public static CSteamID GetLobbyOwner(CSteamID steamIDLobby) {
			Lobby lobby;
			return lobbies.TryGetValue(steamIDLobby, out lobby) ? lobby.owner : new CSteamID(0);
		}
		/// <summary>Only the owner may set lobby data.</summary>
		public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue) {
			Lobby lobby;
			if (!lobbies.TryGetValue(steamIDLobby, out lobby) || lobby.owner != SteamUser.GetSteamID()) return false;
			lobby.data[pchKey] = pchValue;
			return true;
		}
		public static string GetLobbyData(CSteamID steamIDLobby, string pchKey) {
			Lobby lobby;
			string value;
			return lobbies.TryGetValue(steamIDLobby, out lobby) && lobby.data.TryGetValue(pchKey, out value) ? value : "";
		}
	}
}
