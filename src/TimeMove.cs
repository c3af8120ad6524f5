/*
 * Plays a timed sequence of movement segments on child objects that carry TimeMoveHelper; the
 * helpers register themselves through AddTimeMoveHelper. Each segment lasts `time` seconds. A
 * segment moves and rotates children linearly, or places them on a circle or a sine or cosine
 * path, measured from each helper's recorded offset. Update advances the shared counter and
 * segment index and moves helpers without rigidbodies. FixedUpdate moves rigidbody helpers with
 * the state Update computed, then shifts player helpers by the last movement of the helper they
 * follow. Nothing moves while a LevelTransition instance exists. An optional otherTimeMover
 * supplies the counter so two movers stay in step.
 */
using UnityEngine;
using System.Collections.Generic;

public enum MovementFunction {linear, circular, sin, cos}

[System.Serializable]
public class TimeMovement
{
	public float time;
	public float rotation;
	public MovementFunction function;

	public LinearMovement linearMovement;
	public CircularMovement circularMovement;
	public SinCosMovement sinCosMovement;
}

[System.Serializable]
public class LinearMovement
{
	public Vector3 direction;
}
[System.Serializable]
public class CircularMovement
{
	public float speed;
	public Vector3 centrePoint;
}
[System.Serializable]
public class SinCosMovement
{
	public float speed;
	public float amplitude;
	public float period;
}

public class TimeMove : MonoBehaviour {
	public bool makeChild = true;
	public bool loop = true;
	public float easeTime;
	public TimeMove otherTimeMover;
	public TimeMovement[] movements;

	private List<TimeMoveHelper> timeMoveHelpers = new List<TimeMoveHelper>();
	/// <summary>
	/// Ease progress from 0 to 1 while blending between two linear segments.
	/// </summary>
	private float t;
	/// <summary>
	/// Index of the segment being played. previous starts at movements.Length and holds the prior
	/// index after each switch.
	/// </summary>
	private int current;
	private int previous;
	private float currentTime;
	private Vector3 currentDirection;
	private float currentRotation;
	/// <summary>
	/// Seconds elapsed in the current segment or ease.
	/// </summary>
	private float counter;
	private bool easing;
	private Vector3 recordedPos;
	private Vector3 movedSoFar;
	/// <summary>
	/// Starting phase, in radians, of the current circular segment.
	/// </summary>
	private float angle;
	private bool loadingDone;
	/// <summary>
	/// Length of this step, cut short so the counter lands exactly on currentTime.
	/// </summary>
	private float moveTime;

	private TimeMoveHelper timeMoveHelper;
	private Transform child;
	private Vector3 previousPos;

	void Start()
	{
		if(movements.Length == 0)
		{
			// Destroy takes effect at the end of the frame, so the rest of Start still runs.
			Destroy(this);
		}

		movedSoFar = Vector3.zero;
		if(movements != null)
		{		
 			foreach(TimeMovement movement in movements)
		    { 
			    if (movements[0].time == 0) 
				{
					// A first segment with time 0 is treated as endless, so the sequence never
					// leaves it.
					movements[0].time = float.PositiveInfinity;
				}
            }    

			if(movements.Length > 0)
			{
				currentTime = movements[0].time;
				previous = movements.Length;
                // The phase makes the circle pass through the helper's start at counter 0. For
                // example, centrePoint (0,-r) gives angle 0, and centre + r(sin 0, cos 0) = (0,0).
                // centrePoint (r,0) gives -90°, and (r,0) + r(-1,0) = (0,0).
                angle = Mathf.Deg2Rad * (Vector3.Angle(-new Vector3(0, 1, 0), movements[0].circularMovement.centrePoint));
				if(movements[0].circularMovement.centrePoint.x > 0)
				{angle = -angle;}
			}
		}

		foreach(Transform child in transform)
		{
			if (!child.GetComponent<TimeMoveHelper>())
			{
				child.gameObject.AddComponent<TimeMoveHelper>();
			}
		}
	}
	
