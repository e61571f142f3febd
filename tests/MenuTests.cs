/*
 * Covers the level-selection buttons, the dummy characters' animations, MelodyData's log line and
 * how SingeltonBase finds or creates its instance. Buttons sets the unlock prefs, builds two menu
 * screens under a MenuManager with four tagged level buttons on the first, and activates them.
 * Tests then click with SendMessage("OnClick") and check prefs, game state, analytics logs and
 * which screen is active. State comes from HudTests through the static import.
 */
using UnityEngine;
using Xunit;
using static GameManager;
using static HudTests;

public class MenuTests : EngineTest
{
    GameObject[] menus;

    /// <summary>Level buttons 1 to 4 (levels 1 and 2 unlocked, level 2 current) in the first of two menu screens.</summary>
    LevelSelectionMenuListnerNew[] Buttons()
    {
        UserPrefs.unlockLevelsArrays[0] = 2;
        UserPrefs.unlockLevelsArraysNew[1] = true;
        UserPrefs.currentLevel = UserPrefs.currentEpisode = 2;
        var root = Inactive("Menu");
        // The second screen starts inactive. A successful selection switches to it.
        menus = new[] { FarmLevel.Child(root, "Levels"), Inactive("Next", root) };
        root.AddComponent<MenuManager>().menus = menus;
        var buttons = new LevelSelectionMenuListnerNew[4];
        for (int i = 0; i < 4; i++)
        {
            var b = buttons[i] = FarmLevel.Child(menus[0], (i + 1).ToString()).AddComponent<LevelSelectionMenuListnerNew>();
            b.tag = "btnLevel";
            b.lockedSprite = FarmLevel.Child(b.gameObject, "Lock");
            b.SelectedSprite = FarmLevel.Child(b.gameObject, "Selected");
            b.iconSprite = FarmLevel.Child(b.gameObject, "Icon");
        }
        root.SetActive(true);
        Engine.Frame();
        return buttons;
    }

    [Fact]
    public void LevelButtonShowsLockAndSelectionAndAClickOnAnUnlockedLevelSelectsIt()
    {
        var b = Buttons();
        // Level 1 is unlocked but not current (icon, no lock, no selection), level 2 is selected,
        // and level 3 is locked with its icon hidden.
        Assert.True(!b[0].lockedSprite.activeSelf && b[0].iconSprite.activeSelf && !b[0].SelectedSprite.activeSelf);
        Assert.True(!b[1].lockedSprite.activeSelf && b[1].SelectedSprite.activeSelf);
        Assert.True(b[2].lockedSprite.activeSelf && !b[2].iconSprite.activeSelf && !b[2].SelectedSprite.activeSelf);
        // A stale checkpoint at (1, 1, 1) is left in place. Selecting level 1 must clear it, so a
        // car made next frame stays at the origin.
        UserPrefs.isCheckpointCollected = true;
        UserPrefs.respawnPosition = Vector3.one;
        b[0].SendMessage("OnClick");
        var car = new GameObject().AddComponent<WheelControllerGenericNew>();
        Engine.Frame();
        Assert.Equal(Vector3.zero, car.transform.position); // not another run's checkpoint
        Assert.True(UserPrefs.currentLevel == 1 && UserPrefs.currentEpisode == 1);
        Assert.Contains("Log: Analytics design event: LevelSelectionMenu:Level1:Selected", Logs);
        Assert.True(!menus[0].activeSelf && menus[1].activeSelf);
    }

    [Fact]
    public void LockedLevelBeyondTheNextDoesNothingTheNextRaisesThePrompt()
    {
        UserPrefs.levelClicked = 0;
        var b = Buttons();
        // Level 4, two past the highest unlocked, ignores the click. Level 3, the next one, raises
        // LEVELNOTUNLOCKED and records 3 as clicked, with the current level and menu screen
        // unchanged.
        b[3].SendMessage("OnClick");
        Assert.True(State == GameState.GAMEPLAY && UserPrefs.levelClicked == 0);
        b[2].SendMessage("OnClick");
        Assert.True(State == GameState.LEVELNOTUNLOCKED && UserPrefs.levelClicked == 3 && UserPrefs.currentLevel == 2);
        Assert.True(menus[0].activeSelf && !menus[1].activeSelf);
    }

    [Fact]
    public void DummyPlaysItsTaskAnimationAndTOSwapsTheShownObject()
    {
        var root = Inactive("Dummies");
        var d = new DummyCharacterController[2];
        for (int i = 0; i < 2; i++)
        {
            d[i] = FarmLevel.Child(root, "Dummy").AddComponent<DummyCharacterController>();
            d[i].gameObject.AddComponent<Animator>();
            // Carry_And_Walk sets Carry and Walking, and ScareCrow sets only ScareCrow. The
            // scarecrow also shows its ObjectToShow.
            d[i].dummyTasks = i == 0 ? DummyTask.Carry_And_Walk : DummyTask.ScareCrow;
            d[i].ObjectToShow = Inactive("Bucket", d[i].gameObject);
            d[i].ToggleObject = Inactive("Fish", d[i].gameObject);
        }
        root.SetActive(true);
        Engine.Frame();
        Animator a = d[0].GetComponent<Animator>(), b = d[1].GetComponent<Animator>();
        Assert.True(a.GetBool("Carry") && a.GetBool("Walking") && b.GetBool("ScareCrow") && !b.GetBool("Carry"));
        Assert.True(d[1].ObjectToShow.activeSelf);
        // TO hides ObjectToShow and shows ToggleObject.
        d[1].TO();
        Assert.True(!d[1].ObjectToShow.activeSelf && d[1].ToggleObject.activeSelf);
    }

    [Fact]
    public void MelodyWonLogsAndSingletonFindsOrMakesTheOneInstance()
    {
        new GameObject().AddComponent<MelodyData>().Won();
        Assert.Equal(new[] { "Log: Won" }, Logs);
        var a = Inactive("A").AddComponent<GameManager>();
        var b = Inactive("B").AddComponent<GameManager>();
        // B wakes first and becomes the instance. Once B is destroyed, the next lookup finds A.
        b.gameObject.SetActive(true);
        a.gameObject.SetActive(true);
        Assert.Same(b, SingeltonBase<GameManager>.Instance);
        Object.Destroy(b.gameObject);
        Engine.Frame();
        Assert.Same(a, SingeltonBase<GameManager>.Instance);
        // With no MenuManager in the scene, Instance creates one on a HideAndDontSave object and
        // returns the same one afterwards.
        var made = SingeltonBase<MenuManager>.Instance;
        Assert.Equal(HideFlags.HideAndDontSave, made.gameObject.hideFlags);
        Assert.Same(made, SingeltonBase<MenuManager>.Instance);
    }
}
