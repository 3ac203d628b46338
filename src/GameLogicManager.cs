/*
 * Asset of tunable economy values, such as tool prices, storage and garage sizes, shop amounts,
 * barn timings, paint materials and trophy thresholds. It is created from the Create menu. Two
 * serializable records hold the daily rewards and the trophy steps.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class GameLogicManager : ScriptableObject
{	

	public List<int> ToolsPrice;
	public int FasterToolsPrice = 500;

	public int StorageMax = 250;
	public int GarageExpandBase = 10;

	public List<int> InAppsValue;
	public List<Reward> dialyRewards;

	public int[] ColorTypesCosts;

	public List<int> MoneyShopValue;
	public List<int> MoneyPremiumCost;

	public List<int> BarnStayTime;

	public float PremiumToMoney  = 100f;

	public int SellAuctionTime = 5;

	public int NewBarnTime = 1;
	public int FindNewBarnCost = 20;

	public int MaxBarns = 5;

	public int RepairBonusPerPartBase = 20;


	public Material windowClearMaterial;
	public Material windowDirtyMaterial;
	public List<Material> CarPainMaterials;
	public List<int> PaintTypeRange;

	public List<TrophyValues> trophyValues;

	const int CAR_SERCH_DIVIDE = 2;
	/// <summary>
	/// The price falls as the chance rises: carChance 70 gives (100-70)*2 = 60, and 100 gives 0. A
	/// chance above 100 yields a negative price.
	/// </summary>
	public int CarSerchPrice(int carChance)
	{	
		return (100 - carChance)*CAR_SERCH_DIVIDE;
	}


}


[System.Serializable]
public class Reward
{
	public RewardType dialyRewardType;
	public int value;
}

/// <summary>
/// Three threshold and reward pairs for one trophy type.
/// </summary>
[System.Serializable]
public class TrophyValues
{
	public TrophyType trophyType;
	public int step1Value;
	public int step1Reward;
	public int step2Value;
	public int step2Reward;
	public int step3Value;
	public int step3Reward;
}
