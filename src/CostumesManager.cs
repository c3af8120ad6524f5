using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// What every slot (0-8) wears: a costume and one of its 9 colours (9 is the colour master).
/// The master client decides; slots ask by RPC and get their answer on their own PhotonView.
/// </summary>
public class CostumesManager : Photon.MonoBehaviour
{
	static readonly Color[] standardPalette = {
		new Color(1f, 0.2f, 0.2f), new Color(1f, 0.55f, 0.1f), new Color(1f, 0.9f, 0.15f),
		new Color(0.3f, 0.85f, 0.25f), new Color(0.2f, 0.85f, 0.9f), new Color(0.25f, 0.4f, 1f),
		new Color(0.6f, 0.3f, 0.9f), new Color(1f, 0.45f, 0.75f), new Color(0.6f, 0.6f, 0.6f)
	};
	static readonly string[] colourNames = {
		"red", "orange", "yellow", "green", "cyan", "blue", "purple", "pink", "grey", "colourmaster"
	};

	/// <summary>
	/// 0 is the base hue costume, 1 the base val costume, then characters and outfits.
	/// </summary>
	public Costume[] costumes = {
		new Costume { code = "BASE", name = "hue", palette = standardPalette },
		new Costume { code = "BASE", name = "val", femaleSkeleton = true, palette = standardPalette },
		new Costume { code = "STUR", name = "satura", character = true, femaleSkeleton = true, palette = standardPalette },
		new Costume { code = "SPST", name = "space queen satura", character = true, femaleSkeleton = true, palette = standardPalette },
		new Costume { code = "CLON", name = "clone", character = true, palette = standardPalette },
		new Costume { code = "HAT", name = "hat", palette = standardPalette },
		new Costume { code = "HAT", name = "hat", femaleSkeleton = true, palette = standardPalette },
		new Costume { code = "CAPE", name = "cape", locked = true, palette = standardPalette },
		new Costume { code = "CAPE", name = "cape", femaleSkeleton = true, locked = true, palette = standardPalette }
	};
	public Color colourMasterColor = Color.white;
	/// <summary>Dash trail prefabs, one per colour.</summary>
	public GameObject[] trails = new GameObject[0];
	/// <summary>Levels played straight from the editor: the spawner does not ask who is ready.</summary>
	public bool noCharacterSelect;
	/// <summary>Every slot plays, ready or not.</summary>
	public bool testing;
	[HideInInspector]
	public bool touchBackStart;
	[HideInInspector]
	public bool touchBackEnd;

