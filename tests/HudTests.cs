/*
 * Drives the car-level HUD through its public handlers and checks the labels, panels, car inputs,
 * camera position and game state that result. Every test starts from Level, which builds one
 * inactive root holding the HUD, a tagged car and a main camera following it, then activates the
 * root so all of them wake together. Simulated time moves only through Engine.Frame, Frames and
 * Run, so each assertion sits at a known point in time. State and Near are shared helpers that
 * MenuTests also imports. The static import exposes the listener's isAccel, isBoost, isRight and
 * isBackDrive flags to the pause test.
 */
using UnityEngine;
using Xunit;
using static HUDMenuEventListner;

public class HudTests : EngineTest
{
    /// <summary>A car level: HUD (tagged Hud), car (Player2) turned 30°, main camera on the car.</summary>
    internal static (HUDMenuEventListner hud, GameObject car, CameraControl cam, VehicleParent vp) Level()
    {
        UserPrefs.isCheckpointCollected = false; // a run from the level's start
        // The root stays inactive while parts are added and wired, so no component wakes up before
        // the car, camera and their references are in place.
        var root = Inactive("Level");
        var hud = FarmLevel.BuildHud(root);
        hud.tag = "Hud";
        hud.gameObject.AddComponent<UIPanel>();
        var car = FarmLevel.Child(root, "Car");
        car.tag = "Player2";
        car.transform.position = new Vector3(2, 0, 3);
        // The 30° yaw takes the car's forward and right off the world axes, so the direction and
        // camera checks can tell car-relative motion from world-axis motion.
        car.transform.rotation = Quaternion.Euler(0, 30, 0);
        foreach (var t in new[] { typeof(Rigidbody), typeof(BoxCollider), typeof(VehicleStats), typeof(VehicleDamage) })
            car.AddComponent(t);
        var wheel = car.AddComponent<WheelControllerGenericNew>();
        wheel.engineAudio = car.AddComponent<AudioSource>();
        wheel.fireworks = new GameObject("Fw");
        var cam = FarmLevel.Child(root, "Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<MotionBlur>();
        var control = cam.AddComponent<CameraControl>();
        control.target = car.transform;
        // The tests read the car's inputs (ebrakeInput, steerInput, accelInput, brakeInput) from
        // this VehicleParent.
        var vp = car.AddComponent<VehicleParent>();
        root.SetActive(true);
        return (hud, car, control, vp);
    }

    internal static GameManager.GameState State => SingeltonBase<GameManager>.Instance.GetCurrentGameState();

    /// <summary>
    /// Checks that the two vectors are less than 0.001 apart; it is used both for positions and for
    /// normalized directions.
    /// </summary>
    internal static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f);

    [Fact]
    public void HudShowsConversationChordsPanelsTutorialAndProgress()
    {
        var hud = Level().hud;
        // One frame first, so the HUD has run its start-up before the handlers are called.
        Engine.Frame();
        hud.ConvoMessage("Hello");
        hud.SetChord("C");
        // Chords add up: "C" then "G" reads "CG", and SetChord with no argument clears the label
        // to "".
        hud.SetChord("G");
        hud.TogglePuzzleGameCanvs(true);
        hud.ShowTutorial("Tip");
        hud.SwitchToDriveControls();
        // A fraction shows as a percentage: 0.25 gives "25%", and 1.2 gives "100%", not "120%".
        hud.UpdateProgressBar(0.25f);
        Assert.Equal("Hello", hud.ConversationText.text);
        Assert.Equal("CG", hud.melodyChords.text);
        Assert.Equal("Tip", hud.tutorialPanel.GetComponentInChildren<UILabel>().text);
        Assert.Equal("25%", hud.progressLabel.text);
        Assert.True(hud.ConversationBox.activeSelf && hud.GameCanvas.activeSelf && !hud.PlayerControls.activeSelf);
        Assert.True(hud.btnFwdDrive.activeSelf && hud.BR.activeSelf && hud.progressLabel.transform.parent.gameObject.activeSelf);
        Assert.True(hud.progressLabel.GetComponentInParent<Animator>().GetBool("blink"));
        hud.SetChord();
        hud.UpdateProgressBar(1.2f);
        Assert.Equal("", hud.melodyChords.text);
        Assert.Equal("100%", hud.progressLabel.text);
    }

