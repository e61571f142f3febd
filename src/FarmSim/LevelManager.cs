/*
 * Loads the level picked in UserPrefs and steps through its tasks. OnEnable and OnDisable keep one
 * static instance. Start finds the level and calls InitLevel, which sets up the HUD, deal, player,
 * cutscene and any starting vehicle or minigame. StartNextTask is then called with the task index
 * at -1, so the first call runs task 0. Each later call moves on one task, setting up a farm job,
 * a new-style task or a driving level; past the last task, startLevelComplete runs. That either
 * shows the end cutscene or switches the camera and schedules levelComplete, which unlocks the
 * next level and saves. LevelFailed is the delayed failure path.
 */
using EVP;
using UnityEngine;
namespace FarmSim
{
    public class LevelManager : UnityBase
    {
        #region Singelton
        public static LevelManager instance;
        private void OnEnable()
        {
            // A second LevelManager that enables while one is registered only logs an error and
            // does not replace it. Its OnDisable logs too, leaving the registered one in place.
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Debug.LogError("LevelManager instance is not null");
            }
        }
        private void OnDisable()
        {
            if (instance == this)
            {
                instance = null;
            }
            else
            {
                Debug.LogError("LevelManager instance is not this");
            }
        }
        #endregion Singelton

        #region GameObjects
        public FarmHandler[] allFarms;
        public Level[] levels;
        #endregion

        #region LevelTaskInfo
        int currTaskInd = 0;
        LevelTask currLevelTask;
        Level currLevel;
        #endregion

        public LevelTask CurrentLevelTask { get => currLevelTask;}
        public Level CurrentLevel { get => currLevel;}

        TutorialHandler tutorialHandler;
        bool isLevelEnded;
        #region Unity Callbacks
        private void Start()
        {
            bool levelfound = false;
            tutorialHandler = FindObjectOfType<TutorialHandler>();
            for (int i = 0; i < levels.Length; i++)
            {
                // Levels are matched by ActualGameIndex first. If none matches, the position
                // currentLevel - 1 is used, so currentLevel 3 with no match loads levels[2].
                if (UserPrefs.currentLevel == levels[i].ActualGameIndex)
                {
                    currLevel = levels[i];
                    levelfound = true;
                    break;
                }
            }
            if (!levelfound)
            {
                currLevel = levels[UserPrefs.currentLevel - 1];
            }

            InitLevel();

            if (tutorialHandler)
            {
                // Tutorial texts are indexed the same way, by currentLevel - 1.
                tutorialHandler.UpdateTutorialText(Constants.tutorialTexts[UserPrefs.currentLevel - 1]);
            }
            // Set after InitLevel, so the increment in StartNextTask lands on task 0.
            currTaskInd = -1;
            StartNextTask();
        }

        void InitLevel()
        {
            if (currLevel.StartMessage != string.Empty)
            {
                GameplayManager.Instance.hud.ShowMessage(currLevel.StartMessage, -10f);
            }

            // The level's DealHandler becomes GameplayManager's dealHandler, which Dealer triggers
            // use to set CurrentDealer.
            if (CurrentLevel.Deal)
            {
                GameplayManager.Instance.dealHandler = CurrentLevel.Deal;
                GameplayManager.Instance.hud.DealingHud.SetActive(true);
            }

            // level objects and cut scene
            currLevel.LevelEntity.SetActive(true);
            if (currLevel.PlayerStartPosition)
            {
                CharacterManager.Instance.PositionCharacter(currLevel.PlayerStartPosition.position, currLevel.PlayerStartPosition.rotation);
                var cam = GameplayManager.Instance.MainCamera.GetComponent<vThirdPersonCamera>();
                // The camera stays locked after the player is placed.
                cam.lockCamera = true;
            }
            if (currLevel.StartCutSceneCamera)
            {
                currLevel.StartCutSceneCamera.gameObject.SetActive(true);
            }

            // character
            if (currLevel.DisablePlayerInStart)
            {
                //Player wont move because of cutscene camera
                CharacterManager.Instance.Player.SetActive(false);
                StartCoroutine(GameplayManager.Instance.hud.Toggle_Joystick(0, false));

                // if it has transport level info then vehicle has to be taken now
                if (currLevel.levelTasks[0].transportLevelInfo != null)
                {
                    // Level 2 also shows the vehicle-controls tutorial.
                    if (UserPrefs.currentLevel == 2)
                    {
                        GameplayManager.Instance.tutorialhandler.VehicleControlsTuto();
                    }
                    GameplayManager.Instance.hud.Joystick.SetActive(false);
                    // The vehicle the player is put in is the current one, for key X and the level end.
                    GameplayManager.Instance.currentVehicle = currLevel.levelTasks[0].transportLevelInfo.tractorTrolley.GetComponent<VehicleController>();
                    VehicleManager.instance.SwitchToVehicle(GameplayManager.Instance.currentVehicle, CharacterManager.Instance.Player,true);

                }
                else if (currLevel.melodyGameData != null)
                {
                    GameplayManager.Instance.hud.TriggerMelodyGame(currLevel.melodyGameData);
                }
                else if (currLevel.fruitGameData != null)
                {
                    GameplayManager.Instance.hud.ToggleFruitGame(currLevel.fruitGameData);
                }
                Debug.Log("VS");

            }

            // Only the first task decides whether the player starts holding the fishing rod.
            if (currLevel.levelTasks[0].farmersTask == FarmersJob.Fishing)
            {
                CharacterManager.Instance._PlayerHandler.Toggle_FishingRod(true);
            }
        }

