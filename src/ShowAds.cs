/*
 * Runs one persistent ad manager that sets up Google Mobile Ads (with mediation consent) and
 * IronSource, then shows interstitial and rewarded video ads and logs AppsFlyer events when they
 * open. Awake keeps a single instance across scenes, reads the remove-ads flag and starts the
 * Facebook SDK. Start then initializes both networks and makes the first ad requests. The
 * interstitial and rewardBasedVideo fields are first assigned in that chain, so ShowAd and
 * ShowInterstitial rely on Start having run. ShowAd stores a UnityEvent that the reward callbacks
 * of either network invoke, and ShowInterstitial is rate-limited by the shared timecallshowinter
 * timestamp.
 */
using System.Collections.Generic;
using IronSourceJSON;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using UnityEngine.Networking;
using GoogleMobileAds.Api;
using System;
using Firebase;
using Firebase.Analytics;
using UnityEngine.Events;
using Facebook.Unity;
using GoogleMobileAds.Api.Mediation.Vungle;
using GoogleMobileAds.Api.Mediation.AppLovin;
using GoogleMobileAds.Api.Mediation.UnityAds;

/// <summary>
/// Serializable record describing one advertised game: an id, a game link, a video link and a
/// display name.
/// </summary>
[System.Serializable]
public class AdsInfor
{
    public int ID;
    public string GameUrl;
    public string videoUrl;
    public string NameGame;
    
    /// <summary>
    /// The video URL comes before the game URL in the parameter list, the reverse of the field
    /// order.
    /// </summary>
    public AdsInfor(int i,string vurl,string gurl,string nm)
    {
        ID = i;
        GameUrl = gurl;
        videoUrl = vurl;
        NameGame = nm;
    }
}

