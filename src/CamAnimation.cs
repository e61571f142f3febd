using UnityEngine;

/// <summary>
/// The camera's intro animation; isFinished is set once it has played.
/// </summary>
public class CamAnimation : MonoBehaviour
{
    public static bool isFinished;
}
