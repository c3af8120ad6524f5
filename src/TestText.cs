/*
 * Sets the attached TextMesh to line1, then appends line2 and line3 on new lines only when they
 * are not empty.
 */
using UnityEngine;

public class TestText : MonoBehaviour {
	public string line1;
	public string line2;
	public string line3;
	
	// Use this for initialization
	void Start () {
		GetComponent<TextMesh>().text = line1;
		if (line2 != string.Empty) {
			GetComponent<TextMesh>().text += "\n" + line2;
		}
		if (line3 != string.Empty) {
			GetComponent<TextMesh>().text += "\n" + line3;
		}
	}
}
