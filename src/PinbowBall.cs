/*
 * Controls a ball that leaves a trail coloured by one of four palette slots. Each frame it ignores
 * collisions with enabled colliders on "Color Platform" objects and shifts its position history.
 * Key 5 spawns a splash in the ball's colour and destroys the ball; key 4 advances the colour.
 */
using UnityEngine;
using System;

public class PinbowBall : MonoBehaviour {
	
	/// <summary>
	/// Newest position at index 0; savedPosNum must not exceed the array length of 100.
	/// </summary>
	private Vector3[] prevPositions = new Vector3[100];
	
	public int savedPosNum = 100;
	public GameObject splashObject;
	private int color = -1;
	
	GameManager gameManager;

	void Start () {
		for(int l=0;l<savedPosNum;l++) {
			prevPositions[l] = transform.position;
		}

		color = UnityEngine.Random.Range(0,4);
		gameManager = (GameManager) GameManager.instance.GetComponent(typeof(GameManager));
	}
	
	void Update () {
		
		if (Input.GetKeyDown(KeyCode.Alpha5)){
			// The splash is placed 0.9 units along +Z from the ball and takes its colour slot.
			GameObject splash = (GameObject)Instantiate(splashObject, transform.position+new Vector3(0,0,0.9f), Quaternion.identity);
			splash.GetComponent<BackPlane>().SetColor(color);
			Destroy(gameObject);
		}
		if (Input.GetKeyDown(KeyCode.Alpha4)){
			// Pressing 4 cycles through the four slots 0 to 3.
			color ++;
			if (color > 3)
				color = 0;
		}
		if (color >= 0 && color < 4)
			GetComponent<TrailRenderer>().material.color = gameManager.getColor(color,ColourPalette.shuffle);
		GameObject[] colorPlatforms = GameObject.FindGameObjectsWithTag("Color Platform");

		foreach (GameObject colorPlatform in colorPlatforms){
			Collider[] theseColliders = colorPlatform.GetComponents<Collider>();
			foreach (Collider theseCollider in theseColliders){
				if (theseCollider.enabled)
					Physics.IgnoreCollision(GetComponent<Collider>(),theseCollider);
			}
		}
		
		// Runs from the end downward so each slot takes its neighbour's old value before that slot
		// is overwritten.
		for(int l=savedPosNum-1;l>0;l--) {
			prevPositions[l] = prevPositions[l-1];
		}
		prevPositions[0] = transform.position;
	}
}
