using UnityEngine;

/// <summary>
/// One look a player can wear. code is the Spine skin name (a "_SP" variant is the super punch
/// look); the same code may exist on both skeletons, told apart by femaleSkeleton (val) or not
/// (hue). A character is a named look with its own voice; the other costumes are the two base
/// looks and their outfits. palette holds the 9 colours a slot can take with this costume.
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
