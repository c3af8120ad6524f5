/*
 * Draws a laser beam from the object's position along its up axis and applies its effects. The
 * beam bounces off objects named "Mirror" and stops on anything else. Start is a coroutine that
 * waits for the palette, then picks the colour, spawns the sparks and builds the layer masks
 * before setting initialized. Until then Update does nothing. Each frame Update runs the on/off
 * pulse cycle, then UpdateLaser has FireLaser fill bounceLog with segment end points, and
 * DrawLaser copies them into the LineRenderer. The visible flag, shared by Update and FireLaser,
 * makes sparks and audio start or stop once per transition rather than every frame.
 */
using UnityEngine;
using System.Collections.Generic;
public class Laser : MonoBehaviour {
	/// <summary>
	/// Toggled by the pulse cycle; Update only fires the beam while this is true.
	/// </summary>
	public bool enabled = true;
	public bool alwaysOn;
	/// <summary>
	/// Palette slot 0 to 3, also compared with BackPlane.backNumber. -2 keeps the inspector
	/// laserColor, and any other out-of-range value is replaced by a random slot.
	/// </summary>
	public int laserInt=-1;
	public Color laserColor = Color.red;
	public float laserAlpha=0.5f;
	/// <summary>
	/// Digits consumed one per pulse-on by NextColor, which rotates the first character to the end.
	/// </summary>
	public string colorSequence;
	private bool initialized;
	private LineRenderer line;
	public int bounceLimit=100;
	public bool killPlayer;
	public bool destroyBreakable;
	/// <summary>
	/// Segment end points with z flattened to 0 by scaling with (1,1,0); rebuilt from empty every
	/// frame.
	/// </summary>
	private List<Vector3> bounceLog = new List<Vector3>();
	private int bounceCount;
	/// <summary>
	/// x is the on duration and y the off duration in seconds; (2,1) gives 2 s on, 1 s off. Zero
	/// disables pulsing.
	/// </summary>
	public Vector2 pulseTime = Vector2.zero;
	private float pulseTimer;
	private bool visible=true;
	public bool stunPlayer=true;
	public float stunTime=1;
	public float stunForce;
	public GameObject sparks;
	private LayerMask mask;
	private LayerMask hitMask;
	public float length;
	public float maxLength=50f;
	/// <summary>
	/// Caches that let DrawLaser skip LineRenderer writes when nothing changed.
	/// </summary>
	private Vector3 lastHit = Vector3.zero;
	private Vector3 lastPos = Vector3.zero;
	private int lastBounceCount = -1;
	private MovementController tempPlayer;
	public bool reflectEnabled;
	private Transform mainCamera;

	// Use this for initialization
	private System.Collections.IEnumerator Start () {
		GameManager gameManager = GameManager.instance;
		mainCamera = Camera.main.transform;
		while (!gameManager.IsPaletteReady())
			yield return new WaitForEndOfFrame();

		//Can't have both killPlayer and stunPlayer
		if (stunPlayer && killPlayer)
			killPlayer = false;
		
		// Setup sparks
		sparks = (GameObject)Instantiate(sparks);
		sparks.transform.parent = transform;
		visible = false;

		// Turn off visibility initially because we don't know if we're going to immediately start laser beam hit backplane

		
		foreach (ParticleSystem spark in sparks.GetComponentsInChildren<ParticleSystem>()){
			spark.GetComponent<ParticleSystem>().enableEmission=false;
		}

		line = GetComponent<LineRenderer>();
		
		// With laserInt 5 the value becomes Random.Range(0,4), one of 0 to 3. With -2 it is left
		// alone and the palette lookup below is skipped.
		if (laserInt<0||laserInt>3){
			if (laserInt != -2)
				laserInt = Random.Range(0,4);
		}
		if(laserInt>=0&&laserInt<4)
			laserColor=gameManager.getColor(laserInt,ColourPalette.shuffle);
		// Apply changes
		if(line != null){

			line.SetColors(new Color(laserColor.r, laserColor.g, laserColor.b, laserAlpha), new Color(laserColor.r, laserColor.g, laserColor.b, laserAlpha));
		}
		
		// mask sees only the BackPlane layer for the background probe; hitMask sees every layer
		// except PlayerOnly.
		mask = 1 << LayerMask.NameToLayer("BackPlane");
		hitMask = ~(1 << LayerMask.NameToLayer("PlayerOnly"));
		
		initialized = true;
	} // start()
	
