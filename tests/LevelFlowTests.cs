/*
 * Runs whole farm levels from FarmLevel and checks how LevelManager starts a level, moves through
 * its task list, hands vehicles and the camera between tasks, and completes, fails or unlocks
 * levels. Started builds the level inactive, lets a setup callback swap in levels, tasks, farms or
 * cut-scene cameras, then activates it and advances two frames. New and Transport build the two
 * non-farmer task kinds used here: a new-style job, and a transport stage backed by a DrivingLevel
 * on a tractor. Timed behaviour is checked on each side of its deadline with Engine.Run.
 */
using System;
using System.Linq;
using FarmSim;
using UnityEngine;
using Xunit;
using static GameManager;

public class LevelFlowTests : EngineTest
{
    /// <summary>
    /// Marks the task as new-style and not a farmer's task, carrying only its job.
    /// </summary>
    internal static LevelManager.LevelTask New(FarmersJob job) => new LevelManager.LevelTask { isFarmersTask = false, isNewTask = true, farmersTask = job };

    // A level of rows × columns blocks (one level, task: cultivate farm 0), changed by setup, then started.
    internal static FarmLevel Started(Action<FarmLevel> setup = null, int rows = 1, int columns = 1)
    {
        var l = FarmLevel.Build(rows, columns);
        setup?.Invoke(l);
        l.Root.SetActive(true);
        // Two frames are advanced so the level's start-up has run before the caller asserts.
        Engine.Frames(2);
        return l;
    }

    static GameState State => SingeltonBase<GameManager>.Instance.GetCurrentGameState();

    static LevelManager.LevelTask Transport(FarmLevel l)
    {
        // The tractor gets the EVP vehicle parts and a DrivingLevel that uses the tractor itself
        // as its trolley. The returned task points at that DrivingLevel.
        var t = FarmLevel.Child(l.Root, "Tractor");
        t.AddComponent<EVP.VehicleViewConfig>();
        t.AddComponent<EVP.VehicleController>();
        t.AddComponent<EVP.VehicleAudio>();
        var d = t.AddComponent<DrivingLevel>();
        d.tractorTrolley = t;
        return new LevelManager.LevelTask { isFarmersTask = false, transportLevelInfo = d };
    }

    [Fact]
    public void FieldTasksAreDrivenOneVehicleAtATimeToCompletionAndUnlockLevel2()
    {
        var l = Started(l =>
        {
            var f2 = FarmLevel.Field(l.Root, 10, 10);
            f2.transform.position = new Vector3(0, 0, 40);
            l.Levels.allFarms = new[] { l.Farm, f2 };
            // Farm index is i / 2, so the jobs are cultivate farm 0, sow farm 0 and cultivate farm
            // 1 (the 40-unit-away field).
            l.Levels.levels[0].levelTasks = new[] { FarmersJob.cultivate, FarmersJob.sow, FarmersJob.cultivate }
                .Select((job, i) => new LevelManager.LevelTask { FarmIndex = i / 2, farmersTask = job }).ToArray();
        }, 10, 10);
        EVP.VehicleController v = null;
        foreach (var task in l.Levels.CurrentLevel.levelTasks)
        {
            // Unity's == treats a destroyed object as null, so each task's vehicle must be gone
            // before the next task begins. The 250 s cap on Time.time bounds every wait.
            Assert.True(v == null && Time.time < 250);
            v = l.Gameplay.currentVehicle;
            // ToggleAI lets the current vehicle drive the task itself. The loop then steps frames
            // until the task changes or the level completes.
            l.Hud.ToggleAI();
            while (l.Levels.CurrentLevelTask == task && State != GameState.LEVELCOMPLETE && Time.time < 250) Engine.Frame();
            Engine.Frames(2);
        }
        Assert.True(v && l.Farm.sprayCrops[0].activeSelf);
        // Every log line starts with "Log", so the run logged nothing else.
        Assert.All(Logs, m => Assert.StartsWith("Log", m));
        Assert.Equal("100%", l.Hud.progressLabel.text);
        Assert.Equal(GameState.LEVELCOMPLETE, State);
        Assert.True(UserPrefs.unlockLevelsArraysNew[1]);
        Assert.Equal(2, PlayerPrefs.GetInt("unlockedLevel"));
    }

