// Stand-in for the ad services (Google Mobile Ads with its mediation adapters, IronSource): a
// requested ad loads at once; showing a rewarded ad raises its opened, rewarded and closed events;
// what was shown is counted where a check can read it. No ad is fetched or displayed.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs { public string Message; }
    public class Reward : EventArgs { public string Type; public double Amount; }
    public abstract class MediationExtras { }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddMediationExtras(MediationExtras extras) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public static class MobileAds
    {
        public static void SetiOSAppPauseOnBackground(bool pause) { }
        public static void Initialize(string appId) { }
    }

    public class InterstitialAd
    {
        /// <summary>Stand-in only: interstitials shown so far.</summary>
        public static int Shown;
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded = (s, e) => { };
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad = (s, e) => { };
        public InterstitialAd(string adUnitId) { }
        /// <summary>
        /// Loads at once and raises OnAdLoaded within the call, unlike the Google Mobile Ads SDK,
        /// which requests an ad over the network and reports later.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            loaded = true;
            OnAdLoaded(this, EventArgs.Empty);
        }
        public bool IsLoaded() => loaded;
        /// <summary>
        /// Only clears the loaded flag and counts; the SDK displays a full-screen ad.
        /// </summary>
        public void Show()
        {
            loaded = false;
            Shown++;
        }
        public void Destroy() => loaded = false;
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        /// <summary>Stand-in only: when set, requests fail to load (no fill).</summary>
        public static bool NoFill;
        /// <summary>Stand-in only: rewarded videos shown so far.</summary>
        public static int Shown;
        bool loaded;
        public event EventHandler<EventArgs> OnAdClosed = (s, e) => { };
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad = (s, e) => { };
        public event EventHandler<EventArgs> OnAdLeavingApplication = (s, e) => { };
        public event EventHandler<EventArgs> OnAdLoaded = (s, e) => { };
        public event EventHandler<EventArgs> OnAdOpening = (s, e) => { };
        public event EventHandler<EventArgs> OnAdStarted = (s, e) => { };
        public event EventHandler<Reward> OnAdRewarded = (s, e) => { };

        /// <summary>
        /// Succeeds or fails at once, going only by NoFill and ignoring both arguments, whereas the
        /// SDK fetches an ad and reports later.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = !NoFill;
            if (loaded) OnAdLoaded(this, EventArgs.Empty);
            else OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
        }
        public bool IsLoaded() => loaded;
        /// <summary>
        /// Raises opening, started, rewarded and closed in turn within the call; in the SDK these
        /// follow the user watching the video.
        /// </summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Shown++;
            OnAdOpening(this, EventArgs.Empty);
            OnAdStarted(this, EventArgs.Empty);
            OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
            OnAdClosed(this, EventArgs.Empty);
        }
    }
}

namespace GoogleMobileAds.Api.Mediation.Vungle
{
    public enum VungleConsent { ACCEPTED, DENIED }
    public static class Vungle { public static void UpdateConsentStatus(VungleConsent consent, string version) { } }
    public class VungleInterstitialMediationExtras : MediationExtras { public void SetAllPlacements(string[] placements) { } }
    public class VungleRewardedVideoMediationExtras : MediationExtras { public void SetAllPlacements(string[] placements) { } }
}

namespace GoogleMobileAds.Api.Mediation.AppLovin
{
    public static class AppLovin
    {
        public static void SetHasUserConsent(bool consent) { }
        public static void Initialize() { }
    }
}

namespace GoogleMobileAds.Api.Mediation.UnityAds
{
    public static class UnityAds { public static void SetGDPRConsentMetaData(bool consent) { } }
}

namespace IronSourceJSON
{
    public static class Json { }
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
}

public class IronSourcePlacement { public string placementName = "DefaultRewardedVideo"; }
public class IronSourceError { public string description; }

public class IronSourceConfig
{
    public static IronSourceConfig Instance { get; } = new IronSourceConfig();
    public void setClientSideCallbacks(bool enabled) { }
}

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdOpenedEvent = () => { };
    public static event Action onRewardedVideoAdClosedEvent = () => { };
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent = a => { };
    public static event Action onRewardedVideoAdStartedEvent = () => { };
    public static event Action onRewardedVideoAdEndedEvent = () => { };
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent = p => { };
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent = e => { };

    internal static void ShowRewarded()
    {
        onRewardedVideoAdOpenedEvent();
        onRewardedVideoAdStartedEvent();
        onRewardedVideoAdEndedEvent();
        onRewardedVideoAdRewardedEvent(new IronSourcePlacement());
        onRewardedVideoAdClosedEvent();
    }
}

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();
    /// <summary>Stand-in only: rewarded videos and interstitials shown so far.</summary>
    public int RewardedShown, InterstitialsShown;
    bool interstitialReady;

    public static string unityVersion() => "stand-in";
    public void onApplicationPause(bool isPaused) { }
    public void setConsent(bool consent) { }
    public string getAdvertiserId() => "";
    public void validateIntegration() { }
    public void init(string appKey, params string[] adUnits) { }
    public void loadInterstitial() => interstitialReady = true;
    public bool isInterstitialReady() => interstitialReady;
    public void showInterstitial()
    {
        interstitialReady = false;
        InterstitialsShown++;
    }
    /// <summary>
    /// Fires every rewarded event at once, with nothing loaded or watched, unlike IronSource, which
    /// plays a video first.
    /// </summary>
    public void showRewardedVideo()
    {
        RewardedShown++;
        IronSourceEvents.ShowRewarded();
    }
}
