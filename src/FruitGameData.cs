using UnityEngine;

/// <summary>
/// Marks a level that starts the fruit game; the level holds it or not.
/// </summary>
public class FruitGameData : MonoBehaviour
{
}
