/// <summary>
/// What a MenuObjectTouchscreen target does when touched or hovered.
/// </summary>
public enum MenuObjectTouchScenes
{
	Settings,
	VolumeSlider,
	GalleryRecords,
	GalleryArt,
	GalleryCharCharacter,
	GalleryCharColour,
	GalleryCharAnimation,
	GalleryBack,
	OnlineKey
}
