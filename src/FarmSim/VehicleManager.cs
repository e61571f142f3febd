/*
 * Holds the per-job vehicle prefab lists and moves the player between driving and walking.
 * OnEnable and OnDisable keep one static instance. GiveMeAVehicleFor clones a prefab chosen by job
 * and level. SwitchToVehicle swaps the cameras, HUD controls and player visibility when entering
 * or leaving a vehicle, and SwitchFromVehicle, which the X key calls, is its leaving path.
 */
using EVP;
using UnityEngine;

namespace FarmSim
{
   
    public class VehicleManager : MonoBehaviour
    {
        public GameObject[] cultivatingVehicles;
        public GameObject[] sowingVehicles;
        public GameObject[] sprayingVehicles;
        public GameObject[] harvestingVehicles;

        public GameObject GivenWhicle;
        public static VehicleManager instance;

        void OnEnable()
        {
            // A second enabled manager only logs an error and leaves the first one as instance.
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Debug.LogError("VehicleManager instance is not null");
            }
        }

        void OnDisable()
        {
            // Clears instance only when this object holds it, so disabling a duplicate does not
            // wipe out the live manager.
            if (instance == this)
            {
                instance = null;
            }
            else
            {
                Debug.LogError("VehicleManager instance is not this");
            }
        }

        public void SwitchToVehicle(VehicleController vehicle, GameObject Player, bool IsVehicle = true)
        {
            GameplayManager.Instance.hud.btnFwdDrive.SetActive(IsVehicle);

            // IsVehicle true means entering: the player is hidden and the vehicle camera is on.
            // False means leaving, with each of these flags inverted.
            Player.SetActive(!IsVehicle);
            GameplayManager.Instance.MainCamera.GetComponent<vThirdPersonCamera>().enabled = !IsVehicle;
            GameplayManager.Instance.MainCamera.GetComponent<VehicleCameraController>().enabled = IsVehicle;

            StartCoroutine(GameplayManager.Instance.hud.Toggle_Joystick(0, !IsVehicle));
            // The vehicle must carry a VehicleViewConfig, because it is dereferenced without a
            // check; the driver figure is optional.
            if (vehicle.gameObject.GetComponent<VehicleViewConfig>().driver)
            {
                vehicle.gameObject.GetComponent<VehicleViewConfig>().driver.Toggle_Driver(IsVehicle);
            }
            

            if (IsVehicle)
            {
                GameplayManager.Instance.MainCamera.GetComponent<VehicleCameraController>().target = vehicle.transform;

                GameplayManager.Instance.hud.SwitchToDriveControls();

                // Parenting the hidden player to the vehicle carries its position along, so the
                // player reappears where the vehicle stopped.
                Player.transform.parent = vehicle.transform;
            }
            else
            {
                Debug.Log("Test Checkpoint");
                Player.SetActive(true);
                Player.transform.parent = null;
                // After unparenting, the player is moved one unit along its own forward direction.
                Player.transform.position += Player.transform.forward * 1f;

                GameplayManager.Instance.hud.SwitchToPlayerControls();
            }

        }

        private void Update()
        {
            // On foot with no vehicle to leave, key X does nothing.
            if (Input.GetKeyDown(KeyCode.X) && GameplayManager.Instance.currentVehicle)
            {
                SwitchFromVehicle(GameplayManager.Instance.currentVehicle, CharacterManager.Instance.Player);
            }
        }

        public void SwitchFromVehicle(VehicleController vehicle, GameObject Player)
        {
            SwitchToVehicle(vehicle, Player, false);
            GameplayManager.Instance.hud.Joystick.SetActive(false);
        }




        public GameObject GiveMeAVehicleFor(FarmersJob thisfarmersJob)
        {
            GameObject VehiclePrefab = null;
            // Levels come in blocks of six per vehicle tier: level 14 gives 13, minus 13 % 6 = 1
            // leaves 12, and 12 divided by 6 gives tier 2. The modulo below wraps tiers past the
            // end, so with two prefabs tier 2 uses element 0.
            int index = UserPrefs.currentLevel-1;
            index -= (index % 6);
            index /= 6;
            switch (thisfarmersJob)
            {
                case FarmersJob.cultivate:
                    VehiclePrefab = cultivatingVehicles[index % cultivatingVehicles.Length];
                    break;
                case FarmersJob.sow:
                    VehiclePrefab = sowingVehicles[index % sowingVehicles.Length];
                    break;
                case FarmersJob.spray:
                    VehiclePrefab = sprayingVehicles[index % sprayingVehicles.Length];
                    break;
                case FarmersJob.harvest:
                    VehiclePrefab = harvestingVehicles[index % harvestingVehicles.Length];
                    break;
                case FarmersJob.none:
                    Debug.LogError("No Vehicle Defined for the " + thisfarmersJob.ToString());
                    VehiclePrefab = new GameObject();
                    break;
            }
            // For FarmersJob.none this instantiates the empty GameObject made there, so a spare
            // empty object is still returned.
            VehiclePrefab = Instantiate(VehiclePrefab);
            // GivenWhicle holds only the latest clone.
            GivenWhicle = VehiclePrefab;
            return VehiclePrefab;
        }
    }
}
