// Stand-in for the Google Mobile Ads plug-in (not the real plug-in): there is no ad network, ads load at once and a shown video rewards.
using System;
using UnityEngine;

namespace GoogleMobileAds
{
    internal static class AdLog
    {
        internal static void Write(string line) { Engine.output.WriteLine(line); }
    }
}

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class Reward : EventArgs { }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }

    public class RewardBasedVideoAd
    {
        internal static RewardBasedVideoAd instance;
        public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        bool loaded;

        /// <summary>
        /// Loads at once and raises OnAdLoaded before returning, while the plug-in loads over the
        /// network later and can raise OnAdFailedToLoad, which this stub never does.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        // Opens, rewards and closes at once; afterwards nothing is loaded.
        public void Show()
        {
            if (!loaded) { GoogleMobileAds.AdLog.Write("Rewarded video not shown: none loaded"); return; }
            loaded = false;
            GoogleMobileAds.AdLog.Write("Rewarded video shown");
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            if (OnAdRewarded != null) OnAdRewarded(this, new Reward());
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        /// <summary>
        /// Loads at once and raises no event.
        /// </summary>
        public void LoadAd(AdRequest request) { loaded = true; }
        public bool IsLoaded() { return loaded; }
        public void Destroy() { loaded = false; }

        public void Show()
        {
            GoogleMobileAds.AdLog.Write(loaded ? "Interstitial ad shown" : "Interstitial ad not shown: none loaded");
            loaded = false;
        }
    }
}
