using UnityEngine;

/// <summary>
/// Tints this object's sprite or text with a player's colour.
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
	/// Under a character select slot or a player, that player's colour; otherwise the last one given.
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
