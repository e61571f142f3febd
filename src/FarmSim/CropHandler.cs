/*
 * Creates a crop model under this object and sways its mesh with the CropManager wind. Start
 * instantiates the prefab for the current crop type as a child, starts the sway coroutine, and
 * registers with CropManager's VehicleInput. It retries registration every second until both
 * exist. Disabling turns off the collider, lowers the first child by 2 and unregisters; enabling
 * raises it again. CropManager.instance must exist by Start.
 */
using UnityEngine;
using System.Collections;

namespace FarmSim {

    public class CropHandler : MonoBehaviour {

        MeshFilter meshFilter;
        Vector3[] backupMeshVertices;

        // Use this for initialization
        void Start() {
            CreateCrop();
            StartDancing();
            RegisterCrop();
        }

        void CreateCrop()
        {
            // Only WHEAT creates a child; any other value leaves this object without a crop model.
            switch (CropManager.instance.currFarmableCrops)
            {
                case FarmableCrop.WHEAT:
                    GameObject obj = GameObject.Instantiate(CropManager.instance.wheatPrefab);
                    obj.transform.SetParent(this.transform);
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localRotation = Quaternion.identity;
                    obj.transform.localScale = new Vector3(5,3,6);
                    break;
            }
        }

        void RegisterCrop()
        {
            // Unity's null check covers destroyed objects too; the retry is by method name each
            // second until both are ready.
            if (CropManager.instance && CropManager.instance.vehicleInput)
            {
                CropManager.instance.vehicleInput.RegisterCrop(this);
            }
            else
            {
                Invoke("RegisterCrop", 1.0f);
            }
        }

        void OnEnable()
        {
            // Raises the crop that OnDisable sank, so a grid shown again for the next job shows it.
            if (transform.childCount > 0)
            {
                // On the first enable this runs before Start, so with no children yet nothing
                // moves.
                transform.GetChild(0).localPosition += new Vector3(0, 2f, 0);
            }
        }

        void OnDisable()
        {
            GetComponent<Collider>().enabled = false;
            // Lowering by 2 here pairs with the raise by 2 in OnEnable, so repeated cycles return
            // the crop to its height.
            if (transform && transform.childCount > 0)
            {
                transform.GetChild(0).localPosition += new Vector3(0, -2f,0);
            }

            if (CropManager.instance && CropManager.instance.vehicleInput) {
                CropManager.instance.vehicleInput.UnRegisterCrop(this);
            }
        }

        void StartDancing()
        {
            Debug.Log("Starting Coroutine");
            StartCoroutine(DanceCrops());
            Debug.Log("Started Coroutine");
        }

        IEnumerator DanceCrops()
        {

            // Initialization
            //Yield for this crop to be instantiated
            yield return null;
            meshFilter = GetComponentInChildren<MeshFilter>();
            // Reading .mesh gives this renderer its own mesh copy, so each crop bends
            // independently.
            Mesh mainMesh = meshFilter.mesh;
            Vector3 wind = CropManager.instance.windVec;
            Vector3 oldwind = Vector3.zero;
            // The vertices getter returns a copy, which the loop edits before writing it back.
            backupMeshVertices = mainMesh.vertices;

            // Dance loop
            while (true)
            {

                wind = CropManager.instance.windVec;
                // The kept vertices are moved in place, so each pass adds only the wind change
                // since the last one. A change of 0.02 at z 3 shifts x by 0.03.
                for (int i = 0; i < backupMeshVertices.Length; i++)
                {
                    backupMeshVertices[i].x += 0.5f*(wind.x - oldwind.x) * backupMeshVertices[i].z;
                    backupMeshVertices[i].y += 0.5f*(wind.z - oldwind.z) * backupMeshVertices[i].z;
                }

                oldwind = wind;
                mainMesh.vertices = backupMeshVertices;
                // A random 0.1–0.5 second wait keeps crops from updating in lockstep.
                yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
            }
        }
    }
}
