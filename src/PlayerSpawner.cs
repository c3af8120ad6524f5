/*
 * Spawns player characters at Spawnpoint-tagged objects on Start and after level loads. It tracks
 * which of the nine slots play this round and which took part in the current game. SpawnPlayers
 * sets the playing slots from CostumesManager readiness, the IsItCMaster gamepad check and any
 * tie. It then instantiates locally at random points, or online lets each client create its own
 * players at points ordered by score. Finally it copies the playing set into
 * GameManager.playersAlive.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerSpawner : MonoBehaviour {
    public GameObject playerObject;
    public int numPlayers = 9;
    private List<GameObject> spawns = new List<GameObject>();
    /// <summary>
    /// Nine slots throughout. An array given to setPlaying needs at least nine entries, since later
    /// loops index 0..8 directly.
    /// </summary>
    private bool[] playing = new bool[9] { true, true, true, true, true, true, true, true, true };
    /// <summary>
    /// Slots that took part in the current game; only PlayersNum and getPlayed read it.
    /// </summary>
    private bool[] played = new bool[9] { false, false, false, false, false, false, false, false, false};
    public string[] colorString;

    private GameManager gameManager;
    private bool inChallenge = false;

    // Use this for initialization
    void Start () {
        gameManager = GameManager.instance;

        spawns = new List<GameObject>(GameObject.FindGameObjectsWithTag("Spawnpoint"));
        GameObject[] previousPlayers = GameObject.FindGameObjectsWithTag("Player");

        PrepareForAnotherGame();

        // Spawns only when no Player-tagged objects remain, so a scene that already holds players
        // gets no duplicates.
        if (spawns.Count > 0 && previousPlayers.Length == 0) {
            SpawnPlayers();
        }
    }

	public void PrepareForAnotherGame()
	{
		playing = new bool[9] { true, true, true, true, true, true, true, true,true};
		played = new bool[9] { false, false, false, false, false, false, false, false, false};
	}
    void OnLevelWasLoaded(int level)
    {
        if (Application.loadedLevelName != "Loading")
        {
            if (!NetworkManager.tryingToConnect)
            {
                spawns = new List<GameObject>(GameObject.FindGameObjectsWithTag("Spawnpoint"));
                GameObject[] previousPlayers = GameObject.FindGameObjectsWithTag("Player");

                // Only build indices above 9 spawn here, and only from the spawner on the
                // GameManager's own object.
                if (spawns.Count > 0 && previousPlayers.Length == 0 && Application.loadedLevel > 9 && this.gameObject == GameManager.instance.gameObject)
                {
                    // In a challenge, local spawning always uses the lowest spawn point (see the
                    // search below).
                    inChallenge = GameObject.Find("_ChallengeManager(Clone)") != null;
                    Debug.Log("debug #1 -- " + spawns.Count + " " + Application.loadedLevel);
                    SpawnPlayers();
                }
            }
        }
    }

    public void setPlaying(bool[] isPlaying) {

        playing = isPlaying;
    }

    public bool getPlaying(int player) {
        return playing[player];
    }

    public bool getPlayed(int player) {
        return played[player];
    }

    /// <summary>
    /// Counts played slots, not playing ones.
    /// </summary>
    public int PlayersNum() {
        int playersPlaying = 0;
        for (int i = 0; i < 9; ++i) {
            playersPlaying += played[i] ? 1 : 0;
        }

        return playersPlaying;
    }

    public void SpawnPlayers() {
        Debug.Log("debug #2");
        // Build index 1 never spawns.
        if (Application.loadedLevel != 1) {
            if (!gameManager) {
                gameManager = GameManager.instance;
            }
            
            CostumesManager costumesManager = this.GetComponent<CostumesManager>();
            for (int i = 0; i < playing.Length; i++) {
                // Without braces, only the if/else below depends on this condition. When it is
                // false the slot keeps its previous playing value, and the tie check runs for
                // every slot.
                if (!costumesManager.noCharacterSelect || NetworkManager.instance)
					if (gameManager.IsItCMaster() && i == InputParser.GetGamePad()) {
						playing [i] = false;
					} else {
						playing [i] = costumesManager.GetReadyPlayers (i) || costumesManager.getTesting ();
					}
                // In a tie only tied players stay in.
                if (playing[i] && gameManager != null && gameManager.isItTie()) {
                    playing[i] = gameManager.getTiedPlayer(i);
                }
            }

            if (NetworkManager.instance == null && !NetworkManager.tryingToConnect) {
                for (int i = 0; i < numPlayers; i++) {
                    if (playing[i] && spawns.Count > 0) {
                        // Each used point is removed, so with fewer points than players the later
                        // playing slots are not spawned.
                        int k = Random.Range(0, spawns.Count);
                        if (this.inChallenge) {
                            for (int j = 0; j < spawns.Count; j++) {
                                // In a challenge the lowest point is chosen instead; the random k
                                // only seeds the search.
                                if (spawns[j].transform.position.y < spawns[k].transform.position.y) {
                                    k = j;
                                }
                            }
                        }
                        GameObject newObject = (GameObject)Instantiate(playerObject, spawns[k].transform.position, Quaternion.identity);
                        MovementController mc = newObject.GetComponent<MovementController>();
                        mc.playerNum = i;
                        // Offsets sprite depth by slot, for example slot 4 by 0.08, so that no two
                        // players share a depth.
                        mc.MoveSpriteInZ(i / 50f);
                        spawns.RemoveAt(k);
                    }
                }
            }
            else {
                SpawnPlayersOnline();
            }
            
            if (!gameManager) {
                gameManager = GameManager.instance;
            }
            
            // played is only refreshed in a running game without a tie, so a tiebreak round keeps
            // the original participants.
            if (gameManager.IsAGameRunning() && !gameManager.isItTie()) {
                for (int i = 0; i < 9; ++i) {
                    played[i] = playing[i];
                }
            }
            
            // A fresh array whose alive set mirrors playing, on both the local and online paths.
            gameManager.playersAlive = new bool[9];
            for (int i = 0; i < 9; ++i) {
                gameManager.playersAlive[i] = playing[i];
            }
        }
    }

    /// <summary>
    /// Each client creates over Photon only the slots that both slotsIControl and playersIControl
    /// mark, and nothing in build index 3. Spawn points are sorted by ascending y and chosen by
    /// GetSpawnOrder. j counts every eligible slot in slotsIControl, including ones not created
    /// here, and becomes that player's local input number.
    /// </summary>
    private void SpawnPlayersOnline() {
        Debug.Log("debug #3");

        GameObject newObject;
        MovementController mc;
        int j = 0;
        spawns = new List<GameObject>(GameObject.FindGameObjectsWithTag("Spawnpoint"));
        spawns.Sort(delegate (GameObject x, GameObject y) {
            if (x.transform.position.y == y.transform.position.y)
            {
                return 0;
            }
            else if (x.transform.position.y > y.transform.position.y)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        });


        for (int i = 0; i < numPlayers; i++) {
            if (Application.loadedLevel != 3 && NetworkManager.slotsIControl[i]) {
                if (!gameManager.isItTie() || gameManager.getTiedPlayer(i)) {
                    if (NetworkManager.playersIControl[i]) {
                        object[] data = new object[1];
                        data[0] = i;
                        // The rank indexes the sorted points, so it must stay below the number of
                        // spawn points.
                        newObject = PhotonNetwork.Instantiate("Prefabs/Player", spawns[GetSpawnOrder(i)].transform.position, Quaternion.identity, 0, data);
                        PlayerInput playerInput = newObject.GetComponent<PlayerInput>();
                        mc = newObject.GetComponent<MovementController>();
                        // Sent as buffered, so clients that join later also receive this object's
                        // player number.
                        mc.photonView.RPC("SyncPlayerNum", PhotonTargets.OthersBuffered, i, false);
                        mc.playerNum = i;
                        mc.MoveSpriteInZ(i / 50f);
                        playerInput.SetLocalNum(j);
                    }

                    ++j;
                }
            }
        }
    }

    /// <summary>
    /// Ranks a player among the other playing slots by score*10 + slot; the rank is how many keys
    /// beat it, so the leader gets 0, the lowest point. For example, slots 1 and 3 both scoring 2
    /// give keys 21 and 23, so slot 3 ranks 0 and slot 1 ranks 1. Slots 0..8 keep the keys
    /// distinct.
    /// </summary>
    private int GetSpawnOrder(int playerNum) {
        int p = gameManager.getScore(playerNum) * 10 + playerNum;
        int rank = 0;
        int comp = 0;
        for (int i = 0; i < numPlayers; i++) {
            if (i != playerNum && playing[i]) {
                comp = gameManager.getScore(i) * 10 + i;
                if (comp > p) {
                    rank++;
                }
            }
        }
        return rank;
    }
}
