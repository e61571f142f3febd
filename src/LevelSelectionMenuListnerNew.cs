/*
 * Controls one level button in the level-selection menu, whose GameObject name is its level
 * number: "5" means level 5 and unlock index 4. Start clears the shared static CurrentLevelClicked
 * and sets the lock and selection marks from UserPrefs. Clicking an unlocked level makes it
 * current and moves to the next menu, while clicking a locked one may raise the not-unlocked
 * state.
 */
using UnityEngine;

public class LevelSelectionMenuListnerNew : MonoBehaviour {

    public GameObject lockedSprite;
    public GameObject SelectedSprite;
    public GameObject iconSprite;
    public static int CurrentLevelClicked = -1; 
    
	// Use this for initialization
	void Start () {
        // Static and shared by every button, so each button's Start resets it.
        CurrentLevelClicked = -1; RefreshStatus();
        if (UserPrefs.currentLevel == int.Parse(gameObject.name))
        {
            SelectedSprite.SetActive(true);
        }
        else
        {
            SelectedSprite.SetActive(false);
        }
    }
    public void RefreshStatus()
    {
        // A locked level also hides its icon; an unlocked level only hides the lock.
        if (UserPrefs.unlockLevelsArraysNew[int.Parse(gameObject.name) - 1])
        {
            lockedSprite.SetActive(false);

        }
        else
        {
            lockedSprite.SetActive(true);
            iconSprite.SetActive(false);
        }
    }
    // Update is called once per frame
    void Update () {
		
	}

    void OnClick()
    {

        if (gameObject.CompareTag("btnLevel"))
        {
            CurrentLevelClicked = int.Parse(gameObject.name);
            if (UserPrefs.unlockLevelsArraysNew[int.Parse(gameObject.name) - 1])
            {
                // Selecting a level always sets the episode to 1, and the level starts from its
                // start, not from a checkpoint of another run.
                UserPrefs.currentEpisode = 1; UserPrefs.currentLevel = int.Parse(gameObject.name);
                UserPrefs.isCheckpointCollected = false;

                SingeltonBase<GAManager>.Instance.LogDesignEvent("LevelSelectionMenu" + ":" + "Level" + UserPrefs.currentLevel + ":" + "Selected");
                SingeltonBase<MenuManager>.Instance.SwitchNextMenu();
            }
            else
            {
                // With unlockLevelsArrays[0] at 3, locked levels up to 4 raise the not-unlocked
                // state, and higher ones do nothing.
                if (CurrentLevelClicked - 1 <= UserPrefs.unlockLevelsArrays[0])
                {
                    UserPrefs.levelClicked = CurrentLevelClicked;
                    SingeltonBase<GameManager>.Instance.ChangeState(GameManager.GameState.LEVELNOTUNLOCKED);
                }
            }
        }
    }
}
