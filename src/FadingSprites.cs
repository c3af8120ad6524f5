/*
 * Cycles through sprites with a cross-fade, showing each one at full opacity for showSeconds.
 * transitionSeconds is split evenly between fading out and fading in. The swap to the next sprite,
 * and to its string in a child LocalizedText, happens while fully transparent between the two
 * halves, and the text's alpha follows the sprite's.
 */
using UnityEngine;

public class FadingSprites : MonoBehaviour {
    public float showSeconds;
    public float transitionSeconds;
    public Sprite[] sprites;
    public string[] strings;
    public Color[] stringColours;

    private SpriteRenderer mySprite;
    private LocalizedText myText;
    private int currentSprite =0;
    private int state = 0; // 0 = shown, 1 = fading, 2 = unfading
    private float timer = 0f;
    private float transparency = 1f;

	// Use this for initialization
	private void Start () {
        mySprite = GetComponent<SpriteRenderer>();
        // sprites needs at least one entry.
        mySprite.sprite = sprites[0];
        myText = GetComponentInChildren<LocalizedText>();
        if(myText != null && strings != null && strings.Length > 0)
        {
            myText.Write(strings[0]);
        }
	}
	
	// Update is called once per frame
	private void Update () {
        if (mySprite)
        {
            // timer restarts at zero at each state change, so any time past a threshold in the
            // last frame is dropped rather than carried over.
            timer += Time.deltaTime;

            switch (state)
            {
                case 0:
                    transparency = 1f;
                    if (timer >= showSeconds)
                    {
                        timer = 0f;
                        state = 1;
                    }
                    break;
                case 1:
                    // With transitionSeconds 1, each half lasts 0.5 seconds, and at timer 0.25 the
                    // alpha is Lerp(1, 0, 0.5) = 0.5. Lerp clamps, so a late frame stays at 0.
                    transparency = Mathf.Lerp(1f, 0f, timer / (transitionSeconds / 2f));
                    if (timer >= transitionSeconds / 2f)
                    {
                        timer = 0f;
                        state = 2;
                        currentSprite++;
                        // Wraps back to the first sprite after the last one.
                        if (currentSprite == sprites.Length)
                        {
                            currentSprite = 0;
                        }
                        mySprite.sprite = sprites[currentSprite];
                        // If strings is shorter than sprites, the previous text stays up for the
                        // extra sprites.
                        if(myText != null && strings != null && strings.Length > currentSprite)
                        {
                            myText.Write(strings[currentSprite]);
                        }
                    }
                    break;
                case 2:
                    transparency = Mathf.Lerp(0f, 1f, timer / (transitionSeconds/2f));
                    if (timer >= transitionSeconds / 2f)
                    {
                        timer = 0f;
                        state = 0;
                    }
                    break;
            }
            // Only the alpha is replaced; the sprite's own tint is kept.
            Color tempColor = new Color(mySprite.color.r, mySprite.color.g, mySprite.color.b, transparency);
            mySprite.color = tempColor;
            if(myText != null)
            {
                // The text colour comes from stringColours at the current sprite index, so with a
                // LocalizedText child that array needs an entry for every sprite.
                Color tempTextColor = new Color(stringColours[currentSprite].r, stringColours[currentSprite].g, stringColours[currentSprite].b, transparency);
                myText.GetComponent<TextMesh>().color = tempTextColor;
            }
        }
	}
}
