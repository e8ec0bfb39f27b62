/*
 * Drives the Home scene with simulated time and checks the life count, the wm_cdt countdown stamp
 * in KVStorage and which life widgets are on screen.
 */
using UnityEngine;
using Xunit;

public class EnergyTests : TestGame
{
    [Fact]
    public void ALifeSpentFromFullComesBackAfterTheCountdown()
    {
        Load("Home");
        AccountRecord.Instance.ReduceEnergy(1);
        Wait(2.5f);
        Assert.Equal(4, AccountRecord.Instance.Energy);
        // 2.5 s into the 900 s period the countdown shows minutes:seconds. While it runs, the
        // energyText number is absent and the life icons stop at the current count.
        Assert.Equal("14:58", TextOf("energyTime"));
        Assert.Null(Named("energyText"));
        Assert.NotNull(Named("life4"));
        Assert.Null(Named("life5"));
        Wait(900);
        Assert.Equal(5, AccountRecord.Instance.Energy);
        // Reaching full saves 5 and clears the stamp to 0, and the view switches from the timer to
        // the number.
        Assert.Equal(5, KVStorage.GetInt("energy"));
        Assert.Equal(0, KVStorage.GetInt("wm_cdt"));
        Assert.Equal("5", TextOf("energyText"));
        Assert.NotNull(Named("life5"));
        Assert.Null(Named("energyTime"));
        NoErrors();
    }

    [Fact]
    public void LivesBoughtBelowFullStopTheCountdown()
    {
        Load("Home");
        AccountRecord.Instance.ReduceEnergy(1);
        AccountRecord.Instance.AddDiamonds(5);
        Click("addEnergyBtn");
        Click("trade1");
        // 4 lives plus the 5 bought for 5 diamonds is 9, which is above the cap of 5, so no refill
        // is pending and the stamp is cleared.
        Assert.Equal(9, AccountRecord.Instance.Energy);
        Assert.Equal(0, KVStorage.GetInt("wm_cdt"));
        NoErrors();
    }

    [Fact]
    public void AStartAfterTimeAwayCreditsTheLives()
    {
        Load("Home");
        AccountRecord.Instance.ReduceEnergy(3);
        int countDownStart = KVStorage.GetInt("wm_cdt");
        Player.Reset();
        // 2000 s away: two lives and 200 s of the next one.
        KVStorage.SetInt("wm_cdt", countDownStart - 2000);
        FreshSingletons();
        Load("Home");
        Wait(1.5f);
        Assert.Equal(4, AccountRecord.Instance.Energy);
        Assert.Equal(4, KVStorage.GetInt("energy"));
        Assert.StartsWith("11:", TextOf("energyTime"));
        NoErrors();
    }
}
