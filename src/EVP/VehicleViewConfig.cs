/*
 * Inspector-set vehicle view settings: look-at point, distance, height, damping, their minimums, a
 * driver view and a DummyDriver.
 */
using UnityEngine;

namespace EVP
{
    public class VehicleViewConfig : MonoBehaviour
    {

        public Transform lookAtPoint;
        public float viewDistance = 10;
        public float viewHeight = 3.5f;
        public float viewDamping = 3;
        public Transform driverView;
        public float viewMinHeight = 0;
        public float viewMinDistance = 3.8f;


        public DummyDriver driver;

    }
}
