using UnityEngine;

/// <summary>
/// The fruit mini-game; GameData is the level's fruit data, handed over by the HUD.
/// </summary>
public class FruitGameHandler : MonoBehaviour
{
    public static FruitGameHandler Instance;
    public FruitGameData GameData;

    void Awake()
    {
        Instance = this;
    }
}
