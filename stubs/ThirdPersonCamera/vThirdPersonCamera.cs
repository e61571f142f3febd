// Stand-in for the third-person controller package's camera, which is not available here: it keeps only
// whether the camera is locked.
using UnityEngine;

public class vThirdPersonCamera : MonoBehaviour
{
    public bool lockCamera;
}
