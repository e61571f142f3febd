using UnityEngine;

/// <summary>
/// A level's start or end cut-scene camera; IsShown turns true once it has been shown.
/// </summary>
public class CutSceneCamera : MonoBehaviour
{
    public bool IsShown;

    void OnEnable()
    {
        IsShown = true;
    }
}
