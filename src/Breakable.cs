/*
 * Makes an object breakable. Stomps from above, direct Hit calls and network aide commands lower
 * its health, start a timed invulnerability with flicker, and can stall a chaser, push its body or
 * hand death to a boss. Start caches the optional components that Hit and Kill use. OnTriggerEnter
 * checks the stomp angle and shields before calling Hit. Kill is a coroutine that cleans up,
 * spawns, counts and destroys. invulnTimer is the gate shared by Update, OnTriggerEnter and Hit.
 */
using UnityEngine;
using System.Collections;

public class Breakable : MonoBehaviour {

    public bool active = true;          //Mostly to allow scripts to check on state

    public int health = 1;              //How many hits this breakble can take before breaking
    public float invulnTime = .5f;      //How long after being hit the object is invulnerable (for stuff that can be hit by a continual hitzone)
    /// <summary>
    /// A positive value blocks hits and runs the flicker for that many seconds after spawn.
    /// </summary>
    public float startInvuln;           //When invlunerability should start at the beginning of the round

    public float waitOnHit = 0f;        //How long this breakble chaser should wait before moving again)
    /// <summary>
    /// Zero or less stops the flicker but not the invulnerability.
    /// </summary>
    public float flickerSpeed = .1f;

    public Vector3 forceOverride = Vector3.zero;
    public string onlyAffectedBy = string.Empty;       //Only breakble if attacked by this type

    public GameObject hitEffect;        //Effect to spawn when we get hit
    public GameObject[] destroyAlso = new GameObject[0];    //Also destroy these objects
    public GameObject[] spawnOnDeath = new GameObject[0];   //Spawn these objects on object death

    public Chaser chaser;               //A reference to a chaser if this objects waits when you hit it

    public SkeletonAnimation animation;    //For fadeouts if playing animation is whack
    public Renderer targetRenderer;     //Visual triggers
   
    /// <summary>
    /// Clear counts as no tint.
    /// </summary>
    public Color forceColor = Color.clear;

    public Boss boss;

    Counter counter;

    public bool triggerHit = true;     //Used by bosses
    public bool useBossDeath = true;

    /// <summary>
    /// Start clears this when no Counter exists, so Kill can use the counter whenever it is still
    /// set.
    /// </summary>
    public bool isCounted = false;

	// Use this for initialization
	void Start () {
        if (startInvuln > 0f)
        {
            invulnTimer = startInvuln;
        }

        hitPlayer = gameObject.GetComponent<HitPlayer>();

        //Find the counter if this is a timed stage
        if (isCounted)
        {
            counter = FindObjectOfType<Counter>();
            if (counter == null)
            {
                isCounted = false;
            }
        }

        //Grab renderer if targetrenderer is null
        if (targetRenderer == null)
        {
            targetRenderer = GetComponent<Renderer>();
        }

        if (forceColor != Color.clear)
        {
            // This runs after the renderer fallback because SetColor reads the SkeletonAnimation
            // from targetRenderer.
            SetColor();
        }

        //If the object waits, find the chaser component
        if (waitOnHit > 0f && chaser == null)
        {
            chaser = gameObject.GetComponent<Chaser>();
            if (chaser == null)
            {
                // With no chaser the wait has nothing to act on, so it is dropped.
                waitOnHit = 0f;
            }
        }

        if (boss == null)
        {
            boss = gameObject.GetComponent<Boss>();
        }

        // Hit and Kill spawn effects at myCollider.bounds.center.
        myRigidbody = GetComponent<Rigidbody>();
        myCollider = GetComponent<Collider>();

    }

    private HitPlayer hitPlayer;
    private float invulnTimer;
    private float flickerTimer;
    /// <summary>
    /// This stays -1 until PrepareNetwork assigns the index that break RPCs send.
    /// </summary>
    private int networkNum = -1;

    private NetworkAide networkAide;
    private Rigidbody myRigidbody;
    private Collider myCollider;

