/*
 * Runs a dealer conversation on a level from FarmLevel.Build. Meet sets up a DealHandler with five
 * dialogue types and one dealer with a trigger sphere and its deals, places the player inside the
 * sphere, and then activates the level. The HUD is then driven in order: StartConversation,
 * NextMessage twice to reach the offer wall, then AcceptDeal or RejectOffer, and QuitConvo. After
 * each step the tests check the HUD texts and panels, the stock and earnings in the DealHandler,
 * and, after the animation delays, the game state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DealTests : EngineTest
{
    /// <summary>
    /// Built in the constructor, which runs after EngineTest's constructor, so each test gets a new
    /// level on a reset engine.
    /// </summary>
    readonly FarmLevel L;
    readonly HUDMenuEventListner Hud;
    /// <summary>
    /// Set by Meet; these stay null until a test calls it.
    /// </summary>
    DealHandler H;
    Dealer D;

    public DealTests()
    {
        L = FarmLevel.Build(1, 1);
        Hud = L.Hud;
    }

    /// <summary>A level with a dealer and the player standing in its trigger.</summary>
    void Meet(int sheep, int target, params Deal[] deals)
    {
        // The level root is activated only at the end of Meet, so the handler and dealer start
        // with all the values below already set.
        H = FarmLevel.Child(L.Root, "Deals").AddComponent<DealHandler>();
        (H.NumberofAvailableProducts, H.TargetAmount) = (sheep, target);
        // The tests rely on this order: the second test drops the last entry, Defeat, with
        // Take(4).
        H.Dialogues = new[] { DialogueType.Intro, DialogueType.Product, DialogueType.Offer, DialogueType.Accept, DialogueType.Defeat }
            .Select(t => new DialogueEntity { type = t }).ToArray();
        var go = FarmLevel.Child(L.Root, "Dealer");
        go.transform.position = new Vector3(20, 0, 20);
        go.AddComponent<Animator>();
        var zone = go.AddComponent<SphereCollider>();
        (zone.radius, zone.isTrigger) = (3, true);
        D = go.AddComponent<Dealer>();
        (D.Deals, D.IntroDialogue, D.OfferDialogue, D.SuccessDialogue, D.DefeatDialogue) = (deals, "Hi", "Offer?", "Done", "Bye");
        D.Cash = FarmLevel.Child(go, "Cash");
        D.Cash.SetActive(false);
        H.Dealers = new[] { D };
        // The deal handler is attached to the first level entry.
        L.Levels.levels[0].Deal = H;
        // The player is sqrt(2*2 + 1*1) ≈ 2.24 from the dealer at (20,0,20), which is inside the
        // radius of 3.
        L.Player.transform.position = new Vector3(22, 0, 19);
        // A rigidbody plus a collider on the player lets Unity report trigger enter and exit as
        // the player moves.
        L.Player.AddComponent<Rigidbody>().isKinematic = true;
        L.Player.AddComponent<BoxCollider>();
        L.Root.SetActive(true);
        Engine.Frame();
    }

    /// <summary>
    /// Moves the player along x and runs one frame so the trigger change is seen; Step(10) from x
    /// 22 puts the player 12 away, outside the sphere.
    /// </summary>
    void Step(float dx)
    {
        L.Player.transform.position += new Vector3(dx, 0, 0);
        Engine.Frame();
    }

    static GameManager.GameState State => SingeltonBase<GameManager>.Instance.GetCurrentGameState();

    [Fact]
    public void SheepSoldToADealerReachTheTargetAndCompleteTheLevel()
    {
        // Ten sheep and a target of 500: selling 3 for 600 leaves 7 and passes the target.
        Meet(10, 500, new Deal { DealDetails = "3 sheep for 600", NumberOfSheeps = 3, AmountOffered = 600 });
        Assert.True(Hud.DealingHud.activeSelf);
        Assert.True(Hud.StartConvoButton.activeSelf);
        Assert.Same(D, H.CurrentDealer);
        Hud.StartConversation();
        Assert.False(Hud.Joystick.activeSelf);
        Assert.False(Hud.MessagePanel.activeSelf);
        Assert.Equal(D.IntroDialogue, Hud.ConversationText.text);
        Assert.Equal(D.Deals[0].DealDetails, Hud.offers[0].Text.text);
        var look = L.Player.transform.position - D.transform.position;
        // The dealer is expected to turn and face the player.
        Assert.True(Vector3.Distance(look.normalized, D.transform.forward) < 1e-4f);
        Hud.NextMessage();
        Assert.Equal("I want to sell my " + H.ProductName, Hud.ConversationText.text);
        Hud.NextMessage();
        Assert.Equal(D.OfferDialogue, Hud.ConversationText.text);
        Assert.True(Hud.OfferWall.activeSelf);
        Assert.False(Hud.NextButton.activeSelf);
        Hud.AcceptDeal(0);
        Engine.Frame();
        Assert.Equal(D.SuccessDialogue, Hud.ConversationText.text);
        Assert.False(Hud.OfferWall.activeSelf);
        Assert.True(Hud.QuitConversation.activeSelf);
        // Part F: stock, money and target each in the text of its name.
        Assert.Equal((10 - 3).ToString(), Hud.CurrentSheeps.text);
        Assert.Equal("600", Hud.CurrentMoney.text);
        Assert.Equal(H.TargetAmount.ToString(), Hud.Target.text);
        Assert.StartsWith("Successful Deal", Hud.ResultantText.text);
        Hud.QuitConvo();
        Engine.Frame();
        Assert.False(Hud.ConversationBox.activeSelf);
        Assert.True(Hud.MessagePanel.activeSelf);
        Assert.False(Hud.Joystick.activeSelf);
        Assert.True(D.GetComponent<Animator>().GetBool("GiveCash"));
        D.ToggleCash(1); // the cash animation's events
        D.TriggerPlayer();
        Assert.True(D.Cash.activeSelf);
        Assert.True(L.Player.GetComponent<PlayerHandler>().Cash.activeSelf);
        // The joystick returns by 2.1 s, and the level is complete by 6.6 s in total.
        Engine.Run(2.1f);
        Assert.True(Hud.Joystick.activeSelf);
        Engine.Run(4.5f);
        Assert.Equal(GameManager.GameState.LEVELCOMPLETE, State);
    }

    [Fact]
    public void OfferForTooManySheepShowsTheErrorAndSellingTheLastSheepShortOfTargetFails()
    {
        // Three sheep and a target of 1000: deal 0 asks for 5, more than the stock; deal 1 buys
        // all 3 for 300, short of 1000.
        Meet(3, 1000, new Deal { NumberOfSheeps = 5, AmountOffered = 2000 }, new Deal { NumberOfSheeps = 3, AmountOffered = 300 });
        H.Dialogues = H.Dialogues.Take(4).ToArray(); // Accept is the last
        Hud.StartConversation();
        Hud.NextMessage();
        Hud.NextMessage();
        Hud.AcceptDeal(0);
        Assert.True(Hud.ErrorMessage.activeSelf);
        // The refused deal leaves stock and earnings untouched.
        Assert.Equal((3, 0), (H.NumberofAvailableProducts, H.EarnedAmount));
        // The error message is gone by 1.6 s.
        Engine.Run(1.6f);
        Assert.False(Hud.ErrorMessage.activeSelf);
        Hud.AcceptDeal(1);
        Assert.Equal(D.SuccessDialogue, Hud.ConversationText.text);
        Engine.Frame();
        // Selling the last 3 sheep leaves none, with 300 of 1000 earned, and the result reads
        // Failed Deal.
        Assert.StartsWith("Failed Deal", Hud.ResultantText.text);
        Engine.Run(6.1f);
        Assert.Equal(GameManager.GameState.CRASHED, State);
        Assert.Contains("Log: Failed Bid", Logs);
    }

    [Fact]
    public void LeavingMidConversationKeepsTheDealerAndRejectingEndsWithoutCash()
    {
        Meet(10, 500, new Deal());
        Hud.StartConversation();
        // Leaving the trigger mid-conversation keeps the dealer current and the start button
        // visible.
        Step(10);
        Assert.Same(D, H.CurrentDealer);
        Assert.True(Hud.StartConvoButton.activeSelf);
        Hud.NextMessage();
        Hud.NextMessage();
        Hud.RejectOffer();
        Assert.Equal(D.DefeatDialogue, Hud.ConversationText.text);
        Assert.False(Hud.OfferWall.activeSelf);
        Assert.True(Hud.QuitConversation.activeSelf);
        Hud.QuitConvo();
        Engine.Frame();
        Assert.False(D.GetComponent<Animator>().GetBool("GiveCash"));
        Assert.True(Hud.Joystick.activeSelf);
        // Coming back in and leaving again after the talk has ended clears the dealer and hides
        // the button.
        Step(-10);
        Step(10);
        Assert.Null(H.CurrentDealer);
        Assert.False(Hud.StartConvoButton.activeSelf);
    }
}