        /// <summary>
        /// Unlocks the camera that InitLevel locks when the level has a player start position.
        /// </summary>
        void FreeCam()
        {
            var cam = GameplayManager.Instance.MainCamera.GetComponent<vThirdPersonCamera>();
            cam.lockCamera = false;
        }

        public void EndCamera()
        {
            // The end cutscene is shown only once; a camera already shown is skipped.
            if (currLevel.FirstLevelEndCutSceneCamera && !currLevel.FirstLevelEndCutSceneCamera.IsShown)
            {
                currLevel.FirstLevelEndCutSceneCamera.gameObject.SetActive(true);
            }
        }
        public void StartNextTask()
        {
            currTaskInd++;
            // Past the last task, the level completes. startLevelComplete's isLevelEnded check
            // makes later calls do nothing.
            if (currTaskInd >= currLevel.levelTasks.Length)
            {
                DebugNew.Log("Level Complete!!!");
                startLevelComplete();
            }
            else
            {
                currLevelTask = currLevel.levelTasks[currTaskInd];
                // Task kinds are checked in order. isFarmersTask, which defaults to true, wins
                // over isNewTask, so a new-style task needs isFarmersTask cleared. The else branch
                // is a driving task and needs transportLevelInfo set.
                if (currLevelTask.isFarmersTask)
                {
                    // The farm of an earlier field task is done: its vehicle goes and the field moves
                    // to its next state. The last field task's farm stays active for the level end.
                    for (int i = 0; i < allFarms.Length; i++)
                    {
                        if (allFarms[i].isActiveFarm)
                            allFarms[i].DeactivateFarm();
                    }
                    // The progress bar restarts at 0 for each field task.
                    GameplayManager.Instance.hud.UpdateProgressBar(0);
                    // The crop is always Wheat, so the farm uses sprayCrops[0] and
                    // harvestCrops[0], and the other farms show the wheat backdrop.
                    allFarms[currLevelTask.FarmIndex].ActivateFarm(currLevelTask.farmersTask, FarmableCrop.Wheat);
                    for (int i = 0; i < allFarms.Length; i++)
                    {
                        if (i != currLevelTask.FarmIndex)
                            allFarms[i].EnableTempCrop();
                    }
                }
                else if (currLevelTask.isNewTask)
                {
                    CropManager.instance.HUD.DisableAIButton();
                    // Cut_Wood gives the player the axe and Collect_Eggs shows the grains button;
                    // other jobs only disable the AI button.
                    switch (currLevelTask.farmersTask)
                    {
                        case FarmersJob.Cut_Wood:
                            CharacterManager.Instance._PlayerHandler.Toggle_Axe_In_Hands(true);
                            break;
                        case FarmersJob.Collect_Eggs:
                            GameplayManager.Instance.hud.GrainsThrowButton.SetActive(true);
                            break;
                    }
                }
                else
                {
                    CropManager.instance.HUD.DisableAIButton();
                    currLevelTask.transportLevelInfo.StartLevel();
                    for (int i = 0; i < allFarms.Length; i++)
                    {
                        allFarms[i].EnableTempCrop();
                    }
                }
            }
        }
        #endregion Unity Callbacks
        #region Others
        /// <summary>
        /// One step of a level. StartNextTask reads the flags to pick its kind, FarmIndex to pick
        /// the farm for a field task, and transportLevelInfo for a driving task.
        /// </summary>
        [System.Serializable]
        public class LevelTask
        {
            public bool isNewTask = false;
            public int FarmIndex;
            public FarmersJob farmersTask;
            public bool isFarmersTask = true;
            public DrivingLevel transportLevelInfo;
            public float RequiredScore;
        }