	void Update()
	{
		if(loadingDone)
		{
			// Example: currentTime 2, counter 1.99 and deltaTime 0.02 give moveTime 0.01.
			moveTime = counter + Time.deltaTime > currentTime ? currentTime - counter : Time.deltaTime;

			if(movements != null && movements.Length > 0)
			{
				// Switches segment. The counter keeps any leftover time. After the last segment
				// the index wraps to 0, and without loop the component is disabled.
				if(!easing && counter >= currentTime)
				{
					counter -= currentTime;
					previous = current;

					if(current == movements.Length - 1)
					{
						current = 0;
						if(!loop)
						{
							enabled = false;
						}
					}
					else
					{
						current++;
					}

					if(movements[current].function == MovementFunction.circular)
					{
						angle = Mathf.Deg2Rad * (Vector3.Angle(-new Vector3(0, 1, 0), movements[current].circularMovement.centrePoint));
						if(movements[current].circularMovement.centrePoint.x > 0)
						{angle = -angle;}			
					}

					// Easing happens only between two linear segments. While it runs, currentTime
					// becomes easeTime, and direction and rotation blend by t.
					if(easeTime > 0 && movements[previous].function == MovementFunction.linear && movements[current].function == MovementFunction.linear)
					{
						easing = true;
					}

					for(int i = 0; i < timeMoveHelpers.Count; i++)
					{
						// Each helper re-records its offset from the mover here, and that offset
						// is the base for circular and sine paths.
						timeMoveHelpers[i].StartingMovement();
					}
				}
				else if(easing && counter >= easeTime)
				{
					counter -= easeTime;
					easing = false;
					t = 0;
				}

				if(easing)
				{
					t += moveTime / easeTime;
					currentTime = easeTime;
					currentDirection = Vector3.Lerp(movements[previous].linearMovement.direction, movements[current].linearMovement.direction, t); 
					currentRotation = Mathf.Lerp(movements[previous].rotation, movements[current].rotation, t); 

				}			
				else
				{
					currentTime = movements[current].time; 
					currentDirection = movements[current].linearMovement.direction;
					currentRotation = movements[current].rotation; 
				}

				counter += moveTime;
				// The clamp lets counter equal currentTime exactly at a segment's end, which
				// triggers the rotation rounding below.
				if(counter > currentTime) { counter = currentTime; }

				if(otherTimeMover != null)
				{
					// Replaces the counter after the clamp, so this mover follows the other
					// mover's timing.
					counter = otherTimeMover.getTime();
				}

				// Move all timemove helpers on the next few lines
				
				for(int i = 0; i < timeMoveHelpers.Count; i++)
				{
					timeMoveHelper = timeMoveHelpers[i];
	                child = timeMoveHelper.transform;

					if(!timeMoveHelper.hasRigidbody)
					{
						previousPos = child.position; // keep track of previous position
						if(currentDirection.magnitude > 0)
						{ child.position = child.position + currentDirection * moveTime; }

						if(currentRotation != 0)
						{ child.RotateAround(child.position, Vector3.forward, currentRotation * moveTime); }

						// At a segment's end, Euler angles are rounded to 0.1 degrees to clear
						// accumulated rotation drift.
						if(counter == currentTime)
						{ child.rotation = Quaternion.Euler(Mathf.Round(child.eulerAngles.x * 10) / 10, Mathf.Round(child.eulerAngles.y * 10) / 10, Mathf.Round(child.eulerAngles.z * 10) / 10); }

						// X and Y come from the mover position plus the helper offset; Z is kept.
						// The phase advances counter × speed / 10 radians, so speed 10 gives 1
						// radian per second. On sine and cosine paths X advances counter × period,
						// and Y swings by amplitude / 2, so amplitude is the peak-to-peak height.
						if(movements[current].function == MovementFunction.circular)
						{child.position = Vector3.Scale(transform.position + timeMoveHelper.getMovedSoFar() + movements[current].circularMovement.centrePoint, Vector3.up + Vector3.right) + new Vector3(movements[current].circularMovement.centrePoint.magnitude * Mathf.Sin(angle + counter * movements[current].circularMovement.speed / 10), movements[current].circularMovement.centrePoint.magnitude * Mathf.Cos(angle + counter * movements[current].circularMovement.speed / 10), child.position.z);}
                        else if(movements[current].function == MovementFunction.sin) {child.position = Vector3.Scale(transform.position + timeMoveHelper.getMovedSoFar(), Vector3.up + Vector3.right) + new Vector3(counter * movements[current].sinCosMovement.period, movements[current].sinCosMovement.amplitude * Mathf.Sin(counter * movements[current].sinCosMovement.speed / 10) / 2, child.position.z);}
                        else if(movements[current].function == MovementFunction.cos) {child.position = Vector3.Scale(transform.position + timeMoveHelper.getMovedSoFar(), Vector3.up + Vector3.right) + new Vector3(counter * movements[current].sinCosMovement.period, movements[current].sinCosMovement.amplitude * Mathf.Cos(counter * movements[current].sinCosMovement.speed / 10) / 2, child.position.z);}

						// Read by player helpers that follow this one in FixedUpdate.
						timeMoveHelper.lastMovement = child.position - previousPos; // keep track of the last movement
					} 
				}
			}
		}
		else
		{
			loadingDone = LevelTransition.instance == null;
		}
	}

