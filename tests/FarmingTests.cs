/*
 * Checks farming levels built by Started: the field's materials and crop grids across jobs, how
 * VehicleManager picks a vehicle, getting in and out, and input from keys, tilt, HUD buttons and
 * the on-screen wheel. It also covers self-driving toward crops, crop sway and sinking, and
 * progress counting. Most tests start a level, run the engine for a set time, and then read
 * vehicle inputs, HUD objects, or shared singletons such as CropManager.instance and
 * Skidmarks.instance. Input is faked by setting the static Input fields directly.
 */
using System.Linq;
using EVP;
using FarmSim;
using UnityEngine;
using Xunit;
using static LevelFlowTests;

public class FarmingTests : EngineTest
{
    [Fact]
    public void FieldSpawnsTheJobsVehicleAndMovesToTheNextState()
    {
        var l = Started();
        var f = l.Farm;
        var v = l.Gameplay.currentVehicle;
        var r = f.GetComponent<MeshRenderer>();
        // The job's vehicle is expected at vehicleStartPos, with the same position and facing.
        Assert.Equal(f.vehicleStartPos.position, v.transform.position);
        Assert.Equal(f.vehicleStartPos.forward, v.transform.forward);
        Assert.Same(f.barrenMat, r.material);
        // The cultivate job shows the finishAt83 grid and the cultivate skid marks.
        Assert.True(f.finishAt83.activeSelf && Skidmarks.instance.marks[(int)FarmersJob.cultivate].activeSelf);
        var crop = f.finishAt83.transform.GetChild(0).GetChild(0);
        float y = crop.localPosition.y;
        // Deactivating is expected to destroy the vehicle, which Unity's null comparison reports
        // after the next frame, to switch to the cultivated material and to hide the grid.
        f.DeactivateFarm();
        Engine.Frame();
        Assert.True(v == null);
        Assert.Same(f.cultivatedMat, r.material);
        Assert.False(f.finishAt83.activeSelf);
        f.ActivateFarm(FarmersJob.sow, FarmableCrop.Wheat);
        Assert.Equal(y, crop.localPosition.y); // shown again, not sunk
        f.DeactivateFarm();
        Assert.True(f.sprayCrops[0].activeSelf);
        // Spray uses the finish4x5 grid; deactivating after spraying swaps the spray crops for
        // harvest crops on that same grid.
        f.ActivateFarm(FarmersJob.spray, FarmableCrop.Wheat);
        Assert.True(f.finish4x5.activeSelf);
        f.DeactivateFarm();
        Assert.True(f.finish4x5.activeSelf); // the harvest works the spray grid
        Assert.False(f.sprayCrops[0].activeSelf);
        Assert.True(f.harvestCrops[0].activeSelf);
    }

    [Fact]
    public void VehicleIsPickedByJobMovingUpEverySixLevelsAndWrappingAndNoJobLogs()
    {
        // Kept inactive until the vehicle arrays are assigned.
        var vm = Inactive("Vehicles").AddComponent<VehicleManager>();
        GameObject a = new GameObject("A"), b = new GameObject("B"), c = new GameObject("C");
        vm.cultivatingVehicles = new[] { a, b };
        vm.sowingVehicles = new[] { c };
        vm.gameObject.SetActive(true);
        // The cases fit index ((level - 1) / 6) mod count: level 6 gives 0, level 7 gives 1, and
        // level 13 gives 2 mod 2 = 0; sowing has one vehicle, so level 7 gives C.
        foreach (var (level, job, vehicle) in new[] { (6, FarmersJob.cultivate, a), (7, FarmersJob.cultivate, b), (13, FarmersJob.cultivate, a), (7, FarmersJob.sow, c) })
        {
            UserPrefs.currentLevel = level;
            Assert.Equal(vehicle.name + "(Clone)", vm.GiveMeAVehicleFor(job).name);
        }
        // Asking for no job is expected to return an object without VehicleInput and to log the
        // error below.
        Assert.Null(vm.GiveMeAVehicleFor(FarmersJob.none).GetComponent<VehicleInput>());
        Assert.Contains("Error: No Vehicle Defined for the none", Logs);
    }

    [Fact]
    public void GettingInCarriesThePlayerAndKeyXLeavesBesideTheVehicle()
    {
        var l = Started();
        var v = l.Gameplay.currentVehicle;
        var p = l.Player.transform;
        var third = l.MainCamera.GetComponent<vThirdPersonCamera>();
        // A dummy driver is attached so getting in has a driver to show.
        var driver = v.GetComponent<VehicleViewConfig>().driver = FarmLevel.Child(v.gameObject, "Driver").AddComponent<DummyDriver>();
        driver.Driver = driver.gameObject;
        Vector3 start = p.position, forward = p.forward, move = new Vector3(0, 0, 10);
        // Getting in hides the player, the third-person camera and the joystick, and shows the
        // driver and the BR buttons.
        VehicleManager.instance.SwitchToVehicle(v, l.Player);
        Engine.Frame();
        Assert.False(l.Player.activeSelf || third.enabled || l.Hud.Joystick.activeSelf);
        Assert.True(driver.Driver.activeSelf && l.Hud.BR.activeSelf);
        v.transform.position += move;
        // Holding X for two frames gets out: the player is unparented and placed at the vehicle's
        // moved position plus one unit along the player's original forward.
        Input.SetKey(KeyCode.X, true);
        Engine.Frames(2);
        Assert.True(l.Player.activeSelf && third.enabled && l.Hud.Joystick.activeSelf);
        Assert.False(driver.Driver.activeSelf || l.Hud.BR.activeSelf);
        Assert.Null(p.parent);
        Assert.Equal(start + move + forward, p.position);
    }

