/*
 * Shows one gallery entry at a time, built from the menu item that selected it: a zoomable picture
 * for ART, a spawned animatic with the music muted for ANIM, or a tinted, animated character
 * skeleton for CHAR. NewElement clears every display and rebuilds from the caller's galleryItem
 * prefix. While a character is shown, the directional handlers move through its three rows
 * (stance/gender, colour, animation); otherwise they step to the next unlocked neighbour of the
 * current caller and rebuild. Each place that destroys the animatic first restores the music
 * volume saved when it was spawned.
 */
using UnityEngine;

public class MenuObjectGallery : MenuObject
{
	public SpriteRenderer mySprite;
	public SpriteRenderer spriteBackground;
	public MeshRenderer myVideo;
	public GameObject descriptionText;
	public GameObject myHue;
	public GameObject myVal;

	public LocalizedText characterName;
	public LocalizedText[] gameName;
	public SpriteRenderer[] characterBackgrounds;
	public SpriteRenderer[] characterStates; //: 0 standing [0 l] 1 color [1 c] 2 animation [2 r]
	public SpriteRenderer[] zoomArrows;
	public Collider[] notForGuests;

	CostumesManager costumesManager;
	MenuObject myCaller;

	/// <summary>
	/// True only while an ART picture is enlarged; it gates panning in the hold handlers and blocks
	/// neighbour navigation.
	/// </summary>
	bool zoomedIn = false;

	/// <summary>
	/// Instance spawned for an ANIM entry; null or destroyed otherwise, so the `if(animatic)`
	/// checks tell whether music needs restoring.
	/// </summary>
	GameObject animatic;
	/// <summary>
	/// Music volume saved before an animatic mutes it, and put back when the animatic is destroyed.
	/// </summary>
	float preAnimaticVol = 1;
	/// <summary>
	/// Restored and then cleared in OnDeselect only when above zero.
	/// </summary>
	float preVideoMusicVolume = 0;

	bool showingACharacter = false;
	int charState = 0; // 0. standing 1. color 2. animation
	/// <summary>
	/// Index into the costume palette, kept in 0..8 by the wrap in Left and Right. Only OnDeselect
	/// resets it, so the colour carries over when stepping between characters.
	/// </summary>
	int skelColor = 0;
	/// <summary>
	/// Animation index passed to AnimationSetter; the Left and Right cycles only ever produce 0, 1
	/// and 21.
	/// </summary>
	int skelAnimation = 0;

	/// <summary>
	/// Chooses which skeleton is shown: myVal when true, myHue when false.
	/// </summary>
	bool isFemale = false;

	/// <summary>
	/// Parts of the caller's galleryItem split on '_', so "ART_x" gives ["ART", "x"]. Element 0
	/// picks the entry type and element 1 the resource or costume code.
	/// </summary>
	string[] galleryItemName;

	string costumeCode;

	/// <summary>
	/// Each selection rebuilds the view from the selecting menu item.
	/// </summary>
	protected override void OnSelect(MenuObject caller)
	{
		NewElement(caller);
	}

