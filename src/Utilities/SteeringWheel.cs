using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// On-screen steering wheel: while the pointer is held the wheel turns with it around its
    /// centre, up to maxAngle each way, and on release it springs back to straight ahead.
    /// </summary>
    public class SteeringWheel : MonoBehaviour
    {
        public float maxAngle = 200f;
        /// <summary>
        /// Degrees per second the wheel turns back when released.
        /// </summary>
        public float releaseSpeed = 400f;

        float angle;
        float lastPointerAngle;
        bool held;

        void Update()
        {
            if (Input.GetMouseButton(0))
            {
                Vector3 d = Input.mousePosition - transform.position;
                float pointerAngle = Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;
                if (held)
                {
                    // Screen angles grow anticlockwise, the wheel's angle grows clockwise (right).
                    angle = Mathf.Clamp(angle + Mathf.DeltaAngle(pointerAngle, lastPointerAngle), -maxAngle, maxAngle);
                }
                held = true;
                lastPointerAngle = pointerAngle;
            }
            else
            {
                held = false;
                angle = Mathf.MoveTowards(angle, 0f, releaseSpeed * Time.deltaTime);
            }
            transform.localEulerAngles = new Vector3(0f, 0f, -angle);
        }

        /// <summary>
        /// -1 at full left to 1 at full right.
        /// </summary>
        public float GetInput()
        {
            return angle / maxAngle;
        }
    }
}
