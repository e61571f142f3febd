/*
 * Runs the gameplay HUD. It swaps panels between on-foot controls, mini-games, conversations and
 * vehicle driving, and turns button, tilt and wheel input into calls on the player vehicle's
 * VehicleParent. Button handlers mostly set the public static flags and make a few direct vehicle
 * calls. FixedUpdate reads those flags on every physics step once the object tagged "Player2" is
 * found, and writes steer, throttle, brake and e-brake, so the flags are the state the two share.
 * Start resets the flags, works out the star time limits for the current episode and level, and
 * lowers the music, which OnDestroy raises again. Conversation buttons pass through to
 * GameplayManager's deal handler.
 */
using UnityEngine;
using System.Collections;
using EVP;
using UnityEngine.UI;
using System;
using Utilities;

public class HUDMenuEventListner : MonoBehaviour {

	[Header("Canvas Components")]
	public Canvas GameplayCanvas;
	/// <summary>
	/// Joystick is the on-foot movement control. The mini-game toggles hide it while their own
	/// controls are up, and QuitConvo and SwitchToPlayerControls bring it back.
	/// </summary>
	public GameObject Joystick, TouchPad, PlayerControls, AxeButton, ShootButton;
	public Image HealthBar;
    public UGUICrossHair Crosshair;
	
	[Header("Melody Game Stuff")]
	public GameObject MelodyGame;
	public  MelodyGameManager melodyGameManager;
	public Text melodyChords;

	[Header("Fruit Game Stuff")]
	public GameObject FruitGame, ShakeTreeButton, MessagePanel;
	public Text MessageText;
	
	[Header("Conversation Stuff")]
	public GameObject ConversationBox;
	public Text ConversationText;
	public GameObject NextButton, OfferWall, OfferRejectionButton;
	/// <summary>
	/// Filled by position from the current dealer's Deals in PopulateSnippets, so snippet i shows
	/// deal i.
	/// </summary>
	public OfferSnippet[] offers;
	public GameObject StartConvoButton, QuitConversation;
	public GameObject ResultantPanel;
	public Text ResultantText, CurrentSheeps, Target, CurrentMoney;
	public GameObject DealingHud;

	public GameObject ErrorMessage;
    [Header("Grains Throw")]
    public GameObject GrainsThrowButton;

    [Header("Scare Crow Game")]
    public GameObject GameCanvas;

    [Header("Fix Fence Game")]
    public GameObject FenceGameCanvas;

    [Header("Fishing Game")]
    public GameObject FishingGame; 
    
    [Header("Engine Repair Game")]
    public GameObject EngineGame;

	// objects
	GameObject player1 = null;
    [Header("NGUI Components")]
	public UILabel speedLabel;
	public UILabel gearLabel;
	public UISprite rpmSprite;
	public UISprite boostSprite;
	public UILabel stuntLabel;
	public UILabel camheightLabel;
	public UILabel camDistanceLabel;
	public GameObject respawnBtn;
	public GameObject alertSprite;
	public GameObject leftRespawnBtn;
	public GameObject tutorialPanel;
	public GameObject boostBtn;
	/// <summary>
	/// Overlay pieces switched as a group by ShowRevTut and HideRevTut. BL, BR and RR are also the
	/// drive controls that SwitchToDriveControls, SwitchToPlayerControls and ToggleAI show and
	/// hide.
	/// </summary>
	public GameObject TT,TL,LL,BL,BR,RR,TR, CC;

    


	//public member variables
	public static bool isReverse = false;
	public static bool isBrakePressed = false;
    public static bool isAccel = false;
    public static bool isLeft = false;
    public static bool isRight = false;
    public static bool isBoost = false;
    public static bool isBackDrive = false;

    public static bool isReverseForKeyboard = false;
    public static bool isAccelForKeyboard = false;

    GameObject car;


    /// <summary>
    /// steerPressedTime moves by factor on each step while a steer button is held and is set back
    /// to 0 on release.
    /// </summary>
    public static float steerPressedTime = 0f, accelPressedTime = 0f, brakePressedTime = 0f;

	public static bool isReset = false;


	VehicleStats stats;
	// ref to the vehicle parent object. Used to get the input to the vehicle.
	public VehicleParent vp;
	StuntDetect stunt;