	void FixedUpdate()
	{
		if(loadingDone)
		{
			// FixedUpdate never advances counter or the segment. It reuses the direction, rotation
			// and counter that Update last set.
			moveTime = counter + Time.fixedDeltaTime > currentTime ? currentTime - counter : Time.fixedDeltaTime;

			if(movements != null && movements.Length > 0)
			{
				for(int i = 0; i < timeMoveHelpers.Count; i++)
				{
					timeMoveHelper = timeMoveHelpers[i];
	                child = timeMoveHelper.transform;

					if(timeMoveHelper.hasRigidbody)
					{
						if(currentDirection.magnitude > 0)
						{ child.position = child.position + currentDirection * moveTime; }

						if (!timeMoveHelper.isPlayer)
						{ // dont want to handle player rotations here (class is too complex, so just make them rotate seperately)
							if(currentRotation != 0)
							{ child.RotateAround(child.position, Vector3.forward, currentRotation * moveTime); }

							if(counter == currentTime)
							{ child.rotation = Quaternion.Euler(Mathf.Round(child.eulerAngles.x * 10) / 10, Mathf.Round(child.eulerAngles.y * 10) / 10, Mathf.Round(child.eulerAngles.z * 10) / 10); }

							previousPos = child.position; // keep track of previous position
							if(movements[current].function == MovementFunction.circular)
							{child.position = Vector3.Scale(transform.position + timeMoveHelper.getMovedSoFar() + movements[current].circularMovement.centrePoint, Vector3.up + Vector3.right) + new Vector3(movements[current].circularMovement.centrePoint.magnitude * Mathf.Sin(angle + counter * movements[current].circularMovement.speed / 10), movements[current].circularMovement.centrePoint.magnitude * Mathf.Cos(angle + counter * movements[current].circularMovement.speed / 10), child.position.z);}
							else if(movements[current].function == MovementFunction.sin) {child.position = Vector3.Scale(transform.position + timeMoveHelper.getMovedSoFar(), Vector3.up + Vector3.right) + new Vector3(counter * movements[current].sinCosMovement.period, movements[current].sinCosMovement.amplitude * Mathf.Sin(counter * movements[current].sinCosMovement.speed / 10) / 2, child.position.z);}
							else if(movements[current].function == MovementFunction.cos) {child.position = Vector3.Scale(transform.position + timeMoveHelper.getMovedSoFar(), Vector3.up + Vector3.right) + new Vector3(counter * movements[current].sinCosMovement.period, movements[current].sinCosMovement.amplitude * Mathf.Cos(counter * movements[current].sinCosMovement.speed / 10) / 2, child.position.z);}

							timeMoveHelper.lastMovement = child.position - previousPos; // keep track of the last movement
						}
					} 	
				}

				// third, more fascinating update loop starts here: for any player objects with player attach... move them AFTER the platform movement 
				for(int i = 0; i < timeMoveHelpers.Count; i++)
				{
					timeMoveHelper = timeMoveHelpers[i];
	                child = timeMoveHelper.transform;
			
					if(timeMoveHelper.isPlayer && timeMoveHelper.playerLookAt)
					{
						// Moves the player by the last movement of the platform helper it follows,
						// after every platform has moved this step.
						child.position = child.position + timeMoveHelper.playerLookAt.lastMovement;
					}					
				}

			}
		}
		else
		{
			loadingDone = LevelTransition.instance == null;
		}
	}

	public Vector3 getMovedSoFar()
	{
		return movedSoFar;
	}

	public Vector3 getOriginalPosition()
	{
		// Children are moved, never this object, so its current position serves as the origin.
		return transform.position;
	}

	public float getTime()
	{
		return counter;
	}

	public void AddTimeMoveHelper(TimeMoveHelper newTimeMoveHelper)
	{
		timeMoveHelpers.Add(newTimeMoveHelper);
	}

	public void RemoveTimeMoveHelper(TimeMoveHelper oldTimeMoveHelper)
	{
		timeMoveHelpers.Remove(oldTimeMoveHelper);
	}
}
