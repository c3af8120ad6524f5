using UnityEngine;
using System.Collections;

/// <summary>
/// A boss made of sets (groups of its parts or attacks), one active at a time. Each hit on its Breakable
/// moves it to the next set; its Breakable runs Kill when the health is gone.
/// </summary>
public class Boss : MonoBehaviour {
	public GameObject[] sets = new GameObject[0];
	public float deathTime = 2.0f; //how long the death plays before the boss goes
	public GameObject[] spawnOnDeath = new GameObject[0];

	private int currentSet = 0;

	void Start() {
		for(int i = 0; i < sets.Length; i++) {
			sets[i].SetActive(i == currentSet);
		}
	}

	//fromHit tells a hit from a scripted change; triggerHit plays the hit reaction
	public void NextSet(bool fromHit, bool triggerHit) {
		if(sets.Length > 0) {
			sets[currentSet].SetActive(false);
			currentSet = (currentSet + 1) % sets.Length;
			sets[currentSet].SetActive(true);
		}
		Animator animator = GetComponentInChildren<Animator>();
		if(fromHit && triggerHit && animator != null) {
			animator.SetTrigger("hit");
		}
	}

	public IEnumerator Kill() {
		foreach(GameObject bossSet in sets) {
			bossSet.SetActive(false);
		}
		Animator animator = GetComponentInChildren<Animator>();
		if(animator != null) {
			animator.SetTrigger("death");
		}
		yield return new WaitForSeconds(deathTime);
		foreach(GameObject spawn in spawnOnDeath) {
			Instantiate(spawn, transform.position, Quaternion.identity);
		}
		Destroy(gameObject);
	}
}
