/*
 * Strikes a vertical column of lightning when spawned. It plays the strike sound, then casts 101
 * rays along +Z from z = -1.1, stepping from y + 2·height down to y − 2·height. With height 4.5
 * that runs from +9 to −9. Each player hit is stunned for lightningSeconds, their meshes are
 * hidden, and a timed electrified effect is attached.
 */
using UnityEngine;

public class LightningHit : MonoBehaviour {
	public float height=4.5f;
	/// <summary>
	/// Indexed by playerNum, so player numbers must stay within 0 to 8; this ensures each player is
	/// struck once even if several rays hit them.
	/// </summary>
	private bool[] playersHit = new bool[9];
	
	private void Start () {
		PowerupsController pu = GameObject.Find("_LevelManager").GetComponent<PowerupsController>();
		
		SoundManager.Play("Powerup/LightningStrike", false, -0.1f, false);
		for(int l = 0; l < 101; l++) {
			RaycastHit hit;
			
			// x is jittered across [x−1, x) so the rays form a ragged bolt rather than a straight
			// line.
			if(Physics.Raycast(new Vector3(transform.position.x - 1 + Random.value, transform.position.y + height*((-l/25f)+2), -1.1f), Vector3.forward, out hit)) {
				if(hit.collider.gameObject.tag == "Player") {
					
					GameObject player = hit.collider.gameObject;
					
					int playerNum = player.GetComponent<MovementController>().playerNum;
					
					if(!playersHit[playerNum]) {
						
						playersHit[playerNum] = true;
						
						player.GetComponent<MovementController>().stun(pu.lightningSeconds, true);
						
						foreach(MeshRenderer mc in player.transform.GetComponentsInChildren<MeshRenderer>())
							mc.enabled = false;
						
						
						// The effect prefab is chosen by the costume's femaleSkeleton flag.
						GameObject jolt = GameManager.instance.GetComponent<CostumesManager>().GetCostume(playerNum).femaleSkeleton ? pu.electrifiedValObject : pu.electrifiedHueObject;
						
						GameObject elec = (GameObject)Instantiate(jolt, player.transform.position + new Vector3(0.15f, 0.15f, -8.5f), Quaternion.identity);
						
						elec.transform.parent = player.transform;
						
						if(player.GetComponent<MovementController>().IsLookingRight()) {
							// Facing right, the effect is flipped by negating its x scale and
							// shifted 0.3 units left to stay aligned.
							elec.transform.localScale += new Vector3(-elec.transform.localScale.x * 2, 0, 0);
							elec.transform.position += new Vector3(-0.3f, 0, 0);
						}
						
						// Suicide is given the stun duration, so the effect lasts exactly as long
						// as the stun.
						Suicide suicide = elec.AddComponent<Suicide>();
						
						suicide.seconds = pu.lightningSeconds;
						
					}
				}
			}
		}
	}
}
