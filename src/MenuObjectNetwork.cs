/*
 * Menu button whose inspector flags push lobby settings into the scene's NetworkManager when
 * activated. With connect set, it also starts the game transition through ConnectSucceeded.
 */
using UnityEngine;

public class MenuObjectNetwork : MenuObject
{
	public int setGameMode = -1;
	public bool setPublic = false;
	public bool setPrivate = false;

	public bool setJoin = false;
	public bool setHost = false;

	public int setNumberOfPlayers = -1;

	public bool setPassword = false;

	public bool connect = false;
	public bool disconnect = false;

	NetworkManager networkManager;

	protected override void Activate()
	{
		// The NetworkManager is found lazily on first activation and cached.
		if(!networkManager)
			networkManager = FindObjectOfType<NetworkManager>();
		
		if(setPublic)
		{
			networkManager.PublicGame();
		}
		if(setPrivate)
		{
			networkManager.PrivateGame(string.Empty);
		}
		if(setJoin)
		{
			networkManager.host = false;
		}
		if(setHost)
		{
			networkManager.host = true;
		}
		// Only game modes 1 to 3 are applied, so the default of -1 leaves the mode alone. The
		// lobby type follows the mode only for public games.
		if(setGameMode > 0 && setGameMode < 4)
		{
			networkManager.myGameMode = setGameMode;
			if(networkManager.publicGame)
			{
				networkManager.myLobbyType = setGameMode;
			}
		}
		// Only player counts from 1 to 4 are applied.
		if(setNumberOfPlayers > 0 && setNumberOfPlayers < 5)
		{
			networkManager.localPlayersNum = setNumberOfPlayers;
		}
		if(setPassword)
		{
			networkManager.Keyboard(this);
		}

		if(connect)
		{
			// transitionStart, which ConnectSucceeded sets, stops repeated presses from starting
			// the transition twice.
			if(!transitionStart)
				ConnectSucceeded();
		}

		// behaviors
		if(activateAfterMe)
		{
			activateAfterMe.ActivateByForce();
		}
	}

	/// <summary>
	/// Resets the 9-slot player table, copies the chosen mode unless it is -1, sets 2 to 9 players,
	/// builds a playlist from the single entry 3, then starts the transition.
	/// </summary>
	public void ConnectSucceeded()
	{
		Debug.Log("NOW " + gameObject.name);
		NetworkManager.playersInGame = new bool[9];
		NetworkManager.tryingToConnect = true;
		if(networkManager.myGameMode != -1)
			gameManager.gameMode = networkManager.myGameMode;
		gameManager.setMinPlayers(2);
		gameManager.setMaxPlayers(9);
		gameManager.allowRepeatedLevels = false;
		gameManager.autoAddEnd = false;
		gameManager.GeneratePlayList(new int[]{3}, false, false);
		transitionStart = true;
		TransitionFunction(-1);
	}
}
