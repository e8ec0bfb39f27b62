/*
 * Drives the game through the home scene, its buttons and a message sent to the payment
 * controller, then checks the purchase event, the diamond total and the message label. A second
 * test checks the rate-us dialog's star choice and the log lines it writes, and a third checks two
 * values read from remote config. Every test runs on the fresh game that TestGame's constructor
 * builds.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PaymentTests : TestGame
{
    [Fact]
    public void TheStoresSuccessPathAddsTheSkusTotalAndShowsIt()
    {
        Load("Home");
        Click("addGemsBtn");
        string paid = null;
        // The listener is added before the message is sent, so the sku handed to PaymentSuccess is
        // caught in paid.
        GameEvents.PaymentSuccess.Value.AddListener(sku => paid = sku);
        MonoSingleton<PaymentController>.Instance.gameObject.SendMessage("PaymentSuccess", "gems_550");
        Wait(1);
        Assert.Equal("gems_550", paid);
        Assert.Equal(600, AccountRecord.Instance.Diamonds);
        Assert.Equal("Purchase success.", TextOf("txtMessage"));
        NoErrors();
    }

    [Fact]
    public void FewerThanFiveStarsGoToContactAndTheButtonsAreLogged()
    {
        var log = new StringWriter();
        // The log is routed to a writer the test can search; TestGame's constructor otherwise
        // discards debug output.
        Debug.Output = log;
        Load("Home");
        Click("settingBtn");
        Click("btnRateUs");
        Click("star3");
        Assert.False(Named("fivePanel"));
        Click("submit");
        Assert.Null(Find<RateUsDialog>());
        Assert.Contains("ContactUs", log.ToString());
        // Carriage returns are removed so the check for a line ending in RateUs holds with either
        // line ending.
        Assert.DoesNotContain("RateUs\n", log.ToString().Replace("\r", ""));
        Assert.Contains("ReportEventByFireBase Home_settings {\"info\":\"1\"}", log.ToString());
        NoErrors();
    }

    [Fact]
    public void TheRemoteConfigIsReadByTheGetters()
    {
        Assert.Equal(120, ConfigController.GetTrigger("level_time").AsInt);
        Assert.Equal(60, ConfigController.GetInterstialInterval());
    }
}
