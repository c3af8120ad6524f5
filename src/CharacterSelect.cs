/*
 * Drives one player slot of a networked character-select screen. A per-frame state machine reads
 * that slot's controller and moves it through inactive, controller animation, character, colour
 * and costume selection, and ready. It asks the master client's costume manager over Photon RPCs
 * to free or grant colour/costume pairs. Requests are asynchronous: RequestColor sets
 * waitingForACostume and stores its arguments, AppearanceApproved clears the flag and applies the
 * granted pair, and AskAgain resends the stored request. CheckOwnership sets owned and
 * ownershipChecked, which gate input in Update and remote updates in the RPC handlers. The owner
 * streams state, colour and costume through OnPhotonSerializeView so other clients redraw the
 * slot.
 */
using UnityEngine;
using Spine;

public class CharacterSelect : MonoBehaviour {

    /// <summary>
    /// Slot index, used to index NetworkManager.playersInGame, playerNames and slotsIControl, and
    /// as the slot's default colour in Start and ShowFirstTime.
    /// </summary>
    public int playerNum;

    /// <summary>
    /// -1 means the slot holds no colour; ready and back inputs are refused while it is -1. In
    /// colourSelect the colour wraps over 0 to 8.
    /// </summary>
    public int currentColour = -1;
    /// <summary>
    /// Index into costumesManager.costumes. Indices 0 and 1 act as the base hue and val costumes:
    /// non-character costumes are reduced to femaleSkeleton ? 1 : 0 before being freed.
    /// </summary>
    public int currentCostume;

    /// <summary>
    /// Snapshot of the colour and costume, taken only while on a base costume (index below 2) just
    /// before cycling to another costume in characterSelect.
    /// </summary>
    public int savedColour;
    public int savedCostume;

    /// <summary>
    /// Input debounce in seconds. Update counts it down and clamps it to exactly 0, because every
    /// input check compares it with == 0f.
    /// </summary>
    private float cooldownTimer;
    private float timeWithColor = 0f;
    public float countdownTime;
    public float controllerAnimationTime;

    public CharacterSelectStates state;

    /// <summary>
    /// Separate delay that only gates the confirm (ready) input; it is reset to 0.5 s on entering
    /// the controller state and is not clamped, so checks use &lt;= 0.
    /// </summary>
    private float stateCooldownTimer = 0.5f;
    /// <summary>
    /// Colour seen on the previous frame; with prevCostume it detects changes that trigger a redraw
    /// and a name refresh.
    /// </summary>
    private int prevColour = -1;

    private int prevCostume = 0;

    public TextMesh nameText;
    public ControllerAppearance[] controllerAppearance;
    public GameObject animatedController;

    private MeshRenderer currentSprite;
    private MeshRenderer hueSprite;
    private MeshRenderer valSprite;
    private CostumesManager costumesManager;
    private PhotonView costumesManagerPhotonView;
    private GameManager gameManager;
    private SkeletonAnimation skeletonAnimation;
    /// <summary>
    /// Local controller index read by InputParser. It starts equal to playerNum, and CheckOwnership
    /// recomputes it online.
    /// </summary>
    private int controllerNum;
    private float pressingBackTime = 0f;
    public GameObject readySign;
    /// <summary>
    /// Set when colour or costume changed on the previous frame, and consumed by the offline name
    /// refresh in Update.
    /// </summary>
    private bool changeName;


    public bool owned = false;
    public PhotonView photonView;
    private bool ownershipChecked = false;

    /// <summary>
    /// Seconds this slot has been unoccupied online; after 2 s the slot is released and returned to
    /// inactive.
    /// </summary>
    private float emptyTimer = 0f;


    /// <summary>
    /// True between sending a request to the master client and receiving AppearanceApproved; blocks
    /// readying and colour or costume cycling in the character and colour states.
    /// </summary>
    private bool waitingForACostume = false;
    /// <summary>
    /// Arguments of the last RequestColor, replayed by AskAgain while a request is still pending.
    /// </summary>
    private int rememberColour;
    private int rememberCostume;
    private bool rememberBackwards;
    private bool rememberCharacter;


