// Stand-in for Steamworks.NET: the ids, enums and callback structs that the game names.
namespace Steamworks {
	public struct CSteamID {
		public ulong m_SteamID;
		public CSteamID(ulong id) { m_SteamID = id; }
		/// <summary>The account number, the low 32 bits of the id.</summary>
		public uint GetAccountID() { return (uint)m_SteamID; }
		public static explicit operator CSteamID(ulong id) { return new CSteamID(id); }
		public static bool operator ==(CSteamID a, CSteamID b) { return a.m_SteamID == b.m_SteamID; }
		public static bool operator !=(CSteamID a, CSteamID b) { return !(a == b); }
		public override bool Equals(object other) { return other is CSteamID id && id == this; }
		public override int GetHashCode() { return m_SteamID.GetHashCode(); }
		public override string ToString() { return m_SteamID.ToString(); }
	}

	public struct AppId_t {
		public uint m_AppId;
		public AppId_t(uint value) { m_AppId = value; }
	}

	/// <summary>
	/// Each enum holds only the members named here; Steamworks.NET defines many more.
	/// </summary>
	public enum EResult { k_EResultOK = 1, k_EResultFail = 2 }
	public enum EFriendFlags { k_EFriendFlagImmediate = 4 }
	public enum EPersonaState { k_EPersonaStateOffline = 0 }
	public enum ELobbyType { k_ELobbyTypePublic = 2 }
	public enum EOverlayToStoreFlag { k_EOverlayToStoreFlag_None = 0 }

	/// <summary>
	/// No m_bActive field here, unlike Steamworks.NET's struct.
	/// </summary>
	public struct GameOverlayActivated_t { }
	public struct UserStatsReceived_t { public EResult m_eResult; }
	public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; }
	public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; }
}
