/*
 * Launches Player- and Breakable-tagged bodies that touch it, by solid contact or trigger overlap.
 * A launch needs isInstant and the body within maxIncomingAngle of the spring's up axis, and it
 * sets the body's velocity to appliedForce. The direction is chosen by useNormal, useOrigin or
 * useUp, checked in that order; otherwise appliedForce is used as set. The magnitude is kept in
 * every case. Players also get Bounce and, when stasisLength is set, LaunchPad. A launch sets the
 * animator's bounce flag, and Update clears the flag one frame after launches stop. Sounds are
 * throttled to one per half second.
 */
using UnityEngine;

public class SpringJump : MonoBehaviour
{
	public Vector3 appliedForce;
	public bool isInstant;
	public float maxIncomingAngle = 90; // max angle where bounce will happen (between 0-180)
	public float stasisLength;
	public bool useNormal;
	public bool useOrigin;
    public bool useUp;
	public string bounceSound = "Environment/Springboard"; // plays when bounced
	public bool bouncePlayer = true; // whether this spring should make the player bounce or not
	private Animator springAnimator;
	/// <summary>
	/// Set on each launch, so the bounce flag survives at least one Update after the last contact.
	/// </summary>
	private bool wasBouncing;
	private float soundDelay;
	private Collider myCollider;

	void Start()
	{
		if (GetComponent<Animator>())
        {
            springAnimator = GetComponent<Animator>();
        }
		myCollider = GetComponent<Collider>();
    }

	void Update()
    {
		if (springAnimator != null)
        {

			// Stay events fire while contact lasts and keep renewing wasBouncing. The flag is
			// cleared only on the first Update with no launch since the previous one.
			if (wasBouncing)
			{
				wasBouncing = false;
			}
			else
			{
				springAnimator.SetBool("bounce", false);
			}
        }

		if (soundDelay > 0)
		{
            soundDelay -= Time.deltaTime;
        }
	}

    void OnCollisionEnter(Collision collision)
    {
        
    }

    void OnCollisionStay(Collision collision)
	{
		// The angle runs from the spring's centre to the other object's pivot. A value of 90
		// accepts anything in the half-space above the spring's up axis.
		if(isInstant && Vector3.Angle(transform.up, collision.gameObject.transform.position - transform.position) < maxIncomingAngle)
		{
			if(useNormal)
			{
				Vector3 normalVector = Vector3.zero;
				foreach(ContactPoint contact in collision.contacts)
				{
				    // Sums the negated contact normals into one combined direction.
				    normalVector -= contact.normal;
				}			
				// Overwrites the field itself, so the chosen direction carries into later calls.
				// Normalizing and multiplying by the old magnitude changes only the direction.
				appliedForce = normalVector.normalized * appliedForce.magnitude;
			}
			else if(useOrigin)
			{
				appliedForce = Vector3.Normalize(collision.collider.bounds.center - myCollider.bounds.center) * appliedForce.magnitude;
			}
            else if(useUp)
			{
                appliedForce = transform.up * appliedForce.magnitude;
            }

			// Player Bounce
			if (collision.gameObject.tag == "Player")
			{
				// Replaces the velocity rather than adding to it, so the incoming speed is
				// discarded.
				collision.rigidbody.velocity = appliedForce;
				MovementController playerMovement = (MovementController)collision.gameObject.GetComponent(typeof(MovementController));

                if (bouncePlayer) {playerMovement.Bounce();}
				if(stasisLength > 0) { playerMovement.LaunchPad(stasisLength); }
				playSound();
				if (springAnimator)
				{
					springAnimator.SetBool("bounce", true);
				}
				wasBouncing = true;
			}

			// Breakable Object Bounce
			if (collision.gameObject.tag == "Breakable")
			{
				collision.rigidbody.velocity = appliedForce;
				playSound();
				if (springAnimator)
				{
					springAnimator.SetBool("bounce", true);
				}
				wasBouncing = true;
			}	
		}
	}

	void OnTriggerStay(Collider collision)
	{
		if(isInstant && Vector3.Angle(transform.up, collision.gameObject.transform.position - transform.position) < maxIncomingAngle)
		{
			if(useNormal)
			{
				Vector3 normalVector = Vector3.zero;
			    // In the trigger path the direction runs from the root object's collider centre to
			    // the other collider's centre, not from this object's collider.
			    normalVector = collision.bounds.center - transform.root.GetComponent<Collider>().bounds.center;
				appliedForce = normalVector.normalized * appliedForce.magnitude;
			}
			else if(useOrigin)
			{
				appliedForce = Vector3.Normalize(collision.GetComponent<Collider>().bounds.center - myCollider.bounds.center) * appliedForce.magnitude;
			}
			else if(useUp)
			{
                appliedForce = transform.up * appliedForce.magnitude;
            }

			// Player Bounce
			if (collision.gameObject.tag == "Player")
			{
				collision.GetComponent<Rigidbody>().velocity = appliedForce;
				MovementController playerMovement = (MovementController)collision.gameObject.GetComponent(typeof(MovementController));

                if (bouncePlayer) {playerMovement.Bounce();}
				if(stasisLength > 0) { playerMovement.LaunchPad(stasisLength); }
				playSound();
				if (springAnimator)
				{
					springAnimator.SetBool("bounce", true);
				}
				wasBouncing = true;
			}

			// Breakable Object Bounce
			if (collision.gameObject.tag == "Breakable")
			{
				collision.GetComponent<Rigidbody>().velocity = appliedForce;
				playSound();
				if (springAnimator)
				{
					springAnimator.SetBool("bounce", true);
				}
				wasBouncing = true;
			}	
		}
	}

	void playSound()
	{
		// An empty bounceSound disables sound. The 0.5 second delay caps playback at two per
		// second during continuous contact.
		if(bounceSound != string.Empty && soundDelay <= 0)
		{
			SoundManager.Play(bounceSound);
			soundDelay = 0.5f;
		}
	}


}
