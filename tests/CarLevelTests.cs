/*
 * Runs the car levels end to end: Level() builds the HUD, the car, the camera and the vehicle, and
 * Zone places trigger or solid box colliders that the car meets as the engine steps. The tests
 * read static shared state (UserPrefs, PlayerPrefs and the GameManager State), so each one relies
 * on EngineTest having reset it. Finishing, crash hits, checkpoints, rings and pickups are checked
 * against how long the engine is run, and each delay is bracketed from both sides.
 */
using UnityEngine;
using Xunit;
using static Constants;
using static GameManager;
using static HudTests;

public class CarLevelTests : EngineTest
{
    /// <summary>
    /// A point out of the car's reach, used to park a zone between contacts.
    /// </summary>
    static readonly Vector3 Far = new Vector3(100, 0, 100);

    static GameObject Zone(string name, Vector3 at, string tag = "Untagged", bool trigger = true)
    {
        // The tag sets the zone's role in these tests: Crash, Ring, CameraBackAngle, or none for
        // plain named triggers.
        var go = new GameObject(name) { tag = tag };
        go.transform.position = at;
        // Passing trigger false makes a solid collider, which the crash rocks use.
        go.AddComponent<BoxCollider>().isTrigger = trigger;
        return go;
    }

    /// <summary>
    /// Cases: finishing the newest unlocked level, finishing the last level, and finishing a level
    /// below the unlock mark.
    /// </summary>
    [Theory, InlineData(1, 1), InlineData(LevelCount, LevelCount), InlineData(1, 3)]
    public void FinishTriggerCompletesLevelWithTimeBonusFireworksAndUnlock(int level, int unlocked)
    {
        UserPrefs.currentLevel = level;
        UserPrefs.unlockLevelsArrays[0] = unlocked;
        var (hud, car, _, _) = Level();
        var wheel = car.GetComponent<WheelControllerGenericNew>();
        // Placed 6 units ahead, so driving forward reaches it within the 6 s run.
        Zone("LevelCompleteTrigger", car.transform.position + car.transform.forward * 6);
        Engine.Frame();
        // Set before finishing so the test can check that completing the level clears it.
        UserPrefs.isCheckpointCollected = true;
        // During gameplay, muting and then unmuting is expected to leave the engine audible; the
        // same unmute after completion must leave it muted.
        wheel.MuteEngineSound();
        wheel.UnMuteEngineSound();
        Assert.False(wheel.engineAudio.mute);
        hud.onPressAccelerateForward(true);
        Engine.Run(6f);
        Assert.DoesNotContain(Logs, l => l.StartsWith("Exception"));
        Assert.True(State == GameState.LEVELCOMPLETE && hud.GetRemainingTime() > 0 && !UserPrefs.isCheckpointCollected);
        // The stored time bonus is the remaining time truncated to an int.
        Assert.Equal((int)hud.GetRemainingTime(), UserPrefs.LEVELCOMPLETE_TIMEBONUS);
        // Worked: level 1 with 1 unlocked expects 2 in PlayerPrefs; level 1 with 3 unlocked keeps
        // 3.
        int next = level == unlocked ? unlocked + 1 : unlocked;
        Assert.Equal(next, PlayerPrefs.GetInt("unlockedLevel"));
        // The new-unlock flag at index level is set only when the finished level was the newest
        // unlocked one; the check is skipped for the last level.
        if (level < LevelCount) Assert.Equal(level == unlocked, UserPrefs.unlockLevelsArraysNew[level]);
        // Three fireworks are expected at the car; renaming each one found lets Find return the
        // next, and the Find after the loop proves there are no more than three.
        for (int i = 0; i < 3; i++)
        {
            var fw = GameObject.Find("Fw(Clone)");
            Near(car.transform.position, fw.transform.position);
            fw.name = "";
        }
        Assert.Null(GameObject.Find("Fw(Clone)"));
        // After completion, unmuting is expected to have no effect.
        wheel.UnMuteEngineSound();
        Assert.True(wheel.engineAudio.mute);
    }

