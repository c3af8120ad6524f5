using UnityEngine;

/// <summary>
/// Counts what the players break on a timed stage and shows the total.
/// </summary>
public class Counter : MonoBehaviour {
	public int count = 0;
	public TextMesh display;

	public void ModCount(int amount, int player) {
		count += amount;
		if(display != null) {
			display.text = count.ToString();
		}
	}
}
