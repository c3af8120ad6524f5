using UnityEngine;
using System.Collections;

/// <summary>
/// Sits on "Hill": a player who dies comes back after respawnTime at a spawnpoint.
/// </summary>
public class KingOfTheHill : MonoBehaviour {
	public GameObject respawnAnimation; //the poof, with a SpriteRenderer tinted in the player's colour
	public float respawnTime = 2.0f;

	/// <summary>
	/// localPlayer is the dead player's local controller, and online -1 marks another machine's
	/// player.
	/// </summary>
	public void PlayerDies(int playerNum, int localPlayer) {
		//a copy of another machine's player has no local controller
		if(NetworkManager.instance == null || localPlayer != -1) {
			StartCoroutine(Respawn(playerNum, localPlayer));
		}
	}

	IEnumerator Respawn(int playerNum, int localPlayer) {
		yield return new WaitForSeconds(respawnTime);
		// If a level transition began during the wait, nobody respawns into it.
		if(LevelTransition.instance != null) {
			yield break;
		}

		Vector3 pos = transform.position;
		// Without spawnpoints the player comes back at this object's position.
		GameObject[] spawns = GameObject.FindGameObjectsWithTag("Spawnpoint");
		if(spawns.Length > 0) {
			pos = spawns[Random.Range(0, spawns.Length)].transform.position;
		}

		GameObject newPlayer;
		if(NetworkManager.instance != null) {
			// The player number travels as instantiation data to the other clients.
			newPlayer = PhotonNetwork.Instantiate("Prefabs/Player", pos, Quaternion.identity, 0, new object[] { playerNum });
		} else {
			newPlayer = (GameObject)Instantiate(GameManager.instance.GetComponent<PlayerSpawner>().playerObject, pos, Quaternion.identity);
		}
		MovementController mc = newPlayer.GetComponent<MovementController>();
		mc.playerNum = playerNum;
		// Each player gets its own depth, for example player 3 at 0.06, so overlapping sprites
		// keep a fixed order.
		mc.MoveSpriteInZ(playerNum/50f);
		newPlayer.GetComponent<PlayerInput>().SetLocalNum(localPlayer);
		if(NetworkManager.instance != null) {
			//the others show the poof themselves
			mc.photonView.RPC("SyncPlayerNum", PhotonTargets.OthersBuffered, playerNum, true);
		}
		// The player is marked alive only once the new player exists.
		GameManager.instance.playersAlive[playerNum] = true;

		GameObject poof = (GameObject)Instantiate(respawnAnimation, pos, Quaternion.identity);
		poof.GetComponent<SpriteRenderer>().color = GameManager.instance.GetComponent<CostumesManager>().GetColor(playerNum);
	}
}
