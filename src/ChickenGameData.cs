using UnityEngine;

/// <summary>
/// Marks a level that holds the eggs game; the level holds it or not.
/// </summary>
public class ChickenGameData : MonoBehaviour
{
}
