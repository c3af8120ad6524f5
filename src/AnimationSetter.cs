/*
 * Plays Spine skeleton animations chosen by a numeric animation index, currAnim, and swaps the
 * skeleton's costume skins. Start finds the player number on a CharacterSelect or
 * MovementController parent, caches the skeleton and the costume manager, and then sets
 * initialized. After that, Update replays the animation only when currAnim changes. The costume
 * and player setup coroutines poll until initialized is true, so they can be started before Start
 * runs. In a Photon game, OnPhotonSerializeView sends currAnim from the owner, and other clients
 * apply it through ChangeCurrentAnimation.
 */
using UnityEngine;
using System.Collections;
using Spine;

public class AnimationSetter : Photon.MonoBehaviour
{

    /// <summary>
    /// Holds a PlayerAnimations value as a float. UpdateAnimation truncates it to an int, so 3.7
    /// plays value 3.
    /// </summary>
    public float currAnim;
    /// <summary>
    /// Last value that Update played. Both fields start at 0, so nothing plays from Update until
    /// currAnim first moves away from 0.
    /// </summary>
    private float prevAnim;
    private Animation tempAnim;
    private Animation tempMask;
    private SkeletonAnimation skeletonAnimation;
    private CostumesManager costumeManager;
    private Skeleton skeleton;
    bool initialized;
    /// <summary>
    /// Stays -1 until Start finds a parent component or InitializeNow assigns a number.
    /// </summary>
    int playerNum = -1;
    public bool female;
    public bool hasSuperPunch;
    public string costumeOverride = string.Empty;
    public bool gallery;
    /// <summary>
    /// Holds the costume code without the "_SP" suffix, so SuperPunch can add the suffix or drop it
    /// again.
    /// </summary>
    string currentCostume;
    public bool faceOnly;
    public bool initialized2;
    /// <summary>
    /// Costume index set by MimicryOverride. A value of -1 means playerNum is used.
    /// </summary>
    int overrideNum = -1;

    // Use this for initialization
    void Start()
    {
        if (transform.parent && transform.parent.GetComponent<CharacterSelect>())
        {
            playerNum = transform.parent.GetComponent<CharacterSelect>().playerNum;
        }
        // Checked second, so when the parent has both components, MovementController's number
        // wins.
        if (transform.parent && transform.parent.GetComponent<MovementController>())
        {
            playerNum = transform.parent.GetComponent<MovementController>().playerNum;
        }
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        costumeManager = GameManager.instance.GetComponent<CostumesManager>();
        skeleton = GetComponent<SkeletonAnimation>().skeleton;
        if(NetworkManager.instance != null && photonView != null){
            // Copies owned by another client get their Animator turned off. Their currAnim is set
            // by OnPhotonSerializeView.
            if (!photonView.isMine)
            {
                gameObject.GetComponent<Animator>().enabled = false;
            }
        }
        initialized = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Comparing against prevAnim limits SetAnimation calls to real changes, so the animation
        // is not restarted every frame.
        if (initialized && prevAnim != currAnim)
        {
            UpdateAnimation();
            prevAnim = currAnim;
        }
    }

    /// <summary>
    /// Replays even when currAnim has not changed, which restarts the animation on both tracks.
    /// </summary>
    public void ForceUpdate()
    {
        UpdateAnimation();
    }

    public void DressUpAll(Costume costume, bool dontUpdate = false, bool withSuperPunch = false)
    {
        StartCoroutine(NowDressUpAll(costume, dontUpdate, withSuperPunch));
    }

    public void ForceIdle()
    {
        ChangeCurrentAnimation((int)PlayerAnimations.Idle);
        UpdateAnimation();
    }

    public void ChangeCurrentAnimation(int newAnim)
    {
        currAnim = newAnim;
    }

    public void ChangeCurrentAnimation(float newAnim)
    {
        currAnim = newAnim;
    }

    /// <summary>
    /// Waits for Start, then selects the skin named by the costume code. With withSuperPunch, code
    /// X looks up skin X_SP. If no such skin exists, the current skin stays.
    /// </summary>
    IEnumerator NowDressUpAll(Costume fullCostume, bool dontUpdate, bool withSuperPunch)
    {
        string newCostume = fullCostume.code;
        currentCostume = fullCostume.code;
        if (withSuperPunch)
        {
            newCostume += "_SP";
        }
        // Polls every 0.005 s, because skeleton is null until Start has run.
        while (!initialized)
        {
            yield return new WaitForSeconds(0.005f);
        }
        if (skeleton.data.FindSkin(newCostume) != null)
        {
            skeleton.skin = skeleton.data.FindSkin(newCostume);
            // Resets the slots so the new skin's attachments show at once.
            skeleton.SetSlotsToSetupPose();
        }

        if (!dontUpdate)
        {
            UpdateAnimation();
        }
    }

