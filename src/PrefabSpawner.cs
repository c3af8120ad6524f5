/*
 * Spawns copies of a prefab at this position on a timer, pausing while a LevelTransition instance
 * exists. It waits initialSpawn seconds first, then adds spawnTime or a value from randomRange
 * after each spawn. Each copy can be parented, rotated, given overridden TimeMove movements, a
 * Suicide timer and a launch velocity. Colours for spawned Platform and BackPlane children come in
 * turn from setColors, or are drawn at random so each differs from the previous draw unless
 * repeatColors is set. Start prepares the range and colour list that Update relies on.
 */
using UnityEngine;

public class PrefabSpawner : MonoBehaviour {

	public GameObject prefab;
	public float initialSpawn = 5f;
	public float spawnTime = 5f;
	public Vector2 randomRange = new Vector2(0f, 0f);
	public bool useRandom;
	public bool simpleRotate;
	public bool parentToSpawner;
    public TimeMovement[] timeMoveMovements;
    public float timeMoveEasing;
    public TimeMove timeMoveSyncWithObject;
    public float suicideTime;
    public bool repeatColors;
    public int[] setColors;
    public Vector3 cannonSpeed;
    public Vector3 customRotation = new Vector3(0f, 0f, 0f);

    GameManager gameManager;
    int setColorCounter;
    int lastColor = -1;

	// Use this for initialization
	void Start () 
	{
        gameManager = GameManager.instance;
		if(useRandom)
		{
			// A zero range turns random timing off. A reversed range is swapped so that x is the
			// lower bound.
			if(randomRange.x == 0f && randomRange.y == 0f)
				useRandom = false;
			
			if(randomRange.x > randomRange.y)
			{
				float tempFloat = randomRange.x;
				randomRange.x = randomRange.y;
				randomRange.y = tempFloat;
			}
		}

        // -1 entries become a random colour from 0 to 3, since the int Random.Range excludes its
        // upper bound.
        for (int i = 0; i < setColors.Length; i++) {
            if (setColors[i] == -1) {
                setColors[i] = Random.Range(0, 4);
            }
        }
        // With a network manager and no colours set, a 20-entry cycle is generated in which
        // neighbours differ. A repeat is bumped by one mod 4, e.g. 2 after 2 becomes 3, and 3
        // after 3 becomes 0.
        if (NetworkManager.instance != null && setColors.Length == 0) {
            setColors = new int[20];
            setColors[0] = Random.Range(0, 4);
            for (int i = 1; i < setColors.Length; i++) {
                setColors[i] = Random.Range(0, 4);
                if (setColors[i] == setColors[i - 1]) {
                    setColors[i] = (setColors[i] + 1) % 4;
                }
            }
        }
	}
	
	void Update () 
	{
        if (LevelTransition.instance == null) {
            // Counts down. Overshoot below zero carries over because the interval is added, not
            // assigned, e.g. -0.02 + 5 gives 4.98.
            if (initialSpawn > 0f) {
                initialSpawn -= Time.deltaTime;
            } else {
                if (prefab != null) {
                    GameObject tempObject;
                    // Rotation priority: customRotation if non-zero, then 90 degrees about x for
                    // simpleRotate, otherwise none.
                    if (customRotation != Vector3.zero) {
                        tempObject = (GameObject)Instantiate(prefab, transform.position, Quaternion.Euler(customRotation));
                    } else if (simpleRotate) {
                        tempObject = (GameObject)Instantiate(prefab, transform.position, Quaternion.Euler(90, 0, 0));
                    } else {
                        tempObject = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
                    }
                    if (parentToSpawner) {
                        tempObject.transform.parent = gameObject.transform;
                    } if (timeMoveMovements != null && timeMoveMovements.Length > 0 && prefab.GetComponent<TimeMove>() != null) {
                        OverrideTimeMove(tempObject.GetComponent<TimeMove>());
                    } if (suicideTime > 0) {
                        if (prefab.GetComponent<Suicide>() == null) {
                            tempObject.AddComponent<Suicide>();
                        }
                        tempObject.GetComponent<Suicide>().seconds = suicideTime;
                    }
                    if (setColors.Length > 0) {
                        foreach (Platform plat in tempObject.GetComponentsInChildren<Platform>()) {
                            // Set right after instantiation, before the new platforms' Start reads
                            // specificColor. The counter wraps so the list repeats in order.
                            plat.specificColor = setColors[setColorCounter];
                        }
                        foreach (BackPlane back in tempObject.GetComponentsInChildren<BackPlane>()) {
                            back.SetColor(setColors[setColorCounter]);
                        }
                        setColorCounter++;
                        if (setColorCounter >= setColors.Length) {
                            setColorCounter = 0;
                        }
                    } else if (!repeatColors) {
                        Platform[] newPlatforms = tempObject.GetComponentsInChildren<Platform>();
                        if (newPlatforms.Length > 0) {
                            CheckPlatformColor(newPlatforms);
                        }
                    }

                    if (cannonSpeed.magnitude > 0 && tempObject.GetComponent<Rigidbody>() != null) {
                        tempObject.GetComponent<Rigidbody>().velocity = cannonSpeed;
                    }
                } else {
                    // Without a prefab the spawner removes itself, though the interval below is
                    // still added this frame.
                    Destroy(this);
                }

                if (useRandom) {
                    if (NetworkManager.instance == null) {
                        initialSpawn += Random.Range(randomRange.x, randomRange.y);
                    } else {
                        // Networked timing uses no randomness: FloorToInt(x + y / 2). For example,
                        // range (2, 6) gives 2 + 3 = 5 seconds.
                        initialSpawn += Mathf.FloorToInt(randomRange.x + randomRange.y / 2);
                    }
                } else {
                    initialSpawn += spawnTime;
                }
            }
        }
    }

    /// <summary>
    /// Gives the spawned mover a new movements array filled from this spawner's list, plus its
    /// easing time and sync target.
    /// </summary>
    void OverrideTimeMove(TimeMove prefabMover)
    {
        prefabMover.easeTime = timeMoveEasing;
        prefabMover.movements = new TimeMovement[timeMoveMovements.Length];
        prefabMover.otherTimeMover = timeMoveSyncWithObject;
        for (int i = 0; i < timeMoveMovements.Length; i++) {
            prefabMover.movements[i] = timeMoveMovements[i];
        }
    }

    /// <summary>
    /// Draws, for each platform, a colour different from the last one drawn; lastColor carries
    /// across spawns. Platforms that already have a specificColor keep it, but the draw still
    /// becomes lastColor.
    /// </summary>
    void CheckPlatformColor(Platform[] platforms)
    {
        foreach(Platform plat in platforms) {
            int newColor = gameManager.getRandColor(-1);
            while(newColor == lastColor) {
                newColor = gameManager.getRandColor(-1);
            }
            lastColor = newColor;
            if (plat.specificColor == -1) {
                plat.specificColor = newColor;
            }
        }
    }

}
