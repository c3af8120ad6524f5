using UnityEngine;
using directions = MenuObject.directions;

/// <summary>
/// A interface of sorts for reaching certain parts of the menus.
/// </summary>
public class MenuObjectTouchscreen : MonoBehaviour
{
	public MenuObjectTouchScenes screen;
	/// <summary>
	/// Used if the screen is a settings screen, to force that direction. Also used for the level pads.
	/// </summary>
	public directions direction;
	public MenuObject menuObject;
	public MenuObject menuObject2;
	/// <summary>
	/// Volume value given to ForceVolume when this volume slider is touched.
	/// </summary>
	public float value;	//For the sliders screen.
	/// <summary>
	/// When set, only the master client gets hover selection and the gallery hover previews.
	/// </summary>
	public bool onlyByMaster;
	
	//Private variables for not using all the time the getcomponent thingy
	private MenuObjectGallery galleryObject;
	private MenuObjectSettings settingsObject;

	// Use this for initialization
	void Start ()
	{
		switch(screen)
		{
		case MenuObjectTouchScenes.VolumeSlider:
			settingsObject = menuObject.GetComponent<MenuObjectSettings>();
			break;
		case MenuObjectTouchScenes.GalleryArt:
		case MenuObjectTouchScenes.GalleryCharCharacter:
		case MenuObjectTouchScenes.GalleryCharColour:
		case MenuObjectTouchScenes.GalleryCharAnimation:
		case MenuObjectTouchScenes.GalleryBack:
			galleryObject = menuObject.GetComponent<MenuObjectGallery>();
			break;
		}
	}

	void OnMouseOver()
	{
        // Hover is ignored while the shared click cooldown is running.
        if(ClickCheck.clickCooldown <= 0f)
        {
            if(!onlyByMaster || PhotonNetwork.isMasterClient)
            {
                if(!menuObject.selected && menuObject.onTouchSelect)
                {
					// Moves selection away from the current item by jumping onto the item
					// rather than selecting directly, so the current item can run its leave logic.
					if(MenuObject.GetCurrSelected() != null && MenuObject.GetCurrSelected() != menuObject)
						MenuObject.GetCurrSelected().Jump(menuObject.gameObject, directions.left);
					else
						menuObject.Select(null);
                }

                switch(screen)
				{
				case MenuObjectTouchScenes.GalleryCharCharacter:
					galleryObject.SetCharState(0, directions.forward);
					break;
				case MenuObjectTouchScenes.GalleryCharColour:
					galleryObject.SetCharState(1, directions.forward);
					break;
				case MenuObjectTouchScenes.GalleryCharAnimation:
					galleryObject.SetCharState(2, directions.forward);
					break;
				}
            }
        }
	}

	/// <summary>
	/// Applies this touch target's action to its linked menu object.
	/// </summary>
	public void Touched()
	{
		switch(screen)
		{
		case MenuObjectTouchScenes.Settings:
			menuObject.ForceDirection(direction);
			menuObject.ActivateByForce();
			break;
		case MenuObjectTouchScenes.VolumeSlider:
			settingsObject.ForceVolume(value);
			break;
		case MenuObjectTouchScenes.GalleryRecords:
			menuObject.ForceJump(direction, null);
			break;
		case MenuObjectTouchScenes.GalleryArt:
			galleryObject.NextByForce();
			break;
		case MenuObjectTouchScenes.GalleryCharCharacter:
			galleryObject.SetCharState(0, direction);
			break;
		case MenuObjectTouchScenes.GalleryCharColour:
			galleryObject.SetCharState(1, direction);
			break;
		case MenuObjectTouchScenes.GalleryCharAnimation:
			galleryObject.SetCharState(2, direction);
			break;
		case MenuObjectTouchScenes.GalleryBack:
			// Returns to whatever opened the gallery.
			galleryObject.ForceJump(directions.back, galleryObject.GetCaller());
			break;
		case MenuObjectTouchScenes.OnlineKey:
			menuObject.ForceDirection(direction);
			break;
		}
	}
}