    /// <summary>
    /// Builds the skin name from currentCostume, so turning it off returns to the base skin. It
    /// does not wait for Start, so skeleton must already be set.
    /// </summary>
    public void SuperPunch(bool activate)
    {
        string newCostume = currentCostume;
        if (activate)
        {
            newCostume += "_SP";
        }
        if(skeleton.data.FindSkin(newCostume) != null)
        {
            skeleton.skin = skeleton.data.FindSkin(newCostume);
            skeleton.SetSlotsToSetupPose();
        }
    }

    void UpdateAnimation()
    {
        // overrideNum is used only while animationsCheat is off.
        int costumeNum = (overrideNum != -1 && !GameManager.instance.animationsCheat) ? overrideNum : playerNum;
        string animString = "ID";

        // The enum member's name is the Spine animation name. A value that is not defined in the
        // enum turns into its digits.
        animString = ((PlayerAnimations)(int)currAnim).ToString();
        if (faceOnly)
        {
            // faceOnly plays "Sc" whatever currAnim holds.
            animString = "Sc";
        }
        if (animString != string.Empty)
        {
            tempAnim = null;
            tempMask = null;
            // Looks up a costume-specific animation named code + "_" + animation name. Outside the
            // gallery the code comes from the costume manager, and only for costumes whose
            // character flag is set. In the gallery it comes from costumeOverride.
            if (!gallery)
            {
                if (costumeManager.GetCostume(costumeNum).character)
                {
                    string tempCodeName = costumeManager.GetCostume(costumeNum).code;
                    // Costume "SPST" uses the "STUR" animations.
                    if (tempCodeName == "SPST")
                    {
                        tempCodeName = "STUR";
                    }
                    tempMask = skeleton.Data.FindAnimation(tempCodeName + "_" + animString);
                }
            }
            else
            {
                string tempCodeName = costumeOverride;
                if (tempCodeName == "SPST")
                {
                    tempCodeName = "STUR";
                }
                tempMask = skeleton.Data.FindAnimation(tempCodeName + "_" + animString);
            }
            if (tempAnim == null)
            {
                tempAnim = skeleton.Data.FindAnimation(animString);
            }
            // Track 0 gets the base animation. Track 1 gets the costume animation, or the base one
            // again when there is no costume animation.
            skeletonAnimation.state.SetAnimation(0, tempAnim, skeletonAnimation.loop);
            if (tempMask != null)
            {
                skeletonAnimation.state.SetAnimation(1, tempMask, skeletonAnimation.loop);
            }
            else
            {
                skeletonAnimation.state.SetAnimation(1, tempAnim, skeletonAnimation.loop);
            }
            // For "T", track 0 also takes the costume animation, so both tracks play it.
            if (animString == "T" && tempMask != null)
            {
                skeletonAnimation.state.SetAnimation(0, tempMask, skeletonAnimation.loop);
            }
        }
    }

    public void InitializeFromOutside(int newPlayerNum, SkeletonAnimation originalSprite)
    {
        StartCoroutine(InitializeNow(newPlayerNum, originalSprite));
    }

    /// <summary>
    /// Waits for Start, stores the player number and has the costume manager dress this skeleton
    /// from originalSprite. faceOnly then switches to Special. initialized2 is set only after every
    /// step has run.
    /// </summary>
    IEnumerator InitializeNow(int newPlayerNum, SkeletonAnimation originalSprite)
    {
        while (!initialized)
        {
            yield return new WaitForSeconds(0.01f);
        }
        playerNum = newPlayerNum;
        costumeManager.WearCostume(playerNum, originalSprite, -1, skeletonAnimation, false);
        if (faceOnly)
        {
            ChangeCurrentAnimation((int)PlayerAnimations.Special);
        }
        if (!GetComponent<Renderer>().enabled)
        {
            // Turns the renderer on only when the object has a parent and its name does not
            // contain "OOSArrow".
            if (transform.parent != null && !gameObject.name.Contains("OOSArrow"))
            {
                GetComponent<Renderer>().enabled = true;
            }
        }
        initialized2 = true;
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Both writing and reading are skipped while skeletonAnimation is missing or disabled. The
        // single value sent is a float, and the reader casts it back to float.
        if (skeletonAnimation != null && skeletonAnimation.enabled)
        {
            if (stream.isWriting)
            {
                stream.SendNext(currAnim);
            }
            else
            {
                ChangeCurrentAnimation((float)stream.ReceiveNext());
            }
        }
    }

    /// <summary>
    /// Picking this object's own player number clears the override. With playerNum 2,
    /// MimicryOverride(2) leaves -1 and MimicryOverride(3) stores 3. It takes effect at the next
    /// UpdateAnimation.
    /// </summary>
    public void MimicryOverride(int tempPlayerNum)
    {
        overrideNum = tempPlayerNum;
        if (tempPlayerNum == playerNum)
        {
            overrideNum = -1;
        }
    }
}