    /// <summary>
    /// Caches the hue and val skeleton renderers, hides everything but text, then either restores
    /// the slot's last selection or has the master client reset the slot's colour and ready state.
    /// </summary>
    void Start () {
        controllerNum = playerNum;

        photonView = PhotonView.Get(this);

        //Set renderers off
        MeshRenderer[] sprites = GetComponentsInChildren<MeshRenderer>();
        // Renderers are matched by object name. All mesh renderers are disabled except those whose
        // object name starts with TextPrefab, and skeleton animations are stopped, so nothing
        // draws until SwitchSprite enables one skeleton.
        foreach (MeshRenderer mr in sprites)
        {
            if(mr.gameObject.name == "SpriteVal")
            {
                valSprite = mr;
            }
            else if(mr.gameObject.name == "SpriteHue")
            {
                hueSprite = mr;
            }

            mr.enabled = false;
            if (mr.gameObject.name.StartsWith("TextPrefab"))
            {
                mr.enabled = true;
            }

            if (mr.GetComponent<SkeletonAnimation>())
            {
                mr.GetComponent<SkeletonAnimation>().enabled = false;
            }
        }

    
        costumesManager = GameManager.instance.GetComponent<CostumesManager>();
        costumesManagerPhotonView = PhotonView.Get(costumesManager);
        gameManager = GameManager.instance;

        currentColour = playerNum;

        // When returning from a game in which this slot played, the stored colour and costume are
        // reused and the slot goes straight to characterSelect, so the player does not choose
        // again.
        if (gameManager.DidWeComeBackInMenus() && costumesManager.GetPlayingLastTime(playerNum))
        {
            currentColour = costumesManager.GetColorNum(playerNum);
            currentCostume = costumesManager.GetCostumeNum(playerNum);
            state = CharacterSelectStates.characterSelect;


            // SwitchSprite has to run first: currentSprite stays null until it does, and
            // DressUpAll is called through it.
            SwitchSprite(costumesManager.GetCostume(playerNum).femaleSkeleton);

            currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.GetCostume(playerNum), false, false);
        }
        else
        {
            // Only the master client sends these, on a fresh entry: SetColor with the slot's
            // default colour and SetReadyPlayers false, both targeted at the master client.
            if (PhotonNetwork.isMasterClient)
            {
                SwitchSprite(false);
                currentSprite.enabled = false;

                costumesManagerPhotonView.RPC("SetColor", PhotonTargets.MasterClient, playerNum, currentColour, false);
                costumesManagerPhotonView.RPC("SetReadyPlayers", PhotonTargets.MasterClient, playerNum, false); //Remove your ready players
            }
        }

