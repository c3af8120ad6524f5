using UnityEngine;

/// <summary>
/// A coloured background panel: pieces in front of it compare their colour number with backNumber.
/// </summary>
public class BackPlane : MonoBehaviour
{
    public int backNumber;
    public float lifetime = 0f;

    void Start()
    {
        SetColor(backNumber);
        // Read in Start, so a spawner can still change lifetime right after instantiating it.
        if (lifetime > 0f)
        {
            Destroy(gameObject, lifetime);
        }
    }

    public void SetColor(int newColor)
    {
        backNumber = newColor;
        // The level's palette, with the same substitutes Platform uses for its own palette.
        LevelManager levelManager = FindObjectOfType<LevelManager>();
        ColourPalette palette = levelManager ? levelManager.levelPalette : ColourPalette.shuffle;
        if (palette == ColourPalette.original || (palette == ColourPalette.waterfall && GameManager.instance.gameMode == 4))
        {
            palette = ColourPalette.shuffle;
        }
        GetComponent<SpriteRenderer>().color = GameManager.instance.getColor(newColor, palette);
    }
}
