/*
 * Runs a player vehicle's level attempt. At start it resets the static run flags, restores a saved
 * checkpoint pose and sets a crash budget from the level number and game mode. Collisions with
 * "Crash" objects spend that budget, with a 1.5-second grace period, and when it reaches zero the
 * level fails. Trigger volumes complete the level, store checkpoints, advance rings, switch the
 * camera or grant a timed boost. Completion and failure both set isLevelFinished first, which
 * stops further crash handling and the level-complete and checkpoint triggers, then use Invoke to
 * delay the final GameManager state change so effects can play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class WheelControllerGenericNew : MonoBehaviour {

	/// <summary>
	/// Static fields outlive scene loads, so Start resets this to false for each attempt.
	/// </summary>
	public static bool isLevelFinished = false;
	bool isToBrake;
	public GameObject arrow;
	public static bool isToEpisode;
	public AudioSource engineAudio;
	public GameObject fireworks;
	public static bool islevelCompleted;
    public bool isTutorialShown;

    private bool isLoopCameraOn;
    private bool isEngineSoundMute;
    /// <summary>
    /// Stays false for 1.5 seconds after a counted crash, so repeated contacts in that window cost
    /// only one hit.
    /// </summary>
    private bool canCrash;
    // Use this for initialization
    void Start () {
        canCrash = true;
        Application.targetFrameRate = 60;
        QualitySettings.vSyncCount = 1;
        Time.timeScale = 1;

        islevelCompleted = false;

		isToEpisode = false;

	    isLevelFinished = false;

	    // When a checkpoint was collected in an earlier run of this level that was not finished,
	    // the run starts from it instead of the scene placement.
	    if (UserPrefs.isCheckpointCollected)
	    {
			transform.position = UserPrefs.respawnPosition;
			transform.rotation = UserPrefs.respawnRotation;

	    }
		
		// Base budget is 6 hits for levels up to 5, 4 for 6 to 10, 3 for 11 to 15 and 2 above
		// that.
		if (UserPrefs.currentLevel <= 5)
		{
			UserPrefs.totalHitsAllowed =6;
		}
		else if (UserPrefs.currentLevel>5 && UserPrefs.currentLevel<=10)
		{
			UserPrefs.totalHitsAllowed =4; 
		}
		else if(UserPrefs.currentLevel>10 && UserPrefs.currentLevel<=15)
		{
			UserPrefs.totalHitsAllowed =3;
		}
		else
		{
			UserPrefs.totalHitsAllowed =2;
		}
        // The mode scales the base. For example, level 7 in KIDS gives 4 * 4 = 16 hits. Modes not
        // listed keep the base value.
        if (Constants.GameMode == Constants.GAME_MODE.FUN)
        {
            UserPrefs.totalHitsAllowed = UserPrefs.totalHitsAllowed * 2;
        }
        else if (Constants.GameMode == Constants.GAME_MODE.HARD)
        {
            UserPrefs.totalHitsAllowed = UserPrefs.totalHitsAllowed * 1;
        }
        else if (Constants.GameMode == Constants.GAME_MODE.KIDS)
        {
            UserPrefs.totalHitsAllowed = UserPrefs.totalHitsAllowed * 4;
        }
        else if (Constants.GameMode == Constants.GAME_MODE.INVINCIBLE)
        {
            // OnCollisionEnter fails the level only when the count equals exactly 0, so counting
            // down from -1 never ends the run.
            UserPrefs.totalHitsAllowed = -1;
        }

    }

    // Update is called once per frame
    void Update ()
    {

    }




    private void OnCollisionEnter(Collision collision)
    {
        // Crashes are counted only while the GameManager reports GAMEPLAY.
        if (SingeltonBase<GameManager>.Instance.GetCurrentGameState() == GameManager.GameState.GAMEPLAY)
        {
            if (collision.gameObject.CompareTag("Crash") && !isLevelFinished && canCrash)
            {
                canCrash = false;
                StartCoroutine(makeInvincible());
                UserPrefs.totalHitsAllowed--;
                SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.VEHICLECRASHSOUND);
                DebugNew.Log("Collided:: Total hits" + UserPrefs.totalHitsAllowed);
                if (UserPrefs.totalHitsAllowed==0)
                {
                    isLevelFinished = true;
                    // The HUD is hidden by setting its alpha, not by deactivating it.
                    GameObject.FindGameObjectWithTag("Hud").GetComponent<UIPanel>().alpha = 0f;

                    Camera.main.GetComponent<CameraControl>().LevelCompleteAnimation(CameraControl.AnimationType.RightFront);
                    SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.EXPLODE);
                    // levelFailed adds 0.5 seconds, so levelFail runs 3 seconds after the last
                    // hit.
                    levelFailed(2.5f);
                }
            }
        }
    }
    IEnumerator makeInvincible()
    {
        yield return new WaitForSeconds(1.5f);
        canCrash = true;
    }

    /// <summary>
    /// Triggers are matched by object name or tag. Only the level-complete and checkpoint checks
    /// are blocked once the level is finished.
    /// </summary>
    void OnTriggerEnter(Collider collisionInfo)
    {

		if (SingeltonBase<GameManager>.Instance.GetCurrentGameState () == GameManager.GameState.GAMEPLAY) {
			if (collisionInfo.gameObject.name.Equals ("LevelCompleteTrigger") && !isLevelFinished) {
				levelCompleted (1);
			}
            else if (collisionInfo.gameObject.name.Equals("RespawnTrigger") && !isLevelFinished) {
                UserPrefs.isCheckpointCollected = true;
                // The trigger's own pose becomes the spawn point, which both Start and Respawn
                // read. Deactivating it stops it from being collected twice.
                UserPrefs.respawnPosition = collisionInfo.transform.position;
                UserPrefs.respawnRotation = collisionInfo.transform.rotation;
                collisionInfo.gameObject.SetActive(false);

            } else if (collisionInfo.gameObject.CompareTag("Ring"))
            {
                FindObjectOfType<RingsManager>().NextRing(collisionInfo.gameObject.GetInstanceID());
            } else if (collisionInfo.gameObject.CompareTag("CameraBackAngle"))
            {
                GameObject.FindGameObjectWithTag("Hud").GetComponent<HUDMenuEventListner>().OnClickCameraBack();
            }else if(collisionInfo.gameObject.name.Equals("BoostPickUp"))
            {
                // DisableBoost turns the boost off 1.7 seconds later. A second pickup inside that
                // window starts another timer, and the first one still ends the boost early.
                GetComponent<VehicleParent>().SetBoost(true);
                StartCoroutine(DisableBoost());
                collisionInfo.gameObject.SetActive(false);
                SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.PICKaTHING);
            }
		}
    }

    IEnumerator DisableBoost()
    {
        yield return new WaitForSeconds(1.7f);
        GetComponent<VehicleParent>().SetBoost(false);
    }

    /// <summary>
    /// Spawns three fireworks at the vehicle's current position, one second apart.
    /// </summary>
    IEnumerator FireworksEffect()
    {
        SingeltonBase<SoundManager>.Instance.Fireworks();
        for (int i=0;i<3;i++) {
		    Instantiate(fireworks, transform.position, Quaternion.identity);
			yield return new WaitForSeconds(1);

		}

    }
    

    void levelFail()
    {
        removePhysics();
        SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.LEVELFAILSOUND, GameManager.GameState.CRASHED);
        engineAudio.mute = true;
    }

    public void levelFailed(float time)
    {
        isToBrake = true;
        isLevelFinished = true;
        // Invoke finds the method by its string name, so renaming levelFail breaks this call
        // without a compile error.
        Invoke("levelFail", time + 0.5f);
    }

    /// <summary>
    /// Runs through Invoke from levelCompleted after the finish effects have started.
    /// </summary>
    void levelComplete()
    {
        removePhysics();
        if (UserPrefs.currentLevel == UserPrefs.unlockLevelsArrays[0])
        {
            // Advances only when the finished level is the value held in unlockLevelsArrays[0].
            // Replaying an earlier level unlocks nothing. For example, finishing level 3 while it
            // holds 3 sets it to 4 and marks unlockLevelsArraysNew[3]; after the last level there
            // is no flag left to mark.
            UserPrefs.unlockLevelsArrays[0]++;
            if (UserPrefs.unlockLevelsArrays[0] <= UserPrefs.unlockLevelsArraysNew.Length)
                UserPrefs.unlockLevelsArraysNew[UserPrefs.unlockLevelsArrays[0] - 1] = true;
        }
        SingeltonBase<GameManager>.Instance.ChangeState(GameManager.SoundState.LEVELSUCCESSSOUND, GameManager.GameState.LEVELCOMPLETE);

        engineAudio.mute = true;
        // A finished level is played again from its start.
        UserPrefs.isCheckpointCollected = false;
        // Writes the unlock progress and the cleared checkpoint to storage.
        UserPrefs.Save();
    }

    /// <summary>
    /// Only mutes set here are tracked. levelFail and levelComplete mute the engine directly, so
    /// UnMuteEngineSound does not undo those.
    /// </summary>
    public void MuteEngineSound()
    {
        isEngineSoundMute = true;
        engineAudio.mute = true;
    }

    public void UnMuteEngineSound()
    {
        if (isEngineSoundMute)
        {
            isEngineSoundMute = false;
            engineAudio.mute = false;
        }
    }

	/// <summary>
	/// The guard makes repeat calls do nothing. The remaining HUD time is cut to an int and stored
	/// as both the time bonus and the coin total, so 12.8 seconds gives 12 of each. Called from the
	/// trigger with 1, levelComplete runs 2 seconds later.
	/// </summary>
	public void levelCompleted(float time)
    {
	 	if (!isLevelFinished) {
			isLevelFinished = true;
			VehicleStats vehicleStats = FindObjectOfType<VehicleStats> ().GetComponent<VehicleStats> ();
   

			float timeBonus = FindObjectOfType<HUDMenuEventListner> ().GetRemainingTime ();
			UserPrefs.LEVELCOMPLETE_TIMEBONUS =  (int)timeBonus;
			UserPrefs.LEVELCOMPLETE_TotalCoins = (int)timeBonus;
	
			VehicleParent vehicleParent = GetComponent<VehicleParent>();
			// Holding the e-brake with no steering or throttle, then making the body kinematic,
			// freezes the car where the fireworks play.
			vehicleParent.SetEbrake (1);
			vehicleParent.SetSteer (0);
			vehicleParent.SetAccel (0);
			StartCoroutine (FireworksEffect ());
			GetComponent<Rigidbody> ().isKinematic = true; 
			Invoke ("levelComplete", time + 1);
		} 



	}

    public void removePhysics()
    {
        GetComponent<Rigidbody>().isKinematic = true;
    }

    /// <summary>
    /// Unlike removePhysics, this also clears every Rigidbody constraint.
    /// </summary>
    public void addPhysics()
    {
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        GetComponent<Rigidbody>().isKinematic = false;
    }


    /// <summary>
    /// The body stays kinematic while it is repaired, its parts reattached and it is moved, so
    /// physics cannot act on it halfway through.
    /// </summary>
    public void Respawn()
    {
        removePhysics();
        VehicleDamage vd = GetComponent<VehicleDamage>();
        vd.Repair();
        foreach (Transform part in vd.displaceParts)
        {
            part.GetComponent<DetachablePart>().Reattach();
        }
        transform.position = UserPrefs.respawnPosition;
		transform.rotation = UserPrefs.respawnRotation;
        VehicleParent vp = GetComponent<VehicleParent>();
        vp.SetAccel(0);
        // The brake stays on until RespawnEffect ends and releases it.
        vp.SetBrake(1);
        vp.SetSteer(0);
        StartCoroutine(RespawnEffect(vp));
    }

    /// <summary>
    /// Hides and shows the vehicle three times, 0.2 seconds per step, about one second in all, then
    /// releases the brake and gives control back to physics.
    /// </summary>
    IEnumerator RespawnEffect(VehicleParent vp)
    {
        EnableMeshRendererInChildren(false);
        yield return new WaitForSeconds(0.2f);
        EnableMeshRendererInChildren(true);
        yield return new WaitForSeconds(0.2f);
        EnableMeshRendererInChildren(false);
        yield return new WaitForSeconds(0.2f);
        EnableMeshRendererInChildren(true);
        yield return new WaitForSeconds(0.2f);
        EnableMeshRendererInChildren(false);
        yield return new WaitForSeconds(0.2f);
        EnableMeshRendererInChildren(true);
        vp.SetBrake(0);
        addPhysics();
    }

    void EnableMeshRendererInChildren(bool enable)
    {
        // GetComponentsInChildren also includes this object's own renderers, but by default it
        // skips inactive children.
        foreach (MeshRenderer mr in transform.GetComponentsInChildren<MeshRenderer>())
        {
            mr.enabled = enable;
        }
        foreach (SkinnedMeshRenderer smr in transform.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            smr.enabled = enable;
        }
    }
}