	// Update is called once per frame
	void Update () {
        if (invulnTimer > 0f && health > 0)
        {
            invulnTimer -= Time.deltaTime;
            flickerTimer -= Time.deltaTime;

            //Do flickering
            if (flickerTimer <= 0f && flickerSpeed > 0f)
            {
                // flickerTimer starts at zero, so the first frame toggles at once: with invulnTime
                // .5 and flickerSpeed .1, toggles fall near 0, .1, .2, .3 and .4 seconds.
                flickerTimer = flickerSpeed;
                if (targetRenderer != null)
                {
                    targetRenderer.enabled = !targetRenderer.enabled;
                }
            }

            //Make sure that the object is visible after invuln is over blinkings
            if (invulnTimer <= 0f && targetRenderer != null)
            {
                // An odd number of toggles leaves the renderer hidden, so it is forced on when the
                // timer ends.
                targetRenderer.enabled = true;
            }
        }
	}

    public Vector3 upDir = Vector3.up;
    public float aboveAngle = 45f;
    public bool hitFromAbove = false;
    public bool justBounce = false;
    public float bounceForce;
    public string bounceSound = string.Empty;
    public string killSound = string.Empty;
    public string hitSound = string.Empty;

    void OnTriggerEnter(Collider other)
    {
        // With the defaults, a player straight above is at 0 degrees and passes, while one level
        // to the side is at 90 degrees and is ignored.
        if (active && other.tag == "Player" && hitFromAbove && Vector3.Angle(upDir, other.transform.position - transform.position) <= aboveAngle && invulnTimer <= 0f)
        {
            MovementController tempController = other.gameObject.GetComponent<MovementController>();

            // The player must be outside every active shield arc and not stunned, boosting or
            // frozen.
            if (CheckShield(other.gameObject) && !tempController.getStunned() && !tempController.GetBoosting() && !tempController.GetFrozen())
            {
                if (!justBounce)
                {
                    Hit(1, -1, tempController.playerNum);
                }
                else if (hitPlayer != null)
                {
                    // Bounce-only mode deals no damage but still puts the hit zone on cooldown.
                    hitPlayer.ForceCooldown(hitPlayer.hitCooldown);
                }
                // This keeps the player's relative horizontal speed and replaces the vertical
                // speed with bounceForce.
                other.GetComponent<Rigidbody>().velocity = tempController.RelToWorld(tempController.RelVel().x, bounceForce);

                if (bounceSound != string.Empty)
                {
                    SoundManager.Play(bounceSound);
                }
                tempController.ResetJumps();
            }
        }
    }

    /// <summary>
    /// Returns true only when the hit is applied. commandFromAide marks a network call so that it
    /// is not sent again.
    /// </summary>
    public bool Hit(int damage = 1, int type = -1, int player = 0, bool commandFromAide = false)
    {
        if (NetworkManager.instance)
        {
            if (!commandFromAide && networkAide != null)
            {
                // The RPC goes out before the acceptance checks, so remote copies get the hit even
                // if this copy rejects it.
                networkAide.SendBreakRPC(networkNum, damage, type, player);
            }
        }

        if (active && invulnTimer <= 0f && CheckType(type))
        {
            health -= damage;

            if (hitSound != string.Empty)
            {
                SoundManager.Play(hitSound);
            }

            if (boss != null)
            {
                // The boss advances to its next set on every accepted hit, not only on death.
                boss.NextSet(true, triggerHit);
            }

            if (myRigidbody != null && forceOverride != Vector3.zero)
            {
                myRigidbody.velocity = forceOverride;
            }

            // This restarts invulnerability; with invulnTime at zero, another hit in the same
            // frame is also accepted.
            invulnTimer = invulnTime;
            if (hitEffect != null)
            {
                Instantiate(hitEffect, myCollider.bounds.center, Quaternion.identity);
            }
            // Example: with health 2 and damage 1, the first hit leaves 1 and the second reaches 0
            // and kills.
            if (health <= 0)
            {
                // The boss's own death routine replaces Kill and the kill sound.
                if (boss != null && useBossDeath)
                {
                    StartCoroutine(boss.Kill());
                }
                else
                {
                    if (killSound != string.Empty)
                    {
                        SoundManager.Play(killSound);
                    }
                    StartCoroutine(Kill(player));
                }
            }

            if (hitPlayer != null)
            {
                hitPlayer.ForceCooldown(invulnTime);
            }
            if (waitOnHit > 0f && chaser != null)
            {
                // Each accepted hit restarts the chaser's pause at waitOnHit.
                chaser.waitTimer = waitOnHit;
            }
            return true;
        }
        return false;
    }