    [Fact]
    public void CrashBudgetOfEachGameModeAndInvincibleNeverFails()
    {
        // Each case gives a level, a mode and the hit budget expected for that pair; a fresh
        // controller is added and one frame is run before the budget is read.
        foreach (var (level, mode, hits) in new[] { (5, GAME_MODE.FUN, 6 * 2), (6, GAME_MODE.KIDS, 4 * 4),
            (10, GAME_MODE.HARD, 4), (11, GAME_MODE.KIDS, 3 * 4), (15, GAME_MODE.FUN, 3 * 2), (16, GAME_MODE.HARD, 2) })
        {
            UserPrefs.currentLevel = level;
            GameMode = mode;
            new GameObject().AddComponent<WheelControllerGenericNew>();
            Engine.Frame();
            Assert.Equal(hits, UserPrefs.totalHitsAllowed);
        }
        UserPrefs.currentLevel = 1;
        GameMode = GAME_MODE.INVINCIBLE;
        var car = Level().car;
        Engine.Frame();
        // INVINCIBLE is expected to store a budget of -1.
        Assert.Equal(-1, UserPrefs.totalHitsAllowed);
        // A solid Crash rock under the car: the one impact takes the budget from -1 to -2, and the
        // state stays GAMEPLAY.
        Zone("Rock", car.transform.position, "Crash", false);
        Engine.Run(5f);
        Assert.True(UserPrefs.totalHitsAllowed == -2 && State == GameState.GAMEPLAY);
    }

    [Fact]
    public void EachImpactCostsOneHitAndTheLastFailsTheLevel()
    {
        GameMode = GAME_MODE.HARD;
        UserPrefs.currentLevel = 11;
        var (hud, car, cam, _) = Level();
        // Parked at Far, so the rock touches the car only inside Hit.
        var rock = Zone("Rock", Far, "Crash", false);
        Engine.Frame();
        int budget = UserPrefs.totalHitsAllowed;
        // Puts the rock on the car for one frame and away for the next, so each call is one new
        // contact.
        void Hit()
        {
            rock.transform.position = car.transform.position;
            Engine.Frame();
            rock.transform.position = Far;
            Engine.Frame();
        }
        Hit();
        Engine.Run(0.5f);
        Hit(); // within 1.5 s of the first: the same impact
        Assert.Equal(budget - 1, UserPrefs.totalHitsAllowed);
        // Runs 1.6 s between hits, past the 1.5 s window, so each Hit costs one; the state must
        // stay GAMEPLAY until the budget is spent.
        while (UserPrefs.totalHitsAllowed > 0)
        {
            Assert.Equal(GameState.GAMEPLAY, State);
            Engine.Run(1.6f);
            Hit();
        }
        // After the last hit, the HUD panel is expected to be hidden, and the camera sits on the
        // forward-plus-right diagonal at cam.distance, raised by cam.height.
        Assert.Equal(0f, hud.GetComponent<UIPanel>().alpha);
        Near(car.transform.position + (car.transform.forward + car.transform.right).normalized * cam.distance + Vector3.up * cam.height, cam.transform.position);
        // The crash state is expected to arrive between 2.8 s and 3.0 s after the last hit.
        Engine.Run(2.8f);
        Assert.Equal(GameState.GAMEPLAY, State);
        Engine.Run(0.2f);
        Assert.Equal(GameState.CRASHED, State);
        Assert.True(car.GetComponent<WheelControllerGenericNew>().engineAudio.mute);
    }

