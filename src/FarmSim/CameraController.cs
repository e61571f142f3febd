/*
 * Moves the camera once per frame, chosen by cameraType. The follow modes hold it behind and above
 * targetToFollow and pull it further back as the target's speed grows. Round view orbits the
 * target, and Idle only looks at a fixed point. Each mode takes its distance, heights and damping
 * from its own CameraValues, and positions are eased with Lerp.
 */
using UnityEngine;

namespace FarmSim
{
    public class CameraController : MonoBehaviour
    {

        public Transform targetToFollow;
        public CameraType cameraType = CameraType.FollowPerson;

        public Rigidbody targetRigidBody;

        public CameraValues cameraValuesForCar;
        public CameraValues cameraValuesForPerson;
        public CameraValues cameraValuesForRoundView;
        public CameraValues cameraValuesFromPersonToCar;

        Vector3 currentLookAtPos;

        // Update is called once per frame
        void LateUpdate()
        {
            // Runs in LateUpdate, so the camera uses positions the target reached this frame.
            switch (cameraType)
            {

                case CameraType.FollowCar:
                    UpdateCamera(cameraValuesForCar);
                    break;
                case CameraType.FollowPerson:
                    UpdateCamera(cameraValuesForPerson);
                    break;
                case CameraType.GivingRoundView:
                    RotateCamera(cameraValuesForRoundView);
                    break;
                case CameraType.Idle:
                    transform.LookAt(new Vector3(100,5f,100));
                    break;
            }
        }

        void UpdateCamera(CameraValues cameraValues)
        {
            if (targetToFollow == null)
            {
                return;
            }

            // The flat forward is scaled to the distance, y is set to minus the height, then
            // everything is negated. Forward (0,0,1), distance 6 and height 2 give (0,-2,6), then
            // (0,2,-6): 6 behind and 2 above.
            Vector3 camForwardNonUp = targetToFollow.forward;
            camForwardNonUp.y = 0;
            camForwardNonUp.Normalize();
            camForwardNonUp *= cameraValues.camDistanceFromTarget;
            camForwardNonUp.y = -cameraValues.camHeightAboveTarget;


            camForwardNonUp = -camForwardNonUp;


            // Speed along -forward, less 5, floored at 0 and scaled by 0.2. At 15 this gives 2,
            // which raises the camera 2, moves it 6 further along -forward and lowers the look-at
            // point 2.
            float forwardSpeed = Vector3.Dot(targetRigidBody.velocity, -targetToFollow.forward);
            forwardSpeed = Mathf.Max(0, forwardSpeed - 5);
            forwardSpeed = 0.2f * forwardSpeed;
            camForwardNonUp.y += forwardSpeed;
            camForwardNonUp += -targetToFollow.forward * forwardSpeed * 3;

            Vector3 newPos = targetToFollow.position + camForwardNonUp;

            // Lerp clamps deltaTime × damping to 1. At damping 5 and 60 fps the camera covers
            // about 8% of the gap per frame.
            transform.position = Vector3.Lerp(transform.position, newPos, Time.deltaTime * cameraValues.damping);

            currentLookAtPos = targetToFollow.position + new Vector3(0, cameraValues.lookAtPointHeightAboveTarget - forwardSpeed, 0);

            transform.LookAt(currentLookAtPos);
        }

        /// <summary>
        /// Aims 10 degrees past the camera's current angle every frame, so easing toward it keeps
        /// the camera circling. targetToFollow must be set, since there is no null check here.
        /// </summary>
        void RotateCamera(CameraValues cameraValues)
        {
            Vector3 newPos = targetToFollow.position + NextLocation(true,cameraValuesForRoundView) +  new Vector3(0, cameraValues.camHeightAboveTarget, 0);
            transform.position = Vector3.Lerp(transform.position, newPos, Time.deltaTime * cameraValues.damping);

            currentLookAtPos = targetToFollow.position + new Vector3(0, cameraValues.lookAtPointHeightAboveTarget, 0);
            
            transform.LookAt(currentLookAtPos);
        }

        /// <summary>
        /// Subtracts or adds 10 degrees, then converts to radians. A camera at 90 degrees targets
        /// 80, so the offset is (cos 80°, 0, sin 80°) × camDistanceFromTarget.
        /// </summary>
        Vector3 NextLocation(bool isClockwise,CameraValues cameraValues)
        {
            float currAngle = AngleFromCenter(targetToFollow.position);
            Vector3 outPostion;
            if (isClockwise)
            {
                currAngle -= 10;
                currAngle = DegreeToRadian(currAngle);
                outPostion = cameraValues.camDistanceFromTarget *  new Vector3(Mathf.Cos(currAngle), 0, Mathf.Sin(currAngle));
            }
            else
            {currAngle += 10;
                currAngle = DegreeToRadian(currAngle);
                outPostion = cameraValues.camDistanceFromTarget * new Vector3(Mathf.Cos(currAngle), 0, Mathf.Sin(currAngle));
            }
            return outPostion;
        }

        float DegreeToRadian(float degreeAngle)
        {
            return (degreeAngle * Mathf.PI) / 180;
        }

        float AngleFromCenter(Vector3 centerPos)
        {
            Vector3 v = transform.position - centerPos;
            // Vector2.Angle is unsigned, from 0 to 180. Flipping it when z is negative gives 0 to
            // 360 from +x toward +z, so v = (0, _, -1) gives 270.
            float Angle = Vector2.Angle(new Vector2(1, 0), new Vector2(v.x, v.z));
            if (v.z < 0)
            {
                return 360 - Angle;
            }
            else
            {
                return Angle;
            }
        }

    }

    [System.Serializable]
    public class CameraValues
    {
        public float camDistanceFromTarget;
        public float camHeightAboveTarget;
        public float lookAtPointHeightAboveTarget;
        [RangeAttribute(0, 100)]
        public float damping;
    }
}
