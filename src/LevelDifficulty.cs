/// <summary>
/// Which run levels a random run slot of the playlist draws from.
/// </summary>
public enum LevelDifficulty
{
    fullRandom,
    easy
}
