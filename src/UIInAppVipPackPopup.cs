/*
 * Popup for buying the VIP bundle, optionally at a promo price. SetVipPackPopup loads the chosen
 * product and the regular bundle from IAPurchase, and shows a struck-out old price and discount
 * only for a real promo. OnBuyClick starts the purchase. onBuyFinished sets and saves the VIP
 * flag, logs analytics and closes the popup.
 */
using UnityEngine;

public class UIInAppVipPackPopup : MonoBehaviour
{
	public UILabel PriceValue;

	public UILabel OldPriceValue;

	public UILabel SalePercentValue;

	private float price;

	private float oldprice;

	private float sale;

	private IAPurchase.IAP_TYPE purchaseType;

	/// <summary>
	/// Must be called before OnBuyClick, since it sets the product that OnBuyClick buys.
	/// </summary>
	public void SetVipPackPopup(IAPurchase.IAP_TYPE newiapType)
	{
		purchaseType = newiapType;
		UM_InAppProduct validProduct = ASingleton<IAPurchase>.Instance.GetValidProduct(purchaseType);
		UM_InAppProduct bundleProduct = ASingleton<IAPurchase>.Instance.GetValidProduct(IAPurchase.IAP_TYPE.IAP_VIPBUNDLE);
		// Ratio of the promo price to the regular bundle price.
		float priceRatio = (float)validProduct.PriceAmountMicros / bundleProduct.PriceAmountMicros;
		// The discount is shown only for promo 1 and only when it is at least 5%. A ratio of 0.97
		// falls through to the plain price.
		if (purchaseType == IAPurchase.IAP_TYPE.IAP_VIPBUNDLE_PROMO_1 && priceRatio < 0.95f)
		{
			PriceValue.text = validProduct.LocalizedPrice;
			OldPriceValue.gameObject.SetActive(true);
			OldPriceValue.text = bundleProduct.LocalizedPrice;
			SalePercentValue.gameObject.SetActive(true);
			// The discount is printed; a ratio of 0.6 formats as "40%".
			SalePercentValue.text = ((1f - priceRatio) * 100f).ToString("00") + "%";
		}
		else
		{
			// This branch hides the old price and the percent label.
			PriceValue.text = validProduct.LocalizedPrice;
			OldPriceValue.gameObject.SetActive(false);
			SalePercentValue.gameObject.SetActive(false);
		}
	}

	private void OnEnable()
	{
        HardwareButtonService.AddListener(Close);
	}

	private void OnDisable()
	{
        HardwareButtonService.RemoveListener(Close);
	}

	public void Close()
	{
		base.gameObject.SetActive(false);
	}

	public void OnBuyClick()
	{
		// Removing before adding keeps at most one subscription.
		ASingleton<IAPurchase>.Instance.OnBuyFinished -= onBuyFinished;
		ASingleton<IAPurchase>.Instance.OnBuyFinished += onBuyFinished;
		ASingleton<IAPurchase>.Instance.BuyProduct(purchaseType);
	}

	private void onBuyFinished(bool isSuccess)
	{
		// One-shot handler: it unsubscribes before handling the result.
		ASingleton<IAPurchase>.Instance.OnBuyFinished -= onBuyFinished;
		if (isSuccess)
		{
			SaveData saveData = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData;
			int inappsCount = ++(saveData.InappsCount);
			// The VIP flag is saved before logging, so the logged VipBundle value is true.
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle = true;
			MonoBehaviourSingleton<PersistenceData>.Instance.Save();
			MonoBehaviourSingleton<FlurryLogic>.Instance.LogBuyVip(inappsCount, purchaseType, saveData.RepairedCars, saveData.Money, saveData.Gold, saveData.ToolsLevel);
			UM_InAppProduct validProduct = ASingleton<IAPurchase>.Instance.GetValidProduct(purchaseType);
			ASingleton<AppsFlyerLogic>.Instance.TriggerEvent(validProduct.ActualPrice, "1", validProduct.CurrencyCode);
			MonoBehaviourSingleton<FlurryLogic>.Instance.LogBuyInApp(purchaseType, inappsCount, saveData.RepairedCars, saveData.Money, saveData.Gold, saveData.ToolsLevel, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle);
			// Closes only on success. On failure the popup stays open.
			Close();
		}
	}
}
