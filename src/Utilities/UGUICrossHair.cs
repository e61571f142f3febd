using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// The aiming crosshair the HUD shows while shooting.
    /// </summary>
    public class UGUICrossHair : MonoBehaviour
    {
    }
}
