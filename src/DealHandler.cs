/*
 * Runs a sale conversation with a dealer and decides its outcome. StartConversation resets
 * DialogueIndex and shows Dialogues[0]. ShowMessage picks the text for each dialogue type and
 * opens or closes the offer UI, and NextDialogue steps through the array. ProcessOffer applies a
 * chosen deal to stock and earnings, closes the bid through HandleAcceptance and starts
 * CheckForCompletion to report success or failure. CurrentDealer is shared with Dealer's triggers,
 * and Update copies the counters to the HUD every frame.
 */
using FarmSim;
using UnityEngine;
using UnityEngine.UI;

public class DealHandler : MonoBehaviour
{
    public Dealer[] Dealers;
    public DialogueEntity[] Dialogues;
    private Text T1, T2, T3;

    public string ProductName = "Sheep";
    public float HighestBid;
    public bool IsConversationGoing;
    public Dealer CurrentDealer;
    public int DialogueIndex;
    public bool IsBidAccepted;
    public int TargetAmount;
    public int NumberofAvailableProducts;
    public int EarnedAmount;

    void Start()
    {
        CalculateHighestBid();
        // T1 shows sheep count, T2 money and T3 target by their HUD names; Update writes
        // stock, EarnedAmount and TargetAmount into them in that order.
        T1 = GameplayManager.Instance.hud.CurrentSheeps;
        T2 = GameplayManager.Instance.hud.CurrentMoney;
        T3 = GameplayManager.Instance.hud.Target;

    }
    /// <summary>
    /// Keeps the largest Cashoffer, starting from 0: offers of 800, 1200 and 950 give 1200, and an
    /// empty array gives 0.
    /// </summary>
    void CalculateHighestBid()
    {
        HighestBid = 0;
        foreach (var dealer in Dealers)
        {
            if (dealer.Cashoffer > HighestBid)
                HighestBid = dealer.Cashoffer;
        }
    }
    public void StartConversation(Dealer dealer)
    {
        IsConversationGoing = true;
        GameplayManager.Instance.hud.MessagePanel.SetActive(false); // hide message panel
        dealer.transform.rotation = Quaternion.LookRotation(CharacterManager.Instance.Player.transform.position - dealer.transform.position); // look at player
        dealer.transform.eulerAngles = new Vector3(0, dealer.transform.eulerAngles.y, 0); // not to look upwards

        // The index resets and CurrentDealer is set before ShowMessage runs, because ShowMessage
        // reads the current dealer's texts.
        DialogueIndex = 0;
        CurrentDealer = dealer;
        ShowMessage(Dialogues[DialogueIndex]);
    }

