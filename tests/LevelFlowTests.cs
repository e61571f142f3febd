using FarmSim;
using UnityEngine;
using Xunit;

public class LevelFlowTests : EngineTest
{
    [Fact]
    public void FarmingLevelIsDrivenToCompletionAndUnlocksLevel2()
    {
        var level = FarmLevel.Build();
        level.Root.SetActive(true);
        Engine.Frames(2);
        level.Hud.ToggleAI();
        Engine.Run(75f);

        Assert.Equal("100%", level.Hud.progressLabel.text);
        Assert.Equal(GameManager.GameState.LEVELCOMPLETE, SingeltonBase<GameManager>.Instance.GetCurrentGameState());
        Assert.True(UserPrefs.unlockLevelsArraysNew[1]);
        Assert.Equal(2, PlayerPrefs.GetInt("unlockedLevel"));
    }
}
