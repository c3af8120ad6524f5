using UnityEngine;

/// <summary>
/// One look a player can wear: code is the Spine skin name, palette the 9 colours a slot can take.
/// </summary>
[System.Serializable]
public class Costume
{
	public string code;
	public string name;
	public bool character;
	public bool femaleSkeleton;
	public bool locked;
	public Color[] palette;
}
