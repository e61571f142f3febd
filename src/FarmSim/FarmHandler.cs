/*
 * Runs one farming job on a field at a time. ActivateFarm stores the job and crop, spawns the
 * job's vehicle at vehicleStartPos, sets up the field through OnJobStart and tells Skidmarks the
 * job. DeactivateFarm removes the vehicle and leaves the field in its after-job state through
 * OnJobComplete. Both setup methods switch on the job, then on the crop, with the crop arrays
 * indexed 0 Wheat, 1 Barley, 2 Canola. Across cultivate, sow, spray and harvest, the field goes
 * from barren to cultivated, shows the growing crop after sowing, swaps it for the ripe crop after
 * spraying and clears it after harvest.
 */
using EVP;
using UnityEngine;

namespace FarmSim
{
    public class FarmHandler : MonoBehaviour
    {
        public Material barrenMat;
        public Material cultivatedMat;

        public GameObject finishAt83;       // is being used to do every farming task other than harvesting
        public GameObject finish4x5;        // is used to spray crop
        public GameObject[] sprayCrops;
        public GameObject[] harvestCrops;

        public Transform vehicleStartPos;
        public Transform PlayerStartPos;

        public FarmersJob assignedJob = FarmersJob.none;
        public FarmableCrop assignedCrop = FarmableCrop.none;
        public bool isActiveFarm;

        VehicleInput farmersVehicle;

        public void ActivateFarm(FarmersJob assignNextJob, FarmableCrop assignNextCrop)
        {
            if (isActiveFarm)
            {
                Debug.LogError("Can't activate a farm if it is already active");
            }
            assignedJob = assignNextJob;
            assignedCrop = assignNextCrop;
            // LevelManager checks isActiveFarm to decide which farms to deactivate before the next
            // field task.
            isActiveFarm = true;
            // The vehicle is placed before OnJobStart, and its VehicleController also becomes
            // GameplayManager's current vehicle.
            InstantiateVehicle();
            OnJobStart();

            Skidmarks.instance.UpdateSkidmarkType(assignedJob);
        }

        #region Temp Crop
        /// <summary>
        /// Shows the wheat growing crop as a backdrop. LevelManager calls this on every farm not
        /// running the current field task, and on all farms during driving tasks.
        /// </summary>
        public void EnableTempCrop()
        {
            sprayCrops[0].SetActive(true);
        }
        public void DisableTempCrop()
        {
            sprayCrops[0].SetActive(false);
        }
        #endregion

        public void DeactivateFarm()
        {
            isActiveFarm = false;
            // The vehicle goes first. OnJobComplete still reads assignedJob and assignedCrop,
            // which are not cleared here.
            DestroyVehicle();
            OnJobComplete();
        }
        public void OnJobStart()
        {
            // Sets the field for the job about to start. Cultivate begins barren and sow begins
            // cultivated, both with the finishAt83 grid. Spray uses the finish4x5 grid and shows
            // the growing crop. Harvest shows the ripe crop on barren ground, with no grid turned
            // on here.
            switch (assignedJob)
            {
                case FarmersJob.cultivate:
                    GetComponent<MeshRenderer>().material = barrenMat;
                    EnableFarmCollidersToFinishAt83();
                    break;
                case FarmersJob.sow:
                    GetComponent<MeshRenderer>().material = cultivatedMat;
                    EnableFarmCollidersToFinishAt83();
                    break;
                case FarmersJob.spray:
                    GetComponent<MeshRenderer>().material = cultivatedMat;
                    EnableFarmCollidersForSpraying4x5();
                    switch (assignedCrop)
                    {
                        case FarmableCrop.Wheat:
                            sprayCrops[0].SetActive(true);
                            break;
                        case FarmableCrop.Barley:
                            sprayCrops[1].SetActive(true);
                            break;
                        case FarmableCrop.Canola:
                            sprayCrops[2].SetActive(true);
                            break;
                        case FarmableCrop.none:
                            Debug.LogError("No crop assigned while spraying!");
                            break;
                    }
                    break;
                case FarmersJob.harvest:
                    GetComponent<MeshRenderer>().material = barrenMat;
                    switch (assignedCrop)
                    {
                        case FarmableCrop.Wheat:
                            harvestCrops[0].SetActive(true);
                            break;
                        case FarmableCrop.Barley:
                            harvestCrops[1].SetActive(true);
                            break;
                        case FarmableCrop.Canola:
                            harvestCrops[2].SetActive(true);
                            break;
                        case FarmableCrop.none:
                            Debug.LogError("No crop assigned while harvesting!");
                            break;
                    }
                    break;
                case FarmersJob.none:
                    GetComponent<MeshRenderer>().material = barrenMat;
                    break;
                // Jobs such as Fishing, Cut_Wood and Collect_Eggs fall here and leave the field
                // unchanged.
                default:
                    break;
            }
        }

