/*
 * Keeps one ad controller alive across scenes. It loads a banner, an interstitial and a rewarded
 * video through the Google Mobile Ads API, and gameplay calls its show methods. Awake allows only
 * one instance and reads the saved remove-ads flag; Start then initializes. When online ads are
 * enabled, Start also downloads a JSON ad configuration whose IDs replace the serialized ones, and
 * Initialize runs again. Interstitial and reward ads are requested again from their close
 * handlers, so another one starts loading after each showing. Callers poll the rewardGet and
 * rewardInShow flags to learn whether a reward video finished and paid out.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine.Assertions;
using System;
using TMPro;

using GoogleMobileAds.Api;

public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;

    /// <summary>
    /// Shape of the downloaded JSON: Newtonsoft matches property names to these fields, and any
    /// field missing from the JSON keeps the default set here.
    /// </summary>
    public class Ads
    {
        public string AppID = "ca-app-pub-0000000000000000~0000000000";
        public string Banner = "ca-app-pub-3940256099942544/6300978111";
        public string Interstitial = "ca-app-pub-3940256099942544/1033173712";
        public string Reward = "ca-app-pub-3940256099942544/5224354917";
        public string UnityID = string.Empty;
    }

    [Header("Online Ads")]
    public bool isOnlineAds = false;
    public string adsURL = "http://songs.example/ads/Ads.txt";
    [Header("Admob ID")]
    [SerializeField]
    private string bannerID = string.Empty;
    [SerializeField]
    private string interstitialID = string.Empty;
    [SerializeField]
    private string rewardID = string.Empty;
    [SerializeField]
    private string appID = string.Empty;

    public AdSize bannerSize = AdSize.SmartBanner;
    public AdPosition bannerPosition = AdPosition.Bottom;

    [Space]
    public bool rewardGet;
    public bool rewardInShow;
    public bool isRemove;

    private BannerView bannerView;
    private InterstitialAd interstitialView;
    private RewardBasedVideoAd rewardView;

    void Awake()
    {
        if (instance != null)
        {
            // A second copy, for example from reloading a scene that holds one, destroys itself so
            // the first instance and its ad objects survive.
            Destroy(gameObject);
            return;
        }
        instance = this;
        isRemove = PlayerPrefs.GetInt("isRemove", 0) == 1;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        Initialize();
        if (isOnlineAds)
            StartCoroutine("CheckOnlineAds");
    }

    public void Initialize()
    {
        if (appID != null)
            MobileAds.Initialize(appID);

        rewardView = RewardBasedVideoAd.Instance;

        // Each call to Initialize adds these handlers once more to the shared
        // RewardBasedVideoAd.Instance, including the call made after the online fetch.
        rewardView.OnAdRewarded += this.HandleAdRewards;
        rewardView.OnAdClosed += this.HandleAdRewardClose;

        RequestInterstitial();
        RequestBanner();
        RequestReward();
    }

    IEnumerator CheckOnlineAds()
    {
        WWW www = new WWW(adsURL);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            print( www.error);
            yield break;
        }

        // All four IDs are overwritten before re-initializing, so every ad requested afterwards
        // uses the downloaded configuration.
        Ads ads = JsonConvert.DeserializeObject<Ads>(www.text);

        appID = ads.AppID;
        bannerID = ads.Banner;
        interstitialID = ads.Interstitial;
        rewardID = ads.Reward;

        Initialize();
    }

    #region Banner
    public void RequestBanner()
    {
        if (isRemove)
            return;

        // Only one banner lives at a time; the old native view is destroyed before a new one
        // replaces it.
        if (bannerView != null)
            bannerView.Destroy();

        bannerView = new BannerView(bannerID, bannerSize, bannerPosition);
        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
        bannerView.Show();
    }

    void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        RequestBanner();
    }

    public void HideBanner()
    {
        bannerView.Hide();
    }

    public void ShowBanner()
    {
        bannerView.Show();
    }
    #endregion

    #region Interstitial
    public void RequestInterstitial()
    {
        // An InterstitialAd loads once; each close, or a show with none loaded, builds a fresh
        // one, destroying the previous.
        if (interstitialView != null)
            interstitialView.Destroy();

        interstitialView = new InterstitialAd(interstitialID);
        interstitialView.OnAdClosed += this.HandleAdInterstitialClose;

        AdRequest request = new AdRequest.Builder().Build();
        interstitialView.LoadAd(request);

    }

    public bool isInterstitialReady
    {
        get
        {
            return interstitialView.IsLoaded();
        }
    }

    public void ShowInterstitial()
    {
        if (isRemove)
            return;

        // The shown ad stays in interstitialView until it closes; the close handler requests the
        // next one.
        if (interstitialView.IsLoaded())
        {
            interstitialView.Show();
        }
        else
        {
            RequestInterstitial();
        }
    }

    public void HandleAdInterstitialClose(object sender, EventArgs args)
    {
        RequestInterstitial();
    }
    #endregion

    #region Reward
    /// <summary>
    /// Unlike banner and interstitial, the reward request reuses the one shared RewardBasedVideoAd
    /// and passes the ad unit ID on each load.
    /// </summary>
    public void RequestReward()
    {
        AdRequest request = new AdRequest.Builder().Build();
        rewardView.LoadAd(request, rewardID);
    }

    public void HandleAdRewards(object sender, Reward args)
    {
        rewardGet = true;
    }

    public void HandleAdRewardClose(object sender, EventArgs args)
    {
        rewardInShow = false;
		RequestReward();
    }

    public bool isRewardReady
    {
        get
        {
            return rewardView.IsLoaded();
        }
    }

    public bool ShowReward()
    {
		if(isRemove)
			return false;
        // Returns false without showing when ads are removed or nothing has loaded, so the caller
        // knows not to wait for a reward.
        if (rewardView.IsLoaded())
        {
            // rewardGet is cleared first so that a payout from an earlier video does not count for
            // this one.
            rewardGet = false;
            rewardInShow = true;
            rewardView.Show( );

            return true;
        }
       
            return false;
    }
	#endregion
}
