using UnityEngine;
using EasyMobile;
using UnityEngine.Advertisements;

public class AdsController : MonoBehaviour {
    public const string IOS_AD_KEY = "YOUR_IOS_GAME_ID";
    public const string ANDROID_AD_KEY = "YOUR_ANDROID_GAME_ID";

    /// <summary>
    /// Starts with an empty delegate so it can be invoked without a null check.
    /// </summary>
    public event System.Action<bool> onRewardAdComplete = delegate { };

    public void initialize(ApplicationController p_controller) {
        if(Application.platform == RuntimePlatform.Android) {
            Advertisement.Initialize(ANDROID_AD_KEY);
        } else {
            Advertisement.Initialize(IOS_AD_KEY);
        }

        AdManager.RewardedAdCompleted += onRewardedAdComplete;
    }

    void OnDisable() {
        AdManager.RewardedAdCompleted -= onRewardedAdComplete;
    }

    public void loadInterstital()
    {
        AdsManager.instance.LoadAdIfNeeded();
    }

    public void showInterstital() {
        AdsManager.instance.DisplayAdsIfNeeded();
    }

    public void showRewardAd() {
        // When no ad is ready, false is raised at once, so a subscriber takes its cancel path.
        if(Advertisement.IsReady("rewardedVideo")) {
            AdManager.ShowRewardedAd();
        } else {
            Debug.Log("No Ad to show!");
            onRewardAdComplete(false);
        }
    }

    private void onRewardedAdComplete(RewardedAdNetwork p_network, AdLocation p_location) {
        // Granting a reward resets the interstitial counter.
        AdsManager.instance.ResetCounter();
        // A finished ad raises true; false is raised by showRewardAd when no ad is ready.
        onRewardAdComplete(true);
    }
}
