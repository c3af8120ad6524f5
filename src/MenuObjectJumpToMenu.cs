using UnityEngine;

public class MenuObjectJumpToMenu : MenuObject
{
	public GameObject selectedFirst;
	public Vector3 jumpPosition;

	protected override void Activate()
	{
		// this will always be pressed first so we need to make sure we unselect it before we move to the new menu
		selected = false;
		selectedFirst.GetComponent<MenuObject>().Select(null);
	}
}
