/// <summary>
/// Which run levels a random run slot of the playlist draws from: fullRandom any, easy only the
/// easy ones.
/// </summary>
public enum LevelDifficulty
{
    fullRandom,
    easy
}
