/*
 * Drives in-app purchases through UM_InAppPurchaseManager and AppsFlyer receipt validation. Awake
 * hooks the billing client's events and calls StartManually, which registers the product catalog,
 * connects, and points the AppsFlyer callbacks at this object. A finished purchase is sent to
 * AppsFlyer for validation, and a successful validation raises OnBuyFinished(true). RestoreIAP
 * runs at start and again on the first connection event. It rebuilds the saved VIP flag from owned
 * products, turns any still-owned gold pack into gold, and then saves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class IAPurchase : ASingleton<IAPurchase>
{
	public enum IAP_TYPE
	{
		IAP_INVALID,
		IAP_GOLD1,
		IAP_GOLD2,
		IAP_GOLD3,
		IAP_GOLD4,
		IAP_GOLD5,
		IAP_VIPBUNDLE,
		IAP_VIPBUNDLE_PROMO_1,
		IAP_VIPBUNDLE_PROMO_2
	}
	

	/// <summary>
	/// Raised with true only from didFinishValidateReceipt; failed validations, and purchases that
	/// BuyProduct skips, never raise it.
	/// </summary>
	public System.Action<bool> OnBuyFinished;
    public GameObject ScreenIndicator;

    protected override void Awake ()
	{
		base.Awake();
		// Removing each handler before adding it keeps exactly one subscription per handler if
		// these were already attached.
		UM_InAppPurchaseManager.Client.OnServiceConnected 	-= onBillingConnectFinishedAction;
		UM_InAppPurchaseManager.Client.OnPurchaseFinished 	-= onPurchaseFlowFinishedAction;
		UM_InAppPurchaseManager.Client.OnRestoreFinished	-= onPurchasesRestoreFinishedAction;

		UM_InAppPurchaseManager.Client.OnServiceConnected 	+= onBillingConnectFinishedAction;
		UM_InAppPurchaseManager.Client.OnPurchaseFinished 	+= onPurchaseFlowFinishedAction;
		UM_InAppPurchaseManager.Client.OnRestoreFinished	+= onPurchasesRestoreFinishedAction;


		ScreenIndicator.SetActive(false);
		StartManually();
	}
	
	public void StartManually ()
	{
		if(UM_InAppPurchaseManager.Client.IsConnected) {
			return;
		}
		
		// Without a connection nothing is set up; a later call to StartManually retries.
		if(!iOSBasicPlugin.IsInternet())
		{
			return;
		}
		
		initProducts();
		UM_InAppPurchaseManager.Client.Connect();
		// AppsFlyer reports validation results by calling these methods by name on the game object
		// named IAPurchase, so renaming either the object or the two public methods breaks the
		// callbacks.
		AppsFlyer.createValidateInAppListener("IAPurchase", "didFinishValidateReceipt", "didFinishValidateReceiptWithError");
		// If Connect has not yet reached a connected state, RestoreIAP returns early here, and
		// onBillingConnectFinishedAction runs it again when the connection event fires.
		RestoreIAP();
	}


	void initProducts() {


		// The catalog is rebuilt from scratch, so repeated calls do not duplicate entries. VIP
		// bundles are non-consumable, while gold packs are consumable so they can be bought again
		// after Consume.
		UltimateMobileSettings.Instance.InAppProducts.Clear();

		UltimateMobileSettings.Instance.InAppProducts.Add(createProduct(DeclarationsIAP.IAP_VIPBUNDLE, false));
		UltimateMobileSettings.Instance.InAppProducts.Add(createProduct(DeclarationsIAP.IAP_VIPBUNDLE_PROMO_1, false));
		UltimateMobileSettings.Instance.InAppProducts.Add(createProduct(DeclarationsIAP.IAP_VIPBUNDLE_PROMO_2, false));
		
		UltimateMobileSettings.Instance.InAppProducts.Add(createProduct(DeclarationsIAP.IAP_GOLD1, true));
		UltimateMobileSettings.Instance.InAppProducts.Add(createProduct(DeclarationsIAP.IAP_GOLD2, true));
		UltimateMobileSettings.Instance.InAppProducts.Add(createProduct(DeclarationsIAP.IAP_GOLD3, true));
		UltimateMobileSettings.Instance.InAppProducts.Add(createProduct(DeclarationsIAP.IAP_GOLD4, true));
		UltimateMobileSettings.Instance.InAppProducts.Add(createProduct(DeclarationsIAP.IAP_GOLD5, true));

		UM_InAppPurchaseManager.UpdatePlatfromsInAppSettings();
	}
	
	/// <summary>
	/// One identifier serves as display name, shared id, iOS id and Android id, so the store
	/// product ids must equal the DeclarationsIAP strings exactly.
	/// </summary>
	UM_InAppProduct createProduct(string id, bool isConsumable) {
		UM_InAppProduct product = new UM_InAppProduct();
		product.DisplayName = id;
		product.id  = product.IOSId = product.AndroidId = id;
		product.Type = isConsumable == true ? UM_InAppType.Consumable : UM_InAppType.NonConsumable;
		return product;
	}
	
	
	public string GetProductStringById(IAPurchase.IAP_TYPE iapType)
	{
		// Stays empty for IAP_INVALID or any unmapped value; the checks are independent, but at
		// most one can match.
		string sku = string.Empty;

         if (iapType == IAP_TYPE.IAP_GOLD1) {
                sku = DeclarationsIAP.IAP_GOLD1;
         }
         if (iapType == IAP_TYPE.IAP_GOLD2) {
                sku = DeclarationsIAP.IAP_GOLD2;
         }
         if (iapType == IAP_TYPE.IAP_GOLD3) {
                sku = DeclarationsIAP.IAP_GOLD3;
         }
         if (iapType == IAP_TYPE.IAP_GOLD4) {
                sku = DeclarationsIAP.IAP_GOLD4;
         }
         if (iapType == IAP_TYPE.IAP_GOLD5) {
                sku = DeclarationsIAP.IAP_GOLD5;
         }


         if (iapType == IAP_TYPE.IAP_VIPBUNDLE) {
                sku = DeclarationsIAP.IAP_VIPBUNDLE;
         }
         if (iapType == IAP_TYPE.IAP_VIPBUNDLE_PROMO_1) {
                sku = DeclarationsIAP.IAP_VIPBUNDLE_PROMO_1;
         }
         if (iapType == IAP_TYPE.IAP_VIPBUNDLE_PROMO_2) {
                sku = DeclarationsIAP.IAP_VIPBUNDLE_PROMO_2;
         }

		return sku;
	}


    public void BuyProduct(IAPurchase.IAP_TYPE iapType)
	{

		// Returns silently when offline or not connected, so no purchase flow starts and no
		// callback follows.
		if(!iOSBasicPlugin.IsInternet() || !UM_InAppPurchaseManager.Client.IsConnected)
		{
			return;
		}

		string sku = GetProductStringById(iapType);
		UM_InAppPurchaseManager.Client.Purchase(sku);
	}
	

	void RestorePurchases(bool checkInternet = true)
	{
		if(checkInternet && !iOSBasicPlugin.IsInternet())
		{
			return;
		}

		Debug.Log("RESTORE: RestorePurchases:");
		UM_InAppPurchaseManager.Client.RestorePurchases();
	}


	
	void onPurchaseFlowFinishedAction(UM_PurchaseResult result)
	{
		string publicKey = "GOOGLE_PLAY_LICENSE_KEY_PLACEHOLDER";
		// Only the Google Play purchase data and signature are forwarded, with the store's price
		// and currency code; the verdict returns through didFinishValidateReceipt or
		// didFinishValidateReceiptWithError.
		string purchaseData = result.Google_PurchaseInfo.OriginalJson;
		string purchaseSignature = result.Google_PurchaseInfo.Signature;
		
		string price = result.product.ActualPrice;
		string currencyCode = result.product.CurrencyCode;
		
		Dictionary<string, string> additionalParamters = null;
		AppsFlyer.validateReceipt(publicKey, purchaseData, purchaseSignature, price, currencyCode, additionalParamters);
	}

	public void didFinishValidateReceipt(string validateResult) {
		Debug.Log("INAPPS AppsFlyerTrackerCallbacks:: got didFinishValidateReceipt  = " + validateResult);
		if(OnBuyFinished != null) {
			OnBuyFinished(true);
		}
	}
	
	public void didFinishValidateReceiptWithError(string error) {
		// A failed validation is only logged, and OnBuyFinished is not raised.
		Debug.Log ("INAPPS AppsFlyerTrackerCallbacks:: got idFinishValidateReceiptWithError error = " + error); 
	}


	
	void onPurchasesRestoreFinishedAction(UM_BaseResult result)
	{
		Debug.Log ("onPurchasesRestoreFinishedAction:" + result.ToString());
	}


	public UM_InAppProduct GetValidProduct(IAPurchase.IAP_TYPE iapType)
	{
		string sku = GetProductStringById(iapType);
		
		
		// Linear search over the client's loaded products by id; returns null when none matches
		// the sku.
		for (int i = 0; i < UM_InAppPurchaseManager.InAppProducts.Count; i++) {
			if (UM_InAppPurchaseManager.InAppProducts[i].id.Equals(sku)) {
				return UM_InAppPurchaseManager.InAppProducts[i];
			}
		}
		return null;

	}

	void onBillingConnectFinishedAction(UM_BillingConnectionResult result)
	{
		// Unsubscribing limits this restore to the first connection event after Awake attached the
		// handler.
		UM_InAppPurchaseManager.Client.OnServiceConnected -= onBillingConnectFinishedAction;
		RestoreIAP();
	}


    public void RestoreIAP()
    {
        Debug.Log("RESTORE: RestoreIAP");
		// Once the save records the VIP bundle, restore is skipped entirely, including the gold
		// pack consumption below.
		if(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle == true) {
			return;
		}

		if(!iOSBasicPlugin.IsInternet() || !UM_InAppPurchaseManager.Client.IsConnected)
        {
            return;
        }

		// Owning any of the three VIP product ids counts as having the bundle, and the flag is
		// written in both directions.
		bool res = 	UM_InAppPurchaseManager.Client.IsProductPurchased(DeclarationsIAP.IAP_VIPBUNDLE) || 
					UM_InAppPurchaseManager.Client.IsProductPurchased(DeclarationsIAP.IAP_VIPBUNDLE_PROMO_1) || 
					UM_InAppPurchaseManager.Client.IsProductPurchased(DeclarationsIAP.IAP_VIPBUNDLE_PROMO_2);
		Debug.Log("Restore:" + res.ToString());
		if (res==true) {
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle = true;
		}
		else {
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle = false;
		}
		
		// Any gold pack still reported as owned is consumed so it can be bought again, and its
		// gold is credited. Pack N adds InAppsValue[N-1], so IAP_GOLD3 adds InAppsValue[2].
		if(UM_InAppPurchaseManager.Client.IsProductPurchased(DeclarationsIAP.IAP_GOLD1)) {
			UM_InAppPurchaseManager.Client.Consume(DeclarationsIAP.IAP_GOLD1);
			MonoBehaviourSingleton<GameLogic>.Instance.Gold += GameLogic.GameLogicManager.InAppsValue[0];
		}
		if(UM_InAppPurchaseManager.Client.IsProductPurchased(DeclarationsIAP.IAP_GOLD2)) {
			UM_InAppPurchaseManager.Client.Consume(DeclarationsIAP.IAP_GOLD2);
			MonoBehaviourSingleton<GameLogic>.Instance.Gold += GameLogic.GameLogicManager.InAppsValue[1];
		}
		if(UM_InAppPurchaseManager.Client.IsProductPurchased(DeclarationsIAP.IAP_GOLD3)) {
			UM_InAppPurchaseManager.Client.Consume(DeclarationsIAP.IAP_GOLD3);
			MonoBehaviourSingleton<GameLogic>.Instance.Gold += GameLogic.GameLogicManager.InAppsValue[2];
		}
		if(UM_InAppPurchaseManager.Client.IsProductPurchased(DeclarationsIAP.IAP_GOLD4)) {
			UM_InAppPurchaseManager.Client.Consume(DeclarationsIAP.IAP_GOLD4);
			MonoBehaviourSingleton<GameLogic>.Instance.Gold += GameLogic.GameLogicManager.InAppsValue[3];
		}
		if(UM_InAppPurchaseManager.Client.IsProductPurchased(DeclarationsIAP.IAP_GOLD5)) {
			UM_InAppPurchaseManager.Client.Consume(DeclarationsIAP.IAP_GOLD5);
			MonoBehaviourSingleton<GameLogic>.Instance.Gold += GameLogic.GameLogicManager.InAppsValue[4];
		}

		// Persists the VIP flag and the other save changes in one write.
		MonoBehaviourSingleton<PersistenceData>.Instance.Save();

    }




}
