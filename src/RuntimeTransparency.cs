/*
 * Keeps a SpriteRenderer at the configured alpha: the alpha is applied at start and applied again
 * whenever the sprite's color is changed elsewhere, leaving its RGB as the new color sets it.
 */
using UnityEngine;

public class RuntimeTransparency : MonoBehaviour
{
    public float alpha;

    private SpriteRenderer sprite;
    private Color lastColor;

    void Start()
    {
        sprite = GetComponent<SpriteRenderer>();


        Color tempColor = sprite.color;
        tempColor.a = alpha;
        sprite.color = tempColor;
        lastColor = tempColor;
    }

    void Update()
    {
        // Comparing with the last color this script wrote means the alpha is reapplied only after
        // an outside change, not every frame.
        if(lastColor != sprite.color)
        {
            Color newColor = sprite.color;
            newColor.a = alpha;
            sprite.color = newColor;
            lastColor = newColor;
        }
    }
}
