/*
 * Menu entry that, when activated, either starts a game or moves to another scene, and in an
 * online room first shares each player's ready state. Activate checks the required downloadable
 * content and applies the game mode to the GameManager. On the master client it also rebuilds the
 * playlist from the room settings. It then either hands this object to
 * CostumesManager.RequestStart or calls StartApproved directly. StartApproved either has the
 * GameManager generate a playlist or turns one menu code into a scene number and transitions to
 * it.
 */
using UnityEngine;
using System;

public class MenuObjectRunbow : MenuObject
{
	/// <summary>
	/// What will be the play in the game with what this object is linked. Also this is used to tell the GM to set or not a difficulty and maybe a music, depends if the set when transition are true or false in the GameManager.
	/// </summary>
	public int[] playList;
	public GameObject mySplashScreen;
	/// <summary>
	/// If the GameObject has a GameManagerPlaylist component, this dude's gonna be true.
	/// </summary>
	public bool hasGMP;
	/// <summary>
	/// If true, GameManager will generate a playlist with the info typed on this menu object
	/// </summary>
	public bool createPlayList;
	/// <summary>
	/// -1 sets mode 0 with spaceAdventure on, 0 leaves the GameManager's mode unchanged, and any
	/// positive value is copied across, with 4 also turning the pad camera on.
	/// </summary>
	public int gameMode;
	/// <summary>
	/// Copied to the GameManager only when repeatList is false.
	/// </summary>
	public bool allowRepeatedLevels;
	/// <summary>
	/// Also makes StartApproved generate a playlist even when the inspector list is empty.
	/// </summary>
	public bool repeatList;
	public bool repeatCharacters;
	public bool backToMenu;
	public bool backButNotToMenu;
	/// <summary>
	/// When true, the playlist built by MenuObjectSettings is used instead of this object's list,
	/// and repeated levels are always limited.
	/// </summary>
	public bool useGameSettings;
	public bool saveGameSettings;
	public bool request;
	/// <summary>
	/// nothingSelected means no requirement; otherwise the player must own this content, or
	/// selection jumps to eShopButton.
	/// </summary>
	public DownloadableContent needDlc;
	public MenuObject eShopButton;
    /// <summary>
    /// Both limits are passed to the GameManager only when above zero.
    /// </summary>
    public int minPlayers = 1;
    public int maxPlayers = 9;

	protected override void Activate ()
	{
		bool canUse = needDlc==DownloadableContent.nothingSelected || UnlockTracker.dlcs.Contains(needDlc);
		if(canUse)
		{
			// In an online session, outside the victory screen and the scene at build index 3, a
			// room with fewer than two players ends the session with an error message instead of
			// starting anything.
			if(NetworkManager.instance != null && Application.loadedLevel != GameManager.instance.victoryScreenNumber && Application.loadedLevel != 3 && PhotonNetwork.room.playerCount < 2)
			{
				GameManager.instance.SetErrorMessage("disconnected because the room was empty");
				NetworkManager.instance.Disconnect();
			}
			else
			{
				
				if(gameMode == -1)
				{
					gameManager.gameMode = 0;
					gameManager.spaceAdventure = true;
				}
				if(gameMode > 0)	//Only 1-5
					gameManager.gameMode = gameMode;
				if(gameMode == 4)	//I'm insane enough for doing this
					GameManager.SetPadCam(true);

				// Only the master client does this, and only while a character select screen
				// exists, so every client receives the same player lists.
				if(NetworkManager.instance != null && PhotonNetwork.isMasterClient && UnityEngine.Object.FindObjectOfType<CharacterSelect>() != null)
				{
					PhotonView pv = PhotonView.Get(GameObject.Find ("_GameManager"));
					foreach(CharacterSelect cs in UnityEngine.Object.FindObjectsOfType<CharacterSelect>())
					{
						// Any state above the enum's first value counts as ready.
						bool isReady = ((int)cs.state) > 0;
						pv.RPC("SetReadyPlayers", PhotonTargets.MasterClient, cs.playerNum, isReady);
                        if (isReady)
                        {
                            Debug.Log("Calling AddPlayerToLists with parameters: " + cs.playerNum + ", 0, " + NetworkManager.playersControl[cs.playerNum] + "; from MOR.Activate");
                        }
						if(isReady)
						{	//Patch 05/05/16 - Also need to update the name
							NetworkManager.instance.photonView.RPC("AddPlayerToLists", PhotonTargets.All, cs.playerNum, NetworkManager.playersControl[cs.playerNum], NetworkManager.playerNames[cs.playerNum], 0);//0 is the pet, in this case none
						}
						else
						{	//Also disable that player
                            // Slots that are not ready are removed for everyone, so the lists
                            // match the select screen exactly.
                            NetworkManager.instance.photonView.RPC("RemovePlayerFromLists", PhotonTargets.All, cs.playerNum);
						}
					}
					if(NetworkManager.instance.publicGame == true)
					{
						// For example, mode 1 with runLevels 5 gives {-1,-1,-1,-1,-1}; modes other
						// than 1 to 3 keep the current list.
						switch(gameManager.gameMode)
						{
						case 1:
							playList = new int[NetworkManager.instance.runLevels];
							for(int l = 0; l < NetworkManager.instance.runLevels; l++)
								playList[l] = -1;
							break;
						case 2:
							playList = new int[NetworkManager.instance.kingLevels];
							for(int l = 0; l < NetworkManager.instance.kingLevels; l++)
								playList[l] = -2;
							break;
						case 3:
							playList = new int[NetworkManager.instance.arenaLevels];
							for(int l = 0; l < NetworkManager.instance.arenaLevels; l++)
								playList[l] = -3;
							break;
						}
					}
					else
					{
						NetworkManager.instance.Close();
						// A private room is closed to new players and goes to the single scene
						// held in gameSettingsNumber.
						playList = new int[]{gameManager.gameSettingsNumber};
					}
				}

				if(NetworkManager.instance != null)
				{
					// These fields stay changed on this object after the call.
					hasGMP = false;
					repeatCharacters = true;
				}

				if(request)
					GameObject.Find ("_GameManager").GetComponent<CostumesManager>().RequestStart(gameObject);
				else
					StartApproved();
				
				if(activateAfterMe != null)
					activateAfterMe.ActivateByForce();
				// Writes the same options as MenuObjectSettings.SaveSettings and asks for an
				// immediate priority save.
				if(saveGameSettings)
				{
					SaveManager.saveFile.optionsSaved = true;
					SaveManager.saveFile.language = (int)LocalizationDictionary.language;
					SaveManager.saveFile.fun = (int)MenuObjectSettings.fun;
					SaveManager.saveFile.musicVolume = MenuObjectSettings.musicVolume;
					SaveManager.saveFile.sfxVolume = MenuObjectSettings.sfxVolume;
					SaveManager.saveFile.voicesVolume = MenuObjectSettings.voicesVolume;
					SaveManager.saveWhenAble = true;
					SaveManager.prioritySave = true;
					SaveManager.FileSave();
				}
			}
		}
		else
		{
			if(eShopButton != null)
				Jump(eShopButton.gameObject, directions.forward);
		}
	}

