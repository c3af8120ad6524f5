/*
 * Animates localScale X and Y through a repeating list of target scales, keeping Z. Each target is
 * reached by lerping from the previous one over times[current] seconds. With firstTime > 0, the
 * object first grows from zero to firstScale over firstTime. onlyX and onlyY freeze the other
 * axis. times and scales pair by index, and the cycle stops at the shorter array.
 */
using UnityEngine;

public class TimeScale : MonoBehaviour
{
	public float firstTime;
	public Vector2 firstScale;
	public float[] times;
	public Vector2[] scales;
	public bool onlyX;
	public bool onlyY;

	private int current;
	private float counter;
	private Vector2 prevScale;
	private float t;
	
	void Start ()
	{
		if(firstTime > 0)
		{
			counter = firstTime;
			transform.localScale = new Vector3(0, 0, transform.localScale.z);
		}

		// The lerp start is zero when the entry phase is used, otherwise the current scale.
		prevScale = transform.localScale;
	}
		
	void Update ()
	{
		if(firstTime > 0 && counter > 0)
		{
			// Example: with firstTime 2, after one second t is 0.5 and the scale is halfway to
			// firstScale.
			t += Time.deltaTime / firstTime;
			counter -= Time.deltaTime;
			if(counter <= 0) // done with the "entering" first scale
			{
				transform.localScale = new Vector3(firstScale.x, firstScale.y, transform.localScale.z);
				prevScale = transform.localScale;
				counter = 0;
				t = 0;
				// Clearing firstTime sends every later frame to the cycle branch.
				firstTime = 0;
			}
			else // interpolate for the first scale
			{
			    float x = onlyY ? transform.localScale.x : Mathf.Lerp(prevScale.x, firstScale.x, t);
			    float y = onlyX ? transform.localScale.y : Mathf.Lerp(prevScale.y, firstScale.y, t);
			    transform.localScale = new Vector3(x, y, transform.localScale.z);
			}
		}
		else
		{
			t += Time.deltaTime / times[current];
			counter += Time.deltaTime;

			if(counter > times[current])
			{
				prevScale = scales[current];

				counter = 0;
				t = 0;
				// Wraps to index 0 after the last index present in both arrays.
				if(current < scales.Length - 1 && current < times.Length - 1)
				{
					current += 1;
				}
				else
				{
					current = 0;
				}
			}
			
			float newX = onlyY ? transform.localScale.x : Mathf.Lerp(prevScale.x, scales[current].x, t);
			float newY = onlyX ? transform.localScale.y : Mathf.Lerp(prevScale.y, scales[current].y, t);

			transform.localScale = new Vector3(newX, newY, transform.localScale.z);
		}
	}
}
