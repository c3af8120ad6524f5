using UnityEngine;
using System.Collections;

public class MovementController : Photon.MonoBehaviour {
	public float jumpStrength = 5.0f; //how much the player jumps
	public float walkSpeed = 1.0f; //how fast the player accelerates
	public bool rotateInputWithUp = false;
	public float maxWalk = 1.0f; //the player's max speed
	public float maxCooldownWalk = 1.0f;
	public float maxFall = 1.0f; //how fast the player can fall
	public float maxCooldownFall = 0.5f;
	public float boostSpeed = 10.0f; //the dash speed
	public float verticalBoostModifier = 0.5f; //how much vertical boosting is applied to horizontal boosts
	public float boostSmooth = 0.0f;
	public bool useBoost = true;
	public float boostTime = 0.5f; //how long the player dashes
	public float boostRecharge = -1.0f; //how long until you regain boost
	public float airControl = 0.8f; //how much you can control horizontal direction in the air
	public float jumpDampen = 1.0f; //how much you have to holk jump
	public float jumpForgive = 0.1f; //how early you can press jump before landing as a edge case prevention
	public GameObject punchObj; //the punch object
	public float punchCooldown = 2.0f;
	public bool doubleJump = true; //allow the player to double jump
	public float doubleJumpMod = 1.1f;
	public bool airFriction = true;
	public float airSpeedMod = 1.0f;
	public float invulnTime = 1.5f;
	public int health = -1;
	public GameObject ghost;
	public GameObject landingParticles; //magenta particles that kick out from under the player when they land
	public GameObject runningParticles; //purple particles that look like footsteps in the dirt
	public GameObject boostParticles; ////blue and red dotted line that shows the player where they're going
	public GameObject deathParticles1; //a kind of small puff that happens when the player dies
	public GameObject deathParticles2; //star particle
	public GameObject outOfScreenCursor;
	public GameObject javelinObj;
	public int playerNum;
	public Color playerColor;
	public MeshRenderer sprite;
	public Collider collider;
	public bool slippyMan = false;
	public bool strongMan = false;

	private Vector3 initScale;
	private GameManager gameManager;
	private CostumesManager costumesManager;
	private bool isVal;
	private bool isJumping = false; //to see if you can cancel the jump with the jump button
	private bool isGrounded = false;
	private bool isCloseToGrounded = false;
	private bool holdJump = false; //when actively holding jump
	private bool jumpRemaining = false; //if down jump has been activated
	private float jumpBuffer = 0.0f; //for the jump cancel after movements
	private float doubleJumpBuffer = 0.0f;
	private float slideBuffer = 0.0f; //cancels the sliding that starts after landing
	private float maxJumpedHeight = 0.0f;
	private float isMoving;
	private float startMaxWalk;
	private float tempMaxWalk;
	private bool isBoosting = false;
	private float initBoostTime;
	private Vector3 boostDir = Vector3.zero;
	public float forceTime = 0.0f;
	private float flyingTime = 0.0f; //for achievements, makes sure the player is flying for at least a second
	private float stunTimer = 0.0f;
	private int stunCode = 0;
	private float bounceTimer = 1.0f;
	private float tauntTimer = 0.0f;
	private float immuneTimer = 0.0f;
	private bool isStunned = false;
	private bool isTaunting = false;
	private AudioSource tauntSound;
	private float stasisTimer = 0.0f;
	private bool isInStasis = false;
	private float attackTimer = 0.0f;
	private GameObject currPunch;
	private bool waitForGrounded = false;
	private float invulnTimer = 0.0f;
	private bool isBounced = false;
	private Vector3 bounceForce = new Vector3(5,50,0);
	private bool bounce = false; //if the player bounces on death
	private float javelinPower;
	private float minJavelinPower;
	private float maxJavelinPower;
	private float javelinTimeForMax;
	private float javelinCounter = 0;
	private bool dying;
	private Vector3 upDir = Vector3.up; //for custom gravity
	private GUIStyle guiStyle;
	private bool hasBoost = false; //if the player can boost
	private GameObject preBoost;
	private bool outOfScreen = false;
	private GameObject cursor;
	private bool isFrozen = false;
	private float frozenTimer = -1.0f;
	private Vector2 frozenVel;
	private Vector3 tarUpDir = Vector3.up;
	private Vector3 lastUpDir = Vector3.up;
	private float upDirReset = 0.0f;
	private SkeletonAnimation myAnimation;
	private Animator animController;
	private MeshRenderer savedSprite;
	private string costumeCode = string.Empty;
	private GameObject currBoost;
	private LayerMask mask;
	private bool godMode = false;
	private Collider[] ignoredColliders = new Collider[4]; //ignored colliders for the characters, they go away when they're fully through the colliders
	private bool lookingRight = true;
	private bool costumeInitialized = false;
	private Vector3 lastGroundedPosition;
	private Vector3 groundNorm = Vector3.up; //for custom gravity terrain
	private Vector3 movingDir;
	private Vector3 lastLocation;
	public Vector3 lastVelocity = Vector3.zero; //for killing boosts DEPRACATED
	private Rigidbody myRigidbody;

	//called when connecting players get their num
	void Awake () {
		// Remote copies read their player number from the Photon instantiation data before Start
		// runs, since Start uses playerNum for costume lookups.
		if (NetworkManager.instance != null && !photonView.isMine) {
			if(photonView.instantiationData != null) {
				playerNum = (int)photonView.instantiationData[0];
			}
		}
	}

	void Start() {
		if(NetworkManager.instance && photonView.isMine) {
            // The number is buffered, so players who join later also receive it.
            photonView.RPC("SyncPlayerNum", PhotonTargets.OthersBuffered, playerNum, false);
        }

		myRigidbody = GetComponent<Rigidbody> ();
		initScale = sprite.transform.localScale;
		// The player starts grounded, so the first frame allows a jump.
		isGrounded = true;

		if(useBoost) {
			hasBoost = true;
		} else {
			hasBoost = false;
			// With boosting turned off, boostRecharge is set to -1.
			boostRecharge = -1;
		}

		initBoostTime = boostTime;
		startMaxWalk = maxWalk;
		gameManager = (GameManager)GameManager.instance.GetComponent(typeof(GameManager));

		//tell the character which way to initially look and rotate
		if(GameObject.Find("_LevelManager") != null && GameObject.Find("_LevelManager").GetComponent<LevelManager>().scrollDir.x < 0) {
			lookingRight = false;
		}

		guiStyle = new GUIStyle();
		guiStyle.fontStyle = FontStyle.Bold;
		guiStyle.normal.textColor = playerColor;
		lastLocation = transform.position;

		costumesManager = gameManager.GetComponent<CostumesManager>();

		//enable the character parts
		foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
            child.enabled = false;
            if(child.GetComponent<SkeletonAnimation>()) {
                child.GetComponent<SkeletonAnimation>().enabled = false;
            }
            // Turns on only the skeleton that matches the costume's body type; all others stay
            // hidden. sprite is replaced here, so the initScale read above comes from the sprite
            // assigned in the inspector.
            if(child.gameObject.name == "ValSprite" && costumesManager.GetCostume(playerNum).femaleSkeleton) {
                isVal = true;
                sprite = child;
                sprite.enabled = true;
                sprite.GetComponent<SkeletonAnimation>().enabled = true;
            } else if(child.gameObject.name == "HueSprite" && !costumesManager.GetCostume(playerNum).femaleSkeleton) {
                isVal = false;
                sprite = child;
                sprite.enabled = true;
                sprite.GetComponent<SkeletonAnimation>().enabled = true;
            }
        }

		//the layers the charater recognizes for collision detection
        mask = ~((1 << LayerMask.NameToLayer("Player")) + (1 << LayerMask.NameToLayer("PlatformNoPlayer")));

