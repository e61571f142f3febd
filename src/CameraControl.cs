using UnityEngine;

/// <summary>
/// Places the car level's camera about its target for the chosen view, and for the shot at the
/// end of a level, looking at the target.
/// </summary>
public class CameraControl : MonoBehaviour
{
    public enum AnimationType { RightFront }

    public Transform target;
    public float distance = 8f;
    public float height = 3f;

    public void SetCameraAdjustments(Constants.CameraAngle angle)
    {
        switch (angle)
        {
            case Constants.CameraAngle.CAMERA_FRONT:
                Place(target.forward * distance + Vector3.up * height);
                break;
            case Constants.CameraAngle.CAMERA_LEFT:
                Place(-target.right * distance + Vector3.up * height);
                break;
            case Constants.CameraAngle.CAMERA_RIGHT:
                Place(target.right * distance + Vector3.up * height);
                break;
            case Constants.CameraAngle.CAMERA_TOP:
                // A little behind the top, so the look direction is not straight down.
                Place(-target.forward + Vector3.up * (distance + height));
                break;
            default:
                Place(-target.forward * distance + Vector3.up * height);
                break;
        }
    }

    public void LevelCompleteAnimation(AnimationType type)
    {
        Place((target.forward + target.right).normalized * distance + Vector3.up * height);
    }

    void Place(Vector3 offset)
    {
        transform.position = target.position + offset;
        transform.LookAt(target.position);
    }
}
