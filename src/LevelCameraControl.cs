using UnityEngine;

/// <summary>
/// The level's opening camera; isAnimationEnded is set once its animation has ended, and the HUD
/// waits for it before closing the tutorial.
/// </summary>
public class LevelCameraControl : MonoBehaviour
{
    public bool isAnimationEnded;
}
