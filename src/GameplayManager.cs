/*
 * Keeps scene-wide gameplay state behind a static Instance, linking HUD, camera, level, deal and
 * tutorial handlers, and turns score gains into level task progress.
 */
using UnityEngine;
using UnityEngine.UI;
using EVP;

public class GameplayManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake; HealthManager reaches the level manager and HUD through it.
	/// </summary>
	public static GameplayManager Instance;
	public GameObject MainCamera;
	public HUDMenuEventListner hud;
	public vThirdPersonCamera playerCamera;
    public FarmSim.LevelManager levelsManager;
	public DealHandler dealHandler;
    public FarmSim.TutorialHandler tutorialhandler;
    public bool StartPuttingSounds;
	public GameObject GameplayBG;
	public GameObject[] GameplayAudioSources;
	[HideInInspector]
	public VehicleController currentVehicle;

	void Awake () {
		Instance = this;
		if(UserPrefs.isMusic)
		{
			for(int i= 0; i < Instance.GameplayAudioSources.Length;i++)
			{
				Instance.GameplayAudioSources[i].SetActive(false);
			}
		}

	}

	public void Toggle_Queuing(bool b)
	{
		StartPuttingSounds = b;
	}

    public void UpdateValues() {
        
    }

    public bool CanApplyDamage;
    public int Score;
    public CutSceneCamera CurrentCutSceneCamera;

    public void Inc_Score(int score) {
        Score += score;
        // With RequiredScore 3, Score 2 plus 1 starts the next task and resets Score to 0; any
        // surplus is dropped.
        if (Score >= levelsManager.CurrentLevelTask.RequiredScore)
        {
            levelsManager.StartNextTask();
            Score = 0;
        }
    }

    public void StartConversation() {
        dealHandler.StartConversation(dealHandler.CurrentDealer);
    }
}
