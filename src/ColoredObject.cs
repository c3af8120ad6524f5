using UnityEngine;

/// <summary>
/// Tints this object's sprite or text with a player's colour. In character select it follows the
/// slot it sits under (GoColor reads the slot's colour when called, GoWhite turns it white); an
/// object made for a player (the off-screen arrow) is given its owner and colour from outside.
/// </summary>
public class ColoredObject : MonoBehaviour
{
	private GameObject owner;
	private Color color = Color.white;
	private bool white;

	void Awake()
	{
		// Until a colour is given, the object keeps the colour it was made with.
		if (GetComponent<SpriteRenderer>())
		{
			color = GetComponent<SpriteRenderer>().color;
		}
		else if (GetComponent<TextMesh>())
		{
			color = GetComponent<TextMesh>().color;
		}
	}

	public void Initialize(GameObject newOwner)
	{
		owner = newOwner;
	}

	public void ChangeColor(Color newColor)
	{
		color = newColor;
		Paint();
	}

	public void GoWhite()
	{
		white = true;
		Paint();
	}

	/// <summary>
	/// Under a character select slot or a player the colour is that player's current one;
	/// otherwise the last colour given comes back.
	/// </summary>
	public void GoColor()
	{
		white = false;
		Transform from = owner ? owner.transform : transform;
		CharacterSelect slot = from.GetComponentInParent<CharacterSelect>();
		MovementController player = from.GetComponentInParent<MovementController>();
		if (slot)
		{
			color = GameManager.instance.GetComponent<CostumesManager>().GetColor(slot.playerNum);
		}
		else if (player)
		{
			color = GameManager.instance.GetComponent<CostumesManager>().GetColor(player.playerNum);
		}
		Paint();
	}

	private void Paint()
	{
		Color shown = white ? Color.white : color;
		if (GetComponent<SpriteRenderer>())
		{
			GetComponent<SpriteRenderer>().color = shown;
		}
		if (GetComponent<TextMesh>())
		{
			GetComponent<TextMesh>().color = shown;
		}
	}
}
