// Stand-in for the vehicle physics package's camera controller (namespace EVP): follows its target from
// behind at viewDistance and viewHeight; AddViewHeightRatio raises or lowers the view.
using UnityEngine;

namespace EVP
{
    public class VehicleCameraController : MonoBehaviour
    {
        [System.Serializable]
        public class SmoothFollowSettings
        {
            public bool followVelocity = true;
        }

        public Transform target;
        public SmoothFollowSettings smoothFollow = new SmoothFollowSettings();
        public float viewDistance = 10f;
        public float viewHeight = 3.5f;

        public void AddViewHeightRatio(bool up)
        {
            viewHeight = Mathf.Max(0f, viewHeight + (up ? 0.5f : -0.5f));
        }

        void LateUpdate()
        {
            if (target == null) return;
            Vector3 back = target.forward;
            back.y = 0f;
            transform.position = target.position - back.normalized * viewDistance + Vector3.up * viewHeight;
            transform.LookAt(target);
        }
    }
}