        public void OnJobComplete()
        {

            // Leaves the field ready for the next job in the chain. After sowing, the growing crop
            // appears, which spraying expects. After spraying, it is replaced by the ripe crop for
            // harvesting. After harvest, the ripe crop is hidden and the ground turns barren
            // again.
            switch (assignedJob)
            {
                case FarmersJob.cultivate:
                    GetComponent<MeshRenderer>().material = cultivatedMat;
                    ResetAndDisableFarmCollidersToFinishAt83();
                    break;
                case FarmersJob.sow:
                    GetComponent<MeshRenderer>().material = cultivatedMat;
                    ResetAndDisableFarmCollidersToFinishAt83();
                    switch (assignedCrop)
                    {
                        case FarmableCrop.Wheat:
                            sprayCrops[0].SetActive(true);
                            break;
                        case FarmableCrop.Barley:
                            sprayCrops[1].SetActive(true);
                            break;
                        case FarmableCrop.Canola:
                            sprayCrops[2].SetActive(true);
                            break;
                        case FarmableCrop.none:
                            Debug.LogError("No crop assigned while spraying!");
                            break;
                    }
                    break;
                case FarmersJob.spray:
                    GetComponent<MeshRenderer>().material = cultivatedMat;
                    ResetAndDisableFarmCollidersForSpraying4x5();
                    switch (assignedCrop)
                    {
                        case FarmableCrop.Wheat:
                            sprayCrops[0].SetActive(false);
                            // Example: finishing a Wheat spray hides sprayCrops[0] and shows
                            // harvestCrops[0], the same object a Wheat harvest's OnJobStart shows.
                            harvestCrops[0].SetActive(true);
                            break;
                        case FarmableCrop.Barley:
                            sprayCrops[1].SetActive(false);
                            harvestCrops[1].SetActive(true);
                            break;
                        case FarmableCrop.Canola:
                            sprayCrops[2].SetActive(false);
                            harvestCrops[2].SetActive(true);
                            break;
                        case FarmableCrop.none:
                            Debug.LogError("No crop assigned while spraying!");
                            break;
                    }
                    break;
                case FarmersJob.harvest:
                    GetComponent<MeshRenderer>().material = barrenMat;
                    switch (assignedCrop)
                    {
                        case FarmableCrop.Wheat:
                            harvestCrops[0].SetActive(false);
                            break;
                        case FarmableCrop.Barley:
                            harvestCrops[1].SetActive(false);
                            break;
                        case FarmableCrop.Canola:
                            harvestCrops[2].SetActive(false);
                            break;
                        case FarmableCrop.none:
                            Debug.LogError("No crop assigned while harvesting!");
                            break;
                    }
                    break;
                case FarmersJob.none:
                    GetComponent<MeshRenderer>().material = barrenMat;
                    break;
                default:
                    break;
            }
        }

        #region EnableColliders
        private void EnableFarmCollidersForSpraying4x5()
        {
            finish4x5.SetActive(true);
        }

        private void ResetAndDisableFarmCollidersForSpraying4x5()
        {
            // Turns the grid's root collider and each child collider and CropHandler back on, so
            // blocks switched off during spraying count again next time.
            finish4x5.GetComponent<Collider>().enabled = true;
            // Without includeInactive, only active children are found, so blocks that were
            // deactivated outright are not reset here.
            var finishColliders = finish4x5.GetComponentsInChildren<Collider>();
            foreach (var f in finishColliders)
            {
                f.enabled = true;

                // Any CropHandler disabled during the job is turned back on, as Harvester disables
                // the CropHandler of each block it enters.
                if (f.GetComponent<CropHandler>())
                {
                    f.GetComponent<CropHandler>().enabled = true;
                }
            }
            finishAt83.SetActive(false);
        }


        private void EnableFarmCollidersToFinishAt83()
        {
            // Cultivate and sow share this grid. It is shown at job start and hidden by
            // ResetAndDisableFarmCollidersToFinishAt83.
            finishAt83.SetActive(true);
        }

        /// <summary>
        /// Hides the grid, then re-enables colliders and CropHandlers disabled while working, so the
        /// blocks are live when the grid is shown again (hiding runs CropHandler.OnDisable, which
        /// turns its collider off).
        /// </summary>
        private void ResetAndDisableFarmCollidersToFinishAt83()
        {
            finishAt83.SetActive(false);
            finishAt83.GetComponent<Collider>().enabled = true;
            // The grid was just deactivated, so only includeInactive true finds its children;
            // without it the loop would see no blocks.
            var finishColliders = finishAt83.GetComponentsInChildren<Collider>(true);
            foreach (var f in finishColliders)
            {
                f.enabled = true;

                if (f.GetComponent<CropHandler>())
                {
                    f.GetComponent<CropHandler>().enabled = true;
                }
            }
        }
        #endregion


        #region VehicleInstantiation
        private void InstantiateVehicle()
        {
            // GiveMeAVehicleFor picks the vehicle by job. The object is expected to carry
            // VehicleInput, and the farm keeps it in farmersVehicle until DestroyVehicle.
            farmersVehicle = VehicleManager.instance.GiveMeAVehicleFor(assignedJob).GetComponent<VehicleInput>();
            GameplayManager.Instance.currentVehicle = farmersVehicle.gameObject.GetComponent<VehicleController>(); // to stop the vehicle in case of flipping
            // The vehicle takes vehicleStartPos's position and rotation each time a job starts.
            farmersVehicle.transform.position = vehicleStartPos.transform.position;
            farmersVehicle.transform.rotation = vehicleStartPos.transform.rotation;
        }

        private void DestroyVehicle()
        {
            Destroy(farmersVehicle.gameObject);
        }
        #endregion
    }
}