    [Fact]
    public void KeysAndHudButtonsRampThrottleAndSteeringHudBrakeBrakes()
    {
        var l = Started();
        var v = l.Gameplay.currentVehicle;
        // Releasing the brake first, so no brake is held when the inputs ramp.
        l.Hud.onReleaseBrake();
        // The up arrow and the HUD right button each ramp their input by 0.05 a frame, so 10
        // frames give 0.5.
        Input.SetKey(KeyCode.UpArrow, true);
        l.Hud.onPressTurnRight(true);
        Engine.Frames(10);
        Assert.Equal(0f, v.brakeInput);
        Assert.Equal(10 * 0.05f, v.throttleInput, 4);
        Assert.Equal(10 * 0.05f, v.steerInput, 4);
        l.Hud.onPressBrake(true);
        Engine.Frame();
        Assert.Equal(1f, v.brakeInput);
    }

    [Fact]
    public void TiltAndWheelSteerBySettingAndRearWheelSteeringFlips()
    {
        var l = Started();
        var v = l.Gameplay.currentVehicle;
        var vi = v.GetComponent<VehicleInput>();
        // With factor 1, tilt steering scales acceleration x by 1.5, so 0.4 gives 0.6.
        UserPrefs.accelerometerFactor = 1;
        Input.acceleration = new Vector3(0.4f, 0, 0);
        Engine.Frame();
        Assert.Equal(0.4f * 1.5f, v.steerInput, 4);
        // 0.9 * 1.5 = 1.35 is clamped to 1, and rear-wheel steering flips it to -1.
        Input.acceleration = new Vector3(0.9f, 0, 0);
        vi.isBackWheelDrive = true;
        Engine.Frame();
        Assert.Equal(-1f, v.steerInput);

        // Factor 0 switches to the on-screen wheel.
        UserPrefs.accelerometerFactor = 0;
        vi.isBackWheelDrive = false;
        var wheel = l.Hud.steeringWheel;
        wheel.gameObject.SetActive(true);
        Input.mousePosition = wheel.transform.position + Vector3.right;
        Input.SetMouseButton(0, true);
        Engine.Frame();
        // Dragging from right of the centre to above it turns the wheel 90 degrees, so the
        // expected steer is -90 / maxAngle.
        Input.mousePosition = wheel.transform.position + Vector3.up;
        Engine.Frames(2);
        Assert.Equal(-90f / wheel.maxAngle, v.steerInput, 4);
    }

    [Fact]
    public void AIButtonDrivesToTheCropsAndHidesTheDriveButtons()
    {
        var l = Started(null, 2, 1);
        Engine.Run(1);
        var vi = CropManager.instance.vehicleInput;
        var crops = vi.activeCrops.ToArray();
        var cam = l.MainCamera.GetComponent<VehicleCameraController>();
        // AI mode hides the drive buttons and stops the camera from following velocity; toggling
        // it again restores both.
        l.Hud.ToggleAI();
        Assert.True(vi.isAutoMoving && l.Hud.AIButtonPressed.activeSelf && !cam.smoothFollow.followVelocity);
        // Twenty seconds are expected to be enough to work every crop registered at the start.
        Engine.Run(20);
        Assert.All(crops, c => Assert.False(c.enabled));
        l.Hud.ToggleAI();
        Assert.True(l.Hud.AIButtonUp.activeSelf && l.Hud.BL.activeSelf && l.Hud.BR.activeSelf && l.Hud.RR.activeSelf && cam.smoothFollow.followVelocity);
        Assert.False(vi.isAutoMoving || l.Hud.AIButtonPressed.activeSelf);
    }

    [Theory]
    [InlineData(true, 1)] // the lowest number in the name: "Crop (2)"
    [InlineData(false, 2)] // the crop most straight ahead
    public void SelfDrivingPicksTheCropByNameOrderOrByDirection(bool inLines, int picked)
    {
        var l = Started(l =>
        {
            // Renaming child 0 to Crop (9) drops it from first place in name order, and moving it
            // behind and child 1 to the side leaves child 2 as the most straight-ahead crop.
            var t = l.Farm.finishAt83.transform;
            t.GetChild(0).name = "Crop (9)";
            t.GetChild(0).localPosition = new Vector3(0, 0, -4);
            t.GetChild(1).localPosition = new Vector3(2, 0, 4);
        }, 1, 3);
        // The flag is static, so it is set before the crop is picked and restored after the frame,
        // leaving other tests unaffected.
        Constants.moveFarmingVehiclesInLines = inLines;
        Engine.Run(1);
        l.Hud.ToggleAI();
        Engine.Frame();
        Constants.moveFarmingVehiclesInLines = true;
        Assert.Equal(l.Farm.finishAt83.transform.GetChild(picked).position, CropManager.instance.vehicleInput.targetPos);
    }