    [Fact]
    public void TimedMessageHidesItselfHeldOneStays()
    {
        var hud = Level().hud;
        // With a 1 s duration the message is still up at 0.9 s and gone by 1.1 s. ShowMessage with
        // no duration is still up after 20 s and closes only through HideMessagePanel.
        hud.ShowMessage("Go", 1f);
        Engine.Run(0.9f);
        Assert.True(hud.MessagePanel.activeSelf && hud.MessageText.text == "Go");
        Engine.Run(0.2f);
        Assert.False(hud.MessagePanel.activeSelf);
        hud.ShowMessage("Wait");
        Engine.Run(20f);
        Assert.True(hud.MessagePanel.activeSelf);
        hud.HideMessagePanel();
        Assert.False(hud.MessagePanel.activeSelf);
    }

    [Fact]
    public void JoystickKeptHiddenOnLevel2()
    {
        var hud = Level().hud;
        hud.Joystick.SetActive(true);
        UserPrefs.currentLevel = 2;
        // Toggle_Joystick is a coroutine that waits the given delay before it acts.
        hud.StartCoroutine(hud.Toggle_Joystick(0.5f, true));
        UserPrefs.currentLevel = 1; // the level is read before the wait
        Engine.Run(0.6f);
        Assert.False(hud.Joystick.activeSelf);
        // On level 1 the joystick appears only once the 0.5 s delay has passed: still hidden at
        // 0.4 s, shown at 0.6 s.
        hud.StartCoroutine(hud.Toggle_Joystick(0.5f, true));
        Engine.Run(0.4f);
        Assert.False(hud.Joystick.activeSelf);
        Engine.Run(0.2f);
        Assert.True(hud.Joystick.activeSelf);
    }

    [Fact]
    public void CarStartsBrakedThenDrivesForwardCountingTimeAndShowingGauges()
    {
        var (hud, car, cam, vp) = Level();
        var stats = car.GetComponent<VehicleStats>();
        Vector3 start = car.transform.position, forward = car.transform.forward;
        // Before any input the car holds its e-brake, the timer reads 0 and the car stays at its
        // start, while the level-start analytics event is already logged.
        Engine.Run(1f);
        Assert.Contains("Log: Analytics progression event: Start indoor:LevelStart:Level" + UserPrefs.currentLevel + " score 0", Logs);
        Assert.True(vp.ebrakeInput == 1 && hud.GetRemainingTime() == 0);
        Near(start, car.transform.position);
        // Pressing forward releases the e-brake, and the car then moves along its own rotated
        // forward.
        hud.onPressAccelerateForward(true);
        Engine.Run(5f);
        Assert.True(vp.ebrakeInput == 0 && stats.Speed > 0);
        Near(forward, (car.transform.position - start).normalized);
        // The speed label shows whole units only (for example 12.7 reads "12"), and the RPM gauge
        // fills by RPM / 9000.
        Assert.Equal(((int)stats.Speed).ToString(), hud.speedLabel.text);
        Assert.Equal(stats.Gear, hud.gearLabel.text);
        Assert.Equal(stats.RPM / 9000f, hud.rpmSprite.fillAmount);
        // The timer counts time driven, so after 5 s it reads 5, checked to one decimal place.
        Assert.Equal(5f, hud.GetRemainingTime(), 1);
        hud.OnClickCameraLeft();
        // The left view puts the camera cam.distance to the car's left and cam.height above it.
        Near(car.transform.position - car.transform.right * cam.distance + Vector3.up * cam.height, cam.transform.position);
        // 5 s is within 70% of the level's time: 3 stars; past its whole time: none.
        Assert.Equal(3, UserPrefs.starsForCurrentLevel);
        // Adding the level's full time, from row 0 and column currentLevel - 1 of the table,
        // pushes the total past the limit, so one more second leaves 0 stars.
        hud.AddTime(Constants.timePerLevel[0, UserPrefs.currentLevel - 1]);
        Engine.Run(1f);
        Assert.Equal(0, UserPrefs.starsForCurrentLevel);
    }

