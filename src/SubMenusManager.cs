using UnityEngine;

/// <summary>
/// Shows the menu panel of the current game state, hides the others, and hides the HUD outside
/// gameplay.
/// </summary>
public class SubMenusManager : SingeltonBase<SubMenusManager>
{
    /// <summary>
    /// Indexed by GameManager.GameState; an empty entry means that state has no panel.
    /// </summary>
    public GameObject[] panels = { };
    GameObject hud;

    public void SetHud(GameObject hud)
    {
        this.hud = hud;
    }

    public void ShowPanel(GameManager.GameState state)
    {
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i])
            {
                panels[i].SetActive(i == (int)state);
            }
        }
        if (hud)
        {
            hud.SetActive(state == GameManager.GameState.GAMEPLAY);
        }
    }
}