    [Fact]
    public void CheckpointTakenOnceAndRespawnReturnsThereRepairedAndBlinking()
    {
        var (hud, car, _, vp) = Level();
        // The door is positioned and given DetachablePart before activation, so the part starts
        // from localPosition (1,0,0).
        var part = Inactive("Door", car);
        part.transform.localPosition = new Vector3(1, 0, 0);
        part.AddComponent<DetachablePart>();
        part.SetActive(true);
        car.GetComponent<VehicleDamage>().displaceParts = new[] { part.transform };
        var body = FarmLevel.Child(car, "Body").AddComponent<MeshRenderer>();
        var checkpoint = Zone("RespawnTrigger", car.transform.position + car.transform.forward * 5);
        // Rotated 90 degrees, so the respawn heading differs from the car's starting heading.
        checkpoint.transform.rotation = Quaternion.Euler(0, 90, 0);
        Engine.Frame();
        hud.onPressAccelerateForward(true);
        // Three seconds of driving carry the car past the checkpoint 5 units ahead.
        Engine.Run(3f);
        // A taken checkpoint is disabled, and its position is stored as the respawn point.
        Assert.True(UserPrefs.isCheckpointCollected && !checkpoint.activeSelf);
        Near(checkpoint.transform.position, UserPrefs.respawnPosition);
        // Displacing the door gives the respawn repair something to undo.
        part.transform.localPosition += Vector3.up;
        hud.onReleaseAccelerateForward();
        Engine.Run(3f); // the car rolls to rest
        // Enabled by hand so the test can check that respawning stops this scale tween.
        hud.leftRespawnBtn.GetComponent<TweenScale>().enabled = true;
        hud.onPressRespawn(true);
        Assert.False(hud.leftRespawnBtn.GetComponent<TweenScale>().enabled);
        Near(checkpoint.transform.position, car.transform.position);
        Near(checkpoint.transform.forward, car.transform.forward);
        Near(new Vector3(1, 0, 0), part.transform.localPosition);
        // Right after respawning, the body is hidden, the brake is held and the rigidbody is
        // kinematic; one second later all three have reverted.
        Assert.True(!body.enabled && vp.brakeInput == 1 && car.GetComponent<Rigidbody>().isKinematic);
        Engine.Run(1f);
        Assert.True(body.enabled && vp.brakeInput == 0 && !car.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(0f, vp.speed); // the held brake built up no reverse speed while the body was kinematic
        hud.onPressAccelerateForward(true);
        Engine.Run(0.6f);
        // A positive projection onto the checkpoint's forward means the car drives off in the
        // checkpoint's heading.
        Assert.True(Vector3.Dot(car.transform.position - checkpoint.transform.position, checkpoint.transform.forward) > 0);
        // A controller created after the checkpoint was taken is expected to start at the stored
        // respawn position.
        var nextRun = new GameObject().AddComponent<WheelControllerGenericNew>();
        Engine.Frame();
        Near(checkpoint.transform.position, nextRun.transform.position);
    }

    [Fact]
    public void RingCameraBackZoneAndBoostPickup()
    {
        var (hud, car, cam, vp) = Level();
        // A low top speed of 2, which the car reaches within the run both with and without the
        // boost.
        vp.maxSpeed = 2;
        var rings = new GameObject().AddComponent<RingsManager>();
        // Ring1 sits on the car, and Ring2 is far away and inactive: passing the first ring is
        // expected to hide it and show the second.
        rings.rings = new[] { Zone("Ring1", car.transform.position, "Ring"), Zone("Ring2", Far, "Ring") };
        rings.rings[1].SetActive(false);
        Zone("Back", car.transform.position, "CameraBackAngle");
        var boost = Zone("BoostPickUp", car.transform.position);
        Engine.Frame();
        Assert.True(!rings.rings[0].activeSelf && rings.rings[1].activeSelf);
        // The CameraBackAngle zone puts the camera straight behind the car at cam.distance, raised
        // by cam.height.
        Near(car.transform.position - car.transform.forward * cam.distance + Vector3.up * cam.height, cam.transform.position);
        Assert.False(boost.activeSelf);
        hud.onPressAccelerateForward(true);
        Engine.Run(1.6f); // the top speed is raised for the pickup's 1.7 s
        // Exact equality: while the boost lasts, speed is expected to be capped at 1.5 * 2 = 3.
        Assert.Equal(1.5f * vp.maxSpeed, vp.speed);
        // After 0.4 s more, past the 1.7 s, the cap is back to maxSpeed.
        Engine.Run(0.4f);
        Assert.Equal(vp.maxSpeed, vp.speed);
    }
}
