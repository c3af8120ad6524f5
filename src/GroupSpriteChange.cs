using UnityEngine;

[System.Serializable]
public class SpriteGroup
{
    public Sprite[] sprites;
}

public class GroupSpriteChange : MonoBehaviour {
    public SpriteGroup[] spriteGroups;
    public SpriteRenderer[] gameObjects;

	// Use this for initialization
	void Start () {
        // This script takes in two arrays, A Sprite of Sprites, and a GameObject array.
        // The point is to get random sprites from the array of groups to the gameObjects,
        // in such a way that specific sprites always go with specific gameObjects.

        // The intended use case is getting matching sprites for important elements of a
        // stage background (For example clouds and a gate) so that they change together,
        // but one requires two (or more) to make a finished picture without endless duplicates.

        // Am I proud of making this? Yes I am.

        int rand = Random.Range(0, spriteGroups[0].sprites.Length);

        // Only as many pairs as the shorter array holds are assigned; the rest keep their sprites.
        for(int i = 0; i < Mathf.Min(spriteGroups.Length, gameObjects.Length); i++)
        {
            if (spriteGroups[i].sprites[rand] == null) { Debug.Log("C"); }
            if (gameObjects[i] != null && spriteGroups[i] != null && spriteGroups[i].sprites[rand] != null)
            {
                gameObjects[i].sprite = spriteGroups[i].sprites[rand];
            }
        }
	}
}