		myAnimation = sprite.GetComponent<SkeletonAnimation>();
		animController = sprite.GetComponent<Animator>();
		costumesManager.WearCostume(playerNum, myAnimation, -1);
		costumeCode = costumesManager.GetCharacterCode(playerNum);	
		costumeInitialized = true;
		//check the in game cheat console for god mode
		if(GameManager.instance.godCheat && !NetworkManager.instance && GameManager.instance.gameMode == 1) {
			godMode = true;
			bounce = true;
		}
	}

	//the fixed update loop is for input (jump pressing, attack, etc) and any modifications from other characters/objects
	void FixedUpdate() {
		if(!isFrozen) {
			if(NetworkManager.instance == null || photonView.isMine) {
				//sometimes it falls asleep, so wake it up again
				if(myRigidbody.IsSleeping()) {
					myRigidbody.WakeUp();
				}

				CheckGrounded();

				//this is how the character is controlled when in a boost,
				//mostly determined based on whether the player is more horizontal
				//or vertical
				if(isBoosting) {
					boostTime -= Time.deltaTime;
					float boostMod = 1;
					if(boostSmooth != 0) {
						// With boostSmooth above zero, the boost ramps up and down. For example,
						// with boostSmooth 0.25 and a 0.5s boost, speed reaches full at 0.125s and
						// starts falling at 0.375s; the Min of the two SmoothSteps gives the
						// ease-in and the ease-out.
						float timePercentage = (initBoostTime - boostTime)/initBoostTime;
						// The clamp keeps the ease-in and ease-out windows from overlapping past
						// the midpoint of the boost.
						boostSmooth = Mathf.Clamp(boostSmooth, 0, 0.5f);
						boostMod = Mathf.Min(Mathf.SmoothStep(0, 1, timePercentage/boostSmooth), Mathf.SmoothStep(0, 1, (1-timePercentage)/boostSmooth));
					}
					if(Mathf.Abs(boostDir.x) > Mathf.Abs(boostDir.y)) {
						// The check runs along the ground tangent, so boosts follow slopes.
						bool pathClear = CheckWall(Mathf.Sign(movingDir.x)*new Vector3(groundNorm.y, -groundNorm.x, 0), false);
						if(pathClear) {
							//remember that the x and y are relative to the player
							myRigidbody.velocity = RelToWorld(boostDir.x*boostSpeed*boostMod*RelVel(groundNorm.y, -groundNorm.x));
						} else {
							//hit a wall, stop the boost
							isBoosting = false;

							foreach(ParticleSystem particle in gameObject.GetComponentsInChildren<ParticleSystem>()) {
								particle.enableEmission = false;
							}
							// When a boost ends, speed is clamped back into the walk and fall
							// limits so the dash momentum does not carry on.
							myRigidbody.velocity = RelToWorld(Mathf.Clamp(RelVel().x, -maxWalk, maxWalk), Mathf.Clamp(RelVel().y, -maxFall, maxFall));
						}
					} else {
						bool pathClear = CheckWall(RelToWorld(boostDir.normalized*boostSpeed), false);
						if(pathClear) {
							//actually do the boosting
							myRigidbody.velocity = RelToWorld(boostDir.normalized*boostSpeed*boostMod);
						} else if(CheckWall(RelToWorld(transform.up*boostSpeed), false) && boostDir.y > 0) {
							//hit a ceiling, stop the boost
							myRigidbody.velocity = RelToWorld(0, Mathf.Clamp(RelVel().y, -maxFall, maxFall));
							// The boost becomes straight up so that later wall checks and the
							// end-of-boost handling treat it as vertical.
							boostDir = Vector3.up;
							if(currPunch != null) {
								GameObject visual = currPunch.GetComponent<Punch>().GetVisual();
								if(visual != null) {
									// Turns the punch visual to match the new straight-up
									// direction.
									visual.transform.localRotation = Quaternion.LookRotation(Vector3.forward, -Vector3.right);
								}
							}
						} else {
							//hit a wal, stop the boost
							isBoosting = false;
							foreach(ParticleSystem particle in gameObject.GetComponentsInChildren<ParticleSystem>()) {
								particle.enableEmission = false;
							}
							myRigidbody.velocity = RelToWorld(Mathf.Clamp(RelVel().x, -maxWalk, maxWalk), Mathf.Clamp(RelVel().y, -maxFall, maxFall));
						}
					}

					//end boost
					if(boostTime <= 0) {
						// A downward boost ending on its timer also ends the falling attack, so
						// the player is not kept in the fast-fall state.
						if(boostDir.y < 0) {
							waitForGrounded = false;
							if(currPunch != null) {
								Destroy(currPunch);
							}
						}
						isBoosting = false;
						foreach(ParticleSystem particle in gameObject.GetComponentsInChildren<ParticleSystem>()) {
							particle.enableEmission = false;
						}
						myRigidbody.velocity = RelToWorld(Mathf.Clamp(RelVel().x, -maxWalk, maxWalk), Mathf.Clamp(RelVel().y, -maxFall, maxFall));
					}
				}

				if(!isBoosting) {
					//if in a falling attack, stop fast falling when done (prevents the player from dying if the attack timer does out before grounding)
					if(waitForGrounded && currPunch == null) {
						myRigidbody.velocity = RelToWorld(RelVel().x, Mathf.Max(RelVel().y, -maxCooldownFall));
					} else {
						myRigidbody.velocity = RelToWorld(RelVel().x, Mathf.Max(RelVel().y, -maxFall));
					}
				}

				//pevent sliding on a slope when not moving or jumping
				if(isGrounded && isMoving == 0 && !isJumping && !isBounced && !isStunned && !isInStasis && !isBoosting) {
					// Keeps only the part of velocity along upDir, halved, so an idle grounded
					// player does not slide along a slope and vertical motion dies out over a few
					// steps.
					myRigidbody.velocity = Vector3.Project(myRigidbody.velocity, upDir)/2;
				}

				//allows jumping off walls in the air
				if(airFriction && !isGrounded && isMoving == 0 && !isStunned && !isInStasis && !isBounced && !isBoosting && CheckWall(Vector3.right) && CheckWall(-Vector3.right)) {
					myRigidbody.velocity = Vector3.Project(myRigidbody.velocity, tarUpDir);
				}

				//this is for the javelin attack falling off a wall
				if(isBounced) {
					isJumping = false;
					if(RelVel().y <= 0) {
						isBounced = false;
					}
				}

				//stops the jump when jumping into the ground
				if(isJumping) {
					// Ends the jump state once the upward speed falls to 1 or less, or once the
					// ground normal differs from up by more than 5 degrees, so a jump into a slope
					// or the ground stops counting as a jump.
					if(RelVel().y <= 1f || Vector3.Angle(groundNorm, upDir) > 5) {
						isJumping = false;
					}
				}

				//for more lenient wall jumping
				if(jumpBuffer > 0) {
					jumpBuffer -= Time.deltaTime;
				}

				if(slideBuffer > 0) {
					slideBuffer -= Time.deltaTime;
				}

				//DAMPENED JUMPING STUFF
				if(isJumping && !holdJump && !isBounced) {
					if(RelVel().y > 0) {
						myRigidbody.velocity = myRigidbody.velocity - jumpDampen * Time.deltaTime* upDir;
					}
				}
			}
		}

		//this makes it so when going back to the original up direction the player doesn't turn instantly, when switching
		//gravity they turn instantly with this override

		upDirReset -= Time.deltaTime;
		if(forceTime > 0) {
			forceTime -= Time.deltaTime;
			// When a forced push ends while the player is not jumping, double jump and attack are
			// restored.
			if(forceTime <= 0 && !isJumping) {
				ResetJumps(false, false);
			}
		}

		if(upDir != Vector3.up && upDirReset <= 0) {
			SetUp(Vector3.up);
		}
	}

	//control logic, since this loop will run faster than the fixed update timescale of 0.02, it makes inputing easier
	void Update () {
		//custom gravity uses normals so eventually 45 degree angles will be under the terrain, this prevents that
		if(NetworkManager.instance == null || photonView.isMine) {
			if(!isGrounded && !isFrozen && !isBoosting) {
				// A player who is airborne but nearly motionless has probably caught on a slope
				// edge under custom gravity; pushing the player slightly along -upDir frees them.
				if(myRigidbody.velocity.magnitude < 0.01f) {
					transform.position -= upDir*0.05f;
				}
			}
			UpdateState();
			if(isFrozen) {
				if(frozenTimer > 0) {
					frozenTimer -= Time.deltaTime;
				} else if(frozenTimer != -1) {
					Unfreeze();
				}
			} else {
				//for punch cooldown, which was different for landing attacks but then just got combined into every attack
				//so now the name is less accurate than possible
				if(attackTimer > 0 && currPunch == null && !waitForGrounded) {
					attackTimer -= Time.deltaTime;
				}

				if(doubleJumpBuffer > 0) {
					doubleJumpBuffer -= Time.deltaTime;
				}

				animController.SetFloat("attackTimer", attackTimer);
				animController.SetBool("attacking",currPunch != null);

				//end falling attack (note that the fall has to have an attack timer to be put into a wait for grounded)
				if(waitForGrounded && currPunch == null && (RelVel().y <= 1f || Vector3.Angle(groundNorm, upDir) > 5)) {
					// Clears the falling-attack state only once grounded; otherwise it stays on.
					waitForGrounded = isGrounded ? false : true;
				} else if(isBoosting && currPunch == null) { //end boost on hit (these can be done at the same time)
					boostTime = 0;
					waitForGrounded = isGrounded ? false : true;
				}

				//stat for runDist, number of units ran
				if(Vector3.Distance(lastLocation, transform.position) >= 1) {
					if(NetworkManager.playersIControl[playerNum]) {
						StatTracker.ModStat("runDist", Mathf.FloorToInt(Vector3.Distance(lastLocation, transform.position)));
					}
					gameManager.playerStats[playerNum].runDist += Mathf.FloorToInt(Vector3.Distance(lastLocation, transform.position));
					lastLocation = transform.position;
				}

				//flightTime stat, for the flyingTime achievement
				if(!isGrounded) {
					flyingTime += Time.deltaTime;
					if(flyingTime >= 1) {
						if(NetworkManager.playersIControl[playerNum]) {
							StatTracker.ModStat("flyingTime", 1);
						}
						flyingTime = 0;
					}
				}
			}
			//if you're stunned, tick down the stun timer
			if(isStunned) {
				// Stun is held while waiting to land from a falling attack, and only counts down
				// after landing.
				if(!waitForGrounded) {
					stunTimer -= Time.deltaTime;
				}
				if(stunTimer <= 0) {
					isStunned = false;
				}
			}

			//jumpHeight stat, the max jumpHeight for the achievement
			if(isGrounded) {
				if(transform.position.y > lastGroundedPosition.y) {
					if(transform.position.y - lastGroundedPosition.y > maxJumpedHeight) {
						maxJumpedHeight = transform.position.y - lastGroundedPosition.y;
					}
				}
			}

			if(isTaunting) {
				tauntTimer -= Time.deltaTime;
				if(tauntTimer <= 0) {
					isTaunting = false;
				}
			}

			//if the player is going to bounce, tick it down then once it reaches 0 stop the bounce
			if(bounceTimer > 0 && !GameManager.instance.godCheat) {
				bounceTimer -= Time.deltaTime;
				if(bounceTimer <= 0) {
					bounce = false;
				}
			}

			//these must be a timer because audio events are restrained by whether they are after the game launches
			if(stasisTimer > 0) {
				stasisTimer -= Time.deltaTime;
				if(stasisTimer <= 0) {
					isInStasis = false;
				}
			}

			//for invulnerability from getting hit
			if(invulnTimer > 0) {
				invulnTimer -= Time.deltaTime;

				//makes you flash to show you're invulnerable, oscillates between the valid and invalid layers to make it look like you're above and behind platforms
				if(!isStunned && immuneTimer <= 0) {
					// Every 0.02s the sprite is toggled between a z depth of -100 and its normal
					// depth. This makes it flash in front of and behind platforms.
					immuneTimer = 0.02f;
					// The normal depth is -2.75 plus playerNum/100, so each player draws at a
					// slightly different depth.
					float zMod = sprite.transform.localPosition.z > -10 ? -100f : (-2.75f + playerNum/100f);
					foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
						if(child.gameObject.name == "ValSprite" || child.gameObject.name == "HueSprite") {
							child.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, zMod);
						}
					}
				} else if(immuneTimer > 0) {
					immuneTimer -= Time.deltaTime;
				}
				if(invulnTimer <= 0) {
					foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
						if(child.gameObject.name == "ValSprite" || child.gameObject.name == "HueSprite") {
							child.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, -2.75f + playerNum/100f);
						}
					}
					immuneTimer = 0;
				}
			}

			//flip the characters visual model
			if(Time.timeScale > .01f){
				if(lookingRight) {
					sprite.transform.localScale = new Vector3(initScale.x, initScale.y, initScale.z);
				} else {
					sprite.transform.localScale = new Vector3(-initScale.x, initScale.y, initScale.z);
				}
			}
		} else if(NetworkManager.instance != null && !photonView.isMine) {
			UpdateRemote();
		}


		//this is the out of bounds arrow
		var cam = Camera.main;
		if(cam != null) {
			var camTrans = cam.transform;
			if(camTrans != null) {
				// Shows the marker once the player is more than 22.5 units from the camera
				// horizontally, or more than 12.5 below or 12 above it. It is removed only inside
				// a 12-unit band on both vertical sides, which leaves a small hysteresis gap below
				// the camera.
				if(transform.position.x < camTrans.position.x - 22.5f || transform.position.x > camTrans.position.x + 22.5f || transform.position.y < camTrans.position.y - 12.5f || transform.position.y > camTrans.position.y + 12.0f) {
					if(!outOfScreen) {
						outOfScreen = true;
						cursor = (GameObject)Instantiate(outOfScreenCursor, transform.position - new Vector3(0, 0, 6), transform.rotation);
						cursor.GetComponent<LookAtPlayer>().Initialize(gameObject);
						cursor.GetComponent<ColoredObject>().Initialize(gameObject);
						cursor.GetComponent<ColoredObject>().ChangeColor(costumesManager.GetColor(playerNum));
					}
				}
				if(outOfScreen) {
					if(transform.position.x > camTrans.position.x - 22.5f && transform.position.x < camTrans.position.x + 22.5f && transform.position.y > camTrans.position.y - 12.0f && transform.position.y < camTrans.position.y + 12.0f) {
						outOfScreen = false;
						if(cursor != null) {
							Destroy(cursor);
						}
					}
				}
			}
		}
	}

	public bool GetTaunting() {
		return isTaunting;
	}

	public bool getStunned() {
		return isStunned;
	}

	//the moving logic for the player, accelerate horizontally
	public void move(Vector3 moveDir) {
		float xVel = RelVel().x;
		// movingDir runs along the ground tangent, so input follows slopes.
		movingDir = moveDir.x*new Vector3(groundNorm.y, -groundNorm.x, 0);
		// Movement is blocked while gravity is still turning (upDir != tarUpDir).
		if(!isStunned && !isTaunting && !isInStasis && upDir == tarUpDir) {
			// During a falling attack's cooldown the player may still steer, but only up to
			// maxCooldownWalk.
			if(attackTimer <= 0 || (waitForGrounded && currPunch == null)) {
				//flip the characters direction based on up direction
				if(Mathf.Abs(upDir.y) > Mathf.Abs(upDir.x)) {
					if(movingDir.x > 0 && lookingRight == false) {
						lookingRight = true;
					} else if(movingDir.x < 0 && lookingRight == true) {
						lookingRight = false;
					}
					// With rotateInputWithUp on, being upside down flips facing so that it matches
					// the screen.
					if(upDir.y < 0 && rotateInputWithUp) {
						lookingRight = !lookingRight;
					}
				} else {
					if(movingDir.y > 0 && lookingRight == false) {
						lookingRight = true;
					} else if(movingDir.y < 0 && lookingRight == true) {
						lookingRight = false;
					}
					if(upDir.x > 0) {
						lookingRight = !lookingRight;
					}
				}

				if(!rotateInputWithUp) {
					// With rotateInputWithUp off, input is mirrored when upside down (more than 95
					// degrees from up), so left on the stick still means left on the screen.
					movingDir *= QuickAngle(Vector3.up, upDir) > 95 ? -1 : 1;
				}

				if(!isGrounded) {
					movingDir *= airControl;
				}

				//now move
				bool move = CheckWall(movingDir, true);
				if(move) {
					Vector3 xVelocity = RelToWorld(RelVel().x, 0);
					//the x constraints
					if(Mathf.Abs(xVelocity.magnitude) < maxWalk) {
						xVelocity = myRigidbody.velocity;
						xVelocity += movingDir*walkSpeed;
						if(waitForGrounded && currPunch == null) {
							xVelocity = RelToWorld(Mathf.Clamp(RelVel(xVelocity).x, -maxCooldownWalk, maxCooldownWalk), RelVel(xVelocity).y);
						} else {
							xVelocity = RelToWorld(Mathf.Clamp(RelVel(xVelocity).x, -maxWalk, maxWalk)*(isGrounded ? 1 : airSpeedMod), RelVel(xVelocity).y);
						}
						myRigidbody.velocity = xVelocity;
					} else if(Vector3.SqrMagnitude(myRigidbody.velocity) > Vector3.SqrMagnitude(myRigidbody.velocity + movingDir*walkSpeed)) {
						myRigidbody.velocity += movingDir*walkSpeed;
					}

					//dust particles for walking
					Debug.DrawRay(transform.position, movingDir*4, playerColor);
					// Footstep dust appears only when starting from rest or turning around. The
					// Suicide count limits it to fewer than two puffs at a time.
					if(Mathf.Abs(xVel) < 0.05f || QuickAngle(movingDir, myRigidbody.velocity) > 90) {
						if(GetComponentsInChildren<Suicide>().Length < 2 && isGrounded) {

							var particle = (GameObject)Instantiate(runningParticles, transform.position + new Vector3(-0.5f*Mathf.Sign(moveDir.x)*(lookingRight ? 1 : -1), -0.25f, 0), Quaternion.identity);
							particle.transform.parent = transform;
							particle.transform.localRotation = Quaternion.identity;
							particle.transform.localPosition = new Vector3(-0.5f*Mathf.Sign(moveDir.x)*(QuickAngle(Vector3.up, upDir) > 95 ? -1 : 1), -0.25f, 0);
							// The particle is positioned in local space and then unparented, so it
							// stays where it was spawned in the world.
							particle.transform.parent = null;
							particle.transform.localScale = new Vector3(Mathf.Abs(particle.transform.localScale.x)*Mathf.Sign(moveDir.x)*(QuickAngle(Vector3.up, upDir) > 95 ? -1 : 1), Mathf.Abs(particle.transform.localScale.y), Mathf.Abs(particle.transform.localScale.z));

						}
					}
				}
			}
		}
	}

	//check if there's wall, if not then don't let the player jump, simulates a skin for the player
	//with beter sledeyness for falling off of ledges
	private bool CheckWall(Vector3 dir, bool moveCheck = false) {
		Debug.DrawRay(transform.position, dir);
		bool check = true;
		RaycastHit hit = new RaycastHit();
		// The movement check starts slightly below centre, which lets the player slide off ledges
		// instead of snagging on them.
		if(Physics.SphereCast(transform.position + (moveCheck ? -transform.up*0.095f : Vector3.zero), 0.7f, dir, out hit, 0.8f, mask)) {
			if(hit.transform.gameObject.tag != "Player" && hit.transform.gameObject.tag != "Physics") {
				// While boosting, Breakable objects never block, and neither do surfaces the boost
				// hits nearly head-on within 120 degrees when boostDir.y is less than boostDir.x.
				if(!isBoosting || (hit.transform.gameObject.GetComponent<Breakable>() == null && !(boostDir.y < boostDir.x && QuickAngle(RelToWorld(boostDir), Vector3.Scale(hit.normal, (Vector3.up + Vector3.right))) <= 120))) {
					// On the ground, floor-like surfaces within 30 degrees of up are ignored, so
					// walking along a floor never counts as hitting a wall.
					if(isBoosting || !isGrounded || !(QuickAngle(upDir, Vector3.Scale(hit.normal, (Vector3.up + Vector3.right))) <= 30)) {
						if(hit.transform.gameObject.GetComponent<Platform>() != null) {
							check = hit.transform.gameObject.GetComponent<Platform>().GetJumpable(playerNum, hit.collider);
						} else {
							check = false;
						}
						if(!check)
							Debug.DrawRay(hit.point, hit.normal, Color.red, 1);
					}
				}
			}
		}
		return check;

	}

	//public so the other players can be stunned by an attack (basically most attacks in this game will stun if collided with a player's vision)
	public void stun(float stunTime, bool lightning) {
		// Lightning stuns use code -2. A code of -1 keeps the existing stunCode.
		if(lightning) {
			stun(stunTime, -2);
		} else {
			stun(stunTime, -1);
		}
	}

	public void stun(float stunTime, int newCode = -1) {
		if(gameManager == null) {
			gameManager = GameManager.instance;
		}

		// playersIControl marks locally controlled players. Only those update persistent stats;
		// the match stats in gameManager count everyone.
		if(NetworkManager.playersIControl[playerNum]) {
			StatTracker.ModStat("numStunned", 1);
		}
		gameManager.playerStats[playerNum].numStunned += 1;

		if(newCode != -1) {
			stunCode = newCode;
		}

		if(isTaunting) {
			if(NetworkManager.playersIControl[playerNum]) {
				StatTracker.ModStat("numStunnedTaunt", 1);
			}
			gameManager.playerStats[playerNum].numStunnedTaunt += 1;
		}

		// Resets the sprite depth so it does not freeze while invisible during the invulnerability
		// flash.
		foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
			if(child.gameObject.name == "ValSprite" || child.gameObject.name == "HueSprite") {
				child.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, -2.75f + playerNum/100f);
			}
		}

		isStunned = true;
		animController.SetTrigger("stun");
		stunTimer = stunTime;
		// Invulnerability covers the whole stun plus invulnTime.
		invulnTimer = stunTime + invulnTime;
	}

	[RPC]
	public void Punch(int atkNum, bool charging = false) {
		// Remote copies always play the punch. A local punch needs a free state and an expired
		// cooldown; attack 4 needs charging, attack 2 needs to be airborne, and no speed powerup
		// may be active (maxWalk equal to its starting value).
		if(NetworkManager.instance != null && !photonView.isMine || (!isStunned && !isTaunting && attackTimer <= 0 && !(atkNum == 4 && !charging) && !(atkNum == 2 && isGrounded) && maxWalk == startMaxWalk)) {
			if(currPunch != null) {
				Destroy(currPunch);
			}
			currPunch = (GameObject)Instantiate(punchObj, new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);
			if(atkNum == 3) {
				isGrounded = false;
			}

			gameManager.playerStats[playerNum].numPunch += 1;
			Punch currPunchScript = currPunch.GetComponent<Punch>();
			currPunchScript.transform.parent = transform;
			currPunchScript.transform.localRotation = Quaternion.identity;
			currPunchScript.setColor(playerNum);

			// A ground attack used in the air turns into the air attack (1).
			if(!isGrounded && atkNum == 0) {
				atkNum = 1;
			}

			animController.SetTrigger("attack");
			animController.SetInteger("atkNum", atkNum);
			currPunchScript.atkNum = atkNum;

			if(NetworkManager.instance != null && photonView.isMine) {
				// Sends the final atkNum to the others, so they play the same attack.
				photonView.RPC("Punch", PhotonTargets.Others, atkNum, false);
			}
		}  else if(atkNum == 4 && !isStunned && !isTaunting && maxWalk == startMaxWalk) {
			attackTimer = 0;
			Destroy(currPunch);
			Punch(4, true);
		}
	}

	[RPC]
	public bool Hit(float stunTime, Vector2 forceDir, int newCode, bool waitGround = false, bool remote = false) {
		// Invulnerability is bypassed when CheckStunCode accepts the new attack code.
		if(!IsInvuln() || CheckStunCode(newCode)) {

			if(isBoosting) {
				isBoosting = false;

				foreach(ParticleSystem particle in gameObject.GetComponentsInChildren<ParticleSystem>()) {
					particle.enableEmission = false;
				}
			}
			waitForGrounded = false;

			if(forceDir != Vector2.zero) {
				// frozenVel also stores the knockback, so a hit-freeze that follows resumes with
				// this velocity.
				frozenVel = RelToWorld(forceDir);
				myRigidbody.velocity = frozenVel;
			}
			if(currPunch != null)
				Destroy(currPunch);

			stunCode = newCode;
			stun(stunTime);

			InputParser.Rumble(GetComponent<PlayerInput>().GetLocalNum(), 2);

			// No hit voice plays for attack codes where code % 6 == 5.
			if(newCode >= 0 && (newCode % 6) != 5) {
				SoundManager.PlayVoice("Hit", isVal, playerNum, 3, costumeCode);
			}
			isTaunting = false;
			if(tauntSound != null) {
				tauntSound.Stop();
			}
			if(health > 0) {
				health--;
				if(health == 0) {
					// A health of -1 means unlimited; only a positive health counts down to a
					// kill.
					Kill(transform.position);
				}
			}
			// Remote copies receive the hit with remote set, so they do not send it on again. Only
			// they spawn the hit particle.
			if(NetworkManager.instance != null && !remote) {
				photonView.RPC("Hit", PhotonTargets.Others, stunTime, forceDir, newCode, waitGround, true);
			} else if(NetworkManager.instance != null) {
				Instantiate(punchObj.GetComponent<Punch>().particle, transform.position - Vector3.forward*5.5f + Vector3.right*Random.Range(-0.5f, 0.5f) + Vector3.up*Random.Range(-0.5f, 0.5f), Quaternion.identity);
			}
			return true;
		}
		return false;
	}

	public void jump(bool startJump) {
		if(startJump) {
			if(!isStunned && !isInStasis && !isTaunting && upDir == tarUpDir && attackTimer <= 0) {
				isBounced = false;
				// jumpBuffer allows a ground jump for jumpForgive seconds after leaving the
				// ground.
				if(isGrounded || jumpBuffer > 0) {


					animController.SetTrigger("jump");
					if(NetworkManager.playersIControl[playerNum]) {
						StatTracker.ModStat("numJump", 1);
					}
					gameManager.playerStats[playerNum].numJump += 1;
					if(isGrounded) {
						lastGroundedPosition = transform.position;
					}
					isGrounded = false;

					if(NetworkManager.playersIControl[playerNum]) {
						// Records the height of the previous jump before resetting it.
						StatTracker.ModStat("jumpDist", Mathf.FloorToInt(maxJumpedHeight));
					}
					maxJumpedHeight = 0;

					myRigidbody.velocity = RelToWorld(RelVel().x, jumpStrength);
					isJumping = true;
					holdJump = true;
					// Blocks the double jump for 0.02s, so one press cannot use both jumps.
					doubleJumpBuffer = 0.02f;

					SoundManager.PlayVoice("Jump", isVal, playerNum, 3, costumeCode);

					// Applies airSpeedMod to the world x speed only.
					myRigidbody.velocity = Vector3.Scale(myRigidbody.velocity, new Vector3(airSpeedMod, 1, 1));

					if(currPunch != null)
						Destroy(currPunch);
				} else if(jumpRemaining && doubleJumpBuffer <= 0) {

					animController.SetTrigger("doubleJump");

					jumpRemaining = false;
					myRigidbody.velocity = RelToWorld(RelVel().x, jumpStrength*doubleJumpMod);
					isJumping = true;
					holdJump = true;

					SoundManager.PlayVoice("DoubleJump", isVal, playerNum, 3, costumeCode);

					if(currPunch != null)
						Destroy(currPunch);

				}
			}
		} else {
			//cancel jump
			holdJump = false;
		}
	}

	//this was good for power ups, and used the spark glove
	public void ForceBoost(Vector2 newBoostDir, float newBoostTime) {
		if(preBoost != null) {
			Destroy(preBoost);
		}
		// The x of the boost direction is mirrored to match facing. The vector's magnitude becomes
		// boostSpeed, so a direction of (12,0) dashes at 12.
		boostDir = new Vector3(newBoostDir.x*(lookingRight ? 1 : -1), newBoostDir.y, 0).normalized;
		boostTime = newBoostTime;
		initBoostTime = boostTime;
		boostSpeed = newBoostDir.magnitude;
		isBoosting = true;
		if(Mathf.Abs(newBoostDir.y) < 0.1f) {
			var run = (GameObject)Instantiate(runningParticles, transform.position + new Vector3((lookingRight ? 1 : -1) * -1.5f, 1.2f, 0), Quaternion.identity);
			run.transform.parent = transform;
			run.transform.localRotation = Quaternion.identity;
			run.transform.localPosition = new Vector3(-1.5f*(lookingRight ? 1 : -1), 0.75f, 0);
			run.transform.parent = null;
			run.transform.localScale = Vector3.Scale(run.transform.localScale, new Vector3((lookingRight ? 1 : -1) * 4, 4, 4));
		}

		// Only the first ParticleSystem found is removed before the new trail is added.
		ParticleSystem oldParticles = gameObject.GetComponentInChildren<ParticleSystem>();
		if(oldParticles != null) {
			Destroy(oldParticles.gameObject);
		}
		var particle = (GameObject)Instantiate(boostParticles, transform.position - Vector3.forward*4.9f + upDir*0.4f, Quaternion.identity);
		particle.transform.parent = transform;
		particle.transform.localRotation = Quaternion.LookRotation(new Vector3(boostDir.x, boostDir.y, 0)*-1, Vector3.forward);
		currBoost = particle;

		particle.transform.GetChild(0).GetComponent<ParticleSystem>().startColor = playerColor;
	}

	public void boost(Vector3 newBoostDir) {
		// hasBoost is cleared here.
		if(!isStunned && !isInStasis && !isTaunting && hasBoost && attackTimer <= 0) {
			if(preBoost != null) {
				Destroy(preBoost);
			}

			boostDir = newBoostDir;
			isBoosting = true;
			if(Mathf.Abs(boostDir.x) > Mathf.Abs(boostDir.y)) {
				animController.SetBool("boosting", true);
			} else {
				animController.SetTrigger("doubleJump");
			}
			hasBoost = false;

			PowerupsController powerups = GameObject.Find("_LevelManager").GetComponent<PowerupsController>();
			GameObject boostObj = gameManager.gameObject.GetComponent<CostumesManager>().GetMyTrail(playerNum);
			GameObject particle = (GameObject)Instantiate(boostObj, transform.position + new Vector3(powerups.runningHorizontalOffset, powerups.runningVerticalOffset, 0), Quaternion.identity);
			particle.transform.parent = transform;
			particle.GetComponent<ParticleDeath>().Initialize(boostTime, true);
		}
	}

	public bool IsLookingRight() {
		return lookingRight;
	}

	public int GetLookingRight() {
		return lookingRight ? 1 : -1;
	}

	public void SetLookingRight(bool newLook) {
		// Only remote copies accept facing from outside; local facing comes from input.
		if(NetworkManager.instance != null && !photonView.isMine) {
			lookingRight = newLook;
		}
	}

	public bool IsInvuln() {
		return invulnTimer > 0;
	}

	[RPC]
	public void Taunt(int tauntNum = 0, bool isRemote = false) {
		if(isGrounded && !isBoosting && !isStunned && !isTaunting && attackTimer <= 0 && !isRemote) {
			tauntSound = SoundManager.PlayTaunt(isVal, playerNum, costumeCode);
			isTaunting = true;
			// Both taunt numbers last 1.6s.
			if(tauntNum == 0) {
				tauntTimer = 1.6f;
			} else {
				tauntTimer = 1.6f;
			}
			animController.SetTrigger("taunt");
			animController.SetInteger("tauntNum", tauntNum);
			if(NetworkManager.playersIControl[playerNum]) {
				StatTracker.ModStat("numTaunt", 1);
			}
			gameManager.playerStats[playerNum].numTaunt += 1;
			if(NetworkManager.instance != null) {
				// Sends taunt 0 marked as remote; on remote copies that only plays the taunt
				// sound.
				photonView.RPC("Taunt", PhotonTargets.Others, 0, true);
			}
		} else if(isRemote) {
			tauntSound = SoundManager.PlayTaunt(isVal, playerNum, costumeCode);			
		}
	}

	public void Freeze() {
		Freeze(-1);
	}
	public void Freeze(float newTime, bool fromHit = false) {
		if(!isFrozen) {
			// A freeze during a gravity turn snaps back to the last fully reached up direction.
			if(upDir != tarUpDir) {
				upDir = lastUpDir;
			}
			// A time of -1 freezes until Unfreeze is called; the countdown never ends it.
			frozenTimer = newTime;
			isFrozen = true;
			// A knockback stored by Hit takes priority over the current velocity.
			if(frozenVel == Vector2.zero) {
				frozenVel = new Vector2(myRigidbody.velocity.x, myRigidbody.velocity.y);
			}
			myRigidbody.constraints = RigidbodyConstraints.FreezeAll;

			if(fromHit) {
				if(currPunch != null) {
					currPunch.GetComponent<Punch>().Freeze();
				}
				gameObject.GetComponent<PlayerInput>().disableControl = true;
				animController.speed = 0;
				myAnimation.timeScale = 0;
			}
		}
	}

	public void Unfreeze() {
		if(currPunch != null && currPunch.GetComponent<Punch>() != null) {
			currPunch.GetComponent<Punch>().Unfreeze();
		}
		frozenTimer = -1;
		isFrozen = false;
		myRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
		// Does not restore velocity during a boost, since the boost sets velocity itself.
		if(!isBoosting) {
			myRigidbody.velocity = frozenVel;
		}
		gameObject.GetComponent<PlayerInput>().disableControl = false;
		animController.speed = 1;
		myAnimation.timeScale = 1;
		frozenVel = Vector2.zero;
	}

	//this function doesn't actually find the parent, because the parent had to be moving already for it to work
	//so what it finds is the object holding the object holding the player in a 2d raycast hit from above and below
	//then MovementController can adopt that as it's parent, this is when a player finishes a punch on top of a moving platform
	public Transform FindParent(Vector2 remoteOrigin) {
		RaycastHit hit = new RaycastHit();
		// Searches for a makeChild TimeMove parent first above and then below the player, within
		// 10 units of remoteOrigin.
		if(Physics.SphereCast(transform.position + upDir*3, 0.6f, -upDir, out hit, 6f, mask) && hit.collider.transform.parent != null && hit.collider.transform.parent.GetComponent<TimeMove>() && (hit.collider.transform.parent.gameObject.GetComponent("TimeMove") as TimeMove).makeChild && Vector3.Distance(hit.collider.transform.position, new Vector3(remoteOrigin.x, remoteOrigin.y)) < 10) {
			transform.parent = hit.collider.transform.parent.transform;
			if(gameObject.GetComponent<TimeMoveHelper>() == null) {
				gameObject.AddComponent<TimeMoveHelper>();
			}
            GetComponent<TimeMoveHelper>().playerLookAt = hit.collider.gameObject.GetComponent<TimeMoveHelper>();
			return transform.parent;
		} else if(Physics.SphereCast(transform.position - upDir*3, 0.6f, upDir, out hit, 6f, mask) && hit.collider.transform.parent != null && hit.collider.transform.parent.GetComponent<TimeMove>() && (hit.collider.transform.parent.gameObject.GetComponent("TimeMove") as TimeMove).makeChild && Vector3.Distance(hit.collider.transform.position, new Vector3(remoteOrigin.x, remoteOrigin.y)) < 10) {
			transform.parent = hit.collider.transform.parent.transform;
			if(gameObject.GetComponent<TimeMoveHelper>() == null) {
				gameObject.AddComponent<TimeMoveHelper>();
			}
            GetComponent<TimeMoveHelper>().playerLookAt = hit.collider.gameObject.GetComponent<TimeMoveHelper>();
			return transform.parent;
		}
		return null;
	}

	public void SetUp(Vector3 dir, float lerpS = 30) {
		if(dir != Vector3.zero && !isFrozen) {
			tarUpDir = dir.normalized;
			// A change of gravity holds for 0.1s unless it is renewed; FixedUpdate then resets it
			// to up.
			if(dir != Vector3.up) {
				upDirReset = 0.1f;
			}
			if(upDir != dir.normalized && !isBoosting) {
				if(currPunch != null) {
					Destroy(currPunch);
					ResetJumps();
				}
				// With no wall on the new down side, gravity snaps at once; otherwise it rotates
				// at lerpS radians per second.
				if(!CheckWall(-dir)) {
					upDir = dir.normalized;
				} else {
					// Turns of more than 120 degrees go through a perpendicular direction, because
					// RotateTowards has no defined path when the two vectors are opposite.
					if(QuickAngle(upDir, dir) > 120) {
						dir = new Vector3(dir.y, -dir.x, 0);
					}
					upDir = Vector3.RotateTowards(upDir, dir.normalized, lerpS*Time.fixedDeltaTime, 0);
					if(QuickAngle(upDir, dir) < 5) {
						upDir = dir.normalized;
					}
				}
				if(upDir == dir.normalized) {
					lastUpDir = dir.normalized;
				}
			}
		}
	}


	//this forces the player forward in the air, used for the spark glove
	public void SetForce(float newForceTime = 0.04f) {
		forceTime = newForceTime;
	}

	//check whether the player is grounded or close to grounded
	//also if they're falling and just hit the ground, make sure they don't
	//slide down slopes after hitting and fully set their jumps back to default
	private void CheckGrounded() {
		RaycastHit hit = new RaycastHit();
		// Landing counts only on slopes of at most 30 degrees, while not jumping and not frozen.
		if(Physics.SphereCast(transform.position + upDir*0.5f, 0.6f, -upDir, out hit, 1.3f, mask) && !isJumping && !isFrozen && CheckSlope() <= 30) {
			// Breakable objects and boosts within 45 degrees of up do not cause a landing.
			if(!isBoosting || (hit.transform.gameObject.GetComponent<Breakable>() == null && !(QuickAngle(upDir, boostDir) < 45))) {
				if(QuickAngle(upDir, hit.normal) < 30) {
					if(!isGrounded) {
						if(NetworkManager.instance == null || photonView.isMine) {
							if(RelVel().y < 0) {
								RaycastHit extra = new RaycastHit();
								if(Physics.Raycast(transform.position, -upDir, out extra, 2, mask)) {
									Instantiate(landingParticles, extra.point - Vector3.forward*5.6f, Quaternion.LookRotation(Vector3.forward, extra.normal));
								}
								// On near-flat landings the vertical speed is zeroed and the
								// player is placed on the hit point. This uses world axes.
								if(QuickAngle(hit.normal, upDir) < 10) {
									myRigidbody.velocity = Vector3.Scale(myRigidbody.velocity, Vector3.right);
									transform.position = (Vector3.right*transform.position.x + Vector3.up*(hit.point.y + (collider.bounds.extents.y * Mathf.Sign(upDir.y))));
								}
							}
						}
					}
					isGrounded = true;
					Debug.DrawRay(hit.point, hit.normal, UnityEngine.Color.blue, 0.5f);

					if(NetworkManager.instance == null || photonView.isMine) {
						if(hit.collider.transform.parent != null) {
							var other = hit.collider.transform.parent.GetComponent<TimeMove>();
							// Attaches to moving platforms that have makeChild set, so the player
							// rides them.
							if(other != null && other.makeChild && transform.parent != hit.collider.transform.parent) {
								transform.parent = hit.collider.transform.parent;
								if(gameObject.GetComponent<TimeMoveHelper>() == null) {
									TimeMoveHelper addition = gameObject.AddComponent<TimeMoveHelper>();
									addition.playerLookAt = hit.collider.gameObject.GetComponent<TimeMoveHelper>();
								}
							}
						} else if(transform.parent) {
							transform.parent = null;
						}
					}
					if(doubleJump)
						jumpRemaining = true;
				} else {
					// The three non-ground branches below do the same thing: they leave the
					// ground, reset rotation, give coyote time and record the jump stat.
					isCloseToGrounded = hit.distance != 0 && !isJumping && hit.transform.gameObject.tag != "Breakable" ? true : false;
					if(upDir == Vector3.up) {
						if(transform.rotation != Quaternion.identity) {
							transform.rotation = Quaternion.identity;
						}
					} else {
						if(transform.rotation != Quaternion.LookRotation(Vector3.forward, upDir)) {
							transform.rotation = Quaternion.LookRotation(Vector3.forward, upDir);
						}
					}
					if(groundNorm != upDir) {
						groundNorm = upDir;
					}
					// Coming off the ground starts the jumpForgive window, unless the player left
					// by jumping.
					if(isGrounded) {
						lastGroundedPosition = transform.position;
						if(!isJumping) {
							jumpBuffer = jumpForgive;
							slideBuffer = jumpForgive;
						}
					}
					if(transform.parent) {
						if(NetworkManager.instance == null || photonView.isMine) {
							transform.parent = null;
						}
					}
					isGrounded = false;

					if(NetworkManager.playersIControl[playerNum]) {
						StatTracker.ModStat("jumpDist", Mathf.FloorToInt(maxJumpedHeight));
					}
					maxJumpedHeight = 0;

				}
			} else {
				isCloseToGrounded = hit.distance != 0 && !isJumping && hit.transform.gameObject.tag != "Breakable" ? true : false;
				if(upDir == Vector3.up) {
					if(transform.rotation != Quaternion.identity) {
						transform.rotation = Quaternion.identity;
					}
				} else {
					if(transform.rotation != Quaternion.LookRotation(Vector3.forward, upDir)) {
						transform.rotation = Quaternion.LookRotation(Vector3.forward, upDir);
					}
				}
				if(groundNorm != upDir) {
					groundNorm = upDir;
				}
				if(isGrounded) {
					lastGroundedPosition = transform.position;
					if(!isJumping) {
						jumpBuffer = jumpForgive;
						slideBuffer = jumpForgive;
					}
				}
				if(transform.parent) {
					if(NetworkManager.instance == null || photonView.isMine) {
						transform.parent = null;
					}
				}
				isGrounded = false;

				if(NetworkManager.playersIControl[playerNum]) {
					StatTracker.ModStat("jumpDist", Mathf.FloorToInt(maxJumpedHeight));
				}
				maxJumpedHeight = 0;
			}
		} else {
			isCloseToGrounded = hit.distance != 0 && !isJumping && hit.transform.gameObject.tag != "Breakable" ? true : false;
			if(upDir == Vector3.up) {
				if(transform.rotation != Quaternion.identity) {
					transform.rotation = Quaternion.identity;
				}
			} else {
				if(transform.rotation != Quaternion.LookRotation(Vector3.forward, upDir)) {
					transform.rotation = Quaternion.LookRotation(Vector3.forward, upDir);
				}
			}
			if(groundNorm != upDir) {
				groundNorm = upDir;
			}
			if(isGrounded) {
				lastGroundedPosition = transform.position;
				if(!isJumping) {
					jumpBuffer = jumpForgive;
					slideBuffer = jumpForgive;
				}
			}
			if(transform.parent) {
				if(NetworkManager.instance == null || photonView.isMine) {
					transform.parent = null;
				}
			}
			isGrounded = false;

			if(NetworkManager.playersIControl[playerNum]) {
				StatTracker.ModStat("jumpDist", Mathf.FloorToInt(maxJumpedHeight));
			}
			maxJumpedHeight = 0;
		}
	}

	//get the slope of the ground the player is on from the up direction, honestly good for reference for where the player is falling and how it moves that way
	private float CheckSlope() {
		RaycastHit hit = new RaycastHit();
		if(Physics.Raycast(transform.position, -upDir, out hit, 1.5f, mask)) {
			if(hit.rigidbody == null || hit.rigidbody.gameObject.tag == "Platform" || hit.rigidbody.gameObject.tag == "Color Platform") {
				// The z part of the normal is dropped. Normals facing away from upDir are flipped,
				// so the angle stays between 0 and 90.
				groundNorm = Vector3.Scale(hit.normal, Vector3.up + Vector3.right);
				float angle = QuickAngle(upDir, groundNorm);
				if(angle > 90) { //90 degrees is the flat normal, for the angle of the normal relative to the up direction (how the player perceives the terrain)
					groundNorm *= -1;
					angle = 180-angle;
				}
				Debug.DrawLine(transform.position, hit.point);
				Debug.DrawRay(hit.point, groundNorm*4, playerColor);
				// On slopes steeper than 30 degrees, the ground one unit behind the player is
				// tried first and then the ground one unit ahead, looking for a gentler surface.
				if(angle > 30) { //30 == steepest normal before ordinary downward motion is boosted
					bool sideFound = false;
					if(Physics.Raycast(transform.position - transform.right*(lookingRight ? 1 : -1), -upDir, out hit, 1.5f, mask)) {
						if(hit.rigidbody == null || hit.rigidbody.gameObject.tag == "Platform" || hit.rigidbody.gameObject.tag == "Color Platform") {
							if(Vector3.Angle(Vector3.up, hit.normal) <= 30) {
								Debug.DrawLine(transform.position - transform.right*(lookingRight ? 1 : -1), hit.point, Color.red);
								groundNorm = Vector3.Scale(hit.normal, Vector3.up + Vector3.right);
								angle = QuickAngle(upDir, groundNorm);
								sideFound = true;
							}
						}
					}
					if(!sideFound && Physics.Raycast(transform.position + transform.right*(lookingRight ? 1 : -1), -upDir, out hit, 1.5f, mask)) {
						if(hit.rigidbody == null || hit.rigidbody.gameObject.tag == "Platform" || hit.rigidbody.gameObject.tag == "Color Platform") {
							if(Vector3.Angle(Vector3.up, hit.normal) <= 30) {
								Debug.DrawLine(transform.position + transform.right*(lookingRight ? 1 : -1), hit.point, Color.green);
								groundNorm = Vector3.Scale(hit.normal, Vector3.up + Vector3.right);
								angle = QuickAngle(upDir, groundNorm);
							}
						}
					}
				}
				if(NetworkManager.instance == null || photonView.isMine) {
					// Only the local player tilts to match the slope.
					transform.rotation = Quaternion.Euler(0, 0, QuickAngle(Vector3.up, groundNorm)*-1*Mathf.Sign(groundNorm.x));
				}
				return angle;
			}
		}

		// With no ground below, the player is aligned to upDir and 0 is returned.
		groundNorm = upDir;
		if(upDir == Vector3.up) {
			transform.rotation = Quaternion.identity;
		} else {
			transform.rotation = Quaternion.LookRotation(Vector3.forward, upDir);
		}


		return 0;
	}

	//checks if the last attack code was different, so if the player gets hit by the same character in a row they will
	//still be invulnerable (to stop overstunning), but if they get hit by a different character they will stun anyway - same with the jav
	private bool CheckStunCode(int newCode) {
		// A repeat of the same code never gets past invulnerability. Attack codes of 0 or more
		// pass only in these cases: code%6==5 that is 3 above the current code, code%6==4 that is
		// 4 above, or when the current stun is lightning.
		if(newCode != stunCode) {
			if(newCode >= 0) {
				if((newCode % 6) == 5 && newCode - stunCode == 3) {
					return true;
				} else if((newCode % 6) == 4 && newCode - stunCode == 4) { //punch code = karateman number 1, 7
					return true;
				} else if(stunCode == -2) { //lightning code, it's weird bc punch codes are 0-5
					TextureFastSwitch holo = GetComponentInChildren<TextureFastSwitch>();
					if(holo != null) {
						Destroy(holo.gameObject);
					}
					return true;
				}
			} else {
				// Javelin (-3), freeze (-4) and lightning (-2) always get past invulnerability,
				// unless the same code is already active.
				if(newCode == -3) { //for javelin code, it's weird bc attacks are numbered 0 - 5
					return true;
				} else if(newCode == -4) { //freeze code, for breakables
					return true;
				} else if(newCode == -2) {
					return true;
				}
			}
		}
		return false;
	}

	//add a collider to the list of ignored colliders which prevents the player from colliding with their own platforms
	private void AddIgnoredCollider(Collider other) {
		Physics.IgnoreCollision(collider, other, true);
		bool stored = false;
		// Fills the first empty slot, or stops at the first matching entry.
		for(int i = 0; i < ignoredColliders.Length; i++) {
			if(ignoredColliders[i] == null) {
				ignoredColliders[i] = other;
				stored = true;
				i = ignoredColliders.Length;
			} else if(ignoredColliders[i] == other) {
				stored = true;
				i = ignoredColliders.Length;
			}
		}
		// When the array is full it grows by one, but the new collider is not stored.
		if(!stored) {
			Collider[] newArray = new Collider[ignoredColliders.Length + 1];
			for(int i = 0; i < ignoredColliders.Length; i++) {
				newArray[i] = ignoredColliders[i];
			}
			ignoredColliders = newArray;
		}
	}

	//change the color of the characters sprite for mimicry, and the backplane/trick jump sprite
	public void setColor(Color newColor) {
		myAnimation = sprite.GetComponent<SkeletonAnimation>();
		playerColor = newColor;
		// For the CLON costume the tint stays white.
		if(costumeCode != "CLON") {
			myAnimation.skeleton.R = playerColor.r;
			myAnimation.skeleton.G = playerColor.g;
			myAnimation.skeleton.B = playerColor.b;
			myAnimation.skeleton.A = playerColor.a;
		} else {
			myAnimation.skeleton.R = 1;
			myAnimation.skeleton.G = 1;
			myAnimation.skeleton.B = 1;
			myAnimation.skeleton.A = 1;
		}
	}

	private void UpdateState() {
		if(isStunned) {
			animController.SetFloat("stunDir", myRigidbody.velocity.x*GetLookingRight());
		}
		animController.SetBool("stunned", isStunned);
		animController.SetFloat("moving", attackTimer > 0 ? 0 : isMoving);
		if(maxWalk != startMaxWalk) {
			animController.SetBool("superSpeed", true);
		} else {
			animController.SetBool("superSpeed", false);
		}
		if(RelVel().y < -1 && !isGrounded || isBounced) {
			animController.SetBool("falling", true);
		} else {
			animController.SetBool("falling", false);
		}
		if(!isTaunting && animController.GetInteger("tauntNum") != -1) {
			animController.SetInteger("tauntNum", -1);
		}
		animController.SetBool("grounded", isGrounded);
	}

	private void CheckDead() {
		if(!Application.loadedLevelName.Contains("Menu")) {
			var camTrans = Camera.main.transform;
			if(camTrans != null) {
				// The player is killed once more than 25 units to either side of the camera or 20
				// units above or below it. The angle sets the direction of the death effect.
				if(camTrans.position.x - transform.position.x >= 25) {
					gameManager.checkRemainingPlayers();
					Kill(transform.position, 90);
				}
				// The horizontal checks are not chained, so a player far to the left can also be
				// checked against the vertical limits.
				if(camTrans.position.x - transform.position.x <= -25) {
					gameManager.checkRemainingPlayers();
					Kill(transform.position, 270);
				} else if(camTrans.position.y - transform.position.y >= 20) {
					gameManager.checkRemainingPlayers();
					Kill(transform.position, 0);
				} else if(camTrans.position.y - transform.position.y <= -20) {
					gameManager.checkRemainingPlayers();
					Kill(transform.position, 180);
				}
			}
		}
	}

	[RPC]
	public void SuperPunch(Vector3 otherPos, bool isRemote = false) {
		// dying makes sure the super-punch death runs only once.
		if(!dying) {
			dying = true;
			
			GameObject part = (GameObject)Instantiate(ghost, transform.position, transform.rotation);
			GameObject sprite = null;
			CostumesManager costMan = GameObject.Find("_GameManager").GetComponent<CostumesManager>();
			foreach(MeshRenderer child in part.GetComponentsInChildren<MeshRenderer>()) {
				if(child.gameObject.name == "GhostVal" && costMan.GetCostume(playerNum).femaleSkeleton) {
					sprite = child.gameObject;
				}
				else if (child.gameObject.name == "GhostHue" && !costMan.GetCostume(playerNum).femaleSkeleton) {
					sprite = child.gameObject;
				}
				child.enabled = false;
				if(child.GetComponent<SkeletonAnimation>()) {
                	child.GetComponent<SkeletonAnimation>().enabled = false;
            	}
			}
			SkeletonAnimation skel = sprite.GetComponent<SkeletonAnimation>();
			AnimationSetter setter = sprite.GetComponent<AnimationSetter>();
			TimeMove move = part.GetComponent<TimeMove>();

			sprite.GetComponent<MeshRenderer>().enabled = false;
			skel.enabled = true;
			// Picks animation 17 or 18 depending on whether the player faces the attacker.
			setter.ChangeCurrentAnimation(transform.position.x > otherPos.x && (IsLookingRight()) || transform.position.x < otherPos.x && !IsLookingRight() ? (int)PlayerAnimations.DeathBack : (int)PlayerAnimations.DeathFront);
            if(transform.position.x < otherPos.x) {
                move.movements[0].linearMovement.direction = new Vector3(-move.movements[0].linearMovement.direction.x, move.movements[0].linearMovement.direction.y, 0);
            }
            if(!IsLookingRight()) {
                part.transform.localScale = new Vector3(-part.transform.localScale.x, part.transform.localScale.y, part.transform.localScale.z);
            }
            move.enabled = true;

            setter.InitializeFromOutside(playerNum, skel);
			// The effect angle points away from the attacker and is mirrored when the attacker is
			// on the right.
			float rot = Vector3.Angle(Vector3.up, transform.position - otherPos);
			if(transform.position.x < otherPos.x) {
            	rot = -rot;
            }
			if(NetworkManager.instance != null && !isRemote) {
				photonView.RPC("SuperPunch", PhotonTargets.Others, otherPos, true);
			}
			Kill(transform.position, rot, false, false, true, true);
		}
	}

	[RPC]
	public void Kill(Vector3 deathPos, float angleOfEffect = 0, bool fell = false, bool caught = false, bool noParticles = false, bool waitForIt = false, bool isRemote = false) {
		// Only the owner or a relayed RPC applies a death, so it is never handled twice.
		if(NetworkManager.instance == null || photonView.isMine || isRemote) {
			Transform cameraTrans = null;
			if(NetworkManager.instance != null && photonView.isMine) {
				photonView.RPC("Kill", PhotonTargets.Others, deathPos, angleOfEffect, fell, caught, noParticles, waitForIt, true);
			}
			if(BowhemothManager.bowhemothManager != null) {
				BowhemothManager.deaths++;
			}
			if(!bounce && !godMode) {
				if(GameObject.Find("_LevelManager").GetComponent<PowerupsController>().IsSwitching(playerNum)) {
					Time.timeScale = 1;
				}
				cameraTrans = Camera.main.transform;
				if(!noParticles && cameraTrans != null) {
					Vector3 camRest = deathPos;
                	// Death particles are kept within 23 by 13 units of the camera, so deaths off
                	// screen are still visible at the edge.
                	camRest.x = Mathf.Max(camRest.x, cameraTrans.position.x - 23);
                	camRest.x = Mathf.Min(camRest.x, cameraTrans.position.x + 23);
                	camRest.y = Mathf.Max(camRest.y, cameraTrans.position.y - 13);
                	camRest.y = Mathf.Min(camRest.y, cameraTrans.position.y + 13);
                	camRest.z -= 6;
					GameObject[] allEffects = {(GameObject)Instantiate(deathParticles1, camRest, Quaternion.identity), (GameObject)Instantiate(deathParticles2, camRest, Quaternion.identity)};
					var gm = gameManager.gameObject;
					foreach(GameObject obj in allEffects) {
						obj.transform.Rotate(Vector3.right, 270);
						obj.transform.Rotate(Vector3.up, angleOfEffect);
						obj.transform.parent = cameraTrans;
						obj.GetComponent<ParticleSystem>().Stop();
						obj.GetComponent<ParticleSystem>().startColor = gm.GetComponent<CostumesManager>().GetColor(playerNum);
					}
					// This changes the prefab, not the spawned copy, so it affects every later
					// death.
					deathParticles1.GetComponent<ParticleSystem>().startSize = 3;
					foreach(GameObject obj in allEffects) {
						obj.GetComponent<ParticleSystem>().Play();
					}
				}

				GameObject koth = GameObject.Find("Hill");
				if(koth) {
					int localPlayer = GetComponent<PlayerInput>().GetLocalNum();
					koth.GetComponent<KingOfTheHill>().PlayerDies(playerNum, localPlayer);
				}
			}
			if(tauntSound != null) {
				tauntSound.Stop();
			}

			if(bounce && fell) {
				float lookDir = lookingRight ? 1 : -1;
				myRigidbody.velocity = new Vector3(bounceForce.x*lookDir, bounceForce.y, 0);
				bounceTimer = 1;
			} else if(godMode) {
				//this is for godmode, mostly for level building
				if(caught && Camera.main != null) {
					cameraTrans = Camera.main.transform;
					Vector3 pos = cameraTrans.position + new Vector3(-11, 8, 10);
					bool found = false;

					// Steps right in 0.5 steps across the view looking for a Backplane; a cast
					// that hits nothing steps on too.
					while(!found && pos.x < cameraTrans.position.x + 10) {
						RaycastHit test = new RaycastHit();
						if(Physics.Raycast(pos + new Vector3(0, 0, -10), Vector3.forward, out test) && test.collider.gameObject.tag == "Backplane") {
							found = true;
						} else {
							pos += new Vector3(0.5f, 0, 0);
						}
					}

					transform.position = pos;
				}
				if(fell) {
					transform.position = lastGroundedPosition;
					myRigidbody.velocity = Vector3.zero;
				}
			} else {
				GameObject.Find("_LevelManager").GetComponent<PowerupsController>().extraPunch[playerNum] = false;
				Platform.ClearPlayerData(playerNum);
				if(waitForIt) {
					// Deaths that wait hide the player and count the death after 0.2s.
					StartCoroutine(WaitToKill(fell));
					return;
				}

				if(NetworkManager.playersIControl[playerNum]) {
					StatTracker.ModStat("numDeath", 1);
					if(fell) {
						StatTracker.ModStat("numDeathFall", 1);
					}
					if(gameManager.gameMode == 5) {
						StatTracker.ModStat("numDeathBowhemoth", 1);
					}
				}

				gameManager.playersAlive[playerNum] = false;
				
				gameManager.playerStats[playerNum].numDeath += 1;
				// timeAlive adds the whole number of seconds since the level loaded.
				gameManager.playerStats[playerNum].timeAlive += Mathf.FloorToInt(Time.timeSinceLevelLoad);
				Destroy(gameObject);
			}
		}
	}

	IEnumerator WaitToKill(bool fell) {
		foreach(Renderer rend in GetComponentsInChildren<Renderer>()) {
        	rend.enabled = false;
		}
		yield return new WaitForSeconds(0.2f);
		if(NetworkManager.playersIControl[playerNum]) {
			StatTracker.ModStat("numDeath", 1);
			if(fell) {
				StatTracker.ModStat("numDeathFall", 1);
			}
			if(gameManager.gameMode == 5) {
				StatTracker.ModStat("numDeathBowhemoth", 1);
			}
		}
		gameManager.playersAlive[playerNum] = false;
		gameManager.playerStats[playerNum].numDeath += 1;
		gameManager.playerStats[playerNum].timeAlive += Mathf.FloorToInt(Time.timeSinceLevelLoad);
		Destroy(gameObject);
	}

	private void UpdateRemote() {
		if(isFrozen) {
			if(frozenTimer > 0) {
				frozenTimer -= Time.deltaTime;
			} else if(frozenTimer != -1) {
				Unfreeze();
			}
		} else {
			if(attackTimer > 0 && currPunch == null && !waitForGrounded) {
					attackTimer -= Time.deltaTime;
			}
			if(doubleJumpBuffer > 0) {
				doubleJumpBuffer -= Time.deltaTime;
			}

			if(waitForGrounded && currPunch == null) {
				// Remote copies use the world-space y speed, not the speed relative to the
				// player's up direction.
				if(myRigidbody.velocity.y <= 1f || Vector3.Angle(groundNorm, upDir) > 5) {
					waitForGrounded = isGrounded ? false : true;
				}
			}
		}

		CheckGrounded();
		if(isBoosting) {
			boostTime -= Time.deltaTime;
			if(boostTime <= 0) {
				isBoosting = false;
				foreach(ParticleSystem particle in gameObject.GetComponentsInChildren<ParticleSystem>()) {
					particle.enableEmission = false;
				}
			}

			// A downward boost on a remote copy ends as soon as its path is blocked.
			if(boostDir.y < 0 && !CheckWall(RelToWorld(boostDir.normalized*boostSpeed), false)) {
				isBoosting = false;
				foreach(ParticleSystem particle in gameObject.GetComponentsInChildren<ParticleSystem>()) {
					particle.enableEmission = false;
				}
			}
		}
		myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, Mathf.Max(myRigidbody.velocity.y, -maxFall), myRigidbody.velocity.z);

		if(isStunned) {
			if(!waitForGrounded) {
				stunTimer -= Time.deltaTime;
			}
			if(stunTimer <= 0) {
				isStunned = false;
			}
		}

		var cameraRemote = Camera.main;
		if(cameraRemote != null) {
			var camTrans = cameraRemote.transform;
			if(camTrans != null) {
				if(transform.position.x < camTrans.position.x - 22.5f || transform.position.x > camTrans.position.x + 22.5f || transform.position.y < camTrans.position.y - 12.5f || transform.position.y > camTrans.position.y + 12.0f) {
					if(!outOfScreen) {
						outOfScreen = true;
						cursor = (GameObject)Instantiate(outOfScreenCursor, transform.position - new Vector3(0, 0, 6), transform.rotation);
						cursor.GetComponent<LookAtPlayer>().Initialize(gameObject);
						cursor.GetComponent<ColoredObject>().Initialize(gameObject);
						cursor.GetComponent<ColoredObject>().ChangeColor(costumesManager.GetColor(playerNum));
					}
				}
				if(outOfScreen) {
					if(transform.position.x > camTrans.position.x - 22.5f && transform.position.x < camTrans.position.x + 22.5f && transform.position.y > camTrans.position.y - 12.0f && transform.position.y < camTrans.position.y + 12.0f) {
						outOfScreen = false;
						if(cursor != null) {
							Destroy(cursor);
						}
					}
				}
			}
		}

		if(isTaunting) {
			tauntTimer -= Time.deltaTime;
			if(tauntTimer <= 0) {
				isTaunting = false;
			}
		}

		if(bounceTimer > 0 && !GameManager.instance.godCheat) {
			bounceTimer -= Time.deltaTime;
			if(bounceTimer <= 0) {
				bounce = false;
			}
		}

		if(stasisTimer > 0) {
			stasisTimer -= Time.deltaTime;
			// On remote copies, landing also ends stasis.
			if(stasisTimer <= 0 || isGrounded) {
				isInStasis = false;
			}
		}

		if(isBounced) {
			isJumping = false;
			if(myRigidbody.velocity.y <= 0) {
				isBounced = false;
			}
		}

		if(invulnTimer > 0) {
			invulnTimer -= Time.deltaTime;
				if(!isStunned && immuneTimer <= 0) {
					immuneTimer = 0.02f;
					float zMod = sprite.transform.localPosition.z > -10 ? -100f : (-2.75f + playerNum/100f);
					foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
						if(child.gameObject.name == "ValSprite" || child.gameObject.name == "HueSprite") {
							child.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, zMod);
						}
					}
				} else if(immuneTimer > 0) {
					immuneTimer -= Time.deltaTime;
				}
			if(invulnTimer <= 0) {
				foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
					if(child.gameObject.name == "ValSprite" || child.gameObject.name == "HueSprite") {
						child.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, -2.75f + playerNum/100f);
					}
				}
				immuneTimer = 0;
			}
		}

		if(Time.timeScale > .01f){
			if(lookingRight) {
				sprite.transform.localScale = new Vector3(initScale.x, initScale.y, initScale.z);
			} else {
				sprite.transform.localScale = new Vector3(-initScale.x, initScale.y, initScale.z);
			}
		}
	}

	[RPC]
	private void SyncPlayerNum(int remoteNum, bool poof = false) {

		// Runs only after Start has set up the costume. A repeat of the same number does nothing.
		if(remoteNum != playerNum && costumeInitialized) {
			playerNum = remoteNum;
			// Each player number moves the sprite by playerNum/50 in z, which stops players from
			// z-fighting.
			MoveSpriteInZ(playerNum/50f);
			foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
	            child.enabled = false;
	            if(child.GetComponent<SkeletonAnimation>()) {
	                child.GetComponent<SkeletonAnimation>().enabled = false;
	            }
	            if(child.gameObject.name == "ValSprite" && costumesManager.GetCostume(playerNum).femaleSkeleton) {
	                isVal = true;
	                sprite = child;
	                sprite.enabled = true;
	                sprite.GetComponent<SkeletonAnimation>().enabled = true;
	            } else if(child.gameObject.name == "HueSprite" && !costumesManager.GetCostume(playerNum).femaleSkeleton) {
	                isVal = false;
	                sprite = child;
	                sprite.enabled = true;
	                sprite.GetComponent<SkeletonAnimation>().enabled = true;
	            }
	        }

			myAnimation = sprite.GetComponent<SkeletonAnimation>();
			animController = sprite.GetComponent<Animator>();
			costumesManager.WearCostume(playerNum, myAnimation, -1);
			costumeCode = costumesManager.GetCharacterCode(playerNum);	
		}

		if(poof && FindObjectOfType<KingOfTheHill>()) {
			GameObject poofer = (GameObject)Instantiate(FindObjectOfType<KingOfTheHill>().respawnAnimation, transform.position, Quaternion.identity);
			if(!costumesManager) {
				costumesManager = GameObject.Find("_GameManager").GetComponent<CostumesManager>();
			}
			poofer.GetComponent<SpriteRenderer>().color = costumesManager.GetColor(playerNum);
		}
	}

	//for the punch priority function (synced with remote), and bounce (used for backplane) on all players
	public void ResetJumps(bool isBounce = false, bool resetAttack = false) {
		// Restores the double jump and clears the attack cooldown and the falling-attack wait.
		jumpRemaining = true; 
		waitForGrounded = false;
		attackTimer = 0;
		if(isBounce) {
			isBounced = true;
			isGrounded = false;
			animController.SetTrigger("jump");
			var setter = sprite.GetComponent<AnimationSetter>();
			setter.ForceUpdate();
		}
		if(resetAttack && currPunch != null) {
			Destroy(currPunch);
		}
	}
	public void Bounce() {
		isBounced = true;
		isGrounded = false;
		jumpRemaining = true;
		animController.SetTrigger("jump");
		var setter = sprite.GetComponent<AnimationSetter>();
		setter.ForceUpdate();
		if(currPunch != null)
			Destroy(currPunch);
	}

	//this is the bad feature, it was meant to be for lunging off walls, but everyone thought would be to push players off the stage
	//for a super jump, so leave it like dis
	public void Bouncer(Vector3 force) {
		bounce = true;
		bounceForce = force;
	}

	public void setMoving(float moving) {
		// Reports no movement to the animator while an attack's cooldown runs, except during the
		// falling-attack wait.
		isMoving = attackTimer > 0 && !waitForGrounded ? 0 : Mathf.Abs(moving);
	}

	public void SetAttackTimer(float newTimer, bool newGrounded) {
		attackTimer = newTimer;
		waitForGrounded = newGrounded;
	}

	public float GetAttackTimer() {
		return attackTimer;
	}

	public bool GetGrounded() {
		// Being close to the ground also counts as grounded here.
		return isGrounded || isCloseToGrounded;
	}

	public bool GetBoosting() {
		return isBoosting;
	}

	public bool GetFrozen() {
		return isFrozen;
	}

	//grabs the priority of the attack for comparison purposes
	public int GetCurrPunch() {
		if(currPunch == null || currPunch.GetComponent<Punch>() == null) {
			return -1;
		}
		return currPunch.GetComponent<Punch>().priority;
	}

	//check if it's only controlled by the local client
	public bool GetIsRemote() {
		return (NetworkManager.instance != null && !photonView.isMine);
	}

	public Rigidbody GetRigidbody() {
		return myRigidbody;
	}

	//turn godmode on and off, can turn on by the ingame console
	public void GodModeOn() {
		godMode = true;
	}

	public void GodModeOff() {
		godMode = false;
	}

	public Vector3 getGroundNorm() {
		return groundNorm;
	}

	public Vector3 GetUpDir() {
		return upDir;
	}

	//for level setup, moves the sprite forward so it's aligned in the middle of the level
	public void MoveSpriteInZ(float num) {
		foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
			if(child.gameObject.name == "ValSprite" || child.gameObject.name == "HueSprite") {
				child.transform.position += new Vector3(0, 0, num);
			}
		}
	}

	public SkeletonAnimation GetAnimation() {
		return myAnimation;
	}

	////this gets called when other players control the player and the character
	//becomes a girl or a boy
	public void SetGender(bool female) {
		costumesManager = gameManager.GetComponent<CostumesManager>();

		//enable and disable gender renderers and animators
		foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
            child.enabled = false;
            if(child.GetComponent<SkeletonAnimation>()) {
                child.GetComponent<SkeletonAnimation>().enabled = false;
            }
            if(child.gameObject.name == "ValSprite" && female) {
                sprite = child;
                sprite.enabled = true;
                sprite.GetComponent<SkeletonAnimation>().enabled = true;
            } else if(child.gameObject.name == "HueSprite" && !female) {
                sprite = child;
                sprite.enabled = true;
                sprite.GetComponent<SkeletonAnimation>().enabled = true;
            }
        }

        //wear the costume
		myAnimation = sprite.GetComponent<SkeletonAnimation>();
		animController = sprite.GetComponent<Animator>();
		costumesManager.WearCostume(playerNum, myAnimation, -1);
	}

	//this was only used once: the launch pad skybox uses this to stop the players from moving for half a second
	public void LaunchPad(float time) {
		stasisTimer = time;
		isInStasis = true;
	}

	//for mimicry powerup so it applies the characters skeleton, animations and color to the player
	public void Mimic(int tempPlayerNum, bool superPunch) {
		foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
            child.enabled = false;
            if(child.GetComponent<SkeletonAnimation>()) {
                child.GetComponent<SkeletonAnimation>().enabled = false;
            }
            if(child.gameObject.name == "ValSprite" && costumesManager.GetCostume(tempPlayerNum).femaleSkeleton) {
                sprite = child;
                sprite.enabled = true;
                sprite.GetComponent<SkeletonAnimation>().enabled = true;
            } else if(child.gameObject.name == "HueSprite" && !costumesManager.GetCostume(tempPlayerNum).femaleSkeleton) {
                sprite = child;
                sprite.enabled = true;
                sprite.GetComponent<SkeletonAnimation>().enabled = true;
            }
        }
        AnimationSetter setter = sprite.GetComponent<AnimationSetter>();
        if(setter) {
            setter.MimicryOverride(tempPlayerNum);
        }
		myAnimation = sprite.GetComponent<SkeletonAnimation>();
		// The taunt number is read before the animator is swapped, so the taunt in progress can
		// play again on the mimicked skeleton.
		int tauntWait = animController.GetInteger("tauntNum");
		animController = sprite.GetComponent<Animator>();
		// The costume keeps the player's own number but uses tempPlayerNum's look.
		costumesManager.WearCostume(playerNum, myAnimation, tempPlayerNum, null, superPunch);
		if(isTaunting) { //this makes it so the player has to watch the taunt of the character they mimic
			animController.SetInteger("tauntNum", tauntWait);
			animController.SetTrigger("taunt");
		}
	}

	private float QuickAngle(Vector3 a, Vector3 b) {
		// Angle in degrees between two vectors, computed from the dot product; the constant is
		// 180/pi. Rounding can push the cosine just past plus or minus 1, and then Acos returns
		// NaN, so a comparison such as "< 5" comes out false for parallel vectors.
		return Mathf.Acos((a.x * b.x + a.y * b.y + a.z * b.z)/(Mathf.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z) * Mathf.Sqrt(b.x * b.x + b.y * b.y + b.z * b.z)))*Mathf.Rad2Deg;
	}

	//convert world coordinates to relative coordinates, to get the velocity
	//of the player normal to the ground it's running on
	public Vector2 RelVel(Vector3 vel) {
		// Projects a world vector onto the player's frame: x is along the ground (perpendicular to
		// upDir), y is along upDir. With upDir = (0,1) it returns (vel.x, vel.y) unchanged; with
		// upDir = (1,0) a world velocity (0,3) becomes (-3, 0).
		return new Vector2((vel.x*upDir.y + vel.y*-upDir.x), (vel.x*upDir.x + vel.y*upDir.y));
	}

	//RelVel for the relative velocity for the world
	public Vector2 RelVel() {
		return RelVel(myRigidbody.velocity);
	}

	//RelVel for relative starting point
	public Vector3 RelVel(float x, float y) {
		return RelVel(new Vector3(x, y, 0));
	}

	//convert the relative value to a world coordinate, could work with relative velocity
	public Vector3 RelToWorld(Vector2 rel) {
		// Recovers the signed angle between world up and upDir, then rotates the relative vector
		// back into world space. With upDir = (0,1) the angle is 0 and the input comes back
		// unchanged; with upDir = (-1,0) the angle is +90 degrees, so relative (1,0) maps to world
		// (0,1). upDir must be non-zero or the division yields NaN.
		float angle = Mathf.Acos(upDir.y/Mathf.Sqrt(upDir.x * upDir.x + upDir.y * upDir.y))*Mathf.Sign(-upDir.x);
		return new Vector3(rel.x*Mathf.Cos(angle) - rel.y*Mathf.Sin(angle), rel.x*Mathf.Sin(angle) + rel.y*Mathf.Cos(angle), 0);
	}

	//RelToWorld for Vector3 inputs and for starting points
	private Vector3 RelToWorld(Vector3 rel) {
		return RelToWorld(new Vector2(rel.x, rel.y));
	}

	//RelToWorld for just 2 floats as start
	public Vector3 RelToWorld(float x, float y) {
		return RelToWorld(new Vector2(x, y));
	}

	private void OnDrawGizmos() {
	}
}
