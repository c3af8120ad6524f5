/*
 * One digit of a password, changed with Up and Down and read back through GetNumber.
 */
using UnityEngine;

public class MenuObjectPassword : MenuObject
{
	public int slotNumber = 0;
	int passwordNumber = 0;
	TextMesh myText;

	protected override void AtStart()
	{
		myText = GetComponent<TextMesh>();
		myText.text = "0";
	}

	protected override void Up()
	{
		passwordNumber++;
		// Wraps 9 up to 0 and 0 down to 9.
		if(passwordNumber == 10)
			passwordNumber = 0;
		// Gets the TextMesh again if AtStart has not yet stored it.
		if(myText == null)
		{
			myText = GetComponent<TextMesh>();
		}
		myText.text = passwordNumber.ToString();
	}

	protected override void Down()
	{
		passwordNumber--;
		if(passwordNumber == -1)
			passwordNumber = 9;
		if(myText == null)
		{
			myText = GetComponent<TextMesh>();
		}
		myText.text = passwordNumber.ToString();
	}

	public int GetNumber()
	{
		return passwordNumber;
	}
}
