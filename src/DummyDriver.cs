using UnityEngine;

/// <summary>
/// The driver figure in a vehicle, shown while the player drives it.
/// </summary>
public class DummyDriver : MonoBehaviour
{
    public GameObject Driver;

    public void Toggle_Driver(bool b)
    {
        Driver.SetActive(b);
    }
}
