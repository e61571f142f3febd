/*
 * Turns player controls, device tilt, an on-screen steering wheel or an automatic crop-seeking
 * routine into steer, throttle, brake and handbrake values on the attached VehicleController. Each
 * physics step uses one source: a held brake first, then auto-driving, then player input.
 * Auto-driving chooses a crop from activeCrops, drives to within one unit of it, and chooses again
 * once that crop is reached, destroyed or unregistered.
 */
namespace FarmSim {
	using UnityEngine;
	using EVP;
	using System.Collections.Generic;

	[RequireComponent(typeof(VehicleController))]
	public class VehicleInput : MonoBehaviour {
		VehicleController target;
		public bool isBackWheelDrive;
		public Transform machineTransform;
		HUDMenuEventListner hud;
		public float vertInput, horInput;
		public bool isAutoMoving;
		bool isBraking;
		public Vector3 targetPos;
		bool reachedTarget = true;
		public List<CropHandler> activeCrops = new List<CropHandler> ();
		CropHandler targetCropHandler;

		void Start () {
			// The most recently started VehicleInput replaces any earlier one in the crop manager.
			CropManager.instance.vehicleInput = this;
			// Crops register themselves once, at their Start, so a vehicle taking over gets the
			// shown crops itself.
			foreach (CropHandler crop in FindObjectsOfType<CropHandler> ()) {
				RegisterCrop (crop);
			}
			hud = CropManager.instance.HUD;
			if (FindObjectOfType<VehicleCameraController> ()) {
				FindObjectOfType<VehicleCameraController> ().target = this.transform;
			}

			if (machineTransform == null) {
				machineTransform = this.transform;
			}
		}

		public void EnableBrake () {
			isBraking = true;
		}

		public void DisableBrake () {
			isBraking = false;
		}

		public void DisableBrakeAfter (float timeDelay) {
			// Invoke finds the method by its name, so DisableBrake must keep that name.
			Invoke ("DisableBrake", timeDelay);
		}

		void OnEnable () {
			// Zeroed so a re-enabled vehicle does not resume with its old throttle or steering.
			vertInput = 0f;
			horInput = 0f;

			if (target == null) {
				target = GetComponent<VehicleController> ();
			}
		}

		void OnDisable () {
		}

		void FixedUpdate () {
			if (isBraking) {
				BrakeInput ();
			} else if (isAutoMoving) {
				IntelligentInput ();
			} else {
				StandardInput ();
			}
		}

		void StandardInput () {
			if (target == null)
				return;

			if (Input.GetKey (KeyCode.DownArrow) || HUDMenuEventListner.isReverse) {
				// Each step moves the value by 0.05, so going from 0 to full throttle takes 20
				// physics steps; reverse wins when both directions are held.
				vertInput = Mathf.MoveTowards (vertInput, -1f, 0.05f);
			} else if (Input.GetKey (KeyCode.UpArrow) || HUDMenuEventListner.isAccel) {
				vertInput = Mathf.MoveTowards (vertInput, 1f, 0.05f);
			} else {
				vertInput = Mathf.MoveTowards (vertInput, 0f, 0.05f);
			}

			// Mode 2 steers with keys or HUD buttons, mode 1 with tilt and mode 0 with the
			// steering wheel; any other value leaves horInput unchanged.
			if (UserPrefs.accelerometerFactor == 2) {
				if (Input.GetKey (KeyCode.RightArrow) || HUDMenuEventListner.isRight) {
					horInput = Mathf.MoveTowards (horInput, 1f, 0.05f);
				} else if (Input.GetKey (KeyCode.LeftArrow) || HUDMenuEventListner.isLeft) {
					horInput = Mathf.MoveTowards (horInput, -1f, 0.05f);
				} else {
					horInput = Mathf.MoveTowards (horInput, 0f, 0.05f);
				}
			} else if (UserPrefs.accelerometerFactor == 1) {
				// Tilt within 0.1 either way eases back to centre; beyond that, x is scaled by
				// 1.5, so x = 0.9 gives 1.35, which the clamp below cuts to 1.
				if (Input.acceleration.x * 2 < -0.2f || Input.acceleration.x * 2 > 0.2f) {
					horInput = Input.acceleration.x * 1.5f;
				} else
					horInput = Mathf.MoveTowards (horInput, 0f, 0.05f);
			} else if (UserPrefs.accelerometerFactor == 0) {
				horInput = hud.steeringWheel.GetInput ();
			}

			var h = Mathf.Clamp (horInput, -1, 1);
			var bkInput = 0f;

			if (HUDMenuEventListner.isBrakePressed) {
				bkInput = 1f;
			}


			if (isBackWheelDrive == true) {
				target.steerInput = -h;
			} else {
				target.steerInput = h;
			}
			target.throttleInput = vertInput;
			target.brakeInput = bkInput;
			target.handbrakeInput = 0f;
		}