    [Fact]
    public void BrakeWinsOverSelfDrivingUntilReleased()
    {
        var l = Started();
        Engine.Run(1);
        var v = l.Gameplay.currentVehicle;
        var vi = v.GetComponent<VehicleInput>();
        l.Hud.ToggleAI();
        // A held brake overrides the AI throttle until it is released after 0.5 s; the 0.4 s and
        // 0.6 s runs check both sides.
        vi.EnableBrake();
        vi.DisableBrakeAfter(0.5f);
        Engine.Run(0.4f);
        Assert.True(v.throttleInput == 0 && v.handbrakeInput == 1);
        Engine.Run(0.2f);
        Assert.True(v.handbrakeInput == 0 && v.throttleInput > 0 && vi.isAutoMoving);
    }

    [Fact]
    public void CropIsMadeSwaysInTheWindRegistersAndSinksWhenWorked()
    {
        var l = Started();
        var crop = l.Farm.finishAt83.GetComponentInChildren<CropHandler>();
        var model = crop.transform.GetChild(0);
        Engine.Run(1);
        var vi = CropManager.instance.vehicleInput;
        Assert.Contains(crop, vi.activeCrops);
        // A vertex bends by half the wind (drifting at most 0.3 in 0.6 s) times its height z.
        var o = l.Crops.wheatPrefab.GetComponent<MeshFilter>().sharedMesh.vertices;
        l.Crops.windVec = new Vector3(1, 0, -1);
        Engine.Run(0.6f);
        var m = model.GetComponent<MeshFilter>().mesh.vertices;
        Assert.Equal(o[0], m[0]);
        // Wind x of 1 gives 0.5 z; a drift of up to 0.3 lowers that to no less than 0.7 * 0.5 =
        // 0.35 z, hence the range.
        Assert.InRange(m[1].x - o[1].x, 0.35f * o[1].z, 0.5f * o[1].z);
        Assert.Equal(m[1] - o[1], m[2] - o[2]);
        float y = model.localPosition.y;
        // Disabling the crop sinks its model by 2 and removes it from the active list.
        crop.enabled = false;
        Assert.Equal(y - 2, model.localPosition.y);
        Assert.DoesNotContain(crop, vi.activeCrops);
    }

    [Fact]
    public void EnteredBlockCountsWithProgressAndTrashAndReelTurnsOnField()
    {
        var l = Started(null, 2, 1);
        var v = l.Gameplay.currentVehicle.transform;
        // The harvester's reel tween runs on the field and stops once off it; the trash particles
        // stop within 0.9 s of leaving.
        var reel = v.GetComponentInChildren<TweenRotation>();
        var trash = v.GetComponent<Harvester>().trashParticles;
        Assert.True(reel.enabled);
        v.position = l.Farm.finishAt83.transform.GetChild(0).position;
        Engine.Frame();
        Assert.Equal("1%", l.Hud.progressLabel.text);
        Assert.True(trash.isPlaying);
        v.position = new Vector3(100, 0, 100);
        Engine.Frame();
        Assert.False(reel.enabled);
        Engine.Run(0.9f);
        Assert.False(trash.isPlaying);
    }

    [Fact]
    public void HundredthBlockEndsTheTaskOnce()
    {
        // The level gets three tasks, so ending the first one is seen as a move to levelTasks[1].
        var l = Started(l => l.Levels.levels[0].levelTasks = new[] { l.Levels.levels[0].levelTasks[0], New(FarmersJob.Cut_Wood), New(FarmersJob.Collect_Eggs) }, 10, 11);
        var v = l.Gameplay.currentVehicle.transform;
        var crops = l.Farm.finishAt83.GetComponentsInChildren<CropHandler>();
        Engine.Run(1);
        v.rotation = Quaternion.identity;
        int n = 0;
        // Facing +z just behind each block, it enters one new block a frame: n blocks show "n%".
        foreach (var c in crops)
        {
            v.position = c.transform.position - new Vector3(0, 0, 0.1f);
            Engine.Frame();
            // Mathf.Min caps the label at 100% even when more than 100 blocks are entered.
            Assert.Equal(Mathf.Min(++n, 100) + "%", l.Hud.progressLabel.text);
        }
        // Exactly 100 crops end up disabled, and the current task has moved on to the second.
        Assert.Equal(100, crops.Count(c => !c.enabled));
        Assert.Same(l.Levels.CurrentLevel.levelTasks[1], l.Levels.CurrentLevelTask);
    }
}
