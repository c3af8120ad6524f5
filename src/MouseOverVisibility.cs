/*
 * Tints a sprite or text mesh with a hover colour while the mouse is over its collider and the
 * ClickCheck cooldown has run out. OnMouseOver raises a flag that Update reads and then clears, so
 * the hover look lasts only while OnMouseOver keeps firing.
 */
using UnityEngine;

public class MouseOverVisibility : MonoBehaviour
{
	public Color colourWhenSelected = new Color (0, 0, 0, 0);
	public Color colourWhenUnselected = new Color (0, 0, 0, 0);

	bool changesColour = false;
	SpriteRenderer sprite;
	TextMesh textMesh;
	bool mouseOn = false;

	void Start ()
	{
		// Colouring stays off when the hover colour is left at the all-zero default.
		if (colourWhenSelected != new Color (0, 0, 0, 0)) {
			changesColour = true;
		}
		sprite = GetComponent<SpriteRenderer> ();
		textMesh = GetComponent<TextMesh> ();
	}

	void Update ()
	{
		if (mouseOn) {
			if (changesColour && sprite) {
				sprite.color = colourWhenSelected;
			}
			if (changesColour && textMesh) {
				textMesh.color = colourWhenSelected;
			}
		} else {
			if (changesColour && sprite) {
				sprite.color = colourWhenUnselected;
			}
			if (changesColour && textMesh) {
				textMesh.color = colourWhenUnselected;
			}
		}
		// Clearing here makes the hover state last only one frame unless OnMouseOver sets it
		// again.
		mouseOn = false;
	}

	void OnMouseOver ()
	{
		if (ClickCheck.clickCooldown <= 0.0f) {
			mouseOn = true;
		}
	}
}
