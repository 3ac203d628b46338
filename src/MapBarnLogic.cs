/*
 * Creates and maintains the barns shown on the map, which are kept in the saved MapBarns list.
 * Each barn draws up to three car presets for its level, a damage factor that discounts their
 * parts price, a sprite, a map slot and an expiry time. OnGameStartRefreshBarns replaces expired
 * barns, adds barns for the time passed since LastBarnBuy, and saves. Every barn that method or
 * FindNewBarn adds then goes through FixBarnsIs, so it takes one of the 16 map slots not held by
 * another barn.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class MapBarnLogic
{
	public int BarnLevel;
	public int BarnPrice;
	public int bidCount;
	public int spinCount;
	[SerializeField]
	List<int> BarnCarsDataId = new List<int>();
	[SerializeField]
	public List<int> BarnCarChance = new List<int>();
	[SerializeField]
	public System.DateTime EndTime = new System.DateTime();
	public int barnSpriteId;
	public int MapPositionId;
	public float PartsDamage;
	public int specialCarId;
	public bool TutorialBarn;

	public MapBarnLogic()
	{
	}
	/// <summary>
	/// Builds a ready barn at once, while the parameterless constructor leaves every field at its
	/// initializer.
	/// </summary>
	public MapBarnLogic(int level, int specCarId = -1)
	{
		GenerateCars(level, specCarId);
	}
	public int BarnCarCount()
	{
		return BarnCarsDataId.Count;
	}
	/// <summary>
	/// Indexes the barn's own id list and resolves the id through the car list manager; an index
	/// past the end yields null instead of throwing.
	/// </summary>
	public CarDataPresetBrinenex GetBarnCar(int listId)
	{
		if (BarnCarsDataId.Count > listId)
		{
			return GameLogic.CarListManager.GetCarDataPreset(BarnCarsDataId[listId]);
		}
		else
		{
			return null;
		}
	}
	public void GenerateCars(int level, int specCarId = -1)
	{
		// The price starts at 100000 and is then replaced: by the special car's price if one is
		// found, and by any drawn car that is cheaper.
		this.BarnPrice = 100000;
		BarnLevel = Mathf.Clamp(level, 0, 3);
		// A negative level is clamped to 0 for BarnLevel but still marks the barn with bidCount
		// -1.
		if (level < 0)
		{
			bidCount = -1;
		}
		else
		{
			bidCount = 0;
		}
		float chanceSum = 0;
		// This slot in 0..14 is a first guess; the callers in this class pass the barn to
		// FixBarnsIs afterwards, which picks a free slot from 0..15.
		MapPositionId = UnityEngine.Random.Range(0, 15);
		specialCarId = specCarId;
		// Integer Range excludes 90, so the damage factor runs from 0.10 to 0.89.
		PartsDamage = UnityEngine.Random.Range(10, 90) / 100f;
		// Each level owns two sprites, so level 2 draws 5 or 6; a barn with a special car always
		// uses sprite 9.
		barnSpriteId = specialCarId == -1 ? UnityEngine.Random.Range(this.BarnLevel * 2 + 1, this.BarnLevel * 2 + 3) : 9;
		EndTime = DateTime.Now;
		// BarnStayTime is read with the clamped level, so it needs at least four entries.
		EndTime = EndTime.AddHours(GameLogic.GameLogicManager.BarnStayTime[BarnLevel]);
		BarnCarChance = new List<int>();
		List<CarDataPresetBrinenex> tmpCarsPreset = GameLogic.CarListManager.GetCarDataPresetsByLevel(BarnLevel);
		// The special car is found only if it is among this level's presets; otherwise setCar is
		// null and the barn gets only random cars.
		CarDataPresetBrinenex setCar = tmpCarsPreset.Find(delegate (CarDataPresetBrinenex p)
 		{
 			return p.carDataId == specialCarId; });

		if (setCar != null)
		{
			BarnPrice = setCar.carBodyPrice + (int)(setCar.carEnginePartsPrice * PartsDamage);
			BarnCarsDataId.Add(specialCarId);
			BarnCarChance.Add(setCar.chance);
			chanceSum += setCar.chance;
			// Removing it keeps the random draws below from repeating the special car.
			tmpCarsPreset.Remove(setCar);
		}
		for (int i = 0; i < 3; i++)
		{
			// The int Range upper bound is exclusive, so any preset in the pool can be drawn.
			int id = UnityEngine.Random.Range(0, tmpCarsPreset.Count);
			// The barn price drops to the cheapest car drawn, its parts price scaled by damage.
			int carPrice = tmpCarsPreset[id].carBodyPrice + (int)(tmpCarsPreset[id].carEnginePartsPrice * PartsDamage);
			if (carPrice < BarnPrice)
			{
				BarnPrice = carPrice;
			}
			BarnCarsDataId.Add(tmpCarsPreset[id].carDataId);
			BarnCarChance.Add(tmpCarsPreset[id].chance);
			chanceSum += tmpCarsPreset[id].chance;
			// Each drawn preset leaves the pool, so a barn never holds the same car twice, and a
			// pool smaller than three ends the draw early.
			tmpCarsPreset.RemoveAt(id);
			if (tmpCarsPreset.Count < 1)
			{
				break;
			}
			// With a special car already added, this stops after two draws, keeping the barn at
			// three cars.
			if (BarnCarsDataId.Count >= 3)
			{
				break;
			}
		}
		for (int i = 0; i < BarnCarChance.Count; i++)
		{
			// Turns the raw chances into whole percentages of their sum: chances 30 and 10 give 75
			// and 25. The cast truncates, so the percentages can sum to less than 100.
			BarnCarChance[i] = (int)((BarnCarChance[i] / chanceSum) * 100f);
		}

	}
	public static void OnGameStartRefreshBarns()
	{
		List<MapBarnLogic> tmpBarnsList = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.MapBarns;
		// Walking backwards lets expired entries be removed without skipping the next one, and a
		// replacement appended at the end is not visited again.
		for (int i = tmpBarnsList.Count - 1; i >= 0; i--)
		{
			MapBarnLogic b = tmpBarnsList[i];
			if (DateTime.Now > b.EndTime)
			{
				tmpBarnsList.Remove(b);
				if (tmpBarnsList.Count < GameLogic.GameLogicManager.MaxBarns)
				{
					int tmpLevel = UnityEngine.Random.Range(0, Mathf.Max(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel - 1, 0));
					b = new MapBarnLogic(tmpLevel);
					tmpBarnsList.Add(b);
					FixBarnsIs(b);
				}
			}
		}
		DateTime nextBarnTime = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.LastBarnBuy.AddHours(GameLogic.GameLogicManager.NewBarnTime);
		int newBarns = 0;
		// One barn is added per full NewBarnTime hours since LastBarnBuy, up to MaxBarns; with
		// VipBundle the time check is skipped and the list fills to MaxBarns.
		while (tmpBarnsList.Count < GameLogic.GameLogicManager.MaxBarns && (nextBarnTime < DateTime.Now || MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle))
		{
			newBarns++;
			int tmpLevel = UnityEngine.Random.Range(0, Mathf.Max(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel - 1, 0));
			MapBarnLogic b = new MapBarnLogic(tmpLevel);
			tmpBarnsList.Add(b);
			FixBarnsIs(b);
			nextBarnTime = nextBarnTime.AddHours(GameLogic.GameLogicManager.NewBarnTime);
		}
		// LastBarnBuy moves forward only by the intervals used, so leftover time counts toward the
		// next barn: with NewBarnTime 4 and 10 hours elapsed, two barns are added and LastBarnBuy
		// ends 2 hours back.
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.LastBarnBuy = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.LastBarnBuy.AddHours(GameLogic.GameLogicManager.NewBarnTime * newBarns);
		bool hasLowLevel = true;
		for (int i = tmpBarnsList.Count - 1; i >= 0; i--)
		{
			MapBarnLogic b = tmpBarnsList[i];
			// hasLowLevel stays true only if every barn is at most level ToolsLevel-1 and
			// ToolsLevel is below 4, which includes an empty list.
			if (b.BarnLevel > MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel - 1 || MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel >= 4)
			{
				hasLowLevel = false;
				break;
			}
		}
		if (hasLowLevel)
		{
			// This barn is added even when the list is already at MaxBarns; its level is clamped
			// to 3 in GenerateCars.
			MapBarnLogic b = new MapBarnLogic(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel);
			tmpBarnsList.Add(b);
			FixBarnsIs(b);
		}
		MonoBehaviourSingleton<PersistenceData>.Instance.Save();

	}
	public static void FixBarnsIs(MapBarnLogic fixObj = null)
	{
		List<MapBarnLogic> tmpBarnsList = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.MapBarns;
		List<int> freePositionList = new List<int>();
		for (int i = 0; i < 16; i++)
		{
			freePositionList.Add(i);
		}
		if (fixObj != null)
		{
			// The slots of every other barn are struck out, so fixObj may keep or change its own
			// slot but never shares one.
			for (int i = 0; i < tmpBarnsList.Count; i++)
			{
				if (tmpBarnsList[i] != fixObj)
				{
					freePositionList.Remove(tmpBarnsList[i].MapPositionId);
				}
			}
			int pos = UnityEngine.Random.Range(0, freePositionList.Count);
			fixObj.MapPositionId = freePositionList[pos];
			freePositionList.RemoveAt(pos);
		}
		else
		{
			// With no barn given, every barn is dealt a fresh, distinct slot.
			for (int i = 0; i < tmpBarnsList.Count; i++)
			{
				int pos = UnityEngine.Random.Range(0, freePositionList.Count);
				tmpBarnsList[i].MapPositionId = freePositionList[pos];
				freePositionList.RemoveAt(pos);
			}
		}
	}
	public static void FindNewBarn()
	{
		List<MapBarnLogic> tmpBarnsList = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.MapBarns;
		// This path caps the list at 10 barns rather than MaxBarns, and it saves at once.
		if (tmpBarnsList.Count < 10)
		{
			MapBarnLogic b;
			int maxLevel = Math.Max(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel - 1, 0);
			// The exclusive upper bound means the top level maxLevel itself is never chosen.
			int level = UnityEngine.Random.Range(0, maxLevel);
			Debug.Log("FindNewBarn: " + maxLevel + " N: " + level);
			b = new MapBarnLogic(level);
			tmpBarnsList.Add(b);
			FixBarnsIs(b);
			MonoBehaviourSingleton<PersistenceData>.Instance.Save();
		}
	}
}
