using System;
using FarmSim;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part for one farming level. It builds the level from the real classes,
/// runs frames, presses the HUD's AI button once the vehicle is there, and prints the task that starts,
/// the HUD's progress, and at the end the game state and the unlocked levels.
/// </summary>
public static class Program
{
    const int FrameLimit = 60000;

    public static int Main()
    {
        // Only this program's own lines and the engine's errors are printed.
        Engine.logHandler = (type, message) => { if (type != LogType.Log) Console.WriteLine(type + ": " + message); };
        PlayerPrefs.path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "farmsim-example-prefs.txt");
        PlayerPrefs.DeleteAll();
        UserPrefs.Load();

        var level = FarmLevel.Build();
        level.Root.SetActive(true);

        LevelManager.LevelTask task = null;
        string progress = null;
        bool aiPressed = false;
        for (int frame = 0; frame < FrameLimit; frame++)
        {
            Engine.Frame();
            if (level.Levels.CurrentLevelTask != task)
            {
                task = level.Levels.CurrentLevelTask;
                Console.WriteLine("Task started: " + task.farmersTask + " on farm " + task.FarmIndex);
            }
            if (!aiPressed && CropManager.instance.vehicleInput)
            {
                level.Hud.ToggleAI();
                aiPressed = true;
                Console.WriteLine("AI button pressed: the vehicle drives itself");
            }
            if (level.Hud.progressLabel.text != progress)
            {
                progress = level.Hud.progressLabel.text;
                Console.WriteLine("Progress: " + progress);
            }
            var state = SingeltonBase<GameManager>.Instance.GetCurrentGameState();
            if (state == GameManager.GameState.LEVELCOMPLETE)
            {
                Console.WriteLine("Game state: " + state + " after " + Time.time.ToString("F1") + " s");
                for (int i = 0; i < UserPrefs.unlockLevelsArraysNew.Length; i++)
                    if (UserPrefs.unlockLevelsArraysNew[i]) Console.WriteLine("Level " + (i + 1) + " unlocked");
                return 0;
            }
        }
        Console.WriteLine("The level was not complete within " + FrameLimit + " frames: game state "
            + SingeltonBase<GameManager>.Instance.GetCurrentGameState() + ", progress " + progress);
        return 1;
    }
}
