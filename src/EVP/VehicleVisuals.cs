/*
 * Rotates a steering wheel model every frame to match the steering of the VehicleController on the
 * same object, which OnEnable caches.
 */
using UnityEngine;

namespace EVP
{
    [RequireComponent(typeof(VehicleController))]
    public class VehicleVisuals : MonoBehaviour
    {

        [Header("Steering wheel")]

        public Transform steeringWheel;
        public float degreesOfRotation = 420f;
        VehicleController m_vehicle;

        void OnEnable()
        {
            m_vehicle = GetComponent<VehicleController>();
        }

        private void Update()
        {
            if (steeringWheel != null)
            {
                Vector3 r = steeringWheel.localEulerAngles;
                // Full lock on either side gives half the rotation range. With the default 420,
                // steerAngle equal to maxSteerAngle gives z = -210 degrees, and the opposite lock
                // gives +210.
                r.z = -.5f * degreesOfRotation * m_vehicle.steerAngle / m_vehicle.maxSteerAngle;
                steeringWheel.localEulerAngles = r;
            }
        }
    }
}
