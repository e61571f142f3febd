using UnityEngine;

/// <summary>
/// The player's progress and settings, read from PlayerPrefs at start; Save writes the progress back.
/// The other fields only carry values through the current run.
/// </summary>
public static class UserPrefs
{
    public static int currentLevel, currentEpisode, levelClicked;
    /// <summary>
    /// [0] holds the highest unlocked level (1-based); unlockLevelsArraysNew has one flag a level.
    /// </summary>
    public static int[] unlockLevelsArrays;
    public static bool[] unlockLevelsArraysNew;
    public static bool isMusic;
    /// <summary>
    /// Steering: 0 the on-screen wheel, 1 tilt, 2 the left and right buttons.
    /// </summary>
    public static int accelerometerFactor;

    public static bool isCheckpointCollected;
    public static Vector3 respawnPosition;
    public static Quaternion respawnRotation = Quaternion.identity;
    public static int totalHitsAllowed;
    public static int LEVELCOMPLETE_TIMEBONUS, LEVELCOMPLETE_TotalCoins;
    public static bool ShowCategory, islevelStart;
    public static int starsForCurrentLevel;

    static UserPrefs()
    {
        Load();
    }

    /// <summary>
    /// With nothing saved this is a new game: level 1 of episode 1, only level 1 unlocked.
    /// </summary>
    public static void Load()
    {
        currentLevel = PlayerPrefs.GetInt("currentLevel", 1);
        currentEpisode = PlayerPrefs.GetInt("currentEpisode", 1);
        unlockLevelsArrays = new int[] { PlayerPrefs.GetInt("unlockedLevel", 1) };
        string flags = PlayerPrefs.GetString("unlockedFlags", "");
        unlockLevelsArraysNew = new bool[Constants.LevelCount];
        for (int i = 0; i < unlockLevelsArraysNew.Length; i++)
        {
            unlockLevelsArraysNew[i] = i < unlockLevelsArrays[0] || (i < flags.Length && flags[i] == '1');
        }
        isMusic = PlayerPrefs.GetInt("isMusic", 0) == 1;
        accelerometerFactor = PlayerPrefs.GetInt("accelerometerFactor", 2);
    }

    public static void Save()
    {
        PlayerPrefs.SetInt("currentLevel", currentLevel);
        PlayerPrefs.SetInt("currentEpisode", currentEpisode);
        PlayerPrefs.SetInt("unlockedLevel", unlockLevelsArrays[0]);
        string flags = "";
        foreach (bool unlocked in unlockLevelsArraysNew)
        {
            flags += unlocked ? "1" : "0";
        }
        PlayerPrefs.SetString("unlockedFlags", flags);
        PlayerPrefs.SetInt("isMusic", isMusic ? 1 : 0);
        PlayerPrefs.SetInt("accelerometerFactor", accelerometerFactor);
        PlayerPrefs.Save();
    }
}