        //First controller is always the Colour Master
        int gp = InputParser.GetGamePad() == -1 ? 0 : InputParser.GetGamePad();
        // gp is InputParser's gamepad index with -1 mapped to 0. In game mode 4 that slot is made
        // ready immediately through direct calls rather than RPCs, using colour 9 (outside the 0
        // to 8 range cycled in colourSelect); its ready sign is restyled and raised by 0.7 units.
        if (playerNum == gp && gameManager.gameMode == 4)
        {
            currentColour = playerNum;

            costumesManager.SetColor(playerNum,9,true);
            costumesManager.SetReadyPlayers(playerNum, true);
            state = CharacterSelectStates.ready;

            TextMesh text = readySign.GetComponent<TextMesh>();
            text.anchor = TextAnchor.MiddleCenter;
            text.color = Color.black;
            text.fontSize = 40;
            readySign.GetComponent<LocalizedText>().Write("colourmaster is ready", false, Language.none);
            readySign.transform.position += Vector3.up * 0.7f;
        }
    }
	
	/// <summary>
	/// Each frame either times out an empty online slot or ticks the timers, runs the state
	/// machine, redraws on costume change, refreshes the name text and tints the skeleton.
	/// </summary>
	void Update () {
        // Timeout path: only after ownership is known, only online, and only while the slot is
        // empty and not already inactive.
        if (ownershipChecked && NetworkManager.instance && !NetworkManager.playersInGame[playerNum] && state != CharacterSelectStates.inactive)
        {
            emptyTimer += Time.deltaTime;
            if(emptyTimer > 2f)
            {
                state = CharacterSelectStates.inactive;
                // A character costume is freed as itself; any other costume is first reduced to
                // base 1 (female skeleton) or 0. For example, a non-character female-skeleton
                // costume at index 7 is freed as 1.
                if (!costumesManager.costumes[currentCostume].character)
                {
                    currentCostume = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;
                }
                // Called directly here, whereas the back-out paths below send FreeColor as an RPC
                // to the master client.
                costumesManager.FreeColor(currentColour, currentCostume, playerNum);
                SetCooldown(countdownTime);
                if (currentSprite)
                {
                    currentSprite.enabled = false;
                }
                currentColour = -1;
                foreach (ColoredObject co in GetComponentsInChildren<ColoredObject>())
                {
                    co.GoWhite();
                }
                waitingForACostume = false;
            }
        }
        else
        {
            // Occupied or offline: the empty timer restarts from zero.
            emptyTimer = 0f;

            if(cooldownTimer > 0)
            {
                cooldownTimer -= Time.deltaTime;
            }
            // Without this clamp, a negative remainder would fail every == 0f check and block
            // input for good.
            if(cooldownTimer < 0)
            {
                cooldownTimer = 0f;
            }
            if(stateCooldownTimer > 0)
            {
                stateCooldownTimer -= Time.deltaTime;
            }
            timeWithColor += Time.deltaTime;



            switch (state)
            {
                case CharacterSelectStates.inactive:

                    // Both skeletons are hidden and stopped while the slot is inactive.
                    hueSprite.enabled = false;
                    hueSprite.GetComponent<SkeletonAnimation>().enabled = false;
                    valSprite.enabled = false;
                    valSprite.GetComponent<SkeletonAnimation>().enabled = false;

                    bool gamePadCheck = true;

                    if (ownershipChecked && owned && costumesManager.Initialized())
                    {
                        // Online the slot activates without a button press; offline it waits for
                        // confirm on its own controller.
                        if (InputParser.GetMenuNextDown(controllerNum, false) || NetworkManager.instance)
                        {
                            if (gamePadCheck || !InputParser.GetMenuBackDown(InputParser.GetGamePad(), false))
                            {
                                // Joins only while fewer slots are in selection than the game's
                                // maximum player count.
                                if (costumesManager.InSelection() < gameManager.getMaxPlayers())
                                {
                                    state = CharacterSelectStates.controller;

                                    SoundManager.Play("GUI/MenuSelect", false, 1f, false);

                                    // stateCooldownTimer delays readying by 0.5 s, and the
                                    // cooldown is set to controllerAnimationTime, which the
                                    // controller state waits out before moving on.
                                    stateCooldownTimer = 0.5f;
                                    SetCooldown(controllerAnimationTime);
                                    // Run locally and sent as a buffered RPC to others, so clients
                                    // that join later also show the sprite.
                                    ShowFirstTime();
                                    if(PhotonNetwork.connected)
                                    {
                                        photonView.RPC("ShowFirstTime", PhotonTargets.OthersBuffered);
                                    }
                                    // The flag is set before the request, so input stays blocked
                                    // until AppearanceApproved delivers the pair the master client
                                    // actually grants for colour 0, costume 0.
                                    waitingForACostume = true;
                                    RequestColor(0, 0, false, false);
                                    for (int i = 0; i < controllerAppearance.Length; i++)
                                    {
                                        controllerAppearance[i].Initialize(InputParser.GetPlayerType(controllerNum), InputParser.GetPlayerChannel(controllerNum));
                                    }
                                    foreach (SpriteRenderer spr in animatedController.GetComponentsInChildren<SpriteRenderer>())
                                    {
                                        spr.enabled = true;
                                    }
                                    animatedController.GetComponent<ControllerAppearance>().Initialize(InputParser.GetPlayerType(controllerNum), InputParser.GetPlayerChannel(controllerNum));
                                    animatedController.GetComponentInChildren<Animator>().SetBool("Animate", true);


                                    //Colour Text in controller
                                    foreach (ColoredObject co in GetComponentsInChildren<ColoredObject>())
                                    {
                                        co.GoColor();
                                    }
                                }
                            }
                        }
                    }

                    break;
                case CharacterSelectStates.controller:

                    // Waits for the animation cooldown (doubled online by SetCooldown), then stops
                    // the controller animation and opens character selection.
                    if (cooldownTimer == 0)
                    {
                        animatedController.GetComponentInChildren<Animator>().SetBool("Animate", false);
                        state = CharacterSelectStates.characterSelect;
                    }

                    break;
                case CharacterSelectStates.characterSelect:

                    // Both start at the current costume; lastCostume keeps the unreduced index,
                    // which is the costume freed on the master client when cycling.
                    int nextCostumeNum = currentCostume;
                    int lastCostume = currentCostume;
                    bool toCharacter;

                    // The owner refreshes the controller appearance every frame and hides the
                    // animated controller's sprites.
                    if (owned)
                    {
                        for (int i = 0; i < controllerAppearance.Length; i++)
                        {
                            controllerAppearance[i].Initialize(InputParser.GetPlayerType(controllerNum), InputParser.GetPlayerChannel(controllerNum));
                        }
                        foreach (SpriteRenderer spr in animatedController.GetComponentsInChildren<SpriteRenderer>())
                        {
                            spr.enabled = false;
                        }
                    }


                    // Confirm readies only when a colour is held, both cooldowns have run out and
                    // no request is pending.
                    if (owned && InputParser.GetMenuNextDown(controllerNum, false) && currentColour != -1 && cooldownTimer == 0f && stateCooldownTimer <= 0 && !waitingForACostume)
                    {
                        CharacterReady();
                    }

                    // Backing out exists only offline; it frees the colour on the master client
                    // and returns the slot to inactive with its text whitened.
                    if (owned && !NetworkManager.instance && InputParser.GetMenuBackDown(controllerNum, false) && currentColour != -1 && cooldownTimer == 0f)
                    {
                        SoundManager.PlayMenuScroll(3);
                        
                        state = CharacterSelectStates.inactive;
                        if (!costumesManager.costumes[currentCostume].character)
                        {
                            currentCostume = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;
                        }
                        costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, currentCostume, playerNum);
                        SetCooldown(countdownTime);
                        currentSprite.enabled = false;
                        currentColour = -1;

                        foreach (ColoredObject co in GetComponentsInChildren<ColoredObject>())
                        {
                            co.GoWhite();
                        }
                    }

                    // Right cycles between base costumes and characters. From hue (0) it
                    // gender-swaps; from val (1) it goes to index 2 if any character is unlocked,
                    // otherwise it swaps; from a character it steps to the next index, and the
                    // last index wraps to 0.
                    if (owned && InputParser.GetHorizontal(controllerNum, false, false) > 0.5f && cooldownTimer == 0f && !waitingForACostume)
                    {
                        SoundManager.PlayMenuScroll(1);

                        //Only charcters and normal costumes allowed through
                        if (!costumesManager.costumes[currentCostume].character)
                        {
                            nextCostumeNum = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;
                        }

                        //Only save non-characters
                        if (nextCostumeNum < 2)
                        {
                            savedColour = currentColour;
                            savedCostume = currentCostume;
                        }

                        // Worked case: from 1 with characters unlocked, the else branch gives 2
                        // and toCharacter true; from a character at costumes.Length - 1 it gives
                        // 0.
                        if((nextCostumeNum == 1 && !costumesManager.GetAnyCharactersUnlocked()) || nextCostumeNum == 0)
                        {
                            nextCostumeNum = costumesManager.GetGenderSwapCostume(currentCostume);
                            toCharacter = false;
                        }
                        else
                        {
                            nextCostumeNum = nextCostumeNum == costumesManager.costumes.Length - 1 ? 0 : nextCostumeNum + 1;
                            toCharacter = true;
                        }

                        waitingForACostume = true;
                        // The old pair is freed before the new one is requested;
                        // waitingForACostume stays set until the master client answers.
                        costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, lastCostume, playerNum);
                        RequestColor(currentColour, nextCostumeNum, false, toCharacter);
                        SetCooldown(countdownTime);
                    }


                    // Left mirrors right. From val (1) it gender-swaps; from hue (0) it goes to
                    // the last index if characters are unlocked, otherwise it swaps; from a
                    // character it steps back, so from 2 it reaches 1.
                    if (owned && InputParser.GetHorizontal(controllerNum, false, false) < -0.5f && cooldownTimer == 0f && !waitingForACostume)
                    {
                        SoundManager.PlayMenuScroll(2);
                        //Only charcters and normal costumes allowed through
                        if (!costumesManager.costumes[currentCostume].character)
                        {
                            nextCostumeNum = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;
                        }

                        //Only save non-characters
                        if (nextCostumeNum < 2)
                        {
                            savedColour = currentColour;
                            savedCostume = currentCostume;
                        }

                        if(nextCostumeNum == 1 || (nextCostumeNum == 0 && !costumesManager.GetAnyCharactersUnlocked()))
                        {
                            nextCostumeNum = costumesManager.GetGenderSwapCostume(currentCostume);
                            toCharacter = false;
                        }
                        else
                        {
                            nextCostumeNum = nextCostumeNum == 0 ? costumesManager.costumes.Length - 1 : nextCostumeNum - 1;
                            toCharacter = true;
                        }

                        waitingForACostume = true;
                        costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, lastCostume, playerNum);
                        RequestColor(currentColour, nextCostumeNum, true, toCharacter);
                        SetCooldown(countdownTime);
                    }

                    // Colour selection opens only for non-character costumes, which is why the
                    // back path in colourSelect can always reduce the costume to base 0 or 1.
                    if (owned && InputParser.GetVertical(controllerNum, false, false) < -0.5f && currentColour != -1 && cooldownTimer == 0f && !costumesManager.costumes[currentCostume].character && !waitingForACostume)
                    {
                        SoundManager.PlayMenuScroll(0);
                        state = CharacterSelectStates.colourSelect;
                        SetCooldown(countdownTime);
                    }

                    break;

                case CharacterSelectStates.colourSelect:

                    int nextColour = -1;

                    if (owned && InputParser.GetMenuNextDown(controllerNum, false) && currentColour != -1 && cooldownTimer == 0f && stateCooldownTimer <= 0f && !waitingForACostume)
                    {
                        CharacterReady();
                    }

                    if (owned && !NetworkManager.instance && InputParser.GetMenuBackDown(controllerNum, false) && currentColour != -1 && cooldownTimer == 0f)
                    {
                        SoundManager.Play("GUI/MenuDeselect", false, 1f, false);

                        state = CharacterSelectStates.inactive;
                        // Reduced without a character check, because this state is entered only
                        // from a non-character costume.
                        currentCostume = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;
                        costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, currentCostume, playerNum);
                        SetCooldown(countdownTime);
                        currentSprite.enabled = false;
                        currentColour = -1;

                        foreach (ColoredObject co in GetComponentsInChildren<ColoredObject>())
                        {
                            co.GoWhite();
                        }
                    }

                    if (owned && InputParser.GetHorizontal(controllerNum, false, false) > 0.5f && cooldownTimer == 0f && !waitingForACostume)
                    {
                        SoundManager.PlayMenuScroll(1);

                        // Colours wrap over 0 to 8: right from 8 gives 0, and left from 0 gives 8.
                        nextColour = currentColour == 8 ? 0 : currentColour + 1;

                        // This is the base costume index (1 val, 0 hue), sent to
                        // the host as the costume the freed colour belonged to.
                        int baseCostume = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;
                        waitingForACostume = true;
                        costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, baseCostume, playerNum);
                        // The costume stays the same; only the colour changes, with the base
                        // costume freed and the direction passed along.
                        RequestColor(nextColour, currentCostume, false, false);
                        SetCooldown(countdownTime);
                    }


                    if (owned && InputParser.GetHorizontal(controllerNum, false, false) < -0.5f && cooldownTimer == 0f && !waitingForACostume)
                    {
                        SoundManager.PlayMenuScroll(2);

                        nextColour = currentColour == 0 ? 8 : currentColour - 1;

                        int baseCostume = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;
                        waitingForACostume = true;
                        costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, baseCostume, playerNum);
                        RequestColor(nextColour, currentCostume, true, false);
                        SetCooldown(countdownTime);
                    }

                    // Up returns to character selection; down, below, opens costume selection.
                    if (owned && InputParser.GetVertical(controllerNum, false, false) > 0.5f && currentColour != -1 && cooldownTimer == 0f && !waitingForACostume)
                    {
                        SoundManager.PlayMenuScroll(3);
                        state = CharacterSelectStates.characterSelect;
                        SetCooldown(countdownTime);
                    }

                    if (owned && InputParser.GetVertical(controllerNum, false, false) < -0.5f && currentColour != -1 && cooldownTimer == 0f && !waitingForACostume)
                    {
                        SoundManager.PlayMenuScroll(0);
                        state = CharacterSelectStates.costumeSelect;
                        SetCooldown(countdownTime);
                    }

                    break;
                case CharacterSelectStates.costumeSelect:

                    // Unlike the other states, this one has no waitingForACostume check, and
                    // costume stepping here changes the costume locally without asking the master
                    // client.
                    if (owned && InputParser.GetMenuNextDown(controllerNum, false) && currentColour != -1 && cooldownTimer == 0f && stateCooldownTimer <= 0f)
                    {
                        CharacterReady();
                    }

                    if (owned && !NetworkManager.instance && InputParser.GetMenuBackDown(controllerNum, false) && currentColour != -1 && cooldownTimer == 0f)
                    {
                        SoundManager.PlayMenuScroll(0);
                        state = CharacterSelectStates.inactive;
                        if (!costumesManager.costumes[currentCostume].character)
                        {
                            currentCostume = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;
                        }
                        costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, currentCostume, playerNum);
                        SetCooldown(countdownTime);
                        currentSprite.enabled = false;
                        currentColour = -1;

                        foreach (ColoredObject co in GetComponentsInChildren<ColoredObject>())
                        {
                            co.GoWhite();
                        }
                    }

                    // NextCostume and PrevCostume change currentCostume directly; the change
                    // reaches other clients through OnPhotonSerializeView.
                    if (owned && InputParser.GetHorizontal(controllerNum, false, false) > 0.5f && cooldownTimer == 0f)
                    {
                        SoundManager.PlayMenuScroll(1);


                        NextCostume();
                        SetCooldown(countdownTime);
                    }


                    if (owned && InputParser.GetHorizontal(controllerNum, false, false) < -0.5f && cooldownTimer == 0f)
                    {
                        SoundManager.PlayMenuScroll(2);
                        PrevCostume();
                        SetCooldown(countdownTime);
                    }


                    if (owned && InputParser.GetVertical(controllerNum, false, false) > 0.5 && currentColour != -1 && cooldownTimer == 0f)
                    {
                        SoundManager.PlayMenuScroll(3);
                        state = CharacterSelectStates.colourSelect;
                        SetCooldown(countdownTime);
                    }

                    break;
                case CharacterSelectStates.ready:

                    // The sprite stays hidden every frame while ready.
                    if (currentSprite)
                    {
                        currentSprite.enabled = false;
                    }

                    int gp = InputParser.GetGamePad() == -1 ? 0 : InputParser.GetGamePad();
                    if (owned && InputParser.GetMenuBackDown(controllerNum, false) && currentColour != -1 && cooldownTimer == 0f)
                    {
                        // In game mode 4 the gamepad slot cannot leave ready. Any other slot asks
                        // the master client with RequestBack, and BackApproved answers it.
                        if (playerNum != gp  || gameManager.gameMode != 4)
                        {
                            if (gameManager.gameMode == 4 && playerNum == InputParser.GetGamePad())
                            {
                                costumesManager.IWantOut();
                            }
                            else
                            {
                                costumesManagerPhotonView.RPC("RequestBack", PhotonTargets.MasterClient, playerNum);
                            }
                        }
                    }
                    break;
            }
            
            // Runs for any costume change, including ones from serialization or NextCostume.
            // redraw is true only when both costumes are non-characters on the same skeleton; for
            // example, hue to another hue costume gives true, and hue to a character gives false.
            if (prevCostume != currentCostume)
            {
                bool redraw = !costumesManager.costumes[prevCostume].character &&
                              !costumesManager.costumes[currentCostume].character &&
                              costumesManager.costumes[prevCostume].femaleSkeleton == costumesManager.costumes[currentCostume].femaleSkeleton;
                SwitchSprite(costumesManager.costumes[currentCostume].femaleSkeleton);
                currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.costumes[currentCostume], redraw, false);
            }

            // Online, the label is rewritten every frame from NetworkManager.playerNames, with
            // unknown characters removed and Japanese or English chosen from the name itself.
            if (NetworkManager.instance)
            {
                string playerName = NetworkManager.playerNames[playerNum];
                bool isJapanese = LocalizationDictionary.IsJapanese(playerName);
                LocalizationDictionary.RemoveUnknownCharacters(ref playerName, isJapanese);

                Language language = isJapanese ? Language.Japanese : Language.English;
                nameText.GetComponent<LocalizedText>().Write(playerName, false, language);
            }
            else if (changeName)
            {
                changeName = false;

                // Offline, characters show their costume name, and other costumes show the slot's
                // colour name followed by " val" or " hue".
                Costume costume = costumesManager.costumes[currentCostume];
                string name = "";
                if (costume.character)
                {
                    name = costume.name;
                }
                else if(costume.femaleSkeleton)
                {
                    name = costumesManager.GetColorName(playerNum) + " val";
                }
                else
                {
                    name = costumesManager.GetColorName(playerNum) + " hue";
                }
                // This one character name is shortened for the label.
                if(name == "space queen satura") name = "satura";
                nameText.gameObject.GetComponent<LocalizedText>().Write(name, false, Language.none);
            }

            // The skeleton is tinted with the slot's colour, except for the costume whose code is
            // "CLON", which is drawn in plain white.
            Color color = costumesManager.GetColor(playerNum);
            if (skeletonAnimation != null && costumesManager.costumes[currentCostume].code != "CLON")
            {
                skeletonAnimation.skeleton.R = color.r;
                skeletonAnimation.skeleton.G = color.g;
                skeletonAnimation.skeleton.B = color.b;
                skeletonAnimation.skeleton.A = color.a;
            }
            else if(skeletonAnimation != null)
            {
                skeletonAnimation.skeleton.R = 1f;
                skeletonAnimation.skeleton.G = 1f;
                skeletonAnimation.skeleton.B = 1f;
                skeletonAnimation.skeleton.A = 1f;
            }

            // The flag is set here and read at the start of the next frame, so the name refresh
            // lags one frame behind the change.
            if(prevColour != currentColour || prevCostume != currentCostume)
            {
                changeName = true;
            }
            prevColour = currentColour;
            prevCostume = currentCostume;
        }
    }

    /// <summary>
    /// owned is true for slots this client controls, or for every slot in offline mode. Online it
    /// takes over the PhotonView and sets controllerNum to the count of controlled slots below
    /// playerNum; for example, slotsIControl [false, true, true] with playerNum 2 gives 1.
    /// </summary>
    public void CheckOwnership()
    {
        owned = NetworkManager.slotsIControl[playerNum] || PhotonNetwork.offlineMode;

        if (owned && NetworkManager.instance)
        {
            if(!photonView)
            {
                photonView = PhotonView.Get(this);
            }

            if (photonView.ownerId != NetworkManager.instance.getID()) photonView.TransferOwnership(NetworkManager.instance.getID());

            int controllerNum = 0;
            for (int i = 0; i < playerNum; i++)
            {
                if (NetworkManager.slotsIControl[i])
                {
                    controllerNum++;
                }
            }
            this.controllerNum = controllerNum;
        }
        ownershipChecked = true;
    }

    /// <summary>
    /// Marks the slot ready locally, plays the costume's voice line, then sends the master client
    /// the costume code and skeleton before the ready flag.
    /// </summary>
    public void CharacterReady()
    {
        state = CharacterSelectStates.ready;
        PlayReadySound(costumesManager.costumes[currentCostume].femaleSkeleton, costumesManager.GetCharacterCode(playerNum));
        SetCooldown(countdownTime);

        //Tell other players
        costumesManagerPhotonView.RPC("SetAppearance", PhotonTargets.MasterClient, playerNum, costumesManager.costumes[currentCostume].code, costumesManager.costumes[currentCostume].femaleSkeleton);
        //Tell other players this player is READY!
        costumesManagerPhotonView.RPC("SetReadyPlayers", PhotonTargets.MasterClient, playerNum, true);
    }


    /// <summary>
    /// Master client's answer to RequestBack. Only the owner reacts: it shows the sprite again,
    /// returns to characterSelect and clears its ready flag on the master client.
    /// </summary>
    [RPC]
    public void BackApproved()
    {

        if (owned)
        {
            SoundManager.Play("GUI/MenuDeselect", false, 1f, false);
            currentSprite.enabled = true;
            state = CharacterSelectStates.characterSelect;
            SetCooldown(countdownTime);

            //Tell other players this player is no longer ready
            costumesManagerPhotonView.RPC("SetReadyPlayers", PhotonTargets.MasterClient, playerNum, false);
        }
    }

    /// <summary>
    /// Applies a granted pair. It is ignored before the manager and ownership are known, and for
    /// out-of-range costume indices; in those cases waitingForACostume stays set so AskAgain can
    /// resend. redraw is true when both the old and new costumes are non-characters.
    /// </summary>
    [RPC]
    public void AppearanceApproved(int newColour, int newCostume)
    {
        if(costumesManager && ownershipChecked)
        {
            if (!IsCostumeIndex(newCostume))
            {
                return;
            }

            waitingForACostume = false;

            bool redraw = !costumesManager.costumes[currentCostume].character &&
                          !costumesManager.costumes[newCostume].character;
            currentColour = newColour;
            currentCostume = newCostume;
            SwitchSprite(costumesManager.costumes[newCostume].femaleSkeleton);
            currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.costumes[newCostume], redraw, false);

            // The tint comes from costumesManager.GetColor(playerNum), not from newColour.
            Color color = costumesManager.GetColor(playerNum);
            if (costumesManager.costumes[currentCostume].code != "CLON")
            {
                skeletonAnimation.skeleton.R = color.r;
                skeletonAnimation.skeleton.G = color.g;
                skeletonAnimation.skeleton.B = color.b;
                skeletonAnimation.skeleton.A = color.a;
            }
            else
            {
                skeletonAnimation.skeleton.R = 1f;
                skeletonAnimation.skeleton.G = 1f;
                skeletonAnimation.skeleton.B = 1f;
                skeletonAnimation.skeleton.A = 1f;
            }

            //Ready color text
            foreach (ColoredObject co in GetComponentsInChildren<ColoredObject>())
            {
                co.GoColor();
            }
        }

    }


    /// <summary>
    /// Remote slots only; the value 0 is ignored, so this RPC never sets that state.
    /// </summary>
    [RPC]
    public void UpdateState(int newState)
    {
        if(ownershipChecked && !owned && newState != 0)
        {
            state = (CharacterSelectStates)newState;
        }
    }

    /// <summary>
    /// Shows the current skeleton and resets the colour to the slot's default. It does nothing
    /// until SwitchSprite has set currentSprite.
    /// </summary>
    [RPC]
    void ShowFirstTime()
    {
        if(currentSprite && costumesManager && ownershipChecked)
        {
            currentSprite.enabled = true;
            currentSprite.GetComponent<SkeletonAnimation>().enabled = true;
            currentColour = playerNum;
        }
    }

    /// <summary>
    /// Sends the request to the master client and stores the arguments for AskAgain.
    /// </summary>
    private void RequestColor(int colour, int costume, bool backwards, bool character)
    {
        costumesManagerPhotonView.RPC("RequestColor", PhotonTargets.MasterClient, colour, costume, playerNum, backwards, character);

        rememberColour = colour;
        rememberCostume = costume;
        rememberBackwards = backwards;
        rememberCharacter = character;

    }

    /// <summary>
    /// Resends the stored request, but only while an answer is still pending.
    /// </summary>
    public void AskAgain()
    {
        if (waitingForACostume)
        {
            RequestColor(rememberColour, rememberCostume, rememberBackwards, rememberCharacter);
        }
    }

    /// <summary>
    /// Steps forward, wrapping past the last index to 0, and skips characters, costumes on the
    /// other skeleton and locked costumes. For example, with 10 costumes and currentCostume 9, the
    /// first step goes to 0.
    /// </summary>
    private void NextCostume()
    {
        bool target = costumesManager.costumes[currentCostume].femaleSkeleton;
        do
        {
            if(currentCostume > costumesManager.costumes.Length -2)
            {
                currentCostume = 0;
            }
            else
            {
                currentCostume++;
            }
        }
        while (costumesManager.costumes[currentCostume].character || costumesManager.costumes[currentCostume].femaleSkeleton != target || costumesManager.costumes[currentCostume].locked);

        currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.costumes[currentCostume], true, false);
        SetCooldown(countdownTime);
    }

    /// <summary>
    /// Mirror of NextCostume: it steps backward, wrapping from 0 to costumes.Length - 1, with the
    /// same skip rules.
    /// </summary>
    private void PrevCostume()
    {
        bool target = costumesManager.costumes[currentCostume].femaleSkeleton;
        do
        {
            if (currentCostume < 1)
            {
                currentCostume = costumesManager.costumes.Length - 1;
            }
            else
            {
                currentCostume--;
            }
        }
        while (costumesManager.costumes[currentCostume].character || costumesManager.costumes[currentCostume].femaleSkeleton != target || costumesManager.costumes[currentCostume].locked);

        currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.costumes[currentCostume], true, false);
        SetCooldown(countdownTime);
    }

    /// <summary>
    /// Bounds check for costume indices that arrive over the network. It fetches the manager from
    /// GameManager when the cached reference is not yet set.
    /// </summary>
    private bool IsCostumeIndex(int index)
    {
        CostumesManager manager = costumesManager ? costumesManager : GameManager.instance.GetComponent<CostumesManager>();
        return manager && manager.costumes != null && index >= 0 && index < manager.costumes.Length;
    }

    /// <summary>
    /// The cooldown is doubled whenever a NetworkManager exists; for example, a countdownTime of
    /// 0.2 s becomes 0.4 s online.
    /// </summary>
    private void SetCooldown(float time)
    {
        cooldownTimer = time;
        if(NetworkManager.instance)
        {
            cooldownTimer *= 2f;
        }
    }

    /// <summary>
    /// true selects the val skeleton and false the hue one. Exactly one renderer and animation
    /// stays enabled, and currentSprite and skeletonAnimation follow it for dressing and tinting.
    /// </summary>
    private void SwitchSprite(bool val)
    {
        hueSprite.enabled = !val;
        hueSprite.GetComponent<SkeletonAnimation>().enabled = !val;
        valSprite.enabled = val;
        valSprite.GetComponent<SkeletonAnimation>().enabled = val;

        currentSprite = val ? valSprite : hueSprite;

        skeletonAnimation = currentSprite.GetComponent<SkeletonAnimation>();
    }

    void PlayReadySound(bool isVal, string costumeCode)
    {
        SoundManager.PlayVoice("Select", isVal, 0, 2, costumeCode);
    }

    /// <summary>
    /// The writer sends five values and the reader must read them in the same order. Remote state
    /// is applied only on non-owned slots and never as inactive.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(state);
            stream.SendNext(currentColour);
            stream.SendNext(currentCostume);
            stream.SendNext(prevColour);
            stream.SendNext(prevCostume);
        }
        else
        {
            CharacterSelectStates receivedState = (CharacterSelectStates)(int)stream.ReceiveNext();
            if (ownershipChecked && !owned  && receivedState != CharacterSelectStates.inactive)
            {
                state = receivedState;
            }
            int receivedColour = (int)stream.ReceiveNext();
            int receivedCostume = (int)stream.ReceiveNext();
            int receivedPrevColour = (int)stream.ReceiveNext();
            int receivedPrevCostume = (int)stream.ReceiveNext();

            // If either costume index is out of range, the whole update is dropped, including the
            // colour.
            if (!IsCostumeIndex(receivedCostume) || !IsCostumeIndex(receivedPrevCostume))
            {
                return;
            }

            currentColour = receivedColour;
            currentCostume = receivedCostume;
            prevColour = receivedPrevColour;
            prevCostume = receivedPrevCostume;

            // This redraw check, unlike the one in Update, does not compare skeletons, and it
            // tints without the "CLON" exception.
            if (skeletonAnimation && costumesManager && costumesManager.Initialized())
            {
                bool redraw = !costumesManager.costumes[prevCostume].character &&
                              !costumesManager.costumes[currentCostume].character;
                Color color = costumesManager.GetColor(playerNum);
                skeletonAnimation.skeleton.R = color.r;
                skeletonAnimation.skeleton.G = color.g;
                skeletonAnimation.skeleton.B = color.b;
                skeletonAnimation.skeleton.A = color.a;

                SwitchSprite(costumesManager.costumes[currentCostume].femaleSkeleton);
                currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.costumes[currentCostume], redraw, false);
            }
        }

    }

}