		void IntelligentInput () {
			if (Constants.moveFarmingVehiclesInLines) {
				UpdateTargetLinearly ();
			} else {
				UpdateTarget ();
			}

			if (!reachedTarget) {
				Vector3 toTarget = targetPos - machineTransform.position;

				float sqDist = toTarget.sqrMagnitude;
				// Within one unit the target counts as reached; steering still runs for this step,
				// and the next step picks a new target.
				if (sqDist < 1f) {
					reachedTarget = true;
				}

				toTarget.Normalize ();
				float dot = Vector3.Dot (machineTransform.forward, toTarget);
				float rightDot = Vector3.Dot (machineTransform.right, toTarget);
				// A dot of at least 0.8 puts the target within about 37 degrees of the nose, so
				// the vehicle drives forward; otherwise it reverses to turn toward the target.
				if (dot >= 0.8f) {
					vertInput = Mathf.MoveTowards (vertInput, 1f, 0.05f);
				} else {
					vertInput = Mathf.MoveTowards (vertInput, -1f, 0.05f);
				}

				// At zero or negative speed the steering is inverted, because backing up swings
				// the nose the other way; the 0.05 band keeps the wheels centred when the target
				// is nearly dead ahead.
				if (rightDot >= 0.05f) {
					if (target.speed > 0f) {
						horInput = Mathf.MoveTowards (horInput, 1f, 0.05f);
					} else {
						horInput = Mathf.MoveTowards (horInput, -1f, 0.05f);
					}
				} else if (rightDot <= -0.05f) {
					if (target.speed > 0f) {
						horInput = Mathf.MoveTowards (horInput, -1f, 0.05f);
					} else {
						horInput = Mathf.MoveTowards (horInput, 1f, 0.05f);
					}
				} else {
					horInput = Mathf.MoveTowards (horInput, 0f, 0.05f);
				}
			} else {
				// With no target, both inputs drop to zero at once and the brakes stay released.
				horInput = 0f;
				vertInput = 0f;
			}


			if (isBackWheelDrive == true) {
				target.steerInput = -horInput;
			} else {
				target.steerInput = horInput;
			}
			target.throttleInput = vertInput;
			target.brakeInput = 0f;
			target.handbrakeInput = 0f;
		}

		void BrakeInput () {
			target.steerInput = 0f;
			target.throttleInput = 0f;
			target.brakeInput = 1f;
			target.handbrakeInput = 1f;
		}

		void UpdateTarget () {
			if (targetCropHandler == null) {
				reachedTarget = true;
			}

			if (reachedTarget) {
				CropHandler closestCrop = null;
				// -2 is below any dot product of unit vectors, so any crop beats it, and it
				// survives only when the list is empty. The winner is the crop at the smallest
				// angle off the nose, not the nearest one.
				float closestDot = -2f;
				float dot = 0f;
				for (int i = 0; i < activeCrops.Count; i++) {
					Vector3 towardsCrop = activeCrops [i].transform.position - machineTransform.position;
					towardsCrop.Normalize ();
					dot = Vector3.Dot (machineTransform.forward, towardsCrop);
					if (dot > closestDot) {
						closestDot = dot;
						closestCrop = activeCrops [i];
					}
				}

				if (closestDot > -2f) {
					reachedTarget = false;
					targetPos = closestCrop.transform.position;
					targetCropHandler = closestCrop;
				}
			}
		}

		void UpdateTargetLinearly () {
			if (targetCropHandler == null) {
				reachedTarget = true;
			}
			if (reachedTarget == true) {
				CropHandler targetCrop = null;
				int lowestTargetIndex = 0;
				int currentCheckedIndex = 0;
				if (activeCrops.Count > 0) {
					targetCrop = activeCrops [0];
					lowestTargetIndex = GetIndexFromName (activeCrops [0].gameObject.name);
					for (int i = 1; i < activeCrops.Count; i++) {
						currentCheckedIndex = GetIndexFromName (activeCrops [i].gameObject.name);
						if (currentCheckedIndex < lowestTargetIndex) {
							lowestTargetIndex = currentCheckedIndex;
							targetCrop = activeCrops [i];
						}
					}

					reachedTarget = false;
					targetPos = targetCrop.transform.position;
					targetCropHandler = targetCrop;
				}
			}
		}

		int GetIndexFromName (string cropName) {
			// Names need a number in parentheses: "Crop (12)" splits into "Crop ", "12" and "",
			// which gives 12. Without "(" the indexing throws, and non-numeric text makes
			// int.Parse throw.
			cropName = cropName.Split (new string[] { "(", ")" }, System.StringSplitOptions.None) [1];
			return int.Parse (cropName);
		}

		/// <summary>
		/// Takes only crops not yet worked: working a crop disables its CropHandler, and a crop's
		/// delayed registration may come after that.
		/// </summary>
		public void RegisterCrop (CropHandler newCrop) {
			if (newCrop.enabled && !activeCrops.Contains (newCrop)) {
				activeCrops.Add (newCrop);
			}
		}

		public void UnRegisterCrop (CropHandler oldCrop) {
			// Reset even when the removed crop was not the target, so the next auto step chooses
			// again; a crop that is not in the list only logs an error.
			reachedTarget = true;
			if (!activeCrops.Remove (oldCrop)) {
				Debug.LogError ("Crop already removed!");
			}
		}
	}
}