    private void Update()
    {
        if (T1 && T2 && T3)
        {
            T1.text = NumberofAvailableProducts.ToString();
            T2.text = EarnedAmount.ToString();
            T3.text = TargetAmount.ToString();
        }
    }
    private void ShowMessage(DialogueEntity dialogue)
    {
        string msg = string.Empty;
        switch (dialogue.type)
        {
            case DialogueType.Intro:
                {
                    msg = CurrentDealer.IntroDialogue;
                    break;
                }
            case DialogueType.Product:
                {
                    msg = "I want to sell my " + ProductName;
                    break;
                }
            case DialogueType.Offer:
                {
                    IsBidAccepted = false; // not accepted yet
                    msg = CurrentDealer.OfferDialogue;
                    // Next stays hidden while the offer wall is up. QuitUI, reached through
                    // acceptance or rejection, later hides the wall and the rejection button and
                    // shows the quit button.
                    GameplayManager.Instance.hud.NextButton.SetActive(false);
                    GameplayManager.Instance.hud.OfferWall.SetActive(true);
                    GameplayManager.Instance.hud.OfferRejectionButton.SetActive(true);
                    break;
                }
            case DialogueType.Accept:
                {
                    msg = CurrentDealer.SuccessDialogue;
                    // When a dialogue follows Accept, HandleAcceptance shows it through NextDialogue
                    // before this message is sent, so this message is sent last.
                    HandleAcceptance(); // accept it automatically
                    break;
                }
            case DialogueType.Defeat:
                {
                    msg = CurrentDealer.DefeatDialogue;
                    // Rejection only closes the offer UI. IsBidAccepted stays false from the Offer
                    // step, so QuitConversation plays no cash pose.
                    HandleRejection();
                    break;
                }
            default:
                break;
        }

        GameplayManager.Instance.hud.ConvoMessage(msg);
    }
    public void ProcessOffer(int index)
    {
        var dealOffer = CurrentDealer.Deals[index];

        // A deal needing more sheep than are left shows the error panel for 1.5 seconds and
        // changes nothing. With 5 sheep, a deal of 3 sheep for 200 leaves 2 sheep and adds 200.
        if (NumberofAvailableProducts < dealOffer.NumberOfSheeps)
        {
            GameplayManager.Instance.hud.ErrorMessage.SetActive(true);
            Invoke(nameof(HideMessage), 1.5f);
            return;
        }
        EarnedAmount += dealOffer.AmountOffered;
        NumberofAvailableProducts -= dealOffer.NumberOfSheeps;
        HandleAcceptance();
        // Once stock is gone, a run that can declare failure starts as well; the run below only
        // reports success. With TargetAmount 500 and EarnedAmount 400, the first run shows the
        // failed text and the second does nothing.
        if (NumberofAvailableProducts < 1)
        {
            StartCoroutine(CheckForCompletion(false));
        }
        StartCoroutine(CheckForCompletion(true));
    }
    public System.Collections.IEnumerator CheckForCompletion(bool OnlyCompletion = false)
    {
        yield return new WaitForSeconds(0);
        if (TargetAmount <= EarnedAmount)
        {
            GameplayManager.Instance.hud.ResultantText.text = "Successful Deal!! Profit Earned Upto the Mark";
            yield return new WaitForSeconds(4);
            GameplayManager.Instance.levelsManager.startLevelComplete();
        }
        else if (!OnlyCompletion)
        {
            GameplayManager.Instance.hud.ResultantText.text = "Failed Deal!! Could've Earn More Profit!!";
            yield return new WaitForSeconds(4);
            GameplayManager.Instance.levelsManager.LevelFailed();
            Debug.Log("Failed Bid");
        }
    }
    public void HideMessage()
    {
        GameplayManager.Instance.hud.ErrorMessage.SetActive(false);
    }

    public void QuitConversation()
    {
        GameplayManager.Instance.hud.MessagePanel.SetActive(true);
        IsConversationGoing = false;
        GameplayManager.Instance.hud.ConversationBox.SetActive(false);
        if (IsBidAccepted)
        {
            CurrentDealer.GiveCashPose(); //give cash pose
            StartCoroutine(GameplayManager.Instance.hud.Toggle_Joystick(0, false));
        }
    }

    private void QuitUI()
    {
        GameplayManager.Instance.hud.OfferWall.SetActive(false);
        GameplayManager.Instance.hud.OfferRejectionButton.SetActive(false);
        GameplayManager.Instance.hud.QuitConversation.SetActive(true);
    }

    /// <summary>
    /// Marks the bid accepted and closes the offer UI, then moves on unless the last dialogue is
    /// showing. That next dialogue may be Accept, which calls back here once more.
    /// </summary>
    private void HandleAcceptance()
    {
        IsBidAccepted = true;
        QuitUI();
        if (HasNextDialogue())
            NextDialogue();
    }

    private void HandleRejection()
    {
        QuitUI();
    }

    /// <summary>
    /// Advances one step unless the last dialogue is showing, in which case the same one is shown
    /// again. DoubleIncrement adds a step without that check, so index 1 of 5 goes to 3.
    /// </summary>
    public void NextDialogue(bool DoubleIncrement = false)
    {
        if (HasNextDialogue())
        {
            DialogueIndex++;
        }

        if (DoubleIncrement)
            DialogueIndex++;

        ShowMessage(Dialogues[DialogueIndex]);
    }
    public bool HasNextDialogue()
    {
        // With 4 dialogues, indexes 0 to 2 give true and 3 gives false.
        return DialogueIndex < Dialogues.Length - 1;
    }
    public void EvaluateBid()
    {
    }

    private void ShowResultantPanel()
    {
        GameplayManager.Instance.hud.ResultantPanel.SetActive(true);
    }
}
