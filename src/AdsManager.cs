using UnityEngine;
using EasyMobile;

/// <summary>
/// Interstitial pacing: an interstitial is shown on every ADS_FREQUENCY-th request, and never once
/// ads have been removed (ApplicationController.REMOVE_ADS_KEY, written by IAPController).
/// </summary>
public class AdsManager
{
    public const int ADS_FREQUENCY = 3;

    public static readonly AdsManager instance = new AdsManager();

    private int m_counter;

    public void LoadAdIfNeeded()
    {
        if(adsRemoved()) return;

        if(!AdManager.IsInterstitialAdReady())
        {
            AdManager.LoadInterstitialAd();
        }
    }

    /// <summary>
    /// Counts the request; an ad that is not ready leaves the count up, so the next request tries
    /// again.
    /// </summary>
    public void DisplayAdsIfNeeded()
    {
        if(adsRemoved()) return;

        m_counter++;

        if(m_counter >= ADS_FREQUENCY && AdManager.IsInterstitialAdReady())
        {
            AdManager.ShowInterstitialAd();
            m_counter = 0;
        }
    }

    public void ResetCounter()
    {
        m_counter = 0;
    }

    private bool adsRemoved()
    {
        return PlayerPrefs.HasKey(ApplicationController.REMOVE_ADS_KEY);
    }
}
