/// <summary>
/// Songs the settings offer for a game; each name is a clip in Resources "Music/".
/// </summary>
public enum LevelSongs
{
    MainMenuLoop,
    MainLoop
}
