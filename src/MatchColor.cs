/*
 * Each frame copies a colour from the target sprite, or else from the target text, onto this
 * object's sprite, or else its text. If no target is set, the colour becomes Color.clear.
 */
using UnityEngine;

public class MatchColor : MonoBehaviour {

	public SpriteRenderer target;
	public TextMesh targetText;

	private SpriteRenderer mySprite;
	private TextMesh myText;

	// Use this for initialization
	void Start () {
		mySprite = gameObject.GetComponent<SpriteRenderer>();
		myText = gameObject.GetComponent<TextMesh>();
	}
	
	void Update () {
		Color targetColor = Color.clear;
		if (target != null)
			targetColor = target.color;
		else if (targetText != null)
			targetColor = targetText.color;

		if(mySprite != null)
			mySprite.color = targetColor;
		else if(myText != null)
			myText.color = targetColor;
	}
}
