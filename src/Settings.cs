/// <summary>
/// Which setting a MenuObjectSettings item edits and a SettingsVisibility item shows.
/// </summary>
public enum Settings
{
    difficulty,
    rounds,
    music,
    music2,
    powerups,
    palette,
    playList,
    language,
    fun,
    musicVol,
    sfxVol,
    voicesVol,
    resolution,
    vsync,
    fullscreen,
    quality,
    controlsPlayer,
    controlsType,
    controls
}