	/// <summary>
	/// Every display is hidden first, so only the branch for the new entry's type turns its own
	/// parts back on.
	/// </summary>
	void NewElement(MenuObject caller)
	{
		characterName.Erase();
		for(int i = 0; i < 3; ++i) { gameName[i].Erase(); }
		showingACharacter = false;
		mySprite.enabled = false;
		myVideo.enabled = false;
		spriteBackground.enabled = false;
		characterBackgrounds[0].enabled = false;
		characterBackgrounds[1].enabled = false;
		characterStates[0].enabled = false;
		characterStates[1].enabled = false;
		characterStates[2].enabled = false;
		myHue.GetComponent<SkeletonAnimation>().enabled = false;
		myVal.GetComponent<SkeletonAnimation>().enabled = false;
		myHue.GetComponent<MeshRenderer>().enabled = false;
		myVal.GetComponent<MeshRenderer>().enabled = false;
		myCaller = caller;
		// A description of one character or less counts as none, and the text renderer is hidden.
		if(myCaller.galleryDescription.Length > 1)
		{
			descriptionText.GetComponent<LocalizedText>().Write(myCaller.galleryDescription);
			descriptionText.GetComponent<Renderer>().enabled = true;
		}
		else
			descriptionText.GetComponent<Renderer>().enabled = false;
		galleryItemName = caller.galleryItem.Split('_');
		switch(galleryItemName[0])
		{
			case "ART":
				zoomedIn = false;
				// The picture starts unzoomed and centred at the caller's gallerySize; Next
				// multiplies this scale when zooming in.
				mySprite.transform.localScale = new Vector3(myCaller.gallerySize, myCaller.gallerySize, 1);
				mySprite.transform.localPosition = new Vector3(0, 0, -6f);
				mySprite.enabled = true;
				mySprite.sprite = Resources.Load<Sprite>("Gallery/" + galleryItemName[1]);
				spriteBackground.enabled = true;
				break;
			case "VID":
				// disabled. sorry.
				break;
			case "ANIM":
				// setup
				animatic = Instantiate(Resources.Load<GameObject>("Gallery/Animatics/" + galleryItemName[1]), new Vector3(0, -100, -6.5f), Quaternion.identity);
				preAnimaticVol = MusicManager.GetVolume();
				MusicManager.SetVolume(0);

				// Sets the inherited galleryTime per known animatic name; an unknown name leaves
				// the previous value untouched.
				switch(galleryItemName[1])
				{
					case "AdventureStart":
						galleryTime = 40f;
						break;
					case "AdventureEnd":
						galleryTime = 58f;
						break;
					case "BowhemothStart":
						galleryTime = 13f;
						break;
					case "BowhemothEnd":
						galleryTime = 4.25f;
						break;
					case "SpaceStartAnim":
						galleryTime = 90f;
						break;
					case "SpaceEndAnim":
						galleryTime = 90f;
						break;
					default:
						break;
				}
				break;
			case "CHAR":
				showingACharacter = true;
				costumeCode = galleryItemName[1];
				Costume thisCostume = GameObject.Find("_GameManager").GetComponent<CostumesManager>().GetCostume(costumeCode);
				// Characters open on the animation row and other costumes on the standing row; the
				// matching row marker is lit below.
				charState = (thisCostume.character) ? 2 : 0; // if character, default to animation select. else, default to stand
				isFemale = thisCostume.femaleSkeleton;
				SetName(thisCostume);
				MeshRenderer hm = (isFemale) ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>();
				hm.enabled = true;
				SkeletonAnimation hs = hm.GetComponent<SkeletonAnimation>();
				ChangeColor(thisCostume, hs);
				characterBackgrounds[0].enabled = true;
				characterBackgrounds[1].enabled = true;
				characterStates[0].enabled = (charState == 0);
				characterStates[1].enabled = (charState == 1);
				characterStates[2].enabled = (charState == 2);
				{for(int i = 0; i < notForGuests.Length; ++i) { notForGuests[i].enabled = !thisCostume.character;}} // if character, then false; vice-versa.
				// Both skeletons are reset to animation 0. After that, only the visible one is
				// dressed in the costume and has costumeOverride set.
				skelAnimation = 0;
				AnimationSetter setter = myHue.GetComponent<AnimationSetter>();
				setter.ChangeCurrentAnimation(skelAnimation);
				setter = myVal.GetComponent<AnimationSetter>();
				setter.ChangeCurrentAnimation(skelAnimation);
				setter = hm.GetComponent<AnimationSetter>();
				setter.DressUpAll(thisCostume, false, false);
				setter.costumeOverride = costumeCode;
				setter.ChangeCurrentAnimation(0);
				setter.ForceUpdate();
				break;
		}
	}

