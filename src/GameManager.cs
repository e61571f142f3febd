/// <summary>
/// Keeps the game state; a state change shows that state's menu panel and a sound state plays its
/// sound.
/// </summary>
public class GameManager : SingeltonBase<GameManager>
{
    public enum GameState { GAMEPLAY, PAUSED, LEVELCOMPLETE, CRASHED, LEVELNOTUNLOCKED }
    public enum SoundState { BUTTONCLICKSOUND, VEHICLECRASHSOUND, EXPLODE, PICKaTHING, LEVELFAILSOUND, LEVELSUCCESSSOUND }

    public bool CPShown;
    GameState state = GameState.GAMEPLAY;

    public GameState GetCurrentGameState()
    {
        return state;
    }

    public void ChangeState(GameState newState)
    {
        state = newState;
        SingeltonBase<SubMenusManager>.Instance.ShowPanel(newState);
    }

    public void ChangeState(SoundState sound)
    {
        SingeltonBase<SoundManager>.Instance.Play(sound);
    }

    public void ChangeState(SoundState sound, GameState newState)
    {
        ChangeState(sound);
        ChangeState(newState);
    }
}
