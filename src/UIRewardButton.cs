/*
 * Shows a rewarded ad or an interstitial; a completed rewarded ad adds 1000 money and logs the
 * view with the incremented reward count.
 */
using UnityEngine;

public class UIRewardButton : MonoBehaviour {

	public bool IsReward = true;

	public void OnClick()
	{
		if(IsReward)
		{
			ASingleton<AdsManager>.Instance.ShowReward (OnComplededReward);
		}
		else
		{
			ASingleton<AdsManager>.Instance.ShowInterstisial(true);
		}
	}

	private void OnComplededReward()
	{
		MonoBehaviourSingleton<FlurryLogic>.Instance.LogWatchAds (AdsManager.ADS_TYPE.REWARDED,"UNITY_+1000",++ASingleton<AdsManager>.Instance.rewardCount);

		MonoBehaviourSingleton<GameLogic>.Instance.Money += 1000;
	}
}