	// Per slot. Before a slot joins it shows its own number as its colour.
	private int[] colours = { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
	private int[] costumeNums = new int[9];
	private bool[] inSelection = new bool[9];
	private bool[] ready = new bool[9];

	private bool initialized;
	private bool starting;
	private List<CharacterSelect> checkedSlots = new List<CharacterSelect>();

	void Start()
	{
		initialized = true;
	}

	/// <summary>
	/// Every CharacterSelect in the scene gets its ownership checked, once. Offline, a released touch back leaves.
	/// </summary>
	void Update()
	{
		if (touchBackStart && touchBackEnd)
		{
			IWantOut();
		}
		foreach (CharacterSelect slot in FindObjectsOfType<CharacterSelect>())
		{
			if (!checkedSlots.Contains(slot))
			{
				checkedSlots.Add(slot);
				slot.CheckOwnership();
			}
		}
	}

	void OnLevelWasLoaded(int level)
	{
		checkedSlots.Clear();
		starting = false;
	}

	public bool Initialized()
	{
		return initialized;
	}

	/// <summary>
	/// How many slots hold a colour (the colour master included).
	/// </summary>
	public int InSelection()
	{
		int count = 0;
		for (int i = 0; i < inSelection.Length; i++)
		{
			if (inSelection[i])
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Readiness lasts through the games, so on the way back to the menus it tells who played.
	/// </summary>
	public bool GetPlayingLastTime(int slot)
	{
		return ready[slot];
	}

	public bool GetReadyPlayers(int slot)
	{
		return ready[slot];
	}

	public bool getTesting()
	{
		return testing;
	}

	public int GetColorNum(int slot)
	{
		return colours[slot];
	}

	public int GetCostumeNum(int slot)
	{
		return costumeNums[slot];
	}

	public Costume GetCostume(int slot)
	{
		return costumes[costumeNums[slot]];
	}

	public Costume GetCostume(string code)
	{
		foreach (Costume costume in costumes)
		{
			if (costume.code == code)
			{
				return costume;
			}
		}
		return null;
	}

	public Costume GetCostume(string code, bool female)
	{
		foreach (Costume costume in costumes)
		{
			if (costume.code == code && costume.femaleSkeleton == female)
			{
				return costume;
			}
		}
		return null;
	}

	public Color GetColor(int slot)
	{
		if (colours[slot] == 9)
		{
			return colourMasterColor;
		}
		return GetCostume(slot).palette[colours[slot]];
	}

	public string GetColorName(int slot)
	{
		return GetColorNameByNum(colours[slot]);
	}

	public string GetColorNameByNum(int colour)
	{
		return colourNames[colour];
	}

	/// <summary>
	/// The code that picks a character's voice; empty for the base costumes and outfits.
	/// </summary>
	public string GetCharacterCode(int slot)
	{
		return GetCostume(slot).character ? GetCostume(slot).code : string.Empty;
	}

	/// <summary>
	/// The same outfit on the other skeleton, or the other base costume when there is none.
	/// </summary>
	public int GetGenderSwapCostume(int costume)
	{
		for (int i = 0; i < costumes.Length; i++)
		{
			if (costumes[i].code == costumes[costume].code && costumes[i].femaleSkeleton != costumes[costume].femaleSkeleton &&
				!costumes[i].character && !costumes[i].locked)
			{
				return i;
			}
		}
		return costumes[costume].femaleSkeleton ? 0 : 1;
	}

	public bool GetAnyCharactersUnlocked()
	{
		for (int i = 0; i < costumes.Length; i++)
		{
			if (costumes[i].character && UnlockTracker.GetUnlocked("CHAR_" + costumes[i].code))
			{
				return true;
			}
		}
		return false;
	}

	public GameObject GetMyTrail(int slot)
	{
		return trails[colours[slot]];
	}

	/// <summary>
	/// Dresses and tints a skeleton (and alsoDress) as the slot, or as lookAlike (mimicry).
	/// </summary>
	public void WearCostume(int slot, SkeletonAnimation skeletonAnimation, int lookAlike = -1, SkeletonAnimation alsoDress = null, bool superPunch = false)
	{
		int look = lookAlike == -1 ? slot : lookAlike;
		Color color = GetCostume(look).code == "CLON" ? Color.white : GetColor(look);
		SkeletonAnimation[] targets = alsoDress != null && alsoDress != skeletonAnimation ?
			new SkeletonAnimation[] { skeletonAnimation, alsoDress } : new SkeletonAnimation[] { skeletonAnimation };
		foreach (SkeletonAnimation target in targets)
		{
			target.GetComponent<AnimationSetter>().DressUpAll(GetCostume(look), false, superPunch);
			target.skeleton.R = color.r;
			target.skeleton.G = color.g;
			target.skeleton.B = color.b;
			target.skeleton.A = color.a;
		}
	}

	/// <summary>
	/// Goes ahead when GameManager's minimum of players (at least one) besides the colour master are ready and
	/// nobody is still choosing.
	/// </summary>
	public void RequestStart(GameObject caller)
	{
		int players = 0;
		for (int i = 0; i < ready.Length; i++)
		{
			if (inSelection[i] && !ready[i])
			{
				return;
			}
			if (ready[i] && colours[i] != 9)
			{
				players++;
			}
		}
		if (players > 0 && players >= GameManager.instance.minPlayers)
		{
			starting = true;
			caller.GetComponent<MenuObjectRunbow>().StartApproved();
		}
	}

	/// <summary>
	/// The colour master, who cannot step back from ready, leaves the screen instead, as does a released touch back.
	/// </summary>
	public void IWantOut()
	{
		touchBackStart = false;
		touchBackEnd = false;
		GameManager.instance.BackToMenu();
	}

	[RPC]
	public void SetColor(int slot, int colour, bool taken)
	{
		colours[slot] = colour;
		inSelection[slot] = taken;
		Changed(slot);
	}

	[RPC]
	public void SetReadyPlayers(int slot, bool isReady)
	{
		ready[slot] = isReady;
		Changed(slot);
	}

	/// <summary>
	/// The slot lets go of its colour and is no longer ready.
	/// </summary>
	[RPC]
	public void FreeColor(int colour, int costume, int slot)
	{
		costumeNums[slot] = costume;
		inSelection[slot] = false;
		ready[slot] = false;
		Changed(slot);
	}

	/// <summary>
	/// A slot asks for a colour of a costume; it gets the next unlocked character and free colour.
	/// </summary>
	[RPC]
	public void RequestColor(int colour, int costume, int slot, bool backwards, bool character)
	{
		int step = backwards ? -1 : 1;
		if (character)
		{
			while (costume > 1 && !(costumes[costume].character && UnlockTracker.GetUnlocked("CHAR_" + costumes[costume].code)))
			{
				costume = (costume + step + costumes.Length) % costumes.Length;
			}
		}
		for (int i = 0; i < 9; i++)
		{
			int tryColour = ((colour + i * step) % 9 + 9) % 9;
			if (IsFree(tryColour, costume, slot))
			{
				colours[slot] = tryColour;
				costumeNums[slot] = costume;
				inSelection[slot] = true;
				Changed(slot);
				SlotView(slot).RPC("AppearanceApproved", PhotonTargets.All, tryColour, costume);
				return;
			}
		}
	}

	/// <summary>
	/// Once a start has been approved nobody steps back from ready.
	/// </summary>
	[RPC]
	public void RequestBack(int slot)
	{
		if (!starting)
		{
			SlotView(slot).RPC("BackApproved", PhotonTargets.All);
		}
	}

	/// <summary>
	/// The look a slot confirmed, outfits chosen on its own screen included.
	/// </summary>
	[RPC]
	public void SetAppearance(int slot, string code, bool female)
	{
		costumeNums[slot] = System.Array.IndexOf(costumes, GetCostume(code, female));
		Changed(slot);
	}

	/// <summary>
	/// The master's copy of a slot, sent to the other clients after every change.
	/// </summary>
	[RPC]
	public void UpdateSlot(int slot, int colour, int costume, bool taken, bool isReady)
	{
		colours[slot] = colour;
		costumeNums[slot] = costume;
		inSelection[slot] = taken;
		ready[slot] = isReady;
	}

	private void Changed(int slot)
	{
		if (NetworkManager.instance && PhotonNetwork.isMasterClient)
		{
			photonView.RPC("UpdateSlot", PhotonTargets.Others, slot, colours[slot], costumeNums[slot], inSelection[slot], ready[slot]);
		}
	}

	/// <summary>
	/// Outfits share the colours of their skeleton's base costume; a character has its own.
	/// </summary>
	private bool IsFree(int colour, int costume, int slot)
	{
		for (int i = 0; i < colours.Length; i++)
		{
			if (i != slot && inSelection[i] && colours[i] == colour && Pool(costumeNums[i]) == Pool(costume))
			{
				return false;
			}
		}
		return true;
	}

	private int Pool(int costume)
	{
		if (costumes[costume].character)
		{
			return costume;
		}
		return costumes[costume].femaleSkeleton ? 1 : 0;
	}

	private PhotonView SlotView(int slot)
	{
		foreach (CharacterSelect characterSelect in FindObjectsOfType<CharacterSelect>())
		{
			if (characterSelect.playerNum == slot)
			{
				return PhotonView.Get(characterSelect);
			}
		}
		return null;
	}
}
