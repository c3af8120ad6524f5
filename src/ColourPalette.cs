/// <summary>
/// Colour palettes, indexing GameManager.colourPalettes; the menu walks standard..nightmare in order.
/// </summary>
public enum ColourPalette
{
    shuffle,
    standard,
    original,
    waterfall,
    nightmare,
    space
}