	/// <summary>
	/// Stops playback, restores any saved music volume, destroys the animatic and hides both
	/// skeletons. skelColor returns to 0 here and nowhere else.
	/// </summary>
	protected override void OnDeselect()
	{
		mySprite.enabled = false;
		if(myVideo.GetComponent<AudioSource>().isPlaying)
		{
			myVideo.GetComponent<AudioSource>().Stop();
		}
		if(preVideoMusicVolume > 0)
		{
			MusicManager.SetVolume(preVideoMusicVolume);
			preVideoMusicVolume = 0;
		}
		if(animatic)
		{
			MusicManager.SetVolume(preAnimaticVol);
			Destroy(animatic);
		}
		myVideo.enabled = false;
		myHue.GetComponent<SkeletonAnimation>().enabled = false;
		myVal.GetComponent<SkeletonAnimation>().enabled = false;
		myHue.GetComponent<MeshRenderer>().enabled = false;
		myVal.GetComponent<MeshRenderer>().enabled = false;
		characterName.Erase();
		for(int i = 0; i < 3; ++i) { gameName[i].Erase(); }
		skelColor = 0;
	}

	protected override void Left()
	{
		if(showingACharacter)
		{
			// Row 0 toggles gender on either Left or Right, because there are only two choices.
			if(charState == 0)
			{
				ChangeGender();
			}
			if(charState == 1)
			{
				// Colour steps down and wraps from 0 to 8. For example, 0 becomes -1, which is
				// reset to 8.
				--skelColor;
				if(skelColor == -1)
				{
					skelColor = 8;
				}
				MeshRenderer hm = (isFemale) ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>();
				// The costume is fetched with isFemale, so the palette comes from the variant
				// currently shown.
				Costume thisCostume = GameObject.Find("_GameManager").GetComponent<CostumesManager>().GetCostume(costumeCode, isFemale);
				SkeletonAnimation hs = hm.GetComponent<SkeletonAnimation>();
				ChangeColor(thisCostume, hs);
			}
			if(charState == 2)
			{
				// Left cycles animations 0 → 21 → 1 → 0; any other value is left unchanged.
				if(skelAnimation == 0)
				{
					skelAnimation = 21;
				}
				else if(skelAnimation == 1)
				{
					skelAnimation = 0;
				}
				else if(skelAnimation == 21)
				{
					skelAnimation = 1;
				}
				MeshRenderer hm = (isFemale) ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>();
				AnimationSetter hsa = hm.GetComponent<AnimationSetter>();
				hsa.costumeOverride = costumeCode;
				hsa.ChangeCurrentAnimation(skelAnimation);
			}
		}
		else if(!zoomedIn)
		{
			// Walks the chain of left neighbours from the current caller and skips locked items.
			// The search stops at a missing neighbour or after 21 locked steps, so a circular
			// chain of locked items cannot loop forever.
			bool didAddCaller = false;
			bool didNotFindCaller = false;
			int sanity = 0;
			GameObject tempLeft = myCaller.left;
			while(!didAddCaller && !didNotFindCaller)
			{
				if(tempLeft != null)
				{
					if(UnlockTracker.GetUnlocked(tempLeft.GetComponent<MenuObject>().galleryItem))
						didAddCaller = true;
					else
					{
						tempLeft = tempLeft.GetComponent<MenuObject>().left;
						++sanity;
						if(sanity > 20)
							didNotFindCaller = true;
					}
				}
				else
					didNotFindCaller = true;
			}
			// If nothing unlocked is found, the current entry stays on screen unchanged.
			if(didAddCaller)
			{
				if(animatic)
				{
					MusicManager.SetVolume(preAnimaticVol);
					Destroy(animatic);
				}
				NewElement(tempLeft.GetComponent<MenuObject>());
			}
		}
	}