    [Fact]
    public void StartShowsTheLevelPlacesThePlayerAndStartsTask0()
    {
        Transform start = null;
        CutSceneCamera cut = null;
        DealHandler deal = null;
        var l = Started(l =>
        {
            var lv = l.Levels.levels[0];
            // The start point sits at (3, 0, 5), and the start cut-scene camera starts inactive.
            // The deal handler has no dealers, and the first task becomes Fishing.
            lv.PlayerStartPosition = start = FarmLevel.Child(l.Root, "Start").transform;
            start.position = new Vector3(3, 0, 5);
            lv.StartCutSceneCamera = cut = Inactive("Cut", l.Root).AddComponent<CutSceneCamera>();
            lv.Deal = deal = FarmLevel.Child(l.Root, "Deal").AddComponent<DealHandler>();
            deal.Dealers = new Dealer[0];
            lv.levelTasks[0] = New(FarmersJob.Fishing);
        });
        var level = l.Levels.CurrentLevel;
        Assert.Equal(level.StartMessage, l.Hud.MessageText.text);
        Assert.True(l.Hud.MessagePanel.activeSelf && l.Hud.DealingHud.activeSelf && cut.gameObject.activeSelf);
        Assert.Same(deal, l.Gameplay.dealHandler);
        Assert.Equal(start.position, l.Player.transform.position);
        Assert.Same(level.levelTasks[0], l.Levels.CurrentLevelTask);
        // A fishing task locks the third-person camera and shows the player's fishing rod.
        Assert.True(l.MainCamera.GetComponent<vThirdPersonCamera>().lockCamera && l.Player.GetComponent<PlayerHandler>().FishingRod.activeSelf);
    }

    [Theory]
    [InlineData(3, 0)] // by ActualGameIndex
    [InlineData(2, 1)] // no index matches: by position
    public void LevelIsFoundByActualGameIndexElseByPosition(int current, int found)
    {
        UserPrefs.currentLevel = current;
        // Levels carry ActualGameIndex 3, 0, 0. currentLevel 3 matches the first level.
        // currentLevel 2 matches none, so the second level is used (position 2 - 1).
        var l = Started(l => l.Levels.levels = new[] { 3, 0, 0 }.Select(i => new LevelManager.Level
        { ActualGameIndex = i, LevelEntity = Inactive("Objects", l.Root), levelTasks = new[] { New(FarmersJob.Cut_Wood) } }).ToArray());
        Assert.Same(l.Levels.levels[found], l.Levels.CurrentLevel);
        Assert.True(l.Levels.levels[found].LevelEntity.activeSelf);
    }

    [Fact]
    public void PlayerHeldAtStartIsPutInTheTransportTractor()
    {
        LevelManager.LevelTask task = null;
        var l = Started(l =>
        {
            l.Levels.levels[0].DisablePlayerInStart = true;
            l.Levels.levels[0].levelTasks[0] = task = Transport(l);
        });
        var tractor = task.transportLevelInfo.transform;
        // A player held at start is hidden, parented to the tractor, and has its third-person
        // camera off, while the vehicle camera follows the tractor.
        Assert.False(l.Player.activeSelf || l.MainCamera.GetComponent<vThirdPersonCamera>().enabled);
        Assert.Same(tractor, l.Player.transform.parent);
        Assert.Same(tractor, l.MainCamera.GetComponent<EVP.VehicleCameraController>().target);
        Assert.True(l.Hud.btnFwdDrive.activeSelf && l.Farm.sprayCrops[0].activeSelf);
        // Holding X for two frames gets the player out: active again, with no parent.
        Input.SetKey(KeyCode.X, true);
        Engine.Frames(2);
        Assert.True(l.Player.activeSelf && l.Player.transform.parent == null);
        l.Levels.levelComplete();
        Assert.False(tractor.GetComponent<EVP.VehicleAudio>().enabled);
    }

    [Fact]
    public void TasksRunInOrderAndTheTransportStageStartsTheNext()
    {
        FarmHandler farm2 = null;
        var l = Started(l =>
        {
            farm2 = FarmLevel.Child(l.Root, "Farm 2").AddComponent<FarmHandler>();
            farm2.sprayCrops = new[] { Inactive("Temp crop", l.Root) };
            l.Levels.allFarms = new[] { l.Farm, farm2 };
            // The last task reuses the level's original farm task, so the transport stage is
            // followed by a field job.
            l.Levels.levels[0].levelTasks = new[] { New(FarmersJob.Cut_Wood), New(FarmersJob.Collect_Eggs), Transport(l), l.Levels.levels[0].levelTasks[0] };
        });
        var tasks = l.Levels.CurrentLevel.levelTasks;
        // Cut_Wood shows the axe and its button, Collect_Eggs the grains-throw button, and the
        // transport stage shows the crops on both farms.
        Assert.True(l.Player.GetComponent<PlayerHandler>().Axe.activeSelf && l.Hud.AxeButton.activeSelf);
        l.Levels.StartNextTask();
        Assert.True(l.Hud.GrainsThrowButton.activeSelf);
        l.Levels.StartNextTask();
        Assert.True(l.Farm.sprayCrops[0].activeSelf && farm2.sprayCrops[0].activeSelf);
        farm2.DisableTempCrop();
        // Completing the transport stage starts the fourth task: farm 0 is active, a vehicle is
        // assigned and the progress bar restarts at "0%".
        tasks[2].transportLevelInfo.StageComplete();
        Assert.Same(tasks[3], l.Levels.CurrentLevelTask);
        Assert.True(l.Farm.isActiveFarm && l.Gameplay.currentVehicle && farm2.sprayCrops[0].activeSelf);
        Assert.Equal("0%", l.Hud.progressLabel.text);
    }