	/// <summary>
	/// Seconds driven since the first accelerate press, plus anything passed to AddTime. It is
	/// compared with the three limits below to rate stars.
	/// </summary>
	float time;
	float timeFor3Stars;
	float timeFor2Stars;
	float timeFor1Stars;

    int starsForCurrentLevel
    {
        get;
        set;
    }
    float timeBonusfactor
    {
        get;
        set;
    }


    Constants.CameraAngle cameraPosition;
	float stuntTextShowTime;
	bool isStuntLabelShown = false;
	public static bool isTutorialShown;
	public static bool isSpringTutorialShown = false;
	DeviceOrientation orientation;
	public static bool wrongParkingText = false;
	public static float ignoreStuntTextTime;
	public static bool boostIndicator = false;
	public static bool respawnIndicator = false;
	/// <summary>
	/// True while an accelerate press has halved the music volume, so the halving is applied once
	/// and undone once.
	/// </summary>
	bool soundChanged;
	public GameObject boostArrowIndicator;
	public GameObject respawnArrowIndicator;
	public void Toggle_FishingGame(bool b){
		FishingGame.SetActive(b);
	}
	/// <summary>
	/// The default empty string clears the chord text, and any other string is appended, so "C"
	/// then "G" shows "CG".
	/// </summary>
	public void SetChord(string t = ""){
		if (t == string.Empty){
			melodyChords.text = t;
		} else {
			melodyChords.text+=t;
		}
	}

    /// <summary>
    /// b true shows the puzzle canvas and hides player controls; b false does the reverse.
    /// </summary>
    public void TogglePuzzleGameCanvs(bool b){
		GameCanvas.SetActive(b);
		PlayerControls.SetActive(!b);
    }

	public void Toggle_EngineGame(bool b){
		EngineGame.SetActive(b);
		PlayerControls.SetActive(!b);
    }

	/// <summary>
	/// Reads dealer.Deals by the same index as each snippet, so the dealer needs at least as many
	/// deals as there are snippets.
	/// </summary>
	public void PopulateSnippets(Dealer dealer){
		for (int i = 0; i < offers.Length; i++){
			offers[i].Text.text = dealer.Deals[i].DealDetails;
		}
	}

	public void ConvoMessage(string Text){
		ConversationText.text = Text;
		ConversationBox.SetActive(true);
	}

	public void Toggle_Fence_Game(bool b){
		FenceGameCanvas.SetActive(b);
	}

	public void Toggle_Shake_Tree_Controls(bool b){
		ShakeTreeButton.SetActive(b);
		Joystick.SetActive(!b);
	}

	/// <summary>
	/// Must be started with StartCoroutine. On level 2 a request to show the joystick becomes a
	/// hide, while hide requests pass through unchanged. The change lands after WaitTime seconds of
	/// scaled time, so a pause holds it back.
	/// </summary>
	public IEnumerator Toggle_Joystick(float WaitTime, bool b){
		Debug.Log("Call to toggle joystick");
		if (UserPrefs.currentLevel == 2 && b){
			b = false;
		}
		yield return new WaitForSeconds(WaitTime);
		Joystick.SetActive(b);
	}

	/// <summary>
	/// Opens the dialogue with only the Next button visible. GameplayManager starts the
	/// conversation before the snippets are filled from its current dealer.
	/// </summary>
	public void StartConversation(){
		Joystick.SetActive(false);
		ConversationBox.SetActive(true);
		OfferWall.SetActive(false);
		OfferRejectionButton.SetActive(false);
		QuitConversation.SetActive(false);
		NextButton.SetActive(true);
		GameplayManager.Instance.StartConversation();
		PopulateSnippets(GameplayManager.Instance.dealHandler.CurrentDealer);
	}

	public void NextMessage(bool DoubleIncrement = false){
		GameplayManager.Instance.dealHandler.NextDialogue(DoubleIncrement);
	}

	/// <summary>
	/// Accept and reject both advance the deal handler's dialogue; reject passes DoubleIncrement
	/// true instead of false.
	/// </summary>
	public void AcceptOffer(){
		NextMessage(false);
	}

