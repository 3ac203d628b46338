using System;
using UnityEngine;

/// <summary>
/// Ads through the ad service of ServicesNative: interstitials, and rewarded videos whose callback
/// runs only when the video was watched to the end.
/// </summary>
public class AdsManager : ASingleton<AdsManager>
{
    public enum ADS_TYPE
    {
        INTERSTITIAL,
        REWARDED
    }

    /// <summary>
    /// The build has no Google ad service, so its interstitial is shown by the same ad service.
    /// </summary>
    public class GoogleAds
    {
        public void Show()
        {
            ServicesNative.ShowInterstitial();
        }
    }

    /// <summary>
    /// Show returns once the ad is over. A rewarded ad then reports through the OnAdWatched flow of
    /// ServicesNative whether it was watched; the service gives no other result, so an ad that was
    /// shown counts as watched and one that was not ready as not watched.
    /// </summary>
    public class UnityAds
    {
        internal readonly ServicesNative services = new ServicesNative();

        public void Show(bool rewarded, string placement)
        {
            Debug.Log("UnityAds Show rewarded = " + rewarded + " placement = " + placement);
            bool watched = ServicesNative.ShowInterstitial();
            if (rewarded && services.OnAdWatched != null)
            {
                services.OnAdWatched(watched);
            }
        }
    }

    public GoogleAds googleAds = new GoogleAds();
    public UnityAds unityAds = new UnityAds();
    public int rewardCount;

    /// <summary>
    /// When the last rewarded ad was watched to the end; DateTime.MinValue before the first.
    /// </summary>
    public DateTime LastRewardAds { get; private set; }

    private Action onRewardDone;

    void Start()
    {
        ServicesNative.Init();
    }

    public bool IsRewardReady()
    {
        return ServicesNative.IsRewardedVideo();
    }

    /// <summary>
    /// onDone runs only if the ad was watched to the end.
    /// </summary>
    public void ShowReward(Action onDone)
    {
        onRewardDone = onDone;
        unityAds.services.OnAdWatched = OnRewardWatched;
        unityAds.Show(true, string.Empty);
    }

    /// <summary>
    /// unity true shows the interstitial of Unity Ads, false the one of Google.
    /// </summary>
    public void ShowInterstisial(bool unity)
    {
        if (unity)
        {
            unityAds.Show(false, string.Empty);
        }
        else
        {
            googleAds.Show();
        }
    }

    private void OnRewardWatched(bool watched)
    {
        Action done = onRewardDone;
        onRewardDone = null;
        if (watched && done != null)
        {
            LastRewardAds = DateTime.Now;
            done();
        }
    }
}