    public IEnumerator Kill(int player = 0)
    {
        // Disables the root's TimeMove so the object stops moving while it dies.
        TimeMove tempTimeMove = transform.root.gameObject.GetComponent<TimeMove>();
        if (tempTimeMove != null)
        {
            tempTimeMove.enabled = false;
        }

        for (int i = 0; i < destroyAlso.Length; i++)
        {
            if (destroyAlso[i] != null)
            {
                Destroy(destroyAlso[i]);
            }
        }
        for (int i = 0; i < spawnOnDeath.Length; i++)
        {
            if (spawnOnDeath[i] != null)
            {
                Instantiate (spawnOnDeath[i], myCollider.bounds.center, Quaternion.identity);
            }
        }
        if (isCounted)
        {
            counter.ModCount(1, player);
        }
        // Animated objects play Death with the collider off for one second before removal and
        // count as kills.
        if (animation != null)
        {
            StatTracker.ModStat("numKills", 1);

            animation.AnimationName = "Death";
            myCollider.enabled = false;
            yield return new WaitForSeconds(1f);
        }
        else if (NetworkManager.playersIControl [player]) {
            // A breakable is counted only when the local side controls that player index.
            StatTracker.ModStat("numBreakables", 1);
        }
        Destroy(gameObject);
    }

    private bool CheckShield(GameObject target)
    {
        HitPlayer[] allHitPlayers = GetComponentsInChildren<HitPlayer>();
        foreach (HitPlayer someHitPlayer in allHitPlayers)
        {
            if (someHitPlayer.isShield)
            { 
                if (someHitPlayer.shieldActive)
                {
                    // Blocks when the directions from this collider's center to the shield and to
                    // the target differ by less than shieldAngle degrees.
                    if (Vector3.Angle(someHitPlayer.GetComponent<Collider>().bounds.center - myCollider.bounds.center, target.GetComponent<Collider>().bounds.center - myCollider.bounds.center) < someHitPlayer.shieldAngle)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    private bool CheckType(int type)
    {
        // An empty filter, or a type outside 0 to 5, always passes.
        if (onlyAffectedBy == string.Empty || type < 0 || type > 5)
        {
            return true;
        }
        // The filter is a string of digits: with "13", type 3 passes and type 2 is rejected.
        return onlyAffectedBy.Contains("" + type);
    }

    void SetColor()
    {
        // Needs a SkeletonAnimation on the renderer's object.
        SkeletonAnimation tempSkeletonAnimation = targetRenderer.GetComponent<SkeletonAnimation>();
        tempSkeletonAnimation.skeleton.R = forceColor.r;
        tempSkeletonAnimation.skeleton.G = forceColor.g;
        tempSkeletonAnimation.skeleton.B = forceColor.b;
        tempSkeletonAnimation.skeleton.A = forceColor.a;
    }

    /// <summary>
    /// Until this is called networkAide is null, so Hit sends no RPC.
    /// </summary>
    public void PrepareNetwork(int newNum, NetworkAide newAide)
    {
        networkNum = newNum;
        networkAide = newAide;
    }
}
