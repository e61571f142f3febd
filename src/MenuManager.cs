using UnityEngine;

/// <summary>
/// Steps through the menu screens in order: SwitchNextMenu hides the current screen and shows the
/// next one; on the last screen it stays.
/// </summary>
public class MenuManager : SingeltonBase<MenuManager>
{
    public GameObject[] menus = { };
    int current;

    public void SwitchNextMenu()
    {
        if (current + 1 < menus.Length)
        {
            menus[current].SetActive(false);
            current++;
            menus[current].SetActive(true);
        }
    }
}
