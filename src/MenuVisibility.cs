/*
 * Drives how a menu item looks from the selection state of a watched MenuObject, or of the item
 * itself when none is set. Each frame Update advances an optional pop-out movement, applies the
 * selected or unselected look (colour, animator flag, particles, movie playback), and then narrows
 * visibility by controller count, game mode, owned DLC and volume thresholds. The result enables
 * or disables the renderer and, optionally, the collider. Start caches components and the three
 * movement anchors, and must run before Update reads them. Call UpdatePositions again after moving
 * the object so the pop-out is measured from the new spot.
 */
using UnityEngine;

public class MenuVisibility : MonoBehaviour
{
	public bool invisibleWhenSelected = false;
	public bool invisibleWhenUnselected = false;
	public bool visibleUnderExtraordinaryCircumstances = false;
	/// <summary>
	/// Only values above 1 take effect: the item is hidden while fewer controllers than this are
	/// connected.
	/// </summary>
	public int withAmountOfControllers = 0;
	public Color colourWhenSelected = new Color (0, 0, 0, 0);
	public Color colourWhenUnselected = new Color (0, 0, 0, 0);
	/// <summary>
	/// A threshold of 0 switches the check off; Start also resets it to 0 when the watched object
	/// has no MenuObjectSettings.
	/// </summary>
	public float hideIfVolumeLowerThan = 0f;
	public float hideIfVolumeHigherThan = 0f;
	public float popDistance = 0.5f;
	public bool moveWhenSelect = false;
	public int[] visibleInGameModes;
	public bool dontMove = false;
	public bool animated = false;
	public GameObject particlesObject;
	public string movieName = string.Empty;
	public SpriteRenderer galleryLockedSymbol;
	public GameObject lookAt;
	public MenuObject[] alsoLookAt;
	public bool write;
	public DownloadableContent hideWithDlc;
	public bool careAboutCollider;

	/// <summary>
	/// The movement runs through three phases: movingUp overshoots to popPosition, disPopping
	/// settles back to targetPosition, and movingDown returns to originalPosition.
	/// </summary>
	bool movingUp = false;
	bool movingDown = false;
	bool disPopping = false;
	Renderer renderedThing;
	GameObject particles;
	GameManager gameManager;
	bool changesColour = false;
	Vector3 originalPosition;
	Vector3 targetPosition;
	Vector3 popPosition;
	/// <summary>
	/// Collects frame time so at most one movement step runs per 0.01 s, and at most one per frame.
	/// </summary>
	float timeCounter = 0;
	SpriteRenderer sprite;
	TextMesh textMesh;
	float timeSelected = 0f;
	MovieTexture movTexture;
	MenuObject lookAtMenuObject;
	MenuObjectSettings settingsObject;

