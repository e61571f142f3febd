/// <summary>
/// Game-wide settings and the per-level tables; LevelCount sizes every table kept per level.
/// </summary>
public static class Constants
{
    public const int LevelCount = 12;

    public enum GAME_MODE { FUN, HARD, KIDS, INVINCIBLE }
    public static GAME_MODE GameMode = GAME_MODE.FUN;

    public enum CameraAngle { CAMERA_FRONT, CAMERA_BACK, CAMERA_LEFT, CAMERA_RIGHT, CAMERA_TOP }

    /// <summary>
    /// True makes self-driving farm vehicles work the crops in the order of the numbers in their names.
    /// </summary>
    public static bool moveFarmingVehiclesInLines = true;

    /// <summary>
    /// Indexed by level - 1.
    /// </summary>
    public static string[] tutorialTexts = new string[LevelCount];

    /// <summary>
    /// Best time in seconds, indexed [episode - 1, level - 1]: 60 for level 1, 10 more each level.
    /// </summary>
    public static float[,] timePerLevel = new float[1, LevelCount];

    /// <summary>
    /// Percentages taken off the best time for 3, 2 and 1 stars.
    /// </summary>
    public static float[] timeSlabForStars = { 30f, 20f, 10f };

    static Constants()
    {
        for (int i = 0; i < LevelCount; i++)
        {
            tutorialTexts[i] = "Level " + (i + 1) + ": Follow the messages to finish the level's tasks.";
            timePerLevel[0, i] = 60f + 10f * i;
        }
    }
}
