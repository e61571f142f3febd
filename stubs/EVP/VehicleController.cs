// Stand-in for the vehicle physics package's VehicleController (namespace EVP), which is not available
// here: a plain kinematic car. Each fixed step turns the inputs into a steer angle and a signed forward
// speed, yaws the car by the bicycle model and hands the velocity to the Rigidbody, so triggers fire.
using UnityEngine;

namespace EVP
{
    public class VehicleController : MonoBehaviour
    {
        public float maxSteerAngle = 35f;
        public float steerSpeed = 120f;
        public float maxSpeed = 8f;
        public float maxReverseSpeed = 4f;
        public float acceleration = 6f;
        public float brakeDeceleration = 12f;
        public float wheelBase = 2.5f;

        [HideInInspector] public float steerInput, throttleInput, brakeInput, handbrakeInput;
        public float steerAngle { get; private set; }
        public float speed { get; private set; }

        void FixedUpdate()
        {
            float dt = Time.deltaTime;
            steerAngle = Mathf.MoveTowards(steerAngle, Mathf.Clamp(steerInput, -1f, 1f) * maxSteerAngle, steerSpeed * dt);
            float brake = Mathf.Max(brakeInput, handbrakeInput);
            if (brake > 0f)
                speed = Mathf.MoveTowards(speed, 0f, brakeDeceleration * brake * dt);
            else
                speed = Mathf.MoveTowards(speed, throttleInput * (throttleInput >= 0f ? maxSpeed : maxReverseSpeed), acceleration * dt);
            float yaw = speed / wheelBase * (float)System.Math.Tan(steerAngle * Mathf.PI / 180f) * 180f / Mathf.PI * dt;
            transform.rotation = Quaternion.AngleAxis(yaw, Vector3.up) * transform.rotation;
            var body = GetComponent<Rigidbody>();
            if (body) body.velocity = transform.forward * speed;
        }
    }
}
