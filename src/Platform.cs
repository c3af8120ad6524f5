/*
 * Colours a platform from the game manager's palette and, every other frame while near the camera,
 * casts rays forward into the BackPlane layer so that a collider is switched off when the backdrop
 * behind it has the platform's colour number. A static table of up to nine players is filled
 * through SetPlayerData and shared by every platform. With it, jumpable platforms act one-way: for
 * each player inside the padded bounds, each enabled box collider ignores that player while their
 * feet are below it. Start is a coroutine that must set isReady before Update does anything.
 * ChangeColored, SetColor and ChangeColor recolour the platform later.
 */
using UnityEngine;
using System.Collections;
using System;

public class Platform : MonoBehaviour
{
    /// <summary>
    /// Shared by all platforms. The slot index is the player number, 0 to 8, and a null slot means
    /// no player. Update clears any slot whose collider has been destroyed.
    /// </summary>
    static public PlayerData[] playerData = new PlayerData[9];

    public class PlayerData
    {
        /// <summary>
        /// TestJumpable takes the feet as position minus upDir times height / 2, so position is
        /// read as the player's centre.
        /// </summary>
        public Vector3 position;
        public float height;
        public Collider collider;
        public Vector3 upDir;

        public PlayerData(Vector3 newPosition, float newHeight, Collider newCollider, Vector3 newUpDir)
        {
            position = newPosition;
            height = newHeight;
            collider = newCollider;
            upDir = newUpDir;
        }

        public void Set(Vector3 newPosition, float newHeight, Collider newCollider, Vector3 newUpDir)
        {
            position = newPosition;
            height = newHeight;
            collider = newCollider;
            upDir = newUpDir;
        }
    }


    public bool isJumpable = true;
    public bool isColored;
    public bool playersOnly;
    /// <summary>
    /// -1 means no fixed colour, so Start picks one at random or from anotherPlatform. Any other
    /// value is used as the colour number directly.
    /// </summary>
    public int specificColor = -1;
    public GameObject anotherPlatform;
    /// <summary>
    /// When anotherPlatform is set, its colour number is copied, or made to differ from it when
    /// this is true.
    /// </summary>
    public bool differentFromIt;
    public float slipperiness;
    /// <summary>
    /// TestJumpable then takes the surface normal from transform.right and the box's x size,
    /// instead of transform.up and the y size.
    /// </summary>
    public bool useRightForNormal;
    public bool showJumpableRay;
    /// <summary>
    /// Start sets this when the object has no colliders. Such a platform is only coloured, and
    /// Update skips all collider work for it.
    /// </summary>
    public bool colorOnly;
    public ColourPalette palette = ColourPalette.shuffle;

    Vector3 startPos;
    GameManager gameManager;
    SpriteRenderer sprite;
    bool isActive = true;
    Color platformColor;
    int platformNumber;
    Color jumpRay = Color.red;
    Collider[] colliders;
    /// <summary>
    /// Last known world centre of each collider, in the same order as colliders. A disabled
    /// collider's entry is moved along with the transform instead of being read.
    /// </summary>
    Vector3[] colliderPos;
    /// <summary>
    /// Used in the single-collider case: collider centre minus transform position. It is refreshed
    /// only while the collider is enabled, so the ray origin still follows the platform while the
    /// collider is off.
    /// </summary>
    Vector3 centerOffset;
    bool oneCollider;
    bool isReady;
    LayerMask mask;
    Transform mainCamera;
    int updateFrame;
    Vector3 currPos;
    /// <summary>
    /// Union of all collider bounds, grown by 6.4 in x and y, which is 3.2 on each side. TestBounds
    /// subtracts that 3.2 again to recover the real half-width.
    /// </summary>
    Bounds platBounds;
    /// <summary>
    /// Indices of the colliders with the smallest and largest centre x. TestBounds only drops these
    /// two edge colliders.
    /// </summary>
    int leftMost;
    int rightMost;

    /// <summary>
    /// Flips each time a platform finishes Start. Alternate platforms therefore get updateFrame 1
    /// and 0, and their ray work lands on different frames.
    /// </summary>
    static bool staggerUpdate;

