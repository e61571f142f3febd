using UnityEngine;

/// <summary>
/// The project's log call; passes the message to Debug.Log.
/// </summary>
public static class DebugNew
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }
}
