using UnityEngine;

/// <summary>
/// The melody mini-game; GameData is the level's melody data, handed over by the HUD.
/// </summary>
public class MelodyGameManager : MonoBehaviour
{
    public MelodyData GameData;
}
