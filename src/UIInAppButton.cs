/*
 * Shop button for one store product. OnEnable shows the localized price and gold amount, or a
 * details label for the VIP bundle. OnClick opens the VIP popup, or starts a purchase when the
 * store client is connected. The one-shot onBuyFinished handler grants gold, logs analytics and
 * notifies the parent UIInApps.
 */
using UnityEngine;

public class UIInAppButton : MonoBehaviour
{
	/// <summary>
	/// Set from the enum value of purchaseType, for non-VIP products only.
	/// </summary>
	private int InAppId;

	[SerializeField]
	private IAPurchase.IAP_TYPE purchaseType;

	public UILabel RealMoneyLabel;

	public UILabel GoldLabel;

	public UIInApps uiInApps;

	private int gold;

	public GameObject VipPackSprite;

	private void OnEnable()
	{
		UM_InAppProduct validProduct = ASingleton<IAPurchase>.Instance.GetValidProduct(purchaseType);
		if (purchaseType == IAPurchase.IAP_TYPE.IAP_VIPBUNDLE)
		{
			RealMoneyLabel.text = Localization.Get("ui_details");
			if (VipPackSprite != null)
			{
				VipPackSprite.SetActive(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle);
			}
		}
		else
		{
			InAppId = (int)purchaseType;
			// The table is zero-based, so an enum value of 1 reads entry 0.
			gold = GameLogic.GameLogicManager.InAppsValue[InAppId - 1];
			if (validProduct != null)
			{
				RealMoneyLabel.text = validProduct.LocalizedPrice;
			}
			else
			{
				// Shown when the store returns no valid product.
				RealMoneyLabel.text = "--";
			}
			GoldLabel.text = gold.ToString();
		}
	}

	/// <summary>
	/// Keeps the VIP marker in step with the saved flag every frame.
	/// </summary>
	private void Update()
	{
		if (VipPackSprite != null)
		{
			VipPackSprite.SetActive(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle);
		}
	}

	public void OnClick()
	{
		if (purchaseType == IAPurchase.IAP_TYPE.IAP_VIPBUNDLE)
		{
			MonoBehaviourSingleton<UIManager>.Instance.ShowInAppVipPackPopup(purchaseType);
		}
		else if (UM_InAppPurchaseManager.Client.IsConnected)
		{
			// Removing before adding keeps at most one subscription from this button.
			ASingleton<IAPurchase>.Instance.OnBuyFinished -= onBuyFinished;
			ASingleton<IAPurchase>.Instance.OnBuyFinished += onBuyFinished;
			ASingleton<IAPurchase>.Instance.BuyProduct(purchaseType);
		}
	}

	private void onBuyFinished(bool isSuccess)
	{
		// Unsubscribes first, so each purchase gets exactly one callback.
		ASingleton<IAPurchase>.Instance.OnBuyFinished -= onBuyFinished;
		if (isSuccess)
		{
			SaveData saveData = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData;
			// Counts the purchase in the save data before it is logged.
			int inappsCount = ++(saveData.InappsCount);
			MonoBehaviourSingleton<GameLogic>.Instance.Gold += gold;
			UM_InAppProduct validProduct = ASingleton<IAPurchase>.Instance.GetValidProduct(purchaseType);
			ASingleton<AppsFlyerLogic>.Instance.TriggerEvent(validProduct.ActualPrice, "1", validProduct.CurrencyCode);
			MonoBehaviourSingleton<FlurryLogic>.Instance.LogBuyInApp(purchaseType, inappsCount, saveData.RepairedCars, saveData.Money, saveData.Gold, saveData.ToolsLevel, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle);
			if (uiInApps != null)
			{
				uiInApps.OnSuccessParent();
			}
		}
	}
}
