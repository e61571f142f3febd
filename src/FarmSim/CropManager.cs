/*
 * Singleton holding the current crop type, the wheat prefab, the VehicleInput, the HUD and a wind
 * vector that CropHandler reads. OnEnable claims the static instance only when it is empty, and
 * OnDisable releases it only when this object holds it; each logs an error otherwise. Start runs a
 * per-frame random walk on windVec's x and z.
 */
using UnityEngine;
using System.Collections;
using System;

namespace FarmSim
{
    public class CropManager : MonoBehaviour
    {
        public static CropManager instance;

        public FarmableCrop currFarmableCrops;
        public GameObject wheatPrefab;
        public VehicleInput vehicleInput;
        public HUDMenuEventListner HUD;
        public Vector3 windVec = Vector3.zero;

        void OnEnable()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Debug.LogError("CropManager instance is not null");
            }
        }
        void OnDisable()
        {
            if (instance == this)
            {
                instance = null;
            }
            else
            {
                Debug.LogError("CropManager instance is not this");
            }
        }
        void Start()
        {
            StartCoroutine(GenerateWind());
        }

        IEnumerator GenerateWind()
        {
            while (true)
            {
                // Each frame moves each axis by up to ±0.01 within [-1, 1], so at 60 fps it
                // changes by at most 0.6 per second.
                windVec.x = Mathf.Clamp(windVec.x + 0.01f*UnityEngine.Random.Range(-1f, 1f),-1f,1f);
                windVec.z = Mathf.Clamp(windVec.z + 0.01f*UnityEngine.Random.Range(-1f, 1f),-1f,1f);
                    yield return null;
            }
        }
    }
}
