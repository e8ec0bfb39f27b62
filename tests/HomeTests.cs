/*
 * Opens Home and presses its buttons and dialogs by object name, checking the balances in
 * AccountRecord, the saved KVStorage and CPlayerPrefs keys and the texts shown. CaptureLog sends
 * Debug output to a StringWriter, so that calls the game only logs (share, rate, feedback,
 * purchase) can be asserted by searching that text. Shop trades, chest openings and the tutorial
 * gift are checked both in the balances and, after a wait, in the counters on screen.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests : TestGame
{
    static StringWriter CaptureLog()
    {
        var log = new StringWriter();
        // Everything logged through Debug after this point goes to the returned writer, which is
        // why the tests call this before loading the scene.
        Debug.Output = log;
        return log;
    }

    static string SpriteOf(string name)
    {
        return Named(name).GetComponent<Image>().sprite.name;
    }

    [Fact]
    public void FirstLaunchGrantsCharacterOneAndShowsIt()
    {
        Load("Home");
        Wait(1);
        // On first launch the owned list is set to character 1 and it is made the current
        // character.
        Assert.Equal(new List<int> { 1 }, KVStorage.GetIntList("ids"));
        Assert.Equal(1, KVStorage.GetInt("cur_char"));
        Assert.Equal("tsum_1", SpriteOf("tsumImg"));
        NoErrors();
    }

    [Fact]
    public void SettingsSwitchSoundSavedAndReadBackAndLogTheirActions()
    {
        StringWriter log = CaptureLog();
        Load("Home");
        Click("settingBtn");
        Click("btnSound");
        // The quiet flag is saved at once when toggled, and the home music stops.
        Assert.True(CPlayerPrefs.GetBool("is_quiet_sound"));
        Assert.False(Find<SoundManager>().homeBGM.isPlaying);
        Click("btnShare");
        Click("btnFeedBack");
        Click("btnRateUs");
        Click("star5");
        Click("rateBtn");
        Assert.Null(Find<RateUsDialog>());
        Click("btnClose");
        Assert.Null(Find<SettingDialog>());
        Assert.Contains("ShareApp", log.ToString());
        Assert.Contains("ReportEvent settings feedback", log.ToString());
        Assert.Contains("ReportEvent settings rate_us", log.ToString());
        Assert.Contains("ContactUs", log.ToString());
        Assert.Contains("RateUs", log.ToString());

        // Resetting the static flag before the reload shows that the Home load reads the saved
        // setting again, rather than keeping the value in memory.
        SoundManager.isQuiet = false;
        Load("Home");
        Wait(1);
        Assert.True(SoundManager.isQuiet);
        Assert.False(Find<SoundManager>().homeBGM.isPlaying);
        Click("settingBtn");
        Assert.Equal("soundOff", SpriteOf("soundImg"));
        Click("btnSound");
        Assert.False(CPlayerPrefs.GetBool("is_quiet_sound"));
        Assert.True(Find<SoundManager>().homeBGM.isPlaying);
        NoErrors();
    }

    [Fact]
    public void CoinsShopTradesGemsForCoins()
    {
        Load("Home");
        AccountRecord.Instance.AddDiamonds(10);
        Click("addCoinsBtn");
        Click("trade1");
        // trade1 in the coins shop is 10 diamonds for 6000 coins, which spends the whole balance.
        Assert.Equal(6000, AccountRecord.Instance.Coins);
        Assert.Equal(0, AccountRecord.Instance.Diamonds);
        Assert.Equal("Trade 6000 coins success.", TextOf("txtMessage"));
        Wait(2);
        Assert.Equal("6,000", TextOf("coinText"));
        NoErrors();
    }

    [Fact]
    public void EnergyShopTradesGemsForLives()
    {
        Load("Home");
        AccountRecord.Instance.AddDiamonds(5);
        Click("addEnergyBtn");
        Click("trade1");
        // trade1 in the energy shop is 5 diamonds for 5 lives: 5 + 5 = 10. The dialog closes
        // itself after the trade.
        Assert.Equal(10, AccountRecord.Instance.Energy);
        Assert.Equal(0, AccountRecord.Instance.Diamonds);
        Assert.Equal("Trade 5 energy success.", TextOf("txtMessage"));
        Assert.Null(Find<EnergyDialog>());
        Assert.Equal("10", TextOf("energyText"));
        NoErrors();
    }

    [Fact]
    public void GiftAfterTheTutorialIsCreditedThroughTheQueue()
    {
        // Setting Guide_step to 4 starts Home as if the tutorial round had just ended, and the
        // load moves the step to 5 and offers the gift.
        KVStorage.SetInt("Guide_step", 4);
        Load("Home");
        Wait(1);
        Assert.Equal(5, KVStorage.GetInt("Guide_step"));
        Click("claimBtn");
        Wait(3);
        Assert.Equal(2000, AccountRecord.Instance.Coins);
        Assert.Equal(20, AccountRecord.Instance.Diamonds);
        // 5 starting lives plus 20 from the gift give 25. The coin and diamond counters update
        // only after the wait, once the queued rewards are applied.
        Assert.Equal(25, AccountRecord.Instance.Energy);
        Assert.Equal("2,000", TextOf("coinText"));
        Assert.Equal("20", TextOf("diamondText"));
        NoErrors();
    }

    [Fact]
    public void ReadyChestsOpenAndTheirRewardsAreCreditedThroughTheQueue()
    {
        KVStorage.SetInt("cur_lvl", 10);
        // 10 as the current level and 20 keys make both chests ready on the next load.
        KVStorage.SetInt("collected_keys", 20);
        FreshSingletons();
        Load("Home");
        Click("levelChestBtn");
        // The level-10 chest shows its three reward counts in the order 1000, 5, 1 before it is
        // opened.
        Assert.Equal(new[] { "x1000", "x5", "x1" }, Player.Objects.Where(o => o.name == "countText").Select(o => o.GetComponent<TMPro.TMP_Text>().text));
        Click("tapToOpenButton");
        Click("okButton");
        Wait(3);
        Assert.Equal(1000, AccountRecord.Instance.Coins);
        Assert.Equal(1, AccountRecord.Instance.Diamonds);
        // The rewards credit 1000 coins, 1 diamond and 5 lives (5 + 5 = 10). rewarded_lvl records
        // level 10, and the chest label moves on to level 20.
        Assert.Equal(10, AccountRecord.Instance.Energy);
        Assert.Equal(10, KVStorage.GetInt("rewarded_lvl"));
        Assert.Equal("LEVEL 20", TextOf("levelChestText"));

        Click("keyChestBtn");
        Click("okButton");
        Wait(3);
        // The key chest adds either 1000 or 2000 coins on top of the 1000 already held, and it
        // spends all 20 keys.
        Assert.Contains(AccountRecord.Instance.Coins, new[] { 2000, 3000 });
        Assert.Equal(0, KVStorage.GetInt("collected_keys"));
        Assert.Equal("0/20", TextOf("progressText"));
        NoErrors();
    }

    [Fact]
    public void MessageLoadingAndConfirmDialogs()
    {
        Load("Home");
        bool closed = false;
        ErrorMsgDialog.ShowMsg("Login fail", () => closed = true);
        Wait(1);
        Assert.Equal("Login fail", TextOf("txtMessage"));
        Click("okBtn");
        Assert.True(closed);

        ShopMsgDialog.ShowMsg("Purchase success.");
        Wait(1);
        Assert.Equal("Purchase success.", TextOf("txtMessage"));
        // Escape closes a message dialog but, as the next check shows, not the loading dialog.
        // Escape here does not ask the application to quit either.
        Key(KeyCode.Escape);
        Assert.Null(Find<ShopMsgDialog>());

        LoadingDialog2.StartLoading();
        Key(KeyCode.Escape);
        Assert.NotNull(Find<LoadingDialog2>());
        LoadingDialog2.EndLoading();
        Wait(1);
        Assert.Null(Find<LoadingDialog2>());

        bool bought = false;
        ConfirmPurchaseDialog.ShowDialog(10000, () => bought = true, null, null);
        Wait(1);
        // The confirmation shows its price with thousands separators, and OK runs the confirm
        // callback.
        Assert.Equal("10,000", TextOf("coinsText"));
        Click("okBtn");
        Assert.True(bought);
        Assert.False(Application.quitRequested);
        NoErrors();
    }

    [Fact]
    public void ShortOfGemsTheShopsOpenTheDiamondsShopWhosePurchaseGoesUnpaid()
    {
        StringWriter log = CaptureLog();
        Load("Home");
        Click("addCoinsBtn");
        // With no diamonds, trade4 opens the diamonds shop instead of trading.
        Click("trade4");
        Assert.NotNull(Find<DiamondsDialog>());
        Assert.Equal("$19.99", TextOf("priceText"));
        Click("buyBtn");
        // Buying logs the purchase of gems_2500 but credits nothing and leaves no loading dialog
        // open. The two Escapes then close the diamonds shop and the coins shop.
        Assert.Contains("PurchaseCoins gems_2500", log.ToString());
        Assert.Null(Find<LoadingDialog2>());
        Assert.Equal(0, AccountRecord.Instance.Diamonds);
        Assert.Equal(0, AccountRecord.Instance.Coins);
        Key(KeyCode.Escape);
        Key(KeyCode.Escape);

        Click("addEnergyBtn");
        Click("trade3");
        Assert.NotNull(Find<DiamondsDialog>());
        // The energy shop also opens the diamonds shop when diamonds run short, and the lives stay
        // at 5.
        Assert.Equal(5, AccountRecord.Instance.Energy);
        NoErrors();
    }

    [Fact]
    public void ChestsNotReadyExplainWhatTheyNeed()
    {
        Load("Home");
        Click("levelChestBtn");
        // A chest that is not ready shows what it needs in an info dialog instead of opening.
        Assert.Equal("Reach Level 10 to open!", TextOf("infoText"));
        Click("closeBtn");
        Click("keyChestBtn");
        Assert.Equal("Collect 20 keys from game to open!", TextOf("infoText"));
        Assert.Null(Find<OpenRewardsChestDialog>());
        NoErrors();
    }

    [Fact]
    public void BackClosesTheTopDialogThenQuitsOnTheHomeScreen()
    {
        Load("Home");
        Click("settingBtn");
        Key(KeyCode.Escape);
        Assert.Null(Find<SettingDialog>());
        Assert.False(Application.quitRequested);
        Key(KeyCode.Escape);
        // The first Escape closes the settings dialog. Only the second one, with no dialog open,
        // requests a quit.
        Assert.True(Application.quitRequested);
        NoErrors();
    }
}
