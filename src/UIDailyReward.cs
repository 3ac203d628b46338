/*
 * Sets up one day's tile in the daily reward window and pays out that day's reward. OnEnable
 * compares the saved reward day with dailyRewardId to pick the completed, claimable or future
 * look, then shows the reward amount and a gold or money icon. The video button plays a rewarded
 * ad whose callback, OnAddWatched, sets the doubling flag. OnClickClaim later reads that flag when
 * it pays out.
 */
using UnityEngine;

public class UIDailyReward : MonoBehaviour
{
	public int dailyRewardId;

	public UILabel rewardValue;

	public GameObject goldSprite;

	public GameObject moneySprite;

	public GameObject Future;

	public GameObject ClaimButton;

	public GameObject VideoButton;

	public GameObject Completed;

	/// <summary>
	/// Set only by OnAddWatched and read by OnClickClaim. Once set it stays true while this
	/// component exists.
	/// </summary>
	private bool isDoubled;

	private UIManager uiManager;

	private void OnEnable()
	{
		// An empty handler is registered while the tile is enabled, so a hardware back press does
		// nothing here.
		HardwareButtonService.AddListener(DoNothing);
		uiManager = MonoBehaviourSingleton<UIManager>.Instance;
		// Example with saved day 3: tile 2 shows as completed, tile 3 can be claimed, and tile 4
		// shows as future.
		if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.DialyRewardDay > dailyRewardId)
		{
			Completed.SetActive(true);
			ClaimButton.SetActive(false);
			VideoButton.SetActive(false);
			Future.SetActive(false);
			base.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		}
		else if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.DialyRewardDay == dailyRewardId)
		{
			ClaimButton.SetActive(true);
			VideoButton.SetActive(true);
			Completed.SetActive(false);
			Future.SetActive(false);
			base.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else
		{
			Future.SetActive(true);
			ClaimButton.SetActive(false);
			VideoButton.SetActive(false);
			Completed.SetActive(false);
			base.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		}
		rewardValue.text = GameLogic.GameLogicManager.dialyRewards[dailyRewardId].value.ToString();
		if (GameLogic.GameLogicManager.dialyRewards[dailyRewardId].dialyRewardType == RewardType.Gold)
		{
			goldSprite.SetActive(true);
			moneySprite.SetActive(false);
		}
		else
		{
			goldSprite.SetActive(false);
			moneySprite.SetActive(true);
		}
		// VIP players get the doubled amount at once, without watching an ad. The ad counter and
		// the log call in OnAddWatched still run.
		if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle)
		{
			OnAddWatched();
		}
	}

	private void OnDisable()
	{
		HardwareButtonService.RemoveListener(DoNothing);
	}

	public void DoNothing()
	{
	}

	public void OnClickClaim()
	{
		if (uiManager != null)
		{
			uiManager.dialyRewards.SetActive(false);
		}
		if (GameLogic.GameLogicManager.dialyRewards[dailyRewardId].dialyRewardType == RewardType.Gold)
		{
			// The multiplier is 2 only after OnAddWatched has run. A value of 50 pays 100 when
			// doubled and 50 otherwise.
			MonoBehaviourSingleton<GameLogic>.Instance.Gold += GameLogic.GameLogicManager.dialyRewards[dailyRewardId].value * ((!isDoubled) ? 1 : 2);
		}
		else
		{
			MonoBehaviourSingleton<GameLogic>.Instance.Money += GameLogic.GameLogicManager.dialyRewards[dailyRewardId].value * ((!isDoubled) ? 1 : 2);
		}
		if (uiManager != null)
		{
			uiManager.OnShowPopupWindowMain(false);
		}
	}

	public void OnDubleReward()
	{
		ASingleton<AdsManager>.Instance.ShowReward(OnAddWatched);
	}

	public void OnAddWatched()
	{
		FlurryLogic flurry = MonoBehaviourSingleton<FlurryLogic>.Instance;
		AdsManager adsManager = ASingleton<AdsManager>.Instance;
		// The ad reward counter is raised before logging, so the log gets the count that includes
		// this ad.
		int rewardCount = adsManager.rewardCount + 1;
		adsManager.rewardCount = rewardCount;
		flurry.LogWatchAds(AdsManager.ADS_TYPE.REWARDED, "UNITY_DIALLY_DOUBLE", rewardCount);
		isDoubled = true;
		VideoButton.SetActive(false);
		// isDoubled was set just above, so the multiplier is 2. A value of 50 now shows as 100.
		int doubledValue = GameLogic.GameLogicManager.dialyRewards[dailyRewardId].value * ((!isDoubled) ? 1 : 2);
		rewardValue.text = doubledValue.ToString();
	}
}
