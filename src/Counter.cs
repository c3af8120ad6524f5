using UnityEngine;

/// <summary>
/// Counts what the players break on a timed stage, in total and per player, and shows the total.
/// </summary>
public class Counter : MonoBehaviour {
	public int count = 0;
	public int[] playerCounts = new int[9];
	public TextMesh display;

	public void ModCount(int amount, int player) {
		count += amount;
		playerCounts[player] += amount;
		if(display != null) {
			display.text = count.ToString();
		}
	}
}