	void Start ()
	{
		gameManager = GameManager.instance;
		if (lookAt == null) {
			lookAt = gameObject;
		}
		lookAtMenuObject = lookAt.GetComponent<MenuObject> ();
		renderedThing = GetComponent<Renderer> ();
		if (renderedThing == null) {
			renderedThing = GetComponent<MeshRenderer> ();
		}
		sprite = GetComponent<SpriteRenderer> ();
		textMesh = GetComponent<TextMesh> ();
		// Colour changes are switched on only when the selected colour is not left at the all-zero
		// default; the unselected colour is then applied even if it is all zero.
		if (colourWhenSelected != new Color (0, 0, 0, 0)) {
			changesColour = true;
		}
		UpdatePositions ();
		if (movieName != string.Empty) {
			movTexture = (MovieTexture)Resources.Load ("Movies/" + movieName);
			GetComponent<Renderer> ().material.mainTexture = movTexture;
			// A missing AudioSource is added, and a spatial blend of 0 plays the movie's sound as
			// flat 2D audio.
			AudioSource ass = GetComponent<AudioSource> ();
			if(!ass) ass = gameObject.AddComponent<AudioSource> ();
			ass.clip = movTexture.audioClip;
			ass.spatialBlend = 0;
		}
		// Zeroing a threshold here when no settings component exists means Update only calls
		// GetVolume on a component that was found.
		if (hideIfVolumeLowerThan > 0) {
			settingsObject = lookAt.GetComponent<MenuObjectSettings> ();
			if (settingsObject == null) {
				hideIfVolumeLowerThan = 0;
			}
		}
		if (hideIfVolumeHigherThan > 0) {
			settingsObject = lookAt.GetComponent<MenuObjectSettings> ();
			if (settingsObject == null) {
				hideIfVolumeHigherThan = 0;
			}
		}
		// A gallery item of the form ACHV_name is checked as an achievement by its second part;
		// any other id is checked in full against the unlock tracker. The symbol's enabled state
		// is set to the result.
		if (galleryLockedSymbol && lookAtMenuObject.galleryItem.Length > 1) {
			string[] split = lookAtMenuObject.galleryItem.Split ('_');
			if (split [0] == "ACHV") {
				galleryLockedSymbol.enabled = AchievementTracker.GetAchievement (split [1]);
			} else {
				galleryLockedSymbol.enabled = UnlockTracker.GetUnlocked (lookAtMenuObject.galleryItem);
			}
		}
	}