	// Update is called once per frame
	void Update () {
		//Only run if this object is initialized
		if(initialized){
			// Handle pulse time
			if (pulseTime != Vector2.zero){
				// pulseTimer starts at 0, so with enabled true the first initialized frame
				// switches the beam off for pulseTime.y seconds. With alwaysOn the off branch is
				// never taken, but the on branch repeats every pulseTime.x seconds and still
				// advances the colour.
				if (pulseTimer <= 0){
					if(enabled&&!alwaysOn){
						pulseTimer = pulseTime.y;
						enabled = false;
						line.enabled = false;
						visible=false;
						foreach (ParticleSystem spark in sparks.GetComponentsInChildren<ParticleSystem>()){
							spark.GetComponent<ParticleSystem>().enableEmission=false;
						}
						foreach (AudioSource source in gameObject.GetComponentsInChildren<AudioSource>()){
							source.enabled=false;
						}
					}else{
						pulseTimer = pulseTime.x;
						if (colorSequence!=string.Empty)
							NextColor();
						enabled = true;
						line.enabled = true;
						foreach (AudioSource source in gameObject.GetComponentsInChildren<AudioSource>()){
							source.enabled=true;
						}
					}
				}pulseTimer -= Time.deltaTime;
			}if (enabled){
				UpdateLaser();
			}
		}
	} // Update()

	// Update the laser's vertices and raycasts
	private void UpdateLaser(){
		Vector3 start = transform.position;
		Vector3 dir = transform.up;
		// bounceCount must be reset before each trace, or bounceLimit would be reached across
		// frames.
		bounceCount = 0;
		FireLaser(start, dir);
		DrawLaser();
		// Cleared after drawing so the next frame's trace starts with no stale points.
		bounceLog.Clear();
	} // UpdateLaser()
	
