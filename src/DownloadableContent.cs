/// <summary>
/// Content sold apart from the game. none and nothingSelected both mean "no content".
/// </summary>
public enum DownloadableContent {
	none = 0,
	nothingSelected = none,
	spaceAdventure
}
