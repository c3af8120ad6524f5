/// <summary>
/// Power-up sets a game can be played with.
/// </summary>
public enum PowerupPackageTypes
{
    allPowerups
}
