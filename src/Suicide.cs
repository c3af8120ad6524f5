/*
 * Destroys its own object after `seconds` of counting, unless Start marked it saved. The count
 * runs only while no LevelTransition instance exists. It can spawn an object at its position
 * first, and it detaches MovementController children so they are not destroyed with it.
 */
using UnityEngine;

public class Suicide : MonoBehaviour
{
	public float seconds;
	public float chanceOfDying;
	public GameObject spawnObjectOnDeath;
	private bool saved;
	private float counter;
	private bool started;

	void Start()
	{
		// Example: chanceOfDying 0.3 marks about 30% of instances saved, and those are never
		// destroyed here.
		if (Random.value < chanceOfDying)
		{
            saved = true;
        }
		started = true;
    }
	void Update()
	{
		if (LevelTransition.instance == null && started && !saved)
		{
			counter += Time.deltaTime;

			if (counter > seconds)
			{
				if (spawnObjectOnDeath)
				{ Instantiate(spawnObjectOnDeath, transform.position, Quaternion.identity); }

				// remove player from child before destroying
				foreach(MovementController movement in GetComponentsInChildren<MovementController>())
				{
					movement.transform.parent = null;
				}

				Destroy(gameObject);
			}
		}
	}
}