	protected override void Right()
	{
		if(showingACharacter)
		{
			if(charState == 0)
			{
				ChangeGender();
			}
			if(charState == 1)
			{
				// Colour steps up and wraps from 8 to 0. Unlike Left, this branch also calls
				// SetName again after ChangeColor.
				++skelColor;
				if(skelColor == 9)
				{
					skelColor = 0;
				}
				MeshRenderer hm = (isFemale) ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>();
				Costume thisCostume = GameObject.Find("_GameManager").GetComponent<CostumesManager>().GetCostume(costumeCode, isFemale);
				SkeletonAnimation hs = hm.GetComponent<SkeletonAnimation>();
				ChangeColor(thisCostume, hs);
				SetName(thisCostume);
			}
			if(charState == 2)
			{
				// Right cycles the other way: 0 → 1 → 21 → 0.
				if(skelAnimation == 21)
				{
					skelAnimation = 0;
				}
				else if(skelAnimation == 1)
				{
					skelAnimation = 21;
				}
				else if(skelAnimation == 0)
				{
					skelAnimation = 1;
				}
				MeshRenderer hm = (isFemale) ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>();
				AnimationSetter hsa = hm.GetComponent<AnimationSetter>();
				hsa.costumeOverride = costumeCode;
				hsa.ChangeCurrentAnimation(skelAnimation);
			}
		}
		else if(!zoomedIn)
		{
			// Same neighbour walk as Left, but along the right links.
			bool didAddCaller = false;
			bool didNotFindCaller = false;
			int sanity = 0;
			GameObject tempRight = myCaller.right;
			while(!didAddCaller && !didNotFindCaller)
			{
				if(tempRight != null)
				{
					if(UnlockTracker.GetUnlocked(tempRight.GetComponent<MenuObject>().galleryItem))
						didAddCaller = true;
					else
					{
						tempRight = tempRight.GetComponent<MenuObject>().right;
						++sanity;
						if(sanity > 20)
							didNotFindCaller = true;
					}
				}
				else
					didNotFindCaller = true;
			}
			if(didAddCaller)
			{
				if(animatic)
				{
					MusicManager.SetVolume(preAnimaticVol);
					Destroy(animatic);
				}
				NewElement(tempRight.GetComponent<MenuObject>());
			}
		}
	}

	protected override void Up()
	{
		if(showingACharacter)
		{
			// Moving up is refused on row 0 and for any character costume, so characters stay on
			// the animation row.
			if(charState != 0)
			{
				if(!GameObject.Find("_GameManager").GetComponent<CostumesManager>().GetCostume(costumeCode).character)
				{
					--charState;
					characterStates[0].enabled = (charState == 0);
					characterStates[1].enabled = (charState == 1);
					characterStates[2].enabled = (charState == 2);
				}
			}
		}
		else if(!zoomedIn)
		{
			// Same neighbour walk as Left, but along the up links.
			bool didAddCaller = false;
			bool didNotFindCaller = false;
			int sanity = 0;
			GameObject tempUp = myCaller.up;
			while(!didAddCaller && !didNotFindCaller)
			{
				if(tempUp != null)
				{
					if(UnlockTracker.GetUnlocked(tempUp.GetComponent<MenuObject>().galleryItem))
						didAddCaller = true;
					else
					{
						tempUp = tempUp.GetComponent<MenuObject>().up;
						++sanity;
						if(sanity > 20)
							didNotFindCaller = true;
					}
				}
				else
					didNotFindCaller = true;
			}
			if(didAddCaller)
			{
				if(animatic)
				{
					MusicManager.SetVolume(preAnimaticVol);
					Destroy(animatic);
				}
				NewElement(tempUp.GetComponent<MenuObject>());
			}
		}
	}

