/*
 * Declares the game's enumerations: sound identifiers, part categories, engine variants, storage
 * and axis-direction choices, tool states, reward currencies, the places where money and gold are
 * earned or spent, car sale modes and trophy kinds.
 */
using UnityEngine;

public enum SoundTypeBrinenex
{
	
	/// <summary>
	/// The values run from 0 to 4 with no Count entry, unlike SoundType below.
	/// </summary>
	Assembly = 0, Szpachla = 1, 
	
	Lakier = 2, BrokenEngine = 3,
	
	FineEngine = 4
}

public enum SoundType
{
	Attach = 0,
	Detach = 1,
	Popup = 2,
	ServiceComplete = 3,
	Tap = 4,
	Vulcanization_Balansing = 5,
	Vulcanization_Tire = 6,
	Vulcanization_Air = 7,
	Repair_1 = 8,
	Repair_2 = 9,
	Incorrect = 10,

	/// <summary>
	/// Count is not a sound. It equals 11, one past Incorrect, so it can size arrays or bound loops
	/// over the real entries.
	/// </summary>
	Count
}
public enum UnitType
{
	ALL_PARTS = 0,
	ENGINE = 1,
	GEARBOX = 2,
	CHASSIS = 3,
	BREAKS = 4,
	EXHAUST = 5,
	OTHER = 6,
	BODY = 7,

    /// <summary>
    /// Count equals 8, one past BODY.
    /// </summary>
    Count
}

[SerializeField]
public enum EngineTypeBrinenex
{
    ALL = 0,
	R4 = 1,
	R6 = 2,
	V8_OHV = 3,
	V8 = 4,
	R4_RWD = 5,
	/// <summary>
	/// V8_4x4 and R6_4x4 have no explicit value, so they continue from R4_RWD as 6 and 7.
	/// </summary>
	V8_4x4,
	R6_4x4,
}
public enum UnitStorageType
{
	MarketUnit,
	WarehouseUnit
}
public enum AxisDirType
{
	X,
	Minus_X,
	Y,
	Minus_Y,
	Z,
	Minus_Z,
	Custom,
	Zero
}

public enum ToolsEnum
{
	ToolsDone, ToolsPrice, ToolsLocked
}

public enum RewardType
{
	Money, Gold
}

public enum MoneyGetPlaceType
{
	None = 0,
	DiallyReward = 1,
	SellCar = 2,
	SellParts =3,
	SellPartsTotal = 4,
}

public enum MoneySpendPlaceType
{
	None = 0,
	BuyCar = 1,
	BuyTools = 2,
	BuyParts = 3,
	BuyPartsTotal = 4,
}

public enum GoldGetPlaceType
{
	None = 0,
	DiallyReward = 1,
	BuyInApp = 2,
}

public enum GoldSpendPlaceType
{
	None = 0,
	GoldToMoney  = 1,
	FastTools  = 2,
	CarBuyBid = 3,
	CarBuySpin = 4,
	BarnFind = 5,
	SpecialCar = 6,
	BuyMissingParts = 7,
	SellCarPremium = 8,

}


public enum SellCarType
{
	Free = 0,
	Ads = 1,
	Premium = 2
}

public enum TrophyType
{
	PartsReplaceCount = 0,
	ToolsLevel = 1,
	CarSellIncome = 2,
	BarnBuyCount = 3,
	CarCardsCollected = 4,
	DirtRemoveCount = 5,
	PartsSellCount = 6,
	PartsBuyCost = 7,
}
