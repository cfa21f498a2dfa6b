/*
 * Checks the ad, purchase and analytics calls made through Bridge.instance: that rewarded presses
 * pay their callback, including on the IronSource path; that interstitials keep their cooldown and
 * the remove-ads flag; that an unpaid coin purchase calls nothing back; and that tutorial and song
 * events are logged.
 */
using System;
using System.Linq;
using Firebase.Analytics;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class ServiceTests
{
    public ServiceTests() => World.Reset();

    [Fact]
    public void RewardedPressesPayTheirCallbackAlsoThroughTheIronSourceFallback()
    {
        // Each of the five rewarded presses invokes the given event once, so paid reaches 5.
        var presses = new Action<UnityEvent>[]
        {
            Bridge.instance.FreeCoinsPressed, Bridge.instance.FreekeyPressed, Bridge.instance.TrySongPressed,
            Bridge.instance.DoubleReward, Bridge.instance.ContinuePressed,
        };
        int paid = 0;
        var reward = new UnityEvent();
        reward.AddListener(() => paid++);
        foreach (var press in presses) press(reward);
        Assert.Equal(5, paid);

        int ironSource = IronSource.Agent.RewardedShown;
        // With NoFill the Google Mobile Ads video has nothing to show. Two more presses still pay
        // twice, but the IronSource rewarded count rises by only one.
        RewardBasedVideoAd.NoFill = true;
        try
        {
            Bridge.instance.FreeCoinsPressed(reward);
            Bridge.instance.FreeCoinsPressed(reward);
        }
        finally
        {
            // Reset in finally because the flag is static and would otherwise stay set for later
            // tests if an assert failed.
            RewardBasedVideoAd.NoFill = false;
        }
        Assert.Equal(7, paid);
        Assert.Equal(ironSource + 1, IronSource.Agent.RewardedShown);
    }

    [Fact]
    public void InterstitialsKeepTheirCooldownAndTheRemoveAdsPref()
    {
        int shown = InterstitialAd.Shown + IronSource.Agent.InterstitialsShown;
        int Shown() => InterstitialAd.Shown + IronSource.Agent.InterstitialsShown - shown;
        // Counts are taken from a baseline. After settimeshowad(-1) the first call shows, while a
        // call right away or timerad - 1 s later does not.
        ShowAds.Instance.settimeshowad(-1);
        Bridge.instance.ShowInterstitial();
        Assert.Equal(1, Shown());
        Bridge.instance.ShowInterstitial();
        Frames.Run(GlobalVariable.timerad - 1);
        Bridge.instance.ShowInterstitial();
        Assert.Equal(1, Shown());
        // Two more seconds pass timerad since the first show, so the next call shows.
        Frames.Run(2);
        Bridge.instance.ShowInterstitial();
        Assert.Equal(2, Shown());

        // With isremoveads set, nothing shows even after the timer is cleared; the flag is reset
        // in finally.
        ShowAds.Instance.isremoveads = true;
        try
        {
            ShowAds.Instance.settimeshowad(-1);
            Bridge.instance.ShowInterstitial();
            Assert.Equal(2, Shown());
        }
        finally
        {
            ShowAds.Instance.isremoveads = false;
        }
    }

    [Fact]
    public void AnUnpaidCoinPurchaseCallsNothingBackAndNamesTheProduct()
    {
        bool paid = false;
        var purchased = new UnityEvent();
        purchased.AddListener(() => paid = true);
        // A price of 0.99 requests the product ending in 099. With no payment reported, the event
        // is never invoked and coins stay 0.
        Bridge.instance.Buycoins(purchased, 0.99f);
        Frames.RunFor(1);
        Assert.Equal("beattiles_coins_099", PurchaseInappHandler.mInstance.Requested.Last());
        Assert.False(paid);
        Assert.Equal(0, CoinPref.getCoin());
    }

    [Fact]
    public void TutorialAndSongEventsAreLogged()
    {
        Bridge.instance.TutorialPlayed(3);
        Bridge.instance.SongLoaded("Neon Rain");
        // Each event name is its prefix joined to the argument, and song_loaded is also set as a
        // user property.
        Assert.Equal(new[] { "tutorial_played3", "song_loadedNeon Rain" }, FirebaseAnalytics.Events.Skip(FirebaseAnalytics.Events.Count - 2));
        Assert.Equal("Neon Rain", FirebaseAnalytics.UserProperties["song_loaded"]);
    }
}
