/*
 * Shows one menu setting chosen by getInfoFrom. Text settings build a string that is written
 * through LocalizedText only when it changes. Volume settings slide the object along local x
 * between sliderXAtZero and sliderXAtOne. The palette setting tints two rows of preview sprites.
 */
using UnityEngine;

public class SettingsVisibility : MonoBehaviour
{
	public Settings getInfoFrom;
	public SpriteRenderer[] paletteSprites1;
	public SpriteRenderer[] paletteSprites2;
	public float sliderXAtZero;
	public float sliderXAtOne;

	LocalizedText myText;
	string prevText = string.Empty;
	string currText = string.Empty;
	Vector3 zeroPos;
	float zeroToOne;

	void Start ()
	{
		myText = GetComponent<LocalizedText> ();
		// y and z are captured once, so only x follows the slider value later.
		zeroPos = new Vector3 (sliderXAtZero, transform.localPosition.y, transform.localPosition.z);
		zeroToOne = sliderXAtOne - sliderXAtZero;
	}

	void Update ()
	{
		switch (getInfoFrom) {
		case Settings.difficulty:
			currText = MenuObjectSettings.difficulty.ToString ();
			break;
		case Settings.rounds:
			currText = MenuObjectSettings.rounds.ToString ();
			break;
		case Settings.music:
			currText = MenuObjectSettings.music.ToString ();
			break;
		case Settings.powerups:
			currText = MenuObjectSettings.powerups.ToString ();
			break;
		case Settings.language:
			currText = LocalizationDictionary.language.ToString ();
			break;
		case Settings.fun:
			currText = MenuObjectSettings.fun.ToString ();
			break;
		case Settings.resolution:
			currText = QualityControl.GetResolution ();
			break;
		case Settings.vsync:
			currText = QualityControl.GetVSyncString ();
			break;
		case Settings.fullscreen:
			currText = QualityControl.GetFullscreenString ();
			break;
		case Settings.quality:
			currText = QualityControl.GetQuality ();
			break;
		case Settings.controlsPlayer:
			// controlsPlayer is 0-based; adding 1 turns 0 into "player1".
			currText = "player" + (MenuObjectSettings.controlsPlayer + 1).ToString ();
			break;
		case Settings.controlsType:
			currText = MenuObjectSettings.controlsType ? "controller" : "keyboard";
			break;
		case Settings.musicVol:
			// x = sliderXAtZero + (sliderXAtOne - sliderXAtZero) * volume; for example, with ends
			// -2 and 2, a volume of 0.25 gives x = -1.
			transform.localPosition = zeroPos + new Vector3 (zeroToOne * MenuObjectSettings.musicVolume, 0f, 0f);
			break;
		case Settings.sfxVol:
			transform.localPosition = zeroPos + new Vector3 (zeroToOne * MenuObjectSettings.sfxVolume, 0f, 0f);
			break;
		case Settings.voicesVol:
			transform.localPosition = zeroPos + new Vector3 (zeroToOne * MenuObjectSettings.voicesVolume, 0f, 0f);
			break;
		case Settings.palette:
			if (paletteSprites1.Length > 0) {
				// Shuffle shows a fixed pair of colours from each of palettes 1 to 4, so each
				// array needs at least four sprites and GameManager at least five palettes.
				if (MenuObjectSettings.palette == ColourPalette.shuffle) {
					paletteSprites1 [0].color = GameManager.instance.colourPalettes [1].colours [0];
					paletteSprites2 [0].color = GameManager.instance.colourPalettes [1].colours [2];
					paletteSprites1 [1].color = GameManager.instance.colourPalettes [3].colours [0];
					paletteSprites2 [1].color = GameManager.instance.colourPalettes [3].colours [1];
					paletteSprites1 [2].color = GameManager.instance.colourPalettes [2].colours [2];
					paletteSprites2 [2].color = GameManager.instance.colourPalettes [2].colours [3];
					paletteSprites1 [3].color = GameManager.instance.colourPalettes [4].colours [2];
					paletteSprites2 [3].color = GameManager.instance.colourPalettes [4].colours [3];
				} else {
					for (int i = 0; i < 4; i++) {
						// Both rows get the same colours 0 to 3 from the palette indexed by the
						// enum value.
						paletteSprites1 [i].color = GameManager.instance.colourPalettes [(int)MenuObjectSettings.palette].colours [i];
						paletteSprites2 [i].color = GameManager.instance.colourPalettes [(int)MenuObjectSettings.palette].colours [i];
					}
				}
			}
			break;
		}
		// Slider and palette cases leave currText unchanged, so they trigger no rewrite.
		if (myText && prevText != currText) {
			myText.Write (currText, false, Language.none);
			prevText = currText;
		}
	}
}
