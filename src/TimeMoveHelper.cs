/*
 * Marks a child as moved by the nearest TimeMove up its parent chain; it registers with that mover
 * in Start and unregisters on destroy. movedSoFar holds the offset from the mover. TimeMove uses
 * it as the base for path segments, and StartingMovement refreshes it at each segment switch. A
 * helper with no parent removes itself. A Player-tagged helper removes itself once it has counted
 * more than five frames without a TimeMove or helper parent.
 */
using UnityEngine;

public class TimeMoveHelper : MonoBehaviour
{
	public bool hasRigidbody;
	private GameObject parent;
	public Vector3 lastMovement;

	public bool isPlayer;
	public TimeMoveHelper playerLookAt;
	private Vector3 movedSoFar;
	private int counter;
	private TimeMove originalTimeMove;

	void Start()
	{
        // Rigidbody helpers are moved in TimeMove.FixedUpdate, and the rest in Update.
        hasRigidbody = gameObject.GetComponent<Rigidbody>() != null ? true : false;

        if(transform.parent)
            parent = transform.parent.gameObject;
		if(parent != null)
		{
			Vector3 distanceFromParent = new Vector3(transform.position.x - transform.parent.position.x, transform.position.y - transform.parent.position.y, 0);

			if(gameObject.tag == "Player")
            {
                isPlayer = true;
				// Lifts a player's recorded offset to at least half its local Y scale. For
				// example, scale 2 and offset 0.4 become 1.
				if(distanceFromParent.y < transform.localScale.y / 2)
				{
					distanceFromParent += new Vector3(0, transform.localScale.y / 2 - distanceFromParent.y, 0);
				}
			}

			if(parent.GetComponent<TimeMove>() != null)
			{
				movedSoFar = parent.GetComponent<TimeMove>().getMovedSoFar() + distanceFromParent;
			}
			else if(parent.GetComponent<TimeMoveHelper>() != null)
			{
				// A nested helper adds its own full offset from its parent, Z included, to the
				// parent helper's offset.
				movedSoFar = parent.GetComponent<TimeMoveHelper>().getMovedSoFar() + transform.position - transform.parent.position;
			}

            originalTimeMove = OriginalTimeMove();

            if (originalTimeMove)
            {
			    originalTimeMove.AddTimeMoveHelper(this);
            }
		}
		else
		{
			Destroy(this);
		}
		
	}

	void Update()
	{
		if(isPlayer)
		{
			if(transform.parent == null || (transform.parent.gameObject.GetComponent<TimeMove>() == null && transform.parent.gameObject.GetComponent<TimeMoveHelper>() == null))
			{
				// Counts Update frames with no valid parent and is never reset. The sixth such
				// frame removes the helper.
				counter += 1;
				if(counter > 5)
				{
					Destroy(this);
				}
			}
		}
	}

	void OnDestroy()
	{
        if(originalTimeMove)
		    originalTimeMove.RemoveTimeMoveHelper(this);
	}

	public void StartingMovement()
	{
		// The offset is taken relative to the root mover's position, however deep the helper is
		// nested.
		movedSoFar = transform.position - getOriginalPosition();
	}

	public Vector3 getMovedSoFar()
	{
		return movedSoFar;
	}

	public Vector3 getOriginalPosition()
	{ 
		if(parent.GetComponent<TimeMove>())
		{
			return parent.GetComponent<TimeMove>().getOriginalPosition();
		}
		else
		{
			return parent.GetComponent<TimeMoveHelper>().getOriginalPosition();
		}
	}

	/// <summary>
	/// Recurses through helper parents until a TimeMove is found. It returns null when the chain
	/// ends first.
	/// </summary>
	public TimeMove OriginalTimeMove()
	{
		if(parent)
		{
	        if(parent.GetComponent<TimeMove>())
		    {
			    return parent.GetComponent<TimeMove>();
		    }
		    else if(parent.GetComponent<TimeMoveHelper>())
		    {
			    return parent.GetComponent<TimeMoveHelper>().OriginalTimeMove();
		    }
        }
		return null;
	}	
}
