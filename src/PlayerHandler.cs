using UnityEngine;

/// <summary>
/// Shows what the player holds (cash, axe, gun, fishing rod) together with the HUD controls that
/// go with it.
/// </summary>
public class PlayerHandler : MonoBehaviour
{
    public GameObject Cash, Axe, Gun, FishingRod;

    public void RecieveCash()
    {
        Cash.SetActive(true);
    }

    public void Toggle_Axe_In_Hands(bool b)
    {
        Axe.SetActive(b);
        GameplayManager.Instance.hud.Toggle_AxeControls(b);
    }

    public void Toggle_Shooting_State(bool b)
    {
        Gun.SetActive(b);
        GameplayManager.Instance.hud.Toggle_ShootingControls(b);
    }

    public void Toggle_FishingRod(bool b)
    {
        FishingRod.SetActive(b);
        GameplayManager.Instance.hud.Toggle_FishingGame(b);
    }
}