    [Fact]
    public void ThreeSteeringSchemes()
    {
        var (hud, _, _, vp) = Level();
        Engine.Frame();
        // The default scheme shows the two steer buttons and hides the wheel.
        Assert.True(hud.leftSteerBtn.activeSelf && hud.rightSteerBtn.activeSelf && !hud.steeringWheel.gameObject.activeSelf);
        hud.onPressTurnLeft(true);
        // Steering ramps by 0.01 per frame, so 10 frames of holding left give -0.1. Releasing the
        // button sets it straight back to 0.
        Engine.Frames(10);
        Assert.Equal(-10 * 0.01f, vp.steerInput, 4);
        hud.onReleaseTurnLeft();
        Assert.Equal(0f, vp.steerInput);

        // An accelerometerFactor of 1 selects tilt steering, with both buttons and the wheel
        // hidden. A tilt of 0.3 steers 0.3 × 1.5 = 0.45.
        UserPrefs.accelerometerFactor = 1;
        hud.InitializeControls();
        Assert.False(hud.leftSteerBtn.activeSelf || hud.steeringWheel.gameObject.activeSelf);
        Input.acceleration = new Vector3(0.3f, 0, 0);
        Engine.Frame();
        Assert.Equal(0.3f * 1.5f, vp.steerInput, 4);
        Input.acceleration = new Vector3(0.05f, 0, 0); // inside the dead zone
        Engine.Frame();
        Assert.Equal(0f, vp.steerInput);

        // A factor of 0 selects the wheel. Pressing at its right and dragging to just below its
        // centre turns it 90°, which gives steerInput 90 / maxAngle.
        UserPrefs.accelerometerFactor = 0;
        hud.InitializeControls();
        Assert.True(hud.steeringWheel.gameObject.activeSelf && !hud.leftSteerBtn.activeSelf);
        Input.mousePosition = hud.steeringWheel.transform.position + Vector3.right;
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.mousePosition = hud.steeringWheel.transform.position - Vector3.up; // a quarter turn clockwise
        Engine.Frames(2);
        Assert.Equal(90f / hud.steeringWheel.maxAngle, vp.steerInput, 4);
    }

    [Fact]
    public void BackDriveTurnsAccelerateIntoBrake()
    {
        var (hud, car, _, vp) = Level();
        Engine.Frame();
        Vector3 start = car.transform.position;
        // In back drive the forward button gives way to the reverse one, and accelerating sets
        // brake 1 and accel 0 while the car backs away along -forward.
        hud.onClickFwdDrive();
        Assert.True(!hud.btnFwdDrive.activeSelf && hud.btnRwdDrive.activeSelf);
        hud.onPressAccelerateForward(true);
        Engine.Run(1f);
        Assert.True(vp.brakeInput == 1 && vp.accelInput == 0);
        Near(-car.transform.forward, (car.transform.position - start).normalized);
        // Switching back restores both buttons and turns accelerate into accelInput 1 again.
        hud.onClickRwdDrive();
        Engine.Frame();
        Assert.True(hud.btnFwdDrive.activeSelf && !hud.btnRwdDrive.activeSelf);
        Assert.True(vp.brakeInput == 0 && vp.accelInput == 1);
    }

    [Fact]
    public void BoostAcceleratesStopsItsHintAndReleaseEndsMotionBlur()
    {
        var (hud, _, cam, vp) = Level();
        Engine.Frame();
        // The boost button's scale tween is switched on by hand so the test can check that
        // boosting turns it off.
        hud.boostBtn.GetComponent<TweenScale>().enabled = true;
        hud.onPressBoost(true);
        Engine.Frame();
        Assert.Equal(1f, vp.accelInput);
        Assert.False(hud.boostBtn.GetComponent<TweenScale>().enabled);
        // Releasing boost cuts acceleration to 0 and turns off the camera's MotionBlur.
        hud.onReleaseBoost();
        Assert.False(vp.accelInput > 0 || cam.GetComponent<MotionBlur>().enabled);
    }

    [Fact]
    public void HudButtonsIgnoredOutsideGameplay()
    {
        var (hud, _, cam, vp) = Level();
        Engine.Frame();
        // Pausing sets PAUSED and a time scale of 0. The next calls each hit a handler while
        // paused, and the second pause click resumes.
        hud.onClickPauseButton();
        Assert.True(State == GameManager.GameState.PAUSED && Time.timeScale == 0);
        Vector3 camAt = cam.transform.position;
        hud.onPressAccelerateForward(true);
        hud.onPressBoost(true);
        hud.onPressTurnRight(true);
        hud.onClickFwdDrive();
        hud.OnClickCameraFront();
        hud.AddTime(2f);
        hud.onClickPauseButton();
        Engine.Frames(5);
        // Of the paused calls only AddTime took effect (remaining time 2). Drive, boost, steering,
        // gear and camera stayed unchanged, and the e-brake is still on.
        Assert.True(Time.timeScale == 1 && hud.GetRemainingTime() == 2 && vp.ebrakeInput == 1);
        Assert.False(isAccel || isBoost || isRight || isBackDrive || hud.btnRwdDrive.activeSelf);
        Assert.Equal(camAt, cam.transform.position);
    }
}