public class ShowAds : MonoBehaviour
{
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;
    private static ShowAds mInstance;
    /// <summary>
    /// Returns the instance registered in Awake, or searches the scene for one if none is
    /// registered yet; it is null if the scene has no ShowAds.
    /// </summary>
    public static ShowAds Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType<ShowAds>();
            }

            return mInstance;
        }
    }
    public bool isremoveads;
    /// <summary>
    /// Time.time, in seconds, of the last interstitial attempt or rewarded reward, read by the
    /// ShowInterstitial cooldown; a negative value turns the cooldown off.
    /// </summary>
    float timecallshowinter = 0;

    /// <summary>
    /// Lets callers move the cooldown start, for example passing Time.time restarts the wait and
    /// passing -1 lets the next ShowInterstitial skip the timing check.
    /// </summary>
    public void settimeshowad(float time)
    {
        timecallshowinter = time;
    }

    void Awake()
    {
        // A second copy, for example one in a reloaded scene, destroys itself so only the first
        // instance handles ads.
        if (mInstance)
        {
            Destroy(gameObject);
            return;
        }
        mInstance = this;
        isremoveads = PlayerPrefs.GetInt("RemoveAds", 0) == 1;
        DontDestroyOnLoad(gameObject);
        // Starting the timestamp here means no interstitial can show until GlobalVariable.timerad
        // seconds after startup.
        timecallshowinter = Time.time;
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(OnInitComplete, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    /// <summary>
    /// IronSource needs pause state forwarded; on resume an interstitial is attempted, still
    /// subject to remove-ads and the cooldown.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
        if (!isPaused)
        {
            ShowInterstitial();
        }
    }
    void OnInitComplete()
    {

    }

    private void OnHideUnity(bool isGameShown)
    {
        Debug.Log("OnHideUnity");
    }

    /// <summary>
    /// Mediation partner consent is set before MobileAds.Initialize, and the first interstitial and
    /// rewarded requests follow the init.
    /// </summary>
    public void SetAdmobGoogle()
    {
        AppLovin.SetHasUserConsent(true);
        AppLovin.Initialize();
        Vungle.UpdateConsentStatus(VungleConsent.ACCEPTED, "1.0.0");
        UnityAds.SetGDPRConsentMetaData(true);

        string appId = "YOUR_ADMOB_APP_ID";
        GoogleMobileAds.Api.MobileAds.SetiOSAppPauseOnBackground(true);
        // Initialize the Google Mobile Ads SDK.
        GoogleMobileAds.Api.MobileAds.Initialize(appId);

        RequestInterstitialAdmob();

        RequestRewardVideoAdsAdmob();
    }

    /// <summary>
    /// Initializes IronSource for the rewarded and interstitial units, subscribes the rewarded
    /// handlers to the static IronSource events, and starts loading an interstitial.
    /// </summary>
    public void setupIronc()
    {
        IronSource.Agent.setConsent(true);
        //Dynamic config example
        IronSourceConfig.Instance.setClientSideCallbacks(true);

        string id = IronSource.Agent.getAdvertiserId();
        Debug.Log("unity-script: IronSource.Agent.getAdvertiserId : " + id);

        Debug.Log("unity-script: IronSource.Agent.validateIntegration");
        IronSource.Agent.validateIntegration();

        Debug.Log("unity-script: unity version" + IronSource.unityVersion());

        // SDK init
        Debug.Log("unity-script: IronSource.Agent.init");
        IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY", IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL);

        //Add AdInfo Rewarded Video Events
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;

        RequestInterstitialIronc();
    }
    // Use this for initialization
    void Start()
    {
        SetAdmobGoogle();

        setupIronc();
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void RequestInterstitialIronc()
    {
        // With ads removed, no IronSource interstitial is loaded.
        if (isremoveads)
        {
            return;
        }
        IronSource.Agent.loadInterstitial();

    }
    /// <summary>
    /// Builds a new InterstitialAd each call, destroying the previous object and its handlers.
    /// </summary>
    public void RequestInterstitialAdmob()
    {
        // Returns before the old ad is destroyed, so with ads removed any existing interstitial
        // object stays as it is.
        if (isremoveads)
        {
            return;
        }
        VungleInterstitialMediationExtras extras =
            new VungleInterstitialMediationExtras();
        extras.SetAllPlacements(new string[] { "" });
        AdRequest request = new AdRequest.Builder()
            .AddMediationExtras(extras)
            .Build();
        // Destroying the previous ad before it is replaced stops its handlers from firing for an
        // ad this class no longer holds.
        if (interstitial != null)
        {
            interstitial.Destroy();
        }
        // Initialize an InterstitialAd.
        interstitial = new InterstitialAd(GlobalVariable.interadmob);
        // Called when an ad request has successfully loaded.
        interstitial.OnAdLoaded += HandleInterstitialLoaded;
        // Called when an ad request failed to load.
        interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        
        // Load the interstitial with the request.
        interstitial.LoadAd(request);
    }

    /// <summary>
    /// Unlike the interstitial requests, this does not check isremoveads, so rewarded videos load
    /// either way.
    /// </summary>
    public void RequestRewardVideoAdsAdmob()
    {
        //Get singleton reward based video ad reference.
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;
        // The flag is set first so that repeated calls add each handler to the shared rewarded
        // instance only once.
        if (!rewardBasedEventHandlersSet)
        {
            rewardBasedEventHandlersSet = true;
            // RewardedAd is a singleton, so handlers should only be registered once.            
            this.rewardBasedVideo.OnAdClosed += this.HandleAdCloseVideoRewarded;
            this.rewardBasedVideo.OnAdFailedToLoad += this.HandleAdFailedToLoadVideoRewarded;
            this.rewardBasedVideo.OnAdLeavingApplication += this.HandleAdLeavingApplicationVideoRewarded;
            this.rewardBasedVideo.OnAdLoaded += this.HandleAdLoadedVideoRewarded;
            this.rewardBasedVideo.OnAdOpening += this.HandleAdOpeningVideoRewarded;
            this.rewardBasedVideo.OnAdStarted += this.HandleAdStartedVideoRewarded;

            this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;            
        }

        VungleRewardedVideoMediationExtras extras =
            new VungleRewardedVideoMediationExtras();
        extras.SetAllPlacements(new string[] { "" });
        AdRequest request = new AdRequest.Builder()
            .AddMediationExtras(extras)
            .Build();

        this.rewardBasedVideo.LoadAd(request, GlobalVariable.rewardedvideo);
    }

    #region HandleAdmob

    private void HandleAdFailedToLoadVideoRewarded(object sender, AdFailedToLoadEventArgs e)
    {
        print(e.Message + " HandleAdFailedToLoadVideoRewarded " + sender.ToString());
    }
    private void HandleAdOpeningVideoRewarded(object sender, EventArgs e)
    {
        print("HandleAdOpeningVideoRewarded");
    }

    private void HandleAdStartedVideoRewarded(object sender, EventArgs e)
    {
        print("HandleAdStartedVideoRewarded");
    }

    private void HandleAdLoadedVideoRewarded(object sender, EventArgs e)
    {
        print("HandleAdLoadedVideoRewarded");
    }

    private void HandleAdLeavingApplicationVideoRewarded(object sender, EventArgs e)
    {
        print("HandleAdLeavingApplicationVideoRewarded");
    }

    /// <summary>
    /// Requests the next rewarded video as soon as one closes, so another can be ready by the next
    /// ShowAd.
    /// </summary>
    private void HandleAdCloseVideoRewarded(object sender, EventArgs e)
    {
        VungleRewardedVideoMediationExtras extras =
            new VungleRewardedVideoMediationExtras();
        extras.SetAllPlacements(new string[] { "" });
        AdRequest request = new AdRequest.Builder()
    .AddMediationExtras(extras)
    .Build();

        this.rewardBasedVideo.LoadAd(request, GlobalVariable.rewardedvideo);
        print("HandleAdCloseVideoRewarded");        
    }

    /// <summary>
    /// Set by RequestRewardVideoAdsAdmob after the first handler registration.
    /// </summary>
    bool rewardBasedEventHandlersSet;
    private void HandleRewardBasedVideoRewarded(object sender, Reward e)
    {
        print("HandleRewardBasedVideoRewarded");
        // Resetting the cooldown here keeps an interstitial from following a reward. For example,
        // with timerad 30 none can show for 30 seconds after the reward.
        timecallshowinter = Time.time;
        onSuccessEvent.Invoke();
    }
    #endregion

    #region handle ironSource
    void RewardedVideoAdOpenedEvent()
    {
        
        // Tracking errors are caught and ignored, so analytics problems cannot break the ad flow.
        try
        {
            Dictionary<string, string> afParams = new Dictionary<string, string>();
            afParams.Add("af_content_id", "1");
            afParams.Add("af_content_type", "category_rewardedvideo");
            afParams.Add("af_currency", "USD");
            afParams.Add("af_quantity", "1");
            AppsFlyer.trackRichEvent("ad_watched_monetized_admob", afParams);
            AppsFlyer.trackRichEvent("ad_watched_monetized_vungle", afParams);
            AppsFlyer.trackRichEvent("ad_watched_monetized_unityads", afParams);
            AppsFlyer.trackRichEvent("ad_watched_monetized_fan", afParams);
            AppsFlyer.trackRichEvent("ad_watched_monetized_applovin", afParams);
        }
        catch (System.Exception ex)
        {

        }

    }
    void RewardedVideoAdClosedEvent()
    {
        

    }
    void RewardedVideoAvailabilityChangedEvent(bool available)
    {
        

    }
    void RewardedVideoAdStartedEvent()
    {
        

    }
    void RewardedVideoAdEndedEvent()
    {
        

    }
    /// <summary>
    /// The IronSource reward runs the same stored event as the Admob path but leaves the
    /// interstitial cooldown unchanged.
    /// </summary>
    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        
        onSuccessEvent.Invoke();
    }

    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        

    }
    #endregion
    /// <summary>
    /// Holds the callback passed to the latest ShowAd; each call replaces it, so a reward always
    /// runs the most recent caller's event.
    /// </summary>
    UnityEvent onSuccessEvent;
    /// <summary>
    /// Shows the loaded Admob rewarded video and logs it; otherwise it requests a new Admob video
    /// and asks IronSource to show its rewarded video in its place.
    /// </summary>
    public void ShowAd(UnityEvent onSuccessEvent)
    {
        this.onSuccessEvent = onSuccessEvent;
        
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
            try
            {
                Dictionary<string, string> afParams = new Dictionary<string, string>();
                afParams.Add("af_content_id", "1");
                afParams.Add("af_content_type", "category_rewardedvideo");
                afParams.Add("af_currency", "USD");
                afParams.Add("af_quantity", "1");
                AppsFlyer.trackRichEvent("ad_watched_monetized_admob", afParams);
                AppsFlyer.trackRichEvent("ad_watched_monetized_vungle", afParams);
                AppsFlyer.trackRichEvent("ad_watched_monetized_unityads", afParams);
                AppsFlyer.trackRichEvent("ad_watched_monetized_fan", afParams);
                AppsFlyer.trackRichEvent("ad_watched_monetized_applovin", afParams);
            }
            catch (System.Exception ex)
            {

            }
        }

        else
        {
            VungleRewardedVideoMediationExtras extras =
    new VungleRewardedVideoMediationExtras();
            extras.SetAllPlacements(new string[] { "" });
            AdRequest request = new AdRequest.Builder()
        .AddMediationExtras(extras)
        .Build();

            this.rewardBasedVideo.LoadAd(request, GlobalVariable.rewardedvideo);
            IronSource.Agent.showRewardedVideo();
        }
    }

    public void ShowInterstitial()
    {
        if (isremoveads)
        {
            return;
        }
        
        // Cooldown trace: with timerad 60 and the last attempt at 100, a call at 130 returns
        // because 30 < 60. A call at 170 passes and stores 170.
        if (timecallshowinter >= 0)
        {
            if (Time.time - timecallshowinter < GlobalVariable.timerad)
            {
                return;
            }
        }
        // The timestamp is updated before availability is checked, so even an attempt with no ad
        // ready restarts the cooldown.
        timecallshowinter = Time.time;
        
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
            // A fresh Admob interstitial is requested right after Show so the next call has one
            // loading.
            RequestInterstitialAdmob();

            try
            {
                Dictionary<string, string> afParams = new Dictionary<string, string>();
                afParams.Add("af_content_id", "2");
                afParams.Add("af_content_type", "category_interstitial");
                afParams.Add("af_currency", "USD");
                afParams.Add("af_quantity", "1");
                AppsFlyer.trackRichEvent("ad_watched_monetized_admob", afParams);
                AppsFlyer.trackRichEvent("ad_watched_monetized_vungle", afParams);
                AppsFlyer.trackRichEvent("ad_watched_monetized_unityads", afParams);
                AppsFlyer.trackRichEvent("ad_watched_monetized_fan", afParams);
                AppsFlyer.trackRichEvent("ad_watched_monetized_applovin", afParams);
            }
            catch (System.Exception ex)
            {

            }
        }
        else
        {
            MonoBehaviour.print("Interstitial is not ready yet.");
            // Fallback path: request Admob again, show IronSource only if it reports ready, then
            // load another IronSource interstitial either way.
            RequestInterstitialAdmob();
            if (IronSource.Agent.isInterstitialReady())
            {
                IronSource.Agent.showInterstitial();
            }
            IronSource.Agent.loadInterstitial();
        }
    }

    #region Interstitial Callbacks
    /// <summary>
    /// The load and failure handlers only log. A new request is made the next time ShowInterstitial
    /// finds no Admob ad loaded.
    /// </summary>
    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        print("HandleInterstitialLoaded event received.");
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleOnAdFailedToLoad event received.");
    }
    #endregion

}