        [System.Serializable]
        public class Level
        {
            public string Name;
            public bool DisablePlayerInStart;
            public Transform PlayerStartPosition;
            public Transform CameraStartPosition;
            public GameObject LevelEntity;
            [Header("Giving this will trigger the Melody Game")]
            public MelodyData melodyGameData;
            public string StartMessage;
            public CutSceneCamera StartCutSceneCamera;
            public CutSceneCamera FirstLevelEndCutSceneCamera;
            [Header("Giving this will trigger the Melody Game")]
            public FruitGameData fruitGameData;
            [Header("Data for the Eggs Game")]
            public ChickenGameData chickenGameData;
            [Header("Deal Convo Object in Level")]
            public DealHandler Deal;
            public LevelTask[] levelTasks;

            /// <summary>
            /// Matched against UserPrefs.currentLevel in Start.
            /// </summary>
            [Header("Start From 1")]
            public int ActualGameIndex = 1;

            public float WaitBeforeEndCamera = 2f;
            public float RequiredScore = 2f;

        }
        #endregion Others
        public void startLevelComplete(float Waittime = 2f)
        {
            // Runs once per level; the flag is not reset in this class.
            if (isLevelEnded)
                return;
            isLevelEnded = true;

            // With an end cutscene, only EndCamera is scheduled, after WaitBeforeEndCamera;
            // levelComplete is not scheduled from this branch.
            if (currLevel.FirstLevelEndCutSceneCamera)
            {
                Invoke(EndCamera, currLevel.WaitBeforeEndCamera);
            }
            else
            {
                try
                {
                    // Hands the main camera from the vehicle camera to CameraController, following
                    // the same target, and brakes that vehicle. If any of these components is
                    // missing, the exception is swallowed and levelComplete is still scheduled.
                    var vehiclecamera = Camera.main.GetComponent<VehicleCameraController>();
                    var camController = Camera.main.GetComponent<CameraController>();
                    camController.targetToFollow = vehiclecamera.target;
                    camController.targetRigidBody = camController.targetToFollow.GetComponent<Rigidbody>();
                    camController.targetToFollow.GetComponentInChildren<VehicleInput>().EnableBrake();
                    vehiclecamera.enabled = false;
                    camController.enabled = true;
                }
                catch (System.Exception)
                {

                }
                Invoke(nameof(levelComplete), Waittime);
            }

        }
        public void levelComplete()
        {
            // Hides the gameplay UI, stops the cutscene camera and the vehicle audio, and
            // deactivates each listed audio source object before the success state.
            GameplayManager.Instance.hud.GameplayCanvas.gameObject.SetActive(false);
            if (GameplayManager.Instance.CurrentCutSceneCamera)
            {
                GameplayManager.Instance.CurrentCutSceneCamera.enabled = false;
            }

            if (GameplayManager.Instance.currentVehicle)
            {
                GameplayManager.Instance.currentVehicle.gameObject.GetComponent<VehicleAudio>().enabled = false;
            }

            // off all audio sources
            for (int i = 0; i < GameplayManager.Instance.GameplayAudioSources.Length; i++)
            {
                GameplayManager.Instance.GameplayAudioSources[i].SetActive(false);
            }

            // Unlocking happens only when the finished level equals the counter: with the counter
            // at 5, replaying level 2 changes nothing.
            if (UserPrefs.currentLevel == UserPrefs.unlockLevelsArrays[0])
            {
                UserPrefs.unlockLevelsArrays[0]++;
                // Example: finishing level 2 of 3 makes the counter 3 and unlocks level 3; finishing
                // level 3 of 3 makes it 4, past the last flag, so nothing is written.
                if (UserPrefs.unlockLevelsArrays[0] <= UserPrefs.unlockLevelsArraysNew.Length)
                    UserPrefs.unlockLevelsArraysNew[UserPrefs.unlockLevelsArrays[0] - 1] = true;
            }


            SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.LEVELSUCCESSSOUND, GameManager.GameState.LEVELCOMPLETE);

            // Saved last so the raised counter and unlock flag are stored.
            UserPrefs.Save();
        }

        public void levelFailed()
        {
            GameplayManager.Instance.hud.GameplayCanvas.gameObject.SetActive(false);
            // Unlike levelComplete, failure also hides the whole HUD object.
            GameplayManager.Instance.hud.gameObject.SetActive(false);
            SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.LEVELFAILSOUND, GameManager.GameState.CRASHED);
        }

        public void LevelFailed(float WaitTime = 2)
        {
            // Failure is delayed by WaitTime, 2 seconds by default, before levelFailed runs.
            Invoke(nameof(levelFailed), WaitTime);
        }
    }
}