    [Fact]
    public void FinishingBrakesHandsCameraOverThenCompletesAfter2s()
    {
        var l = Started(l => l.Hud.GameplayCanvas.gameObject.SetActive(true));
        var v = l.Gameplay.currentVehicle;
        var follow = l.MainCamera.GetComponent<CameraController>();
        // Ending the only task hands the camera to CameraController following the vehicle, turns
        // off the vehicle camera and pulls the handbrake.
        l.Levels.StartNextTask();
        Engine.Frame();
        Assert.True(follow.enabled && !l.MainCamera.GetComponent<EVP.VehicleCameraController>().enabled);
        Assert.Same(v.transform, follow.targetToFollow);
        Assert.Equal(1f, v.handbrakeInput);
        // Completion waits 2 s: GAMEPLAY at 1.9 s, LEVELCOMPLETE at 2.0 s, with the gameplay
        // canvas, the vehicle audio and the first gameplay audio source off.
        Engine.Run(1.9f);
        Assert.Equal(GameState.GAMEPLAY, State);
        Engine.Run(0.1f);
        Assert.Equal(GameState.LEVELCOMPLETE, State);
        Assert.False(l.Hud.GameplayCanvas.gameObject.activeSelf || v.GetComponent<EVP.VehicleAudio>().enabled || l.Gameplay.GameplayAudioSources[0].activeSelf);
    }

    [Theory]
    [InlineData(1, 3)] // a replay unlocks nothing
    [InlineData(Constants.LevelCount - 1, Constants.LevelCount - 1)] // unlocks the last level
    [InlineData(Constants.LevelCount, Constants.LevelCount)] // the last level: no flag to write
    public void CompletingTheHighestUnlockedLevelUnlocksTheNext(int level, int highest)
    {
        PlayerPrefs.SetInt("unlockedLevel", highest);
        UserPrefs.Load();
        UserPrefs.currentLevel = level;
        var l = Started(l => l.Levels.levels[0].ActualGameIndex = level);
        l.Levels.levelComplete();
        // Only a level equal to the highest unlocked one raises the count, e.g. (1, 3) stays 3.
        // Finishing the last level stores LevelCount + 1, while all LevelCount flags are true.
        int now = level == highest ? highest + 1 : highest;
        Assert.Equal(now, PlayerPrefs.GetInt("unlockedLevel"));
        Assert.Equal(Enumerable.Range(1, Constants.LevelCount).Select(i => i <= now), UserPrefs.unlockLevelsArraysNew);
    }

    [Fact]
    public void EndCutSceneIsShownOnceInsteadOfCompleting()
    {
        CutSceneCamera cut = null;
        var l = Started(l => l.Levels.levels[0].FirstLevelEndCutSceneCamera = cut = Inactive("End", l.Root).AddComponent<CutSceneCamera>());
        // After the task ends, the end cut-scene camera appears only once WaitBeforeEndCamera has
        // passed.
        float wait = l.Levels.CurrentLevel.WaitBeforeEndCamera;
        l.Levels.StartNextTask();
        Engine.Run(wait - 0.1f);
        Assert.False(cut.gameObject.activeSelf);
        Engine.Run(0.2f);
        Assert.True(cut.gameObject.activeSelf);
        cut.gameObject.SetActive(false);
        // After it has been shown once, another completion and EndCamera leave it hidden and the
        // state in GAMEPLAY, even after more than the wait.
        l.Levels.startLevelComplete();
        l.Levels.EndCamera();
        Engine.Run(wait + 1);
        Assert.False(cut.gameObject.activeSelf);
        Assert.Equal(GameState.GAMEPLAY, State);
    }

    [Fact]
    public void LevelFailedHidesHudAndCrashesAfterTheDelay()
    {
        var l = Started();
        // The failure takes effect after the given 1 s delay: the HUD is still up at 0.9 s, then
        // hidden with state CRASHED at 1.1 s.
        l.Levels.LevelFailed(1f);
        Engine.Run(0.9f);
        Assert.True(l.Hud.gameObject.activeSelf);
        Engine.Run(0.2f);
        Assert.False(l.Hud.gameObject.activeSelf);
        Assert.Equal(GameState.CRASHED, State);
    }

    [Fact]
    public void ReachingRequiredScoreStartsNextTaskDroppingSurplus()
    {
        var l = Started(l => l.Levels.levels[0].levelTasks = new[] { New(FarmersJob.Cut_Wood), New(FarmersJob.Collect_Eggs) });
        var tasks = l.Levels.CurrentLevel.levelTasks;
        tasks[0].RequiredScore = 3;
        // 2 of the 3 required points keep task 0. Two more make 4, which starts task 1 and sets
        // the score to 0, so the extra point is dropped.
        l.Gameplay.Inc_Score(2);
        Assert.Same(tasks[0], l.Levels.CurrentLevelTask);
        l.Gameplay.Inc_Score(2);
        Assert.Same(tasks[1], l.Levels.CurrentLevelTask);
        Assert.Equal(0, l.Gameplay.Score);
    }
}