	public void AcceptDeal(int Index){
		GameplayManager.Instance.dealHandler.ProcessOffer(Index);
	}

	public void RejectOffer(){
		NextMessage(true);
	}

	/// <summary>
	/// Level 2 keeps the joystick hidden here, matching Toggle_Joystick.
	/// </summary>
	public void QuitConvo(){
		if (UserPrefs.currentLevel != 2){
			Joystick.SetActive(true);
		}
		GameplayManager.Instance.dealHandler.QuitConversation();
		ConversationBox.SetActive(false);
	}

	/// <summary>
	/// A positive ForTime schedules HideMessagePanel by name after that many seconds. The default
	/// -10, zero or any negative value leaves the panel up until HideMessagePanel is called.
	/// Because Invoke uses the method's name as a string, renaming HideMessagePanel quietly stops
	/// the auto-hide.
	/// </summary>
	public void ShowMessage(string Message, float ForTime = -10f){
		bool autoHide = ForTime > 0f;
		MessageText.text = Message;
		MessagePanel.SetActive(true);
		if (autoHide){
			Invoke("HideMessagePanel", ForTime);
		}
	}

	public void HideMessagePanel(){
		MessagePanel.SetActive(false);
	}

	/// <summary>
	/// Hands the screen to driving: joystick and touch pad go, and BL, BR, the forward-drive button
	/// and the progress bar that Start hid come on.
	/// </summary>
	public void SwitchToDriveControls(){
		Joystick.SetActive(false);
		TouchPad.SetActive(false);
		BR.SetActive(true);
		BL.SetActive(true);
		btnFwdDrive.SetActive(true);
		progressBarAnim.gameObject.SetActive(true);
	}

	/// <summary>
	/// Turns off the Canvas component, so everything under it stops drawing while the GameObjects
	/// stay active.
	/// </summary>
	public void EnableHud(bool value){
		GameplayCanvas.enabled = value;
	}

	public void TriggerMelodyGame(MelodyData data){
		Joystick.SetActive(false);
		melodyGameManager.GameData = data;
		MelodyGame.SetActive(true);
	}

	public void ToggleFruitGame(FruitGameData data){
		FruitGame.SetActive(true);
		Joystick.SetActive(false);
		FruitGameHandler.Instance.GameData = data;
	}

	/// <summary>
	/// Reverses SwitchToDriveControls, except that the forward-drive button and progress bar are
	/// left as they are.
	/// </summary>
	public void SwitchToPlayerControls(){
		Joystick.SetActive(true);
		TouchPad.SetActive(true);
		BR.SetActive(false);
		BL.SetActive(false);
	}

	public void Toggle_AxeControls(bool b){
		Joystick.SetActive(!b);
		AxeButton.SetActive(b);
	}

	public void Toggle_ShootingControls(bool b){
		Joystick.SetActive(!b);
		ShootButton.SetActive(b);
		Crosshair.gameObject.SetActive(b);
	}

	//soundmanager audio
	AudioSource soundManagerAudio;

	/// <summary>
	/// Destroys the object tagged "Loading" three seconds after Start starts this coroutine.
	/// </summary>
	IEnumerator DestroyLoading()
	{
		yield return new WaitForSeconds(3f);
		Destroy(GameObject.FindGameObjectWithTag("Loading"));
	}

	// Use this for initialization
	void Start () {
        // Start's steps depend on each other: the progress animator lookup comes before anything
        // that uses it, and the flags are reset before the star limits are set and the e-brake is
        // applied.
        SingeltonBase<GameManager>.Instance.CPShown = false;
        // The animator sits on the progress label's parent. That object stays hidden until
        // SwitchToDriveControls shows it, and UpdateProgressBar and DisableAIButton use this
        // reference.
        progressBarAnim = progressLabel.transform.parent.GetComponent<Animator>();
        progressBarAnim.gameObject.SetActive(false);

        SingeltonBase<GameManager>.Instance.CPShown = false;

        // Every sixth level (6, 12, ...) sets ShowCategory false; all other levels set it true.
        if (UserPrefs.currentLevel % 6 == 0)
        {
            UserPrefs.ShowCategory = false;
        }
        else
            UserPrefs.ShowCategory = true;



        SingeltonBase<GAManager>.Instance.LogProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "indoor", "LevelStart", "Level" + UserPrefs.currentLevel,0);

