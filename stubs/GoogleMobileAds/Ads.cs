// Stand-in for Google Mobile Ads (GoogleMobileAds.Api), an ad service, not the plug-in itself: no ad
// is fetched or drawn. An ad is loaded once LoadAd is called; each show is logged with its ad unit
// id and closes at once; a rewarded video that is shown pays out, then closes.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Debug.Log("Ads initialized: " + appId);
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class Reward : EventArgs { }

    public class BannerView
    {
        readonly string id;
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) => id = adUnitId;
        public void LoadAd(AdRequest request) { }
        public void Show() => Debug.Log("Banner shown: " + id);
        public void Hide() => Debug.Log("Banner hidden: " + id);
        public void Destroy() { }
    }

    public class InterstitialAd
    {
        readonly string id;
        bool loaded;
        public event EventHandler<EventArgs> OnAdClosed;
        public InterstitialAd(string adUnitId) => id = adUnitId;
        public void LoadAd(AdRequest request) => loaded = true;
        public bool IsLoaded() => loaded;
        public void Destroy() => loaded = false;

        public void Show()
        {
            loaded = false;
            Debug.Log("Interstitial shown: " + id);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        string id;
        bool loaded;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            id = adUnitId;
            loaded = true;
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            loaded = false;
            Debug.Log("Rewarded video shown: " + id);
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