	public void StartApproved()
	{
		// Falls back to the GameManager singleton when the inherited field has not been set yet.
		if(!gameManager)
			gameManager = GameManager.instance;
		if(backButNotToMenu)
			gameManager.GoingBackInMenus();

		// Going back takes precedence over any playlist, and setting transitionStart blocks later
		// starts.
		if(backToMenu)
		{
			gameManager.BackToMenu ();
			transitionStart = true;
		}
		else
		{
			// An empty list without repeatList transitions with the code -1.
			if(playList.Length == 0 && !repeatList)
				TransitionFunction(-1);
			else if(!transitionStart)
			{
                if (GameManager.instance != null && minPlayers > 0)
                    GameManager.instance.setMinPlayers(minPlayers);
                if (GameManager.instance != null && maxPlayers > 0)
                    GameManager.instance.setMaxPlayers(maxPlayers);
				// Every online start goes through GeneratePlayList, whatever createPlayList says.
				if(createPlayList || repeatList || NetworkManager.instance != null)
				{
					if(!repeatList)
						gameManager.allowRepeatedLevels = allowRepeatedLevels;
					gameManager.autoAddEnd = true;
					if(useGameSettings == false)
					{
						gameManager.limitRepeatedLevels = repeatList;
						gameManager.GeneratePlayList(playList, repeatList, repeatCharacters);
					}
					else
					{
						gameManager.limitRepeatedLevels = true;
						gameManager.GeneratePlayList(MenuObjectSettings.playList, repeatList, repeatCharacters);
					}
					transitionStart = true;
				}
				else
				{
					// Only the first entry is used here; codes -10 to -16 are swapped for
					// GameManager scene numbers and written back into playList[0], so later
					// activations see the resolved number, while any other value passes through
					// unchanged.
					switch(playList[0])
					{
					case -10:
						playList[0] = gameManager.challengeMenuNumber;
						break;
					case -11:
						playList[0] = gameManager.gameSettingsNumber;
						break;
					case -12:
						playList[0] = gameManager.onlineMenuNumber;
						break;
					case -13:
						playList[0] = gameManager.optionsNumber;
						break;
					case -14:
						playList[0] = gameManager.galleryNumber;
						break;
					case -15:
						playList[0] = gameManager.explainColourmasterNumber;
						break;
					// Mode 0 picks a challenge menu number, or that number plus one, depending on
					// the first-time flag, with opposite offsets for space and normal runs; mode 5
					// picks bowhemothNumber; every other mode picks the settings scene.
					case -16:	//Quick Start
						if(gameManager.abowminationCheat == false)
						{
							if(gameManager.gameMode == 0)
							{
								if(GameManager.instance.spaceAdventure)
									playList[0] = SaveManager.saveFile.spaceFirstTime?gameManager.spaceChallengeMenuNumber:gameManager.spaceChallengeMenuNumber+1;
								else
								{
									playList[0] = SaveManager.saveFile.adventureFirstTime?gameManager.challengeMenuNumber+1:gameManager.challengeMenuNumber;
									Debug.Log ("Adventure " + playList[0] + " because first time " + SaveManager.saveFile.adventureFirstTime);
								}
							}
							else if(gameManager.gameMode == 5)
							{
								playList[0] = gameManager.bowhemothNumber;
							}
							else
							{
								playList[0] = gameManager.gameSettingsNumber;
							}
						}
						else
						{
							// The cheat is used up here: the flag is cleared, so the next quick
							// start behaves normally.
							playList[0] = gameManager.randomRunEasyLow;	//Hey!
							gameManager.abowminationCheat = false;
							gameManager.SetPalette(ColourPalette.original);
							gameManager.currentMusic = "GetOutOfTheWay";
						}
						break;
					}
					TransitionFunction(playList[0]);
				}
			}
		}
	}
}
