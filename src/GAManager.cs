using GameAnalyticsSDK;

/// <summary>
/// Hands the game's analytics events to GameAnalytics.
/// </summary>
public class GAManager : SingeltonBase<GAManager>
{
    public void LogDesignEvent(string eventName)
    {
        GameAnalytics.NewDesignEvent(eventName);
    }

    public void LogProgressionEvent(GAProgressionStatus status, string p1, string p2, string p3, int score)
    {
        GameAnalytics.NewProgressionEvent(status, p1, p2, p3, score);
    }
}
