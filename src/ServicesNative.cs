/*
 * Static helpers around Unity Ads: Init starts the SDK with test mode off, and ShowInterstitial
 * initializes it on demand, shows an ad only when one is ready, and returns whether it did.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class ServicesNative
{
    public System.Action<bool>		OnAdWatched;
    
    static bool init = false;
    
    public static void Init()
    {
        Debug.Log("UNITY ServicesNative:Init");
        Advertisement.Initialize("UNITY_ADS_GAME_ID", false);
    }
    
    public static bool ShowInterstitial()
    {
        if(!Advertisement.isInitialized)
            Init();
        
        bool ready = Advertisement.IsReady();
        Debug.Log("UNITY ServicesNative:ShowInterstitial ready = " + ready.ToString());
        
        if(ready) {
            Advertisement.Show();
        }
        return ready;
    }
    
    public static bool IsRewardedVideo()
    {
        return Advertisement.IsReady();
    }    

}
