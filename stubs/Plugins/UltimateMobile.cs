// Stand-in for Stan's Assets Ultimate Mobile: billing (UM_InAppPurchaseManager, its client, products,
// results, UltimateMobileSettings), game services (UM_GameServiceManager, SA.Common.Pattern.Singleton,
// GameCenterManager) and iOSBasicPlugin. Billing connects and prices the registered products from
// the small catalogue below, but answers unpaid: a purchase finishes with no payment and nothing is
// owned, unless a test marks a product bought with UM_InAppPurchaseManager.MarkPurchasedForTest.
// The player never signs in to game services; achievements are recorded by name only.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SA.Common.Pattern
{
	public static class Singleton<T> where T : new()
	{
		public static T Instance { get; } = new T();
	}
}

public enum UM_InAppType
{
	Consumable,
	NonConsumable
}

public enum UM_ConnectionState
{
	DISCONNECTED,
	CONNECTED
}

public class UM_InAppProduct
{
	public string id;
	public string IOSId;
	public string AndroidId;
	public string DisplayName;
	public UM_InAppType Type;
	public long PriceAmountMicros { get; internal set; }
	public string ActualPrice { get; internal set; }
	public string CurrencyCode { get; internal set; }
	public string LocalizedPrice { get; internal set; }
}

public class UltimateMobileSettings
{
	public static UltimateMobileSettings Instance { get; } = new UltimateMobileSettings();

	public List<UM_InAppProduct> InAppProducts = new List<UM_InAppProduct>();
}

public class UM_BaseResult
{
}

public class UM_BillingConnectionResult
{
}

public class UM_GooglePurchaseInfo
{
	public string OriginalJson = "";
	public string Signature = "";
}

public class UM_PurchaseResult
{
	public UM_InAppProduct product;
	// No payment was made, so the store's purchase record is empty.
	public UM_GooglePurchaseInfo Google_PurchaseInfo = new UM_GooglePurchaseInfo();
}

public class UM_InAppClient
{
	public Action<UM_BillingConnectionResult> OnServiceConnected;
	public Action<UM_PurchaseResult> OnPurchaseFinished;
	public Action<UM_BaseResult> OnRestoreFinished;

	internal readonly List<UM_InAppProduct> registered = new List<UM_InAppProduct>();
	internal readonly HashSet<string> purchased = new HashSet<string>();

	public bool IsConnected { get; private set; }

	// Connecting brings the store's prices for the registered products.
	public void Connect()
	{
		IsConnected = true;
		foreach (UM_InAppProduct product in registered)
		{
			string[] entry;
			if (UM_InAppPurchaseManager.Catalogue.TryGetValue(product.id, out entry))
			{
				decimal price = decimal.Parse(entry[0], System.Globalization.CultureInfo.InvariantCulture);
				product.ActualPrice = entry[0];
				product.CurrencyCode = entry[1];
				product.PriceAmountMicros = (long)(price * 1000000m);
				product.LocalizedPrice = entry[0] + " " + entry[1];
			}
		}
		Debug.Log("Billing: connected, " + registered.Count + " products");
		if (OnServiceConnected != null)
		{
			OnServiceConnected(new UM_BillingConnectionResult());
		}
	}

	public void Purchase(string productId)
	{
		UM_InAppProduct product = registered.Find(p => p.id == productId);
		Debug.Log("Billing: purchase of " + productId + " finished unpaid");
		if (OnPurchaseFinished != null)
		{
			OnPurchaseFinished(new UM_PurchaseResult { product = product ?? new UM_InAppProduct { id = productId } });
		}
	}

	public void RestorePurchases()
	{
		Debug.Log("Billing: restored " + purchased.Count + " purchases");
		if (OnRestoreFinished != null)
		{
			OnRestoreFinished(new UM_BaseResult());
		}
	}

	public bool IsProductPurchased(string productId)
	{
		return purchased.Contains(productId);
	}

	public void Consume(string productId)
	{
		purchased.Remove(productId);
	}
}

public static class UM_InAppPurchaseManager
{
	// The store's data: product id -> { price, currency }.
	internal static readonly Dictionary<string, string[]> Catalogue = new Dictionary<string, string[]>
	{
		{ "com.belrora.cms2017.gold1", new[] { "0.99", "USD" } },
		{ "com.belrora.cms2017.gold2", new[] { "2.99", "USD" } },
		{ "com.belrora.cms2017.gold3", new[] { "4.99", "USD" } },
		{ "com.belrora.cms2017.gold4", new[] { "9.99", "USD" } },
		{ "com.belrora.cms2017.gold5", new[] { "19.99", "USD" } },
		{ "com.belrora.cms2017.vipbundle", new[] { "4.99", "USD" } },
		{ "com.belrora.cms2017.vipbundlepromo1", new[] { "2.99", "USD" } },
		{ "com.belrora.cms2017.vipbundlepromo2", new[] { "3.99", "USD" } },
	};

	public static UM_InAppClient Client { get; } = new UM_InAppClient();

	public static List<UM_InAppProduct> InAppProducts
	{
		get { return UltimateMobileSettings.Instance.InAppProducts; }
	}

	// Hands the settings' products to the store client.
	public static void UpdatePlatfromsInAppSettings()
	{
		Client.registered.Clear();
		Client.registered.AddRange(InAppProducts);
	}

	// For tests only: the one way a product becomes owned.
	public static void MarkPurchasedForTest(string productId)
	{
		Client.purchased.Add(productId);
	}
}

public class UM_GameServiceManager
{
	public static Action OnPlayerConnected;
	public static Action OnPlayerDisconnected;

	internal readonly HashSet<string> achievements = new HashSet<string>();

	public UM_ConnectionState ConnectionSate { get; } = UM_ConnectionState.DISCONNECTED;

	public void Connect()
	{
		Debug.Log("Game services: the player does not sign in");
	}

	public void ShowAchievementsUI()
	{
		Debug.Log("Game services: not signed in, achievements: " + string.Join(", ", achievements));
	}

	public void UnlockAchievement(string id)
	{
		if (achievements.Add(id))
		{
			Debug.Log("Game services: achievement " + id);
		}
	}
}

public static class GameCenterManager
{
	public static void ResetAchievements()
	{
		SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.achievements.Clear();
		Debug.Log("Game Center: achievements reset");
	}
}

public static class iOSBasicPlugin
{
	// The store and services here are stand-ins in this process, so they are always reachable.
	public static bool IsInternet()
	{
		return true;
	}
}