        UserPrefs.islevelStart = true;
        StartCoroutine(DestroyLoading());
		// The device orientation is recorded once here; the tilt steering branch in FixedUpdate
		// compares against it.
		orientation = Input.deviceOrientation;
		isBrakePressed= false;
		isReverse = false;
		isAccel = false;
		isLeft = false;
		isRight = false;
		steerPressedTime = 0;
		accelPressedTime = 0;
		brakePressedTime = 0;

		isReset = false;
		rpmSprite.fillAmount = 0f;
		time = 0;
		wrongParkingText = false;
        isTutorialShown = false;
		ignoreStuntTextTime = Time.time;
		// Stops the boost button's scale pulse and hides its arrow until something sets them
		// again.
		boostIndicator = false; boostBtn.GetComponent<TweenScale>().enabled = false;
		boostArrowIndicator.SetActive(false);
		if(GameObject.Find("SoundManager"))
		{
			soundManagerAudio = GameObject.Find("SoundManager").GetComponent<AudioSource>();
			// Lowers the music to 80%. OnDestroy multiplies by 1.25 to undo it (0.8 × 1.25 = 1).
			soundManagerAudio.volume = soundManagerAudio.volume * 0.8f;
		}

        isBackDrive = false;
        btnRwdDrive.SetActive(false);


        SingeltonBase<SubMenusManager>.Instance.SetHud(gameObject);
        // Kids mode stretches every star time limit by half again.
        if (Constants.GameMode == Constants.GAME_MODE.KIDS)
        {
            timeBonusfactor = 1.5f;
        }
        else
        {
            timeBonusfactor = 1f;
        }

        // Episode and level are 1-based, so episode 1, level 1 reads entry [0, 0].
        float timeBest = Constants.timePerLevel[UserPrefs.currentEpisode - 1, UserPrefs.currentLevel - 1];

        // 3 Stars
        timeFor3Stars = timeBest - ((Constants.timeSlabForStars[0] / 100f) * timeBest);

        // 2 Stars
        timeFor2Stars = timeBest - ((Constants.timeSlabForStars[1] / 100f) * timeBest);

        // 1 star
        timeFor1Stars = timeBest - ((Constants.timeSlabForStars[2] / 100f) * timeBest);
        // For example, a best time of 100 and a slab of 20 give 100 − 0.2 × 100 = 80 seconds,
        // which kids mode stretches to 120.
        timeFor3Stars *= timeBonusfactor;
        timeFor2Stars *= timeBonusfactor;
        timeFor1Stars *= timeBonusfactor;
        starsForCurrentLevel = 0;

