using UnityEngine;

/// <summary>
/// Online play, set up by MenuObjectNetwork. A null instance means offline play, where this
/// machine controls every slot and every player.
/// </summary>
public class NetworkManager : Photon.MonoBehaviour
{
	public static NetworkManager instance;
	/// <summary>Players in the game that this client moves.</summary>
	public static bool[] playersIControl;
	/// <summary>Character select slots that belong to this client.</summary>
	public static bool[] slotsIControl;
	/// <summary>Slots someone in the room plays.</summary>
	public static bool[] playersInGame;
	/// <summary>Per slot, the id of the client that plays it.</summary>
	public static int[] playersControl;
	public static string[] playerNames;
	public static bool tryingToConnect;

	public bool host;
	public bool publicGame = true;
	/// <summary>-1 keeps the game mode already chosen.</summary>
	public int myGameMode = -1;
	public int myLobbyType;
	public int localPlayersNum = 1;
	/// <summary>Levels in a public game of each mode.</summary>
	public int runLevels = 5;
	public int kingLevels = 5;
	public int arenaLevels = 5;
	public string gameVersion = "1.0";
	[HideInInspector]
	public bool touchBackStart;
	[HideInInspector]
	public bool touchBackEnd;

	private string password = string.Empty;

	static NetworkManager()
	{
		ResetLists(true);
	}

	private static void ResetLists(bool offline)
	{
		playersIControl = new bool[9];
		slotsIControl = new bool[9];
		playersInGame = new bool[9];
		playersControl = new int[9];
		playerNames = new string[9];
		for (int i = 0; i < 9; i++)
		{
			playersIControl[i] = offline;
			slotsIControl[i] = offline;
			playerNames[i] = string.Empty;
		}
	}

	void Update()
	{
		if (tryingToConnect && instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			ResetLists(false);
			PhotonNetwork.offlineMode = false;
			PhotonNetwork.ConnectUsingSettings(gameVersion);
		}
		if (touchBackStart && touchBackEnd)
		{
			AskToDisconnect();
		}
	}

	/// <summary>
	/// The back input or a released touch back, online: opens the disconnect prompt unless one is up.
	/// </summary>
	public void AskToDisconnect()
	{
		if (!FindObjectOfType<DisconnectPrompt>())
		{
			new GameObject("DisconnectPrompt").AddComponent<DisconnectPrompt>();
		}
	}

	public void PublicGame()
	{
		publicGame = true;
		password = string.Empty;
	}

	public void PrivateGame(string newPassword)
	{
		publicGame = false;
		password = newPassword;
	}

	/// <summary>
	/// The password of a private game is the row of MenuObjectPassword digits, read in slot order.
	/// </summary>
	public void Keyboard(MenuObjectNetwork caller)
	{
		MenuObjectPassword[] digits = FindObjectsOfType<MenuObjectPassword>();
		System.Array.Sort(digits, (a, b) => a.slotNumber.CompareTo(b.slotNumber));
		string newPassword = string.Empty;
		foreach (MenuObjectPassword digit in digits)
		{
			newPassword += digit.GetNumber();
		}
		PrivateGame(newPassword);
	}

	/// <summary>
	/// A host creates the room; a private room is named after its password.
	/// </summary>
	void OnJoinedLobby()
	{
		string roomName = publicGame ? null : "private" + password;
		if (host)
		{
			PhotonNetwork.CreateRoom(roomName);
		}
		else if (publicGame)
		{
			PhotonNetwork.JoinRandomRoom();
		}
		else
		{
			PhotonNetwork.JoinRoom(roomName);
		}
	}

	void OnJoinedRoom()
	{
		tryingToConnect = false;
		int taken = 0;
		for (int i = 0; i < 9 && taken < localPlayersNum; i++)
		{
			if (!playersInGame[i])
			{
				slotsIControl[i] = true;
				playerNames[i] = PhotonNetwork.playerName;
				taken++;
			}
		}
		SendPlayerRecord();
	}

	public int getID()
	{
		return PhotonNetwork.player.ID;
	}

	/// <summary>
	/// Tells everybody, late joiners included, which slots this client plays.
	/// </summary>
	public void SendPlayerRecord()
	{
		for (int i = 0; i < 9; i++)
		{
			if (slotsIControl[i])
			{
				photonView.RPC("AddPlayerToLists", PhotonTargets.AllBuffered, i, getID(), playerNames[i], 0);
			}
		}
	}

	/// <summary>
	/// pet is not used (0, none).
	/// </summary>
	[RPC]
	public void AddPlayerToLists(int slot, int control, string name, int pet)
	{
		playersInGame[slot] = true;
		playersControl[slot] = control;
		playerNames[slot] = name;
		slotsIControl[slot] = control == getID();
		playersIControl[slot] = control == getID();
		foreach (CharacterSelect characterSelect in FindObjectsOfType<CharacterSelect>())
		{
			characterSelect.CheckOwnership();
		}
	}

	/// <summary>
	/// The slot sits the next game out; its owner keeps it in character select.
	/// </summary>
	[RPC]
	public void RemovePlayerFromLists(int slot)
	{
		playersInGame[slot] = false;
		playersIControl[slot] = false;
	}

	/// <summary>
	/// Nobody else can join the room any more.
	/// </summary>
	public void Close()
	{
		PhotonNetwork.room.open = false;
	}

	/// <summary>
	/// Leaves the room and goes back to offline play and the menus.
	/// </summary>
	public void Disconnect()
	{
		PhotonNetwork.Disconnect();
		PhotonNetwork.offlineMode = true;
		instance = null;
		tryingToConnect = false;
		ResetLists(true);
		GameManager.instance.BackToMenu();
		Destroy(gameObject);
	}

	/// <summary>
	/// The disconnect prompt was turned down: the connection stays and the back touch is spent.
	/// </summary>
	public void DontDisconnect()
	{
		touchBackStart = false;
		touchBackEnd = false;
	}
}