	protected override void Down()
	{
		if(showingACharacter)
		{
			// Row 2 is the last row; Down stops there.
			if(charState != 2)
			{
				++charState;
				characterStates[0].enabled = (charState == 0);
				characterStates[1].enabled = (charState == 1);
				characterStates[2].enabled = (charState == 2);
			}
		}
		else if(!zoomedIn)
		{
			// Same neighbour walk as Left, but along the down links.
			bool didAddCaller = false;
			bool didNotFindCaller = false;
			int sanity = 0;
			GameObject tempDown = myCaller.down;
			while(!didAddCaller && !didNotFindCaller)
			{
				if(tempDown != null)
				{
					if(UnlockTracker.GetUnlocked(tempDown.GetComponent<MenuObject>().galleryItem))
						didAddCaller = true;
					else
					{
						tempDown = tempDown.GetComponent<MenuObject>().down;
						++sanity;
						if(sanity > 20)
							didNotFindCaller = true;
					}
				}
				else
					didNotFindCaller = true;
			}
			if(didAddCaller)
			{
				if(animatic)
				{
					MusicManager.SetVolume(preAnimaticVol);
					Destroy(animatic);
				}
				NewElement(tempDown.GetComponent<MenuObject>());
			}
		}
	}

	protected override void Next()
	{
		// if not zoomed in but is an image that can be zoomed in, zoom in
		// if zoomed in, unzoom
		if(!zoomedIn && mySprite.enabled && myCaller.galleryZoom > 0)
		{
			// Zoom multiplies the current scale. For example, a gallerySize of 1 with galleryZoom
			// 1.5 gives a scale of 3. A galleryZoom of 0 or less makes the picture non-zoomable.
			mySprite.transform.localScale *= myCaller.galleryZoom * 2;
			zoomedIn = true;
			if(zoomArrows != null)
			{
				foreach(SpriteRenderer arrow in zoomArrows)
				{
					arrow.enabled = true;
				}
			}
		}
		else if(zoomedIn)
		{
			zoomedIn = false;
			// Unzooming resets both scale and position, which undoes any panning done by the hold
			// handlers.
			mySprite.transform.localScale = new Vector3(myCaller.gallerySize, myCaller.gallerySize, 1);
			mySprite.transform.localPosition = new Vector3(0, 0, -6);
			if(zoomArrows != null)
			{
				foreach(SpriteRenderer arrow in zoomArrows)
				{
					arrow.enabled = false;
				}
			}
		}
	}

	protected override void Back()
	{
		// Returns to the menu item that selected this entry, then clears zoom state so the next
		// entry opens unzoomed.
		Jump(myCaller.gameObject, MenuObject.directions.back);
		zoomedIn = false;
		if(zoomArrows != null)
		{
			foreach(SpriteRenderer arrow in zoomArrows)
			{
				arrow.enabled = false;
			}
		}
	}

	protected override void LeftHold()
	{
		if(zoomedIn)
		{
			// Each hold step pans by 0.2 and stops once x passes ±15.95, or y passes ±25.95 in the
			// vertical handlers. The check runs before the step, so the last step can go about 0.2
			// past the limit.
			if(mySprite.transform.localPosition.x < 15.95f)
			{
				mySprite.transform.localPosition += new Vector3(0.2f, 0, 0);
			}
		}
	}

	protected override void RightHold()
	{
		if(zoomedIn)
		{
			if(mySprite.transform.localPosition.x > -15.95f)
			{
				mySprite.transform.localPosition += new Vector3(-0.2f, 0, 0);
			}
		}
	}

	protected override void UpHold()
	{
		if(zoomedIn)
		{
			if(mySprite.transform.localPosition.y > -25.95f)
			{
				mySprite.transform.localPosition += new Vector3(0, -0.2f, 0);
			}
		}
	}

	protected override void DownHold()
	{
		if(zoomedIn)
		{
			if(mySprite.transform.localPosition.y < 25.95f)
			{
				mySprite.transform.localPosition += new Vector3(0, 0.2f, 0);
			}
		}
	}

	protected override void AnimaticEnd()
	{
		// When an animatic finishes, this restores the music, removes the animatic and returns to
		// the caller; with no animatic it does nothing.
		if(animatic)
		{
			MusicManager.SetVolume(preAnimaticVol);
			Destroy(animatic);
			Back();
		}
	}

