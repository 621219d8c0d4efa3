// Stand-in for EasyMobile's AdManager (headless, for this project): a rewarded ad counts as watched
// and reports on the next frame; interstitials load and show by printing.
using System;
using UnityEngine;

namespace EasyMobile
{
    public enum RewardedAdNetwork { UnityAds }

    public class AdLocation
    {
        public static readonly AdLocation Default = new AdLocation();
        AdLocation() { }
    }

    public static class AdManager
    {
        public static event Action<RewardedAdNetwork, AdLocation> RewardedAdCompleted;

        static bool s_interstitialLoaded;

        static AdManager()
        {
            Engine.Resetting += () => { RewardedAdCompleted = null; s_interstitialLoaded = false; };
        }

        public static void ShowRewardedAd()
        {
            Engine.Print("Ads: rewarded ad watched");
            NextFrame.Run(() => RewardedAdCompleted?.Invoke(RewardedAdNetwork.UnityAds, AdLocation.Default));
        }

        public static void LoadInterstitialAd()
        {
            Engine.Print("Ads: interstitial loaded");
            s_interstitialLoaded = true;
        }

        public static bool IsInterstitialAdReady() { return s_interstitialLoaded; }

        public static void ShowInterstitialAd()
        {
            Engine.Print("Ads: interstitial shown");
            s_interstitialLoaded = false;
        }
    }
}
