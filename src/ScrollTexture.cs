/*
 * Scrolls the main texture offset of the renderer's material over time and tiles the texture to
 * match world size. Start sets tiling per axis to lossyScale divided by scale, or keeps the
 * material's existing tiling when that axis of scale is zero. Update advances the offset every
 * frame. With a Laser component present, tiling follows the laser's length instead. In debug mode,
 * non-laser objects re-tile when scale is edited.
 */
using UnityEngine;

public class ScrollTexture : MonoBehaviour
{
	public bool debug;
	public Vector2 scale = new Vector2(1, 1);
	public Vector2 startOffset = new Vector2(0, 0);
	public Vector2 speed = new Vector2(0, 0);
	public Color colorOverride = Color.clear;

	private Vector2 prevScale;
	private Vector2 currOffset;

	private Vector2 texScale;

	private bool isLaser;
    private Laser laser;
    private float lastLength;

	private Renderer myRenderer;

	private void Start()
	{	
	    myRenderer = GetComponent<Renderer>();
		Vector2 size = Vector2.one;

		// Example: lossyScale.x 4 and scale.x 2 give 2 texture repeats across the object.
		if(scale.x != 0)
		{ size.x = transform.lossyScale.x / scale.x; }
		else
		{ size.x = myRenderer.material.GetTextureScale("_MainTex").x; }

		if(scale.y != 0)
		{ size.y = transform.lossyScale.y / scale.y; }
		else
		{ size.y = myRenderer.material.GetTextureScale("_MainTex").y; }

		if(colorOverride != Color.clear)
		{ myRenderer.material.color = colorOverride; }

		laser = gameObject.GetComponent<Laser>();
		isLaser = laser != null;
		myRenderer.material.SetTextureScale("_MainTex", size);
		myRenderer.material.SetTextureOffset("_MainTex", startOffset);
		currOffset = startOffset;
		// Kept so Update can convert speed on axes whose scale is zero.
		texScale = size;
		prevScale = scale;
	}
	
	private void Update()
	{
		// Dividing by world units per repeat turns speed into repeats per second. For example,
		// speed.x 1 with scale.x 2 moves the offset 0.5 per second.
		currOffset.x += speed.x / (scale.x != 0 ? scale.x : texScale.x) * Time.deltaTime;
		currOffset.y += speed.y / (scale.y != 0 ? scale.y : texScale.y) * Time.deltaTime;
		myRenderer.material.SetTextureOffset("_MainTex", currOffset);

		if(debug && prevScale != scale && !isLaser) // if debugging, check scale (NOT for lasers, SEE LaserScale metho)
		{ 
			Vector2 size = Vector2.one;
			if(scale.x != 0)
			{ size.x = transform.lossyScale.x / scale.x; }
			else
			{ size.x = myRenderer.material.GetTextureScale("_MainTex").x; }

			if(scale.y != 0)
			{ size.y = transform.lossyScale.y / scale.y; }
			else
			{ size.y = myRenderer.material.GetTextureScale("_MainTex").y; }
            
			myRenderer.material.SetTextureScale("_MainTex", size);
			prevScale = scale;
	    }

		// if laser script is attached, need to also update scales of laser if length changes
		if(isLaser) { LaserScale(); }
	}
        

	private void LaserScale()
	{
		// Re-tiles only when scale or the laser length has changed since the last apply.
		// lastLength starts at 0, so the first frame with a nonzero length tiles.
		if(prevScale != scale || lastLength != laser.length) 
		{ 
			Vector2 size = Vector2.one;
			if(scale.x != 0)
			{ size.x = laser.length / scale.x; }
			else
			{ size.x = myRenderer.material.GetTextureScale("_MainTex").x; }

			// The Y tiling ignores the transform and uses 1 / scale.y. Scale.y 0.5 gives 2
			// repeats.
			if(scale.y != 0)
			{ size.y = 1 / scale.y; }
			else
			{ size.y = myRenderer.material.GetTextureScale("_MainTex").y; }


			myRenderer.material.SetTextureScale("_MainTex", size);
			prevScale = scale;
            lastLength = laser.length;
	    }
    }
}