	void Update ()
	{
		timeCounter += Time.deltaTime;
		if (movingUp && timeCounter >= 0.01f && !disPopping && !dontMove) {
			if (transform.position.x < popPosition.x) {
				// Steps 0.6 of popDistance on both axes until x reaches popPosition, then snaps
				// there; with popDistance 0.5 the offsets run 0.3, 0.6, then 0.9, which is snapped
				// to 0.75.
				transform.position += new Vector3 (popDistance * (3f / 5), popDistance * (3f / 5), 0f);
				if (transform.position.x >= popPosition.x) {
					transform.position = popPosition;
					disPopping = true;
					movingUp = false;
				}
			}
		}
		// Only x decides when a phase ends, and y is snapped together with it.
		if (movingDown && timeCounter >= 0.01f && !dontMove) {
			if (transform.position.x > originalPosition.x) {
				transform.position -= new Vector3 (popDistance * (3f / 5), popDistance * (3f / 5), 0f);
				if (transform.position.x <= originalPosition.x) {
					transform.position = originalPosition;
				}
			}
		}
		if (disPopping && timeCounter >= 0.01f && !movingUp && !dontMove) {
			if (transform.position.x > targetPosition.x) {
				// Steps 0.075 of popDistance back from the overshoot; with popDistance 0.5 it
				// moves from 0.75 to 0.5 in 0.0375 steps, which is seven steps with the last one
				// snapped.
				transform.position -= new Vector3 (popDistance * (3f / 40), popDistance * (3f / 40), 0f);
				if (transform.position.x <= targetPosition.x) {
					transform.position = targetPosition;
				}
			}
		}
		if (timeCounter >= 0.01f) {
			timeCounter = 0f;
		}
		// Visibility starts true, and each later check can only turn it false, except
		// extraordinaryCircumstances, which replaces the starting value.
		bool visibility = true;
		if (visibleUnderExtraordinaryCircumstances) {
			visibility = lookAtMenuObject.extraordinaryCircumstances;
		}
		bool selected = false;
		bool unselected = false;
		if (lookAtMenuObject) {
			selected = lookAtMenuObject.selected;
			unselected = !lookAtMenuObject.selected;
		}
		if (alsoLookAt != null && alsoLookAt.Length > 0) {
			foreach (MenuObject lat in alsoLookAt) {
				selected = selected || lat.selected;
				unselected = selected || !lat.selected;
			}
		}
		// Selection clears movingDown, and unselection clears both up phases, so a change of
		// selection reverses the movement at once.
		if (selected) {
			movingDown = false;
			if (moveWhenSelect) {
				if (!movingUp && !disPopping) {
					movingUp = true;
				}
			}
			if (invisibleWhenSelected) {
				visibility = false;
			}
			if (animated && GetComponent<Animator> ()) {
				GetComponent<Animator> ().SetBool ("activate", true);
				// Only in the scene whose loaded level equals gameSettingsNumber is the ClickCheck
				// stopped while selected and started again when unselected.
				if (Application.loadedLevel == gameManager.gameSettingsNumber) {
					FindObjectOfType<ClickCheck> ().Stop ();
				}
			}
			// Particles spawn once per selection, 2 units back on z, and are destroyed when the
			// item is unselected.
			if (particlesObject && !particles) {
				particles = (GameObject)Instantiate (particlesObject, transform.position + new Vector3 (0, 0, -2), transform.rotation);
			}
			if (changesColour && sprite) {
				sprite.color = colourWhenSelected;
			}
			if (changesColour && textMesh) {
				textMesh.color = colourWhenSelected;
			}
			if (movieName != string.Empty) {
				if (!movTexture.isPlaying) {
					movTexture.Play ();
					GetComponent<AudioSource> ().Play ();
				}
			}
		} else if (unselected) {
			movingUp = false;
			disPopping = false;
			if (moveWhenSelect) {
				if (!movingDown) {
					movingDown = true;
				}
			}
			if (invisibleWhenUnselected) {
				visibility = false;
			}
			if (animated && GetComponent<Animator> ()) {
				GetComponent<Animator> ().SetBool ("activate", false);
				if (Application.loadedLevel == gameManager.gameSettingsNumber) {
					FindObjectOfType<ClickCheck> ().Play ();
				}
			}
			if (particlesObject && particles) {
				Destroy (particles);
			}
			if (changesColour && sprite) {
				sprite.color = colourWhenUnselected;
			}
			if (changesColour && textMesh) {
				textMesh.color = colourWhenUnselected;
			}
			if (movieName != string.Empty) {
				if (movTexture.isPlaying) {
					movTexture.Stop ();
					GetComponent<AudioSource> ().Stop ();
				}
			}
		}
		if (withAmountOfControllers > 1) {
			// Example: with withAmountOfControllers 3 and 2 controllers connected, the item is
			// hidden.
			visibility = visibility && !(InputParser.ControllerCount () < withAmountOfControllers);
		}
		// When game modes are listed, the current gameMode must match one of them; an empty or
		// null list leaves visibility unchanged.
		if (visibleInGameModes != null && visibleInGameModes.Length > 0) {
			bool vig = false;
			foreach (int vigs in visibleInGameModes) {
				if (vigs == gameManager.gameMode) {
					vig = true;
				}
			}
			visibility = visibility && vig;
		}
		if (hideWithDlc != DownloadableContent.none) {
			if (UnlockTracker.dlcs.Contains (hideWithDlc)) {
				visibility = false;
			}
		}
		if (hideIfVolumeLowerThan > 0) {
			if (settingsObject.GetVolume () < hideIfVolumeLowerThan) {
				visibility = false;
			}
		}
		if (hideIfVolumeHigherThan > 0) {
			if (settingsObject.GetVolume () > hideIfVolumeHigherThan) {
				visibility = false;
			}
		}
		// Only the renderer is toggled, so scripts keep running while the item is hidden; the
		// collider follows only when careAboutCollider is set.
		renderedThing.enabled = visibility;
		if (careAboutCollider && GetComponent<Collider> ()) {
			GetComponent<Collider> ().enabled = visibility;
		}
	}

	public void UpdatePositions ()
	{
		originalPosition = transform.position;
		// Example: with popDistance 0.5, the target sits 0.5 and the overshoot 0.75 up and right
		// of the current position.
		targetPosition = originalPosition + new Vector3 (popDistance, popDistance, 0f);
		popPosition = originalPosition + new Vector3 (popDistance * (3f / 2), popDistance * (3f / 2), 0f);
	}
}
