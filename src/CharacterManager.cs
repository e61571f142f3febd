using UnityEngine;

/// <summary>
/// Gives scripts the player character and its handler, and places the player at a level's start.
/// </summary>
public class CharacterManager : MonoBehaviour
{
    public static CharacterManager Instance;
    public GameObject Player;
    public PlayerHandler _PlayerHandler;

    void Awake()
    {
        Instance = this;
    }

    public void PositionCharacter(Vector3 position, Quaternion rotation)
    {
        Player.transform.position = position;
        Player.transform.rotation = rotation;
    }
}
