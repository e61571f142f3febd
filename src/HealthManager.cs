/*
 * Tracks one object's health: ApplyDamage lowers it, refreshes an optional bar, alerts an animal
 * handler once, and on death scores, may reveal an object and can fail the level.
 */
using UnityEngine;
using UnityEngine.UI;
using FarmSim;
public class HealthManager : MonoBehaviour {

    public Mode HealthMode;
	public float HealthCount = 100;
    public float DamageDepleter;
	public float ThresholdHealth = 50;
    public int Score;
    public bool IsCritical;
    [SerializeField]
    private float OriginalHealth;
	public Image healthBar;
	[SerializeField]
	private bool IsAlertCalled;

	private AnimalHandler animalBehaviour;
    public Transform ObjectToShow;

    


    // Use this for initialization
    void Start () {
        // Captured as the full value that the health bar fill is measured against.
        OriginalHealth = HealthCount;
        if (GetComponent<AnimalHandler>())
        {
            animalBehaviour = GetComponent<AnimalHandler>();
        }

    }
	
	public void ApplyDamage(float Damage) {
		// A dead target takes no more hits, so it scores, dies and fails the level once.
		if (HealthCount < 1)
			return;
		// Damage is reduced by DamageDepleter: 30 damage with depleter 10 takes 100 to 80.
		HealthCount -= Damage - DamageDepleter;
		if (healthBar) {
			healthBar.fillAmount = HealthCount / OriginalHealth;
			healthBar.gameObject.SetActive(true);
		}

		if (HealthCount <= ThresholdHealth && !IsAlertCalled) {
            // Animal mode needs an AnimalHandler on this object, since animalBehaviour is only set
            // in Start when one exists.
            if (HealthMode == Mode.Animal)
            {
                animalBehaviour.SetTarget(CharacterManager.Instance.Player.transform);
			}
            IsAlertCalled = true;
        }
		
		if (HealthCount < 1) {		//Ensures target is dead

            GameplayManager.Instance.Inc_Score(Score);
            // Checked after Inc_Score, which resets Score to 0 when a task completes, so the
            // reveal does not fire on that hit.
            if (GameplayManager.Instance.Score > 1 && ObjectToShow)
            {
                Invoke("Event", 1f);
            }

            if(animalBehaviour != null)
                animalBehaviour.TriggerDeath();

            if (IsCritical)
                GameplayManager.Instance.levelsManager.LevelFailed(2f);
        }
        
    }

    void Event()
    {
        ObjectToShow.gameObject.SetActive(true);
        CharacterManager.Instance._PlayerHandler.Toggle_Shooting_State(false);
        GameplayManager.Instance.hud.ShowMessage("Quickly! GO and Pickup the Sheep!",-10);
    }

}