	// Call once per bounce
	private bool FireLaser(Vector3 start, Vector3 dir){
		// Each call is one segment; past bounceLimit the trace ends without adding a point.
		bounceCount++;
		if (bounceCount > bounceLimit)
			return false;
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(start, dir, out hit, maxLength, hitMask)){
			// Distance is measured in X and Y only, so a hit counts as on screen when within 27
			// units of the camera in the plane. Farther hits are still drawn but turn the sparks
			// off.
			if (QuickDist (hit.point, mainCamera.position) < 27) {
				bounceLog.Add(Vector3.Scale(hit.point, Vector3.up+Vector3.right));
				// Check if this gameobject is a mirror and reflection is enabled
				
				if (reflectEnabled && hit.collider.gameObject.name.Contains("Mirror")){
					// The reflected direction comes from the incoming segment vector. The mirror
					// point is already logged, so the drawn line bends there.
					FireLaser(hit.point, Vector3.Reflect(hit.point-start,hit.normal));
				
				}else if(CheckBackplane(hit.point)){
					Debug.DrawLine(start, hit.point, Color.green);
					// Enable sparks
					if(!visible){
						foreach (ParticleSystem spark in sparks.GetComponentsInChildren<ParticleSystem>()){
							if(!spark.GetComponent<ParticleSystem>().enableEmission){
								spark.GetComponent<ParticleSystem>().enableEmission=true;
								spark.GetComponent<ParticleSystem>().startColor = laserColor;
							}
						}
						foreach (AudioSource source in gameObject.GetComponentsInChildren<AudioSource>()){
							source.Play();
						}
						visible = true;
					}else{
						HitCheck(hit);
						// Sparks sit 1.1 units toward -Z from the hit point.
						sparks.transform.position = hit.point-Vector3.forward*1.1f;
					}
					
				}else{ // mark as missed
					Debug.DrawLine(start, hit.point, Color.red);
					// No more sparks!
					if (visible){
						foreach (ParticleSystem spark in sparks.GetComponentsInChildren<ParticleSystem>()){
							if(spark.GetComponent<ParticleSystem>().enableEmission){
								spark.GetComponent<ParticleSystem>().enableEmission=false;
							}
						}
						foreach (AudioSource source in gameObject.GetComponentsInChildren<AudioSource>()){
							source.Stop();
						}
						visible = false;
					}
				}
				return true;
			} else {
				Debug.DrawLine (start, hit.point, Color.cyan);
				bounceLog.Add (Vector3.Scale (hit.point, Vector3.up + Vector3.right));
				if(visible){
					foreach (ParticleSystem spark in sparks.GetComponentsInChildren<ParticleSystem>()){
						spark.GetComponent<ParticleSystem>().enableEmission = false;
					}
					foreach (AudioSource source in gameObject.GetComponentsInChildren<AudioSource>()){
						source.Stop();
					}
					visible = false;
				}
				return false;
			} // if within camera bounds
		} else {
			// draw line up to 1000 units
			bounceLog.Add (Vector3.Scale (start + dir * 1000f, Vector3.up + Vector3.right));
			Debug.DrawRay (start, dir * 1000, laserColor);
			if (visible) {// No more sparks!
				foreach (ParticleSystem spark in sparks.GetComponentsInChildren<ParticleSystem>()){
					spark.GetComponent<ParticleSystem>().enableEmission = false;
				}
				foreach (AudioSource source in sparks.GetComponentsInChildren<AudioSource>()){
					source.Stop ();
				}
				visible = false;
			}
			return false;
		}
	} // FireLaser()

	/// <summary>
	/// Stun wins when both flags are set, though Start already clears killPlayer in that case. The
	/// stun push points from the hit point toward the collider's bounds centre, scaled by
	/// stunForce.
	/// </summary>
	private void HitCheck(RaycastHit hit){
		if((stunPlayer||killPlayer) && hit.collider.gameObject.tag == "Player"){
			tempPlayer = hit.collider.gameObject.GetComponent<MovementController>();
			if (tempPlayer != null){
				if (stunPlayer) {
					tempPlayer.Hit (stunTime, Vector3.Normalize (hit.collider.bounds.center - hit.point) * stunForce, -3, false, false);
				} else {
					tempPlayer.Kill (tempPlayer.transform.position, 0f, false,false,false,false,false);
					// Alert achievement if player is local
					if(NetworkManager.playersIControl[tempPlayer.playerNum]){
						AchievementTracker.CompleteAchievement("gnvt");
					}
				}
			}
		}else if(destroyBreakable&&hit.collider.tag =="Breakable"){
			// Breakables with a Ball component take damage; any other breakable object is
			// destroyed outright.
			Ball ball=hit.collider.gameObject.GetComponent<Ball>();
			if ( ball != null){
				ball.damage();
			} else {
				Destroy (hit.collider.gameObject);
			}

		}
	} // HitCheck()

	/// <summary>
	/// Returns false when the beam matches the background and so does not count as a hit. The probe
	/// starts 4 units along +Z from the hit point and travels up to 30 units along +Z on the
	/// BackPlane layer, and returns false only when the BackPlane found there has backNumber equal
	/// to laserInt. When alwaysOn is set, when nothing is hit, or when the hit object has no
	/// BackPlane component, it returns true.
	/// </summary>
	private bool CheckBackplane(Vector3 hitPos){
		RaycastHit hit;

		if(!alwaysOn&&Physics.Raycast (hitPos+Vector3.forward*4, Vector3.forward, out hit, 30, mask)){
			Debug.DrawLine(hitPos+Vector3.forward*4, hit.point, laserColor);
			BackPlane backPlane = hit.collider.gameObject.GetComponent<BackPlane>();
			if (backPlane != null){
				if(laserInt == backPlane.backNumber)
					return false;
				else
					return true;
			}
		}
		return true;
	}// CheckBackplane()

	/// <summary>
	/// Vertex 0 is the laser origin and vertices 1 to n are the bounceLog points. All are drawn 1
	/// unit toward -Z, and the vertex count is only reset when the number of points changes.
	/// </summary>
	private void DrawLaser(){
		if (line != null) {
			if (lastBounceCount != bounceLog.Count) {
				line.SetVertexCount (bounceLog.Count + 1);
				lastBounceCount = bounceLog.Count;
			}
			if (lastPos != transform.position) {
				line.SetPosition (0, transform.position - Vector3.forward);
				lastPos = transform.position;
			}
			// length is the planar distance from the origin to the first hit.
			length = QuickDist(transform.position, bounceLog[0]);
			// Points are rewritten when the first hit moves or the beam bounces, since a later hit can
			// move while the first stays put.
			if (lastHit != bounceLog [0] || bounceLog.Count > 1) {
				for (int i = 0; i < bounceLog.Count; i++) {
					line.SetPosition (i + 1, bounceLog [i] - Vector3.forward);
				}
				lastHit = bounceLog [0];
			}
		}
	} // DrawLaser()

	private void NextColor(){
		// char.GetNumericValue gives 2 for '2' and -1 for a non-digit. Any result outside 0 to 3,
		// such as 7 or -1, picks a random slot instead.
		int tempInt = (int)(char.GetNumericValue(colorSequence[0]));
		if (tempInt<0||tempInt>3)
			laserInt = Random.Range(0,4);
		else
			laserInt=tempInt;
		laserColor=GameManager.instance.getColor(laserInt,ColourPalette.shuffle);
		line.SetColors(new Color(laserColor.r, laserColor.g, laserColor.b, laserAlpha), new Color(laserColor.r, laserColor.g, laserColor.b, laserAlpha));
		// Rotates the sequence, so "012" becomes "120" and the next pulse uses slot 1.
		colorSequence = colorSequence.Substring(1)+colorSequence[0];
		foreach (ParticleSystem spark in sparks.GetComponentsInChildren<ParticleSystem>()){
			spark.GetComponent<ParticleSystem>().startColor = laserColor;
		}
	} // NextColor()

	/// <summary>
	/// Ignores z; (0,0,5) and (3,4,-5) are 5 apart.
	/// </summary>
	private float QuickDist(Vector3 a, Vector3 b){
		return Mathf.Sqrt((a.x-b.x)*(a.x-b.x)+(a.y-b.y)*(a.y-b.y));
	} // QuickDist()
}