    // Use this for initialization
    IEnumerator Start()
    {
        // These palette choices are replaced by shuffle before any colour is looked up. The
        // waterfall case applies only when gameMode is 4.
        if (palette == ColourPalette.original || (palette == ColourPalette.waterfall && GameManager.instance.gameMode == 4)) {
            palette = ColourPalette.shuffle;
        }
        sprite = gameObject.GetComponent<SpriteRenderer>();
        gameManager = (GameManager)GameManager.instance.GetComponent(typeof(GameManager));
        // No colour numbers are drawn until the manager reports its palette ready, polled at the
        // end of each frame.
        while (!gameManager.IsPaletteReady()) {
            yield return new WaitForEndOfFrame();
        }
        mask = 1 << LayerMask.NameToLayer("BackPlane");
        if (isColored) {
            if (specificColor != -1) {
                platformNumber = specificColor;
            } else {
                platformNumber = gameManager.getRandColor(gameObject.GetInstanceID());
                if (anotherPlatform != null) {
                    // The other platform's number is only final once its own Start has set
                    // isReady, so this polls every 0.01 s.
                    while(!anotherPlatform.GetComponent<Platform>().IsItReady())
                    {
                        yield return new WaitForSeconds(0.01f);
                    }
                    int othersNumber = anotherPlatform.GetComponent<Platform>().GetNumber();
                    platformNumber = anotherPlatform.GetComponent<Platform>().GetNumber();
                    if (differentFromIt) {
                        // Offline, it rerolls until the numbers differ. With a network manager
                        // present it shifts by one instead of rolling, e.g. 3 becomes (3 + 1) % 4
                        // = 0.
                        if (NetworkManager.instance == null) {
                            while (platformNumber == othersNumber) {
                                platformNumber = gameManager.getRandColor(gameObject.GetInstanceID());
                            }
                        } else {
                            if (platformNumber == othersNumber) {
                                platformNumber = (platformNumber + 1) % 4;
                            }
                        }
                    }
                }
            }
            platformColor = gameManager.getColor(platformNumber, palette);
            // Marks the colour number as final for platforms waiting on this one in the polling
            // loop above.
            isReady = true;

            // Objects without a SpriteRenderer are tinted through their Renderer's material
            // instead.
            if (sprite != null) {
                sprite.color = platformColor;
            } else {
                GetComponent<Renderer>().material.color = platformColor;
            }

            colliders = GetComponents<Collider>();
            colliderPos = new Vector3[colliders.Length];

            // One collider: its offset is cached. None: there is nothing to toggle, so the
            // component disables itself and stays colour-only. Several: each centre is recorded,
            // along with the leftmost and rightmost by x and the union of their bounds.
            if (colliders.Length == 1) {
                oneCollider = true;
                centerOffset = colliders[0].bounds.center - transform.position;
                platBounds = colliders[0].bounds;
            } else if (colliders.Length == 0) {
                colorOnly = true;
                enabled = false;
            } else {
                for (int i = 0; i < colliders.Length; i++) {
                    colliderPos[i] = colliders[i].bounds.center;
                    // leftMost and rightMost start at 0, so index 0 compares against itself. A
                    // later index replaces them only when it lies strictly further out.
                    if (colliderPos[i].x < colliderPos[leftMost].x) {
                        leftMost = i;
                    }
                    if (colliderPos[i].x > colliderPos[rightMost].x) {
                        rightMost = i;
                    }
                    if (i == 0) {
                        platBounds = colliders[i].bounds;
                    } else {
                        platBounds.Encapsulate(colliders[i].bounds);
                    }
                }
                // Update compares the transform against this to detect movement before re-reading
                // bounds.
                startPos = transform.position;
            }
            // Example: one collider 4 wide centred at x 0 gives bounds from -2 to 2, grown to -5.2
            // to 5.2 (extents 5.2). Players up to 3.2 beyond either edge therefore still count as
            // near.
            platBounds.Expand(Vector3.up * 6.4f + Vector3.right * 6.4f);
        } else {
            // Uncoloured platforms are black, never jumpable and disabled, so Update never runs
            // for them. ChangeColored(false) can enable them again.
            isJumpable = false;
            if (sprite != null) {
                sprite.color = new Color(0f, 0f, 0f, 1f);
            } else if (GetComponent<Renderer>() != null) {
                GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f, 1f);
            }
            enabled = false;
        }
        mainCamera = Camera.main.transform;
        updateFrame = (staggerUpdate) ? 0 : 1;
        staggerUpdate = !staggerUpdate;
	}

    void Update()
    {
        // Work happens only once Start has finished, while the platform is coloured, on this
        // platform's half of the frames, and within 40 units of the camera in the x-y plane.
        if (isReady && isColored && Time.frameCount % 2 == updateFrame && QuickDist(transform.position, mainCamera.position) < 20f * 2f) {
            currPos = transform.position;
            if (!oneCollider && !colorOnly) {
                // Bounds are rebuilt only when the transform has moved since the last pass.
                if (startPos != currPos) {
                    for (int i = 0; i < colliders.Length; i++) {
                        // Enabled colliders are read directly. A disabled one keeps its cached
                        // centre, shifted by the transform's movement. If index 0 is disabled, the
                        // union restarts as a zero-size box at its centre. Disabled colliders
                        // after index 0 are left out of the union.
                        if (colliders[i].enabled) {
                            colliderPos[i] = colliders[i].bounds.center;
                            if (i == 0) {
                                platBounds = colliders[i].bounds;
                            } else {
                                platBounds.Encapsulate(colliders[i].bounds);
                            }
                        } else {
                            colliderPos[i] += (currPos - startPos);
                            if (i == 0) {
                                platBounds = new Bounds(colliderPos[i], Vector3.zero);
                            }
                        }
                    }
                    platBounds.Expand(Vector3.up * 6.4f + Vector3.right * 6.4f);
                    startPos = currPos;
                }
                // fix ends true when at least one collider is still enabled. It then becomes
                // isActive, replacing whatever the per-collider toggles last set.
                bool fix = false;
                for (int i = 0; i < colliders.Length; i++) {
                    RaycastHit hit;
                    // The ray goes 30 units along +z from the collider centre into the BackPlane
                    // layer. A matching colour number switches the collider off and a different
                    // one switches it on. A miss, or a hit without a BackPlane, leaves it as it
                    // was.
                    if (Physics.Raycast(colliderPos[i], Vector3.forward, out hit, 30f, mask)) {
                        Debug.DrawLine(colliderPos[i], hit.point);
                        BackPlane col = hit.collider.gameObject.GetComponent<BackPlane>();
                        if (col) {
                            if (platformNumber == col.backNumber) {
                                ToggleCollider(colliders[i], false);
                            } else {
                                ToggleCollider(colliders[i], true);
                            }
                        }
                    }
                    fix = fix || colliders[i].enabled;
                }
                isActive = fix;
            } else if (!colorOnly) {
                if (startPos != currPos) {
                    platBounds = colliders[0].bounds;
                    platBounds.Expand(Vector3.up * 6.4f + Vector3.right * 6.4f);
                    startPos = currPos;
                }
                // While the collider is off, the last known offset is kept to aim the ray.
                if (colliders[0].enabled) {
                    centerOffset = colliders[0].bounds.center - currPos;
                }
                RaycastHit hit;
                if (Physics.Raycast(currPos + centerOffset, Vector3.forward, out hit, 30f, mask)) {
                    Debug.DrawLine(currPos + centerOffset, hit.point);
                    BackPlane col = hit.collider.gameObject.GetComponent<BackPlane>();
                    if (col) {
                        if (platformNumber == col.backNumber) {
                            ToggleCollider(colliders[0], false);
                        } else {
                            ToggleCollider(colliders[0], true);
                        }
                    }
                }
            }

            // One-way handling runs per player slot. An empty slot or destroyed collider is
            // cleared from the shared table. Otherwise, when the player is inside the padded
            // bounds, each enabled box collider ignores that player exactly when TestJumpable
            // finds the feet below it, and collides again once they are not.
            if (isJumpable && isActive) {
                for (int i = 0; i < 9; i++) {
                    if (playerData[i] != null && playerData[i].collider != null) {
                        if (TestBounds(i)) {
                            if (!oneCollider) {
                                for (int j = 0; j < colliders.Length; j++) {
                                    if (colliders[j].enabled && colliders[j] is BoxCollider) {
                                        Physics.IgnoreCollision(playerData[i].collider, colliders[j], TestJumpable(i, (BoxCollider)colliders[j]));
                                    }
                                }
                            } else {
                                if (colliders[0].enabled && colliders[0] is BoxCollider) {
                                    Physics.IgnoreCollision(playerData[i].collider, colliders[0], TestJumpable(i, (BoxCollider)colliders[0]));
                                }
                            }
                        }
                    } else {
                        ClearPlayerData(i);
                    }
                }
            }
        }
    }

    public bool IsItReady(){
		return isReady;
	}

    public int GetNumber()
    {
        return platformNumber;
    }

    /// <summary>
    /// True while at least one collider is solid, or for playersOnly while on the Platform layer,
    /// as last set by Update or ToggleCollider.
    /// </summary>
    public bool GetActive() {
        return isActive;
    }

    /// <summary>
    /// true blacks the platform out: isColored becomes false so Update skips it, and every collider
    /// is re-enabled, though the component itself stays enabled. false draws a fresh random colour
    /// and rebuilds the collider data and padded bounds much as Start does.
    /// </summary>
    public void ChangeColored(bool ToBlack)
    {
        if (ToBlack) {
            isColored = false;
            foreach (Collider col in GetComponents<Collider>()) {
                col.enabled = true;
            }
            if (sprite != null)
            {
                sprite.color = new Color(0f, 0f, 0f, 1f);
            } else {
                GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f, 1f);
            }
        } else {
            isColored = true;
            isReady = true;
            // A platform with no colliders stays disabled.
            enabled = !colorOnly;
            platformNumber = gameManager.getRandColor(gameObject.GetInstanceID());
            platformColor = gameManager.getColor(platformNumber, palette);
            if (sprite != null) {
                sprite.color = platformColor;
            } else {
                GetComponent<Renderer>().material.color = platformColor;
            }
            colliders = GetComponents<Collider>();
            colliderPos = new Vector3[colliders.Length];

            if (colliders.Length == 1) {
                oneCollider = true;
                platBounds = colliders[0].bounds;
            } else {
                for (int i = 0; i < colliders.Length; i++) {
                    colliderPos[i] = colliders[i].bounds.center;
                    if (colliderPos[i].x < colliderPos[leftMost].x) {
                        leftMost = i;
                    }
                    if (colliderPos[i].x > colliderPos[rightMost].x) {
                        rightMost = i;
                    }
                    if (i == 0) {
                        platBounds = colliders[i].bounds;
                    } else {
                        platBounds.Encapsulate(colliders[i].bounds);
                    }
                }
            }
            platBounds.Expand(Vector3.up * 6.4f + Vector3.right * 6.4f);
        }
    }

    /// <summary>
    /// Steps the shown colour through colorSet 0, 1, 2, 3 and back to 0 by matching the current
    /// colour. A colour outside the set is reapplied unchanged. platformNumber is untouched, so the
    /// backdrop test keeps using the old number.
    /// </summary>
    public void ChangeColor()
    {
        if (gameManager.colorSet[0] == platformColor) {
            platformColor = gameManager.colorSet[1];
        } else if (gameManager.colorSet[1] == platformColor) {
            platformColor = gameManager.colorSet[2];
        } else if (gameManager.colorSet[2] == platformColor) {
            platformColor = gameManager.colorSet[3];
        } else if (gameManager.colorSet[3] == platformColor) {
            platformColor = gameManager.colorSet[0];
        }

        if (sprite != null) {
            sprite.color = platformColor;
        } else {
            GetComponent<Renderer>().material.color = platformColor;
        }
    }

    public int GetColorNum()
    {
        return platformNumber;
    }

    /// <summary>
    /// Unlike ChangeColor, this also changes platformNumber, so the next Update pass compares the
    /// new number against the backdrop.
    /// </summary>
    public void SetColor(int newColor)
    {
        platformNumber = newColor;
		platformColor = gameManager.getColor(newColor, palette);
        if (sprite != null) {
            sprite.color = platformColor;
        } else {
            GetComponent<Renderer>().material.color = platformColor;
        }
    }

    /// <summary>
    /// Returns false when the player slot is empty, the platform is not jumpable, or the collider
    /// is not a box. Otherwise it returns the same below-the-surface test that Update uses.
    /// </summary>
    public bool GetJumpable(int playerNum, Collider checkCollider)
    {
        if (playerData[playerNum] != null && playerData[playerNum].collider != null) {
            if (isJumpable) {
                if (checkCollider is BoxCollider) {
                    return TestJumpable(playerNum, (BoxCollider)checkCollider);
                }
            }
        }
        return false;
    }

    public void RefreshPlayerList()
    {
    }

    /// <summary>
    /// Checks the player's centre against the padded bounds, then rejects players past the real
    /// edges. Beyond half-width + 0.4 from the centre, the edge collider ignores them and the
    /// result is false. That ignore lasts until the player is back in range and Update sets it
    /// again. Example: real half-width 2 (extents 5.2) gives a limit of 5.2 - 3.2 + 0.4 = 2.4, so a
    /// player 3 from the centre is excluded.
    /// </summary>
    bool TestBounds(int i)
    {
        bool result = platBounds.Contains(playerData[i].position);

        // Draws the padded bounds as a debug outline, plus two short upward rays at the edge
        // limits used below.
        if (showJumpableRay) {
            Debug.DrawRay(platBounds.center - platBounds.extents.x * Vector3.right - platBounds.extents.y * Vector3.up,
                platBounds.size.x * Vector3.right, Color.green);
            Debug.DrawRay(platBounds.center - platBounds.extents.x * Vector3.right + platBounds.extents.y * Vector3.up,
                platBounds.size.x * Vector3.right, Color.green);
            Debug.DrawRay(platBounds.center - platBounds.extents.x * Vector3.right - platBounds.extents.y * Vector3.up,
                platBounds.size.y * Vector3.up, Color.green);
            Debug.DrawRay(platBounds.center + platBounds.extents.x * Vector3.right - platBounds.extents.y * Vector3.up,
                platBounds.size.y * Vector3.up, Color.green);
            Debug.DrawRay(platBounds.center + Vector3.right * (platBounds.extents.x - 3.2f + 0.4f), Vector3.up);
            Debug.DrawRay(platBounds.center - Vector3.right * (platBounds.extents.x - 3.2f + 0.4f), Vector3.up);
        }

        if (result) {
            if (!oneCollider) {
                // With several colliders, only the leftmost is dropped for a player past the left
                // limit, and only the rightmost for one past the right.
                if (colliders[leftMost].enabled && platBounds.center.x - (platBounds.extents.x - 3.2f) - 0.4f > playerData[i].position.x) {
                    Physics.IgnoreCollision(playerData[i].collider, colliders[leftMost]);
                    result = false;
                } else if (colliders[rightMost].enabled && platBounds.center.x + (platBounds.extents.x - 3.2f) + 0.4f < playerData[i].position.x) {
                    Physics.IgnoreCollision(playerData[i].collider, colliders[rightMost]);
                    result = false;
                }
            } else {
                if (colliders[0].enabled) {
                    if (Mathf.Abs(platBounds.center.x - playerData[i].position.x) > platBounds.extents.x - 3.2f + 0.4f) {
                        Physics.IgnoreCollision(playerData[i].collider, colliders[0]);
                        result = false;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns true when the angle between the upward normal and the vector from a reference point
    /// to the player's feet is 90 degrees or more. The point is the box centre moved against the
    /// normal by half the box's scaled size. Example: an upright box centred at y 0 with scaled
    /// half-height 0.5 gives y -0.5. Feet at y -1 give 180 degrees, so true (ignore). Feet directly
    /// above at y 0.2 give 0 degrees, so false (solid).
    /// </summary>
    bool TestJumpable(int i, BoxCollider checkCollider)
    {
        Vector3 rayDir;
        Vector3 collPos = checkCollider.bounds.center;
        // Half extents use only this transform's localScale, not any parent's.
        Vector3 theCollSize = Vector3.Scale(checkCollider.size, transform.localScale) / 2f;
        
        if (!useRightForNormal) {
            rayDir = transform.up;
        } else {
            rayDir = transform.right;
        }

        // Flipping keeps the normal pointing upward, so a platform rotated upside down still
        // measures from its upper side.
        if (rayDir.y < 0) {
            rayDir *= -1;
        }

        // Zero out Z
        rayDir = Vector3.Scale(rayDir, Vector3.up + Vector3.right);

        if (showJumpableRay) {
            Debug.DrawRay(collPos - rayDir.normalized * theCollSize.y, RelDir(rayDir * 10, playerData[i].upDir),
            !(QuickAngle(RelDir(rayDir, playerData[i].upDir), playerData[i].position - Vector3.up * playerData[i].height / 2f -
            (collPos - rayDir.normalized * theCollSize.y)) < 90) ? Color.green : Color.red);
            Debug.DrawLine(collPos - RelDir(rayDir, playerData[i].upDir) * theCollSize.y, playerData[i].position - 
                playerData[i].upDir * playerData[i].height / 2f, Color.blue);
        }

        if (!useRightForNormal) {
            return !(QuickAngle(RelDir(rayDir, playerData[i].upDir), playerData[i].position - 
                playerData[i].upDir * playerData[i].height / 2f -
                (collPos - RelDir(rayDir, playerData[i].upDir) * theCollSize.y)) < 90);
        } else {
            return !(QuickAngle(RelDir(rayDir, playerData[i].upDir), playerData[i].position -
                    playerData[i].upDir * playerData[i].height / 2f -
                    (collPos - RelDir(rayDir, playerData[i].upDir) * theCollSize.x)) < 90);
        }
    }

    /// <summary>
    /// playersOnly platforms keep their collider on and instead move the whole object between the
    /// Platform and PlatformNoPlayer layers. Others enable or disable just the given collider.
    /// Either way, isActive follows the last call.
    /// </summary>
    void ToggleCollider(Collider targetCollider, bool state)
    {
        if (playersOnly) {
            if (state)
            {
                gameObject.layer = LayerMask.NameToLayer("Platform");
                isActive = true;
            }
            else
            {
                gameObject.layer = LayerMask.NameToLayer("PlatformNoPlayer");
                isActive = false;
            }
        } else
        {
            targetCollider.enabled = state;
            isActive = state;
        }
    }

    /// <summary>
    /// Angle in degrees from the normalised dot product. A zero-length input yields NaN, and since
    /// NaN &lt; 90 is false, TestJumpable then returns true.
    /// </summary>
    float QuickAngle(Vector3 a, Vector3 b)
    {
        return Mathf.Acos((a.x * b.x + a.y * b.y + a.z * b.z) / (Mathf.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z) * Mathf.Sqrt(b.x * b.x + b.y * b.y + b.z * b.z))) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Distance in the x-y plane only; z is ignored.
    /// </summary>
    float QuickDist(Vector3 a, Vector3 b)
    {
        return Mathf.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }

    /// <summary>
    /// Drops every slot at once by replacing the array.
    /// </summary>
    static public void ClearPlayerData()
    {
        playerData = new PlayerData[9];
    }

    static public void ClearPlayerData(int i)
    {
        playerData[i] = null;
    }

    /// <summary>
    /// Creates the slot's object on first use and updates it in place after that.
    /// </summary>
    static public void SetPlayerData(int i, Vector3 newPosition, float newHeight, Collider newCollider, Vector3 newUpDir)
    {
        if (playerData[i] == null) {
            playerData[i] = new PlayerData(newPosition, newHeight, newCollider, newUpDir);
        } else {
            playerData[i].Set(newPosition, newHeight, newCollider, newUpDir);
        }
    }

    Vector3 RelDir(Vector3 dir, Vector3 upDir)
    {
        if (upDir == Vector3.up) {
            return dir;
        } else {
            // Rotates dir into the frame whose up is upDir, dropping z; with upDir = right, (0,1)
            // maps to (1,0).
            return new Vector3(dir.x * upDir.y + dir.y * upDir.x, dir.x * -upDir.x + dir.y * upDir.y, 0);
        }
    }
}