	/// <summary>
	/// Tints the skeleton, the background and all name texts with palette[skelColor], so the
	/// palette needs at least 9 entries. The "CLON" costume keeps an untinted white skeleton, but
	/// its background and text are still tinted.
	/// </summary>
	void ChangeColor(Costume tempCostume, SkeletonAnimation tempAnimation)
	{
		tempAnimation.enabled = true;
		Color theColor = tempCostume.palette[skelColor];
		if(tempCostume.code != "CLON")
		{
			tempAnimation.skeleton.R = theColor.r;
			tempAnimation.skeleton.G = theColor.g;
			tempAnimation.skeleton.B = theColor.b;
			tempAnimation.skeleton.A = theColor.a;
		}
		else
		{
			tempAnimation.skeleton.R = 1;
			tempAnimation.skeleton.G = 1;
			tempAnimation.skeleton.B = 1;
			tempAnimation.skeleton.A = 1;
		}
		characterBackgrounds[0].color = theColor;
		characterName.GetComponent<TextMesh>().color = theColor;
		for(int i = 0; i < 3; ++i)
		{
			gameName[i].GetComponent<TextMesh>().color = theColor;
		}
		SetName(tempCostume);
	}

	void ChangeGender()
	{
		// swap gender
		isFemale = !isFemale;
		// Looks up the costume for the new gender, hides both skeletons, then shows, dresses and
		// resets the chosen one to animation 0.
		Costume thisCostume = GameObject.Find("_GameManager").GetComponent<CostumesManager>().GetCostume(costumeCode, isFemale);
		// reset hue and val material/skeletons
		myHue.GetComponent<SkeletonAnimation>().enabled = false;
		myVal.GetComponent<SkeletonAnimation>().enabled = false;
		myHue.GetComponent<MeshRenderer>().enabled = false;
		myVal.GetComponent<MeshRenderer>().enabled = false;
		// activate the one that's selected
		MeshRenderer hm = (isFemale) ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>();
		hm.enabled = true;
		SkeletonAnimation hs = hm.GetComponent<SkeletonAnimation>();
		ChangeColor(thisCostume, hs);
		AnimationSetter hsa = hm.GetComponent<AnimationSetter>();
		hsa.DressUpAll(thisCostume, false, false);
		hsa.costumeOverride = costumeCode;
		hsa.ChangeCurrentAnimation(0);
		hsa.ForceUpdate();
		SetName(thisCostume);
	}

	void SetName(Costume tempCostume)
	{
		// The manager is found lazily on first use and cached.
		if(!costumesManager)
		{
			costumesManager = FindObjectOfType<CostumesManager>();
		}
		string charName = string.Empty;
		// Characters show their costume name; other costumes show the colour name for skelColor
		// followed by " val" or " hue".
		if(tempCostume.character)
		{
			charName = tempCostume.name;
		}
		else
		{
			charName = costumesManager.GetColorNameByNum(skelColor) + ((isFemale) ? " val" : " hue");
		}
		characterName.Write(charName);
		// reset the names
		if(myCaller.galleryGameName.Length > 0)
		{
			// Writes one game name per caller entry into gameName, which has three slots, so more
			// than three entries would overrun it.
			for(int i = 0; i < myCaller.galleryGameName.Length; ++i)
			{
				gameName[i].Write(myCaller.galleryGameName[i]);
			}
		}
	}

	/// <summary>
	/// Lets other code set the character row directly and then replay a Left or Right in that row.
	/// It does nothing unless the current entry is CHAR.
	/// </summary>
	public void SetCharState(int newCharState, MenuObject.directions newDirection) // remote control
	{
		if(galleryItemName != null && galleryItemName[0] != null)
			if(galleryItemName[0] == "CHAR")
			{
				charState = newCharState;
				characterStates[0].enabled = (charState == 0);
				characterStates[1].enabled = (charState == 1);
				characterStates[2].enabled = (charState == 2);
				if(newDirection == MenuObject.directions.left)
					Left();
				if(newDirection == MenuObject.directions.right)
					Right();
			}
	}

	public GameObject GetCaller()
	{
		return myCaller.gameObject;
	}
}