        // vp can still be null here because FixedUpdate finds the car later. FixedUpdate therefore
        // applies the e-brake again on its first step with a vehicle and then clears isLevelStart.
        isLevelStart = true;
        if (isLevelStart)
        {
            isBrakePressed = true;
            if(vp!=null)
                vp.SetEbrake(1);
        }
    }      



    IEnumerator SetCameraAdjustments()
    {   // Wait for camera initialisation.
        yield return new WaitForSeconds(0.5f);
        Camera.main.GetComponent<CameraControl>().SetCameraAdjustments(cameraPosition);
    }

    bool isFirstTime = true;
    bool isLevelStart = true;

    /// <summary>
    /// accelerometerFactor picks the steering input: 0 is the on-screen wheel, 1 is device tilt and
    /// 2 is the left/right buttons. FixedUpdate switches on the same value, so any other value
    /// leaves these controls as they are and applies no steering.
    /// </summary>
    public void InitializeControls()
    {
        if (UserPrefs.accelerometerFactor == 0)
        {
            leftSteerBtn.SetActive(false);
            rightSteerBtn.SetActive(false);
            steeringWheel.gameObject.SetActive(true);
        }
        else if (UserPrefs.accelerometerFactor == 1)
        {
            leftSteerBtn.SetActive(false);
            rightSteerBtn.SetActive(false);
            steeringWheel.gameObject.SetActive(false);
        }
        else if (UserPrefs.accelerometerFactor == 2)
        {
            leftSteerBtn.SetActive(true);
            rightSteerBtn.SetActive(true);
            steeringWheel.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Steering change per physics step for the buttons. Holding left from 0 reaches −1 after about
    /// 100 steps, and the check then holds it at −1.
    /// </summary>
    float factor = 0.01f;
    
	/// <summary>
	/// Awake runs before Start and before any FixedUpdate, so the steering controls match the saved
	/// setting from the first frame.
	/// </summary>
	void Awake(){
        InitializeControls();
    }

	void OnDestroy()
    {
        //revert back back music when first level appeared
        if (soundManagerAudio)
        {
            // Undoes Start's 0.8 lowering.
            soundManagerAudio.volume*=1.25f;
            // An accelerate still held also gives back its halving.
            if (soundChanged)
                soundManagerAudio.volume *= 2f;
        }   
    }

	void FixedUpdate()
    {
        // On the first four levels, a tap closes the tutorial only after both the level camera
        // animation and CamAnimation have finished.
        if (UserPrefs.currentLevel <= 4)
        {
            if (isTutorialShown || isSpringTutorialShown)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    if (FindObjectOfType<LevelCameraControl>().isAnimationEnded && CamAnimation.isFinished)
                    {
                        isTutorialShown = false;
                        tutorialPanel.SetActive(false);
                    }
                }
            }
            
        }
        // Update the objects
		if (car == null) {
			// The search repeats on every step until the car exists. Until then the method returns
			// here, so labels and vehicle input stay idle.
			car = GameObject.FindWithTag("Player2");
			if(car!=null)
			{
				vp = car.GetComponent<VehicleParent>();
                stats = car.GetComponent<VehicleStats>();
			}
			if (car == null) {
				return;
			}
		}

		speedLabel.text = ((int)stats.Speed).ToString();
		gearLabel.text = stats.Gear;
		// RPM is shown against a 9000 full scale, so 4500 rpm fills half the sprite.
		rpmSprite.fillAmount = stats.RPM/9000f;


        // Stars are recomputed only during gameplay and before WheelControllerGenericNew reports
        // the level finished, so the count stops changing at the finish.
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() == GameManager.GameState.GAMEPLAY && !WheelControllerGenericNew.isLevelFinished)
        {
            //increase game play time.
            if (userStartedDriving)
                time += Time.deltaTime;
            // Fewer seconds give more stars: within timeFor3Stars 3, then 2 and 1, else 0.
            starsForCurrentLevel = time <= timeFor3Stars ? 3 : time <= timeFor2Stars ? 2 : time <= timeFor1Stars ? 1 : 0;
            // making technical fluctuations in time tolerable.
            if ((time % 1 > 0.0f && time % 1 < 0.3f))
                UserPrefs.starsForCurrentLevel = starsForCurrentLevel;
        }


        //sterring

        if (UserPrefs.accelerometerFactor == 2)
        {
            // Button steering ramps instead of jumping: each step moves the steer input by factor
            // toward −1 or 1.
            if (isLeft)
            {
                steerPressedTime -= factor;
                if (vp != null)
                    vp.SetSteer((vp.steerInput > -1) ? vp.steerInput - factor : -1);
            }
            else if (isRight)
            {
                steerPressedTime += factor;
                if (vp != null)
                    vp.SetSteer((vp.steerInput < 1) ? vp.steerInput + factor : 1);
            }
        }
        else if (UserPrefs.accelerometerFactor == 1)
        {
            // accelerometer
            if (Input.acceleration.x * 2f < -0.2f || Input.acceleration.x * 2f > 0.2f)
            {
                // Tilt counts only past ±0.1 on x (the doubled value past ±0.2) and is then scaled
                // by 1.5, so x = 0.4 steers 0.6 and x = 0.05 steers 0.
                if (orientation == Input.deviceOrientation)
                {
                    vp.SetSteer(Input.acceleration.x * 1.5f);
                }
                else
                {
                    vp.SetSteer(Input.acceleration.x * 1.5f);
                }
            }
            else
            {
                vp.SetSteer(0f);
            }
        }
        else if (UserPrefs.accelerometerFactor == 0)
        {
            vp.SetSteer(steeringWheel.GetInput());
        }

        // With back-drive on, the accelerate button applies brake input 1 instead of throttle.
        // Either way, the first press starts the level clock.
        if (isAccel)
        {
            if (isBackDrive)
            {
                if (vp != null)
                    vp.SetBrake(1);
            }
            else
            {
                if (vp != null)
                    vp.SetAccel(1);
            }

            userStartedDriving = true;
        }

        // Keyboard driving
        if (isAccelForKeyboard)
        {
            // If both keyboard flags are set, forward wins.
            if (vp != null)
                vp.SetAccel(1);
        }
        else if (isReverseForKeyboard)
        {
            {
                if (vp != null)
                    vp.SetBrake(1);
            }
        }

        if(isLevelStart)
        {
            isBrakePressed = true;
            vp.SetEbrake(1);
            isLevelStart = false;
        }
        // Handbrake
        if (isBrakePressed)
        {
            // The e-brake is rewritten on every step from isBrakePressed, which overrides any
            // value a handler set in between. For example, onReleaseBrake's 0.2 lasts only until
            // the next step writes 0.
            vp.SetEbrake(1);
        }
        else
            vp.SetEbrake(0);


        // We don't need these unless they are enabled in the menu. Boost is left to the boost
        // pickup, which ends its own boost.
        vp.SetPitch(0);
        vp.SetYaw(0);
        vp.SetRoll(0);

        vp.SetUpshift(0);
        vp.SetDownshift(0);
    }
    /// <summary>
    /// Shows the text on the stunt label and shows or hides that label with status.
    /// </summary>
    public void ShowWrongParking(string text, bool status)
    {
        stuntLabel.text = text;
        stuntLabel.gameObject.SetActive(status);
    }

    #region Button_Events

    
    /// <summary>
    /// Time.timeScale 0 also stops FixedUpdate, so neither input nor the level clock moves while
    /// paused. AddTime sets the scale back to 1.
    /// </summary>
    public void onClickPauseButton()
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;
        Time.timeScale = 0;
        SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.BUTTONCLICKSOUND, GameManager.GameState.PAUSED);
    }
    
    /// <summary>
    /// Like the other four camera buttons, this acts only during gameplay and passes a fixed angle
    /// to the main camera's CameraControl.
    /// </summary>
    public void OnClickCameraFront()
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;
        Camera.main.GetComponent<CameraControl>().SetCameraAdjustments(Constants.CameraAngle.CAMERA_FRONT);
    }

    public void OnClickCameraBack()
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;
        Camera.main.GetComponent<CameraControl>().SetCameraAdjustments(Constants.CameraAngle.CAMERA_BACK);
    }

    public void OnClickCameraRight()
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;
        Camera.main.GetComponent<CameraControl>().SetCameraAdjustments(Constants.CameraAngle.CAMERA_RIGHT);
    }

    public void OnClickCameraLeft()
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;
        Camera.main.GetComponent<CameraControl>().SetCameraAdjustments(Constants.CameraAngle.CAMERA_LEFT);
    }

    public void OnClickCameraTop()
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;
        Camera.main.GetComponent<CameraControl>().SetCameraAdjustments(Constants.CameraAngle.CAMERA_TOP);
    }
    

    public void onClickCameraButton()
    {
    }
    /// <summary>
    /// Pressing this button turns isBackDrive on, so accelerate then brakes the vehicle. The button
    /// swaps itself for the rear-drive button.
    /// </summary>
    public void onClickFwdDrive()
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        isBackDrive = true;

        if (vp != null)
            vp.SetEbrake(0);

        if (vp != null)
            vp.SetBrake(0);
        btnFwdDrive.SetActive(false);
        btnRwdDrive.SetActive(true);
    }

    /// <summary>
    /// Turns back-drive off and clears isReverse and brake input through onReleaseAccelerateBack
    /// before swapping the buttons back.
    /// </summary>
    public void onClickRwdDrive()
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        isBackDrive = false;

        onReleaseAccelerateBack();

        btnFwdDrive.SetActive(true);
        btnRwdDrive.SetActive(false);
    }

    /// <summary>
    /// Clears the respawn hint and its pulse, then respawns through the first
    /// WheelControllerGenericNew in the scene.
    /// </summary>
    public void onPressRespawn(bool isDown)
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        respawnIndicator = false;
        leftRespawnBtn.GetComponent<TweenScale>().enabled = false;
        respawnArrowIndicator.SetActive(false);

        FindObjectOfType<WheelControllerGenericNew>().Respawn();
    }

    /// <summary>
    /// Only sets isReverse and releases the e-brake. No drive input is written to the vehicle here.
    /// </summary>
    public void onPressAccelerateBack(bool isDown)
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        isReverse = true;

        if (vp != null)
            vp.SetEbrake(0);

        isBrakePressed = false ;
    }

    public void onReleaseAccelerateBack()
    {

        isReverse = false;

        if (vp != null)
            vp.SetBrake(0);
    }

    /// <summary>
    /// Clears both brakes and sets isAccel, which FixedUpdate turns into throttle or brake
    /// depending on isBackDrive. isReverse follows isBackDrive.
    /// </summary>
    public void onPressAccelerateForward(bool isDown)
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        if(isLevelStart)
        {
        }
        if (vp != null)
        {
            vp.SetEbrake(0);
            vp.SetBrake(0);
        }
        isBrakePressed = false;
        isAccel = true;
        if (isBackDrive)
            isReverse = true;
        else
            isReverse = false;
        // The soundChanged guard keeps repeated presses from halving the music more than once.
        if (!soundChanged && soundManagerAudio != null)
        {
            soundManagerAudio.volume = soundManagerAudio.volume * 0.5f;
            soundChanged = true;
        }

    }
    
    public void onReleaseAccelerateForward()
    {
        if (soundChanged)
        {
            // soundChanged is only set when soundManagerAudio exists, so this restore never runs
            // without it.
            soundManagerAudio.volume = soundManagerAudio.volume * 2f;
            soundChanged = false;
        }
        isAccel = false;
        isReverse = false;

        if (vp != null)
            vp.SetBrake(0);

        if (vp != null)
            vp.SetAccel(0);
    }

    /// <summary>
    /// Shows CC alone and hides the seven other overlay pieces; HideRevTut does the reverse.
    /// </summary>
    public void ShowRevTut()
    {
        CC.SetActive(true);
        TT.SetActive(false); TL.SetActive(false); LL.SetActive(false); BL.SetActive(false);
        BR.SetActive(false); RR.SetActive(false); TR.SetActive(false);
    }
    public void HideRevTut()
    {
        CC.SetActive(false);
        TT.SetActive(true); TL.SetActive(true); LL.SetActive(true); BL.SetActive(true);
        BR.SetActive(true); RR.SetActive(true); TR.SetActive(true);
    }

    public void onPressBrake(bool isDown)
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        // Sets the flag that FixedUpdate keeps applying as full e-brake on every step.
        isBrakePressed = true;
        if (vp != null)
            vp.SetEbrake(1);
    }

    public void onReleaseBrake()
    {

        isBrakePressed = false;
        if (vp != null)
            vp.SetEbrake(0.2f);
    }



    public void onPressBoost(bool isDown)
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;

        // Boost also sets isAccel, so FixedUpdate applies throttle while it is held.
        isBoost = true;
        isAccel = true;
        boostIndicator = false;
        boostBtn.GetComponent<TweenScale>().enabled = false;
        boostArrowIndicator.SetActive(false);
    }

    public void onReleaseBoost()
    {
        isBoost = false;
        // Release clears throttle and boost on the vehicle and turns off the main camera's motion
        // blur.
        Camera.main.GetComponent<MotionBlur>().enabled = false;
        isAccel = false;
        if (vp != null)
            vp.SetAccel(0);

        if (vp != null)
            vp.SetBoost(false);
    }
    

    public void onPressTurnLeft(bool isDown)
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;
        // FixedUpdate ramps the steering while this flag is set, in button-steering mode only.
        isLeft = true;
    }

    public void onReleaseTurnLeft()
    {
        // Release snaps steering back to 0, so the next press ramps again from centre.
        steerPressedTime = 0;
        isLeft = false;
        if (vp != null)
            vp.SetSteer(0);
    }

    public void onPressTurnRight(bool isDown)
    {
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() != GameManager.GameState.GAMEPLAY)
            return;
        isRight = true;
    }

    public void onReleaseTurnRight()
    {
        steerPressedTime = 0;
        isRight = false;
        if (vp != null)
            vp.SetSteer(0);

    }

    public void onClickIncHeight(bool isDown)
    {
    }

    
    public void onClickDecHeight()
    {
    }
    

    public void onClickIncDistance(bool isDown)
    {
    }

   
    public void onClickDecDistance()
    {
    }

	/// <summary>
	/// Resumes normal time and adds seconds to the level clock, which can lower the star count; for
	/// example, 50 plus 10 makes 60.
	/// </summary>
	public void AddTime(float time)
	{
		Time.timeScale = 1;
		this.time += time;
	}
	public void ShowRespawnButton(bool show)
	{
		respawnBtn.SetActive(show);
	}
	public void ShowAlert(bool show)
	{
		alertSprite.SetActive(show);
	}
	/// <summary>
	/// Returns the same accumulated time that rates the stars.
	/// </summary>
	public float GetRemainingTime()
	{
		return time;
	}
	public void ShowTutorial(string tutorialText)
	{
		tutorialPanel.SetActive(true);
		// The panel needs a child named "tutorialLabel" with a UILabel.
		tutorialPanel.transform.Find("tutorialLabel").GetComponent<UILabel>().text = tutorialText;
	}

    public void UpdateProgressBar(float newProgressRatio)
    {
        // Shown as the nearest whole percentage capped at 100, so a ratio of 1.2 displays "100%".
        progressLabel.text = Mathf.Min(Mathf.RoundToInt(100 * newProgressRatio), 100).ToString() + "%";
        // A ratio of 0.456 shows "46%". Each update fires the animator's "blink" trigger.
        progressBarAnim.SetTrigger("blink");
    }
    #endregion

    public void ToggleAI()
    {
        // Flips auto-driving on the CropManager's vehicle input, then shows the one sprite that
        // matches the new state.
        FarmSim.CropManager.instance.vehicleInput.isAutoMoving = !FarmSim.CropManager.instance.vehicleInput.isAutoMoving;

        // Toggle AI Sprites
        AIButtonPressed.SetActive(false);
        AIButtonUp.SetActive(false);

        // When AI is on.
        if (FarmSim.CropManager.instance.vehicleInput.isAutoMoving)
        {
            AIButtonPressed.SetActive(true);
            BL.SetActive(false);
            BR.SetActive(false);
            RR.SetActive(false);
            // While AI drives, the manual BL, BR and RR controls are hidden and the follow camera
            // stops tracking velocity; switching AI off restores both.
            Camera.main.GetComponent<EVP.VehicleCameraController>().smoothFollow.followVelocity = false; 
        }
        else
        {
            AIButtonUp.SetActive(true);
            BL.SetActive(true);
            BR.SetActive(true);
            RR.SetActive(true);
            Camera.main.GetComponent<EVP.VehicleCameraController>().smoothFollow.followVelocity = true;
        }
        
    }

    public UILabel progressLabel;
    Animator progressBarAnim;

    public void DisableAIButton()
    {
        AIButtonPressed.SetActive(false);
        AIButtonUp.SetActive(false);
        // Hides both AI sprites and the progress bar that SwitchToDriveControls showed.
        progressBarAnim.gameObject.SetActive(false);

    }

    public void AddViewHeightRatio()
    {
        // true raises and false lowers the view height of the first EVP camera controller found.
        FindObjectOfType<EVP.VehicleCameraController>().AddViewHeightRatio(true);
    }

    public void ReduceViewHeightRatio()
    {
        FindObjectOfType<EVP.VehicleCameraController>().AddViewHeightRatio(false);
    }

    /// <summary>
    /// Set by the first accelerate press; the level clock only runs after it.
    /// </summary>
    bool userStartedDriving = false;

    public GameObject AIButtonPressed, AIButtonUp;

    #region Button_Events

    //joystick initialiations
    public GameObject btnRwdDrive;
    /// <summary>
    /// Shown when back-drive is off and swapped with btnRwdDrive by the two drive handlers.
    /// </summary>
    public GameObject btnFwdDrive;
    public SteeringWheel steeringWheel;
    public GameObject leftSteerBtn;
    public GameObject rightSteerBtn;

    #endregion
}
