/// <summary>
/// Colour palettes, indexing GameManager.colourPalettes. shuffle is the default setting (a new
/// palette from standard..nightmare every level); the settings menu walks standard..nightmare
/// in numeric order and reaches shuffle and space from its ends, so those two lie outside that run.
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
