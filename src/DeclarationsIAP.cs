/*
 * Holds the store product identifier strings for five gold packs, a VIP bundle and two VIP bundle
 * promotions, kept as public static fields that other code can read or reassign.
 */
using UnityEngine;

public class DeclarationsIAP
{
	public static string IAP_GOLD1 = "com.belrora.cms2017.gold1";
	public static string IAP_GOLD2 = "com.belrora.cms2017.gold2";
	public static string IAP_GOLD3 = "com.belrora.cms2017.gold3";
	public static string IAP_GOLD4 = "com.belrora.cms2017.gold4";
	public static string IAP_GOLD5 = "com.belrora.cms2017.gold5";

	public static string IAP_VIPBUNDLE = "com.belrora.cms2017.vipbundle";
	public static string IAP_VIPBUNDLE_PROMO_1 = "com.belrora.cms2017.vipbundlepromo1";
	public static string IAP_VIPBUNDLE_PROMO_2 = "com.belrora.cms2017.vipbundlepromo2";
}
