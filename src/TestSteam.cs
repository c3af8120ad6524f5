/*
 * Exercises Steamworks when SteamManager reports it is initialized. Start reads the local user and
 * immediate friends and requests user stats. OnEnable registers callbacks for the overlay, stats,
 * lobby entry and lobby invites, and pressing Space creates a public lobby. The lobby owner
 * publishes a PhotonRoom value in the lobby data, and other members read it when they enter.
 */
using UnityEngine;

using Steamworks;

public class TestSteam : MonoBehaviour {
	protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;
	protected Callback<UserStatsReceived_t> m_UserStatsRecieved;
    protected Callback<LobbyEnter_t> m_LobbyEnter;
    protected Callback<GameLobbyJoinRequested_t> m_GameLobbyJoinRequested;
	
	float time;
	
	// Use this for initialization
	void Start () {
		if (SteamManager.Initialized)
        {
			CSteamID steamID = SteamUser.GetSteamID();
            
            string strPersonaName = SteamFriends.GetPersonaName();
            int friendCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);
            for (int index = 0; index < friendCount; ++index)
            {
                CSteamID steamIDFriend = SteamFriends.GetFriendByIndex(index, EFriendFlags.k_EFriendFlagImmediate);
                string strFriendName = SteamFriends.GetFriendPersonaName(steamIDFriend);
                EPersonaState friendState = SteamFriends.GetFriendPersonaState(steamIDFriend);
            }
            
			SteamUserStats.RequestUserStats(steamID);
			
			time = Time.time;
		}
	}
	
	/// <summary>
	/// OnEnable runs before Start, so callbacks are registered only if Steam is already initialized
	/// at enable time; the fields keep the callback objects alive as long as this component.
	/// </summary>
	void OnEnable()
    {
        if (SteamManager.Initialized)
        {
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
			m_UserStatsRecieved = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            m_LobbyEnter = Callback<LobbyEnter_t>.Create(LobbyEnter);
            m_GameLobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(GameLobbyJoinRequested);
        }
    }
	
	// Update is called once per frame
	void Update () {
        if ( Input.GetKeyDown (KeyCode.Space) ) {
            // Allows up to 10 members; entering the new lobby raises LobbyEnter.
            SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, 10);  
        }
	}
	
	void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
    }
	
	void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
		// runDist is read only after stats for this user have arrived successfully.
		if (pCallback.m_eResult == EResult.k_EResultOK)
		{
			int val = 1;
			SteamUserStats.GetStat("runDist", out val);
		}
    }
    
    private void LobbyEnter(LobbyEnter_t pCallback)
    {
        CSteamID lobbyID = (CSteamID)pCallback.m_ulSteamIDLobby;

        // Only the owner writes the room value; everyone else reads it.
        if (SteamMatchmaking.GetLobbyOwner(lobbyID) == SteamUser.GetSteamID())
        {
            SteamMatchmaking.SetLobbyData(lobbyID, "PhotonRoom", 1337.ToString());
        }
        else
        {
            string temp = SteamMatchmaking.GetLobbyData(lobbyID, "PhotonRoom");
        }
    }
    
    private void GameLobbyJoinRequested(GameLobbyJoinRequested_t pCallback)
    {
        SteamMatchmaking.JoinLobby(pCallback.m_steamIDLobby);
    }
}
