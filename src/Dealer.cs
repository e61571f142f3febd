/*
 * Turns a dealer into a trigger zone for the player. Entering shows the start-conversation button
 * and makes this dealer DealHandler's CurrentDealer; leaving hides the button and clears the
 * dealer unless a conversation is going.
 */
using UnityEngine;

public class Dealer : MonoBehaviour
{
    public string Name;
    public Deal[] Deals;
    public string IntroDialogue;
    public string OfferDialogue;
    public string SuccessDialogue;
    public string DefeatDialogue;
    public float Cashoffer = 1000;
    public GameObject Cash;
    private void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            GameplayManager.Instance.hud.StartConvoButton.SetActive(true); // show button
            GameplayManager.Instance.dealHandler.CurrentDealer = this; // set current dealer
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            // Returning early keeps CurrentDealer set while talking, since ShowMessage reads that
            // dealer's texts.
            if (GameplayManager.Instance.dealHandler.IsConversationGoing)
                return;

            GameplayManager.Instance.hud.StartConvoButton.SetActive(false); // hide the convo button
            GameplayManager.Instance.dealHandler.CurrentDealer = null; //no dealer
        }
    }

    public void GiveCashPose()
    {
        GetComponent<Animator>().SetTrigger("GiveCash");
    }
    public void ToggleCash(float f)
    {
        // Only exactly 1 shows the cash object; 0 or 0.5 hide it.
        bool b = f == 1;
        if (Cash)
            Cash.SetActive(b);
    }

    public void TriggerPlayer()
    {
        CharacterManager.Instance._PlayerHandler.RecieveCash();
        StartCoroutine(GameplayManager.Instance.hud.Toggle_Joystick(2, true));
    }
}
