/*
 * Holds one car repair order: the car preset id, paint colour, damaged unit entries, dirt spots
 * and prices. Generate fills the order from a car id, price and damage value, then registers it in
 * the saved repairOrders list. Repair entries are paired with allOrderUnitBrinenex entries by
 * unitDataId and unitSubId, and the value, bonus and status methods compare each pair's statuses.
 * GetSellPrice adds carCost, unit value and the paint and parts bonuses. GetReparirStatus also
 * unlocks the car's trophy card the first time the order reaches 100.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class RepairOrderBrinenex
{
    public int carId;
    /// <summary>
    /// This field is not saved; the getter below reloads it from carId after loading.
    /// </summary>
    [NonSerialized]
    CarDataPresetBrinenex _carDataPreset;
    [SerializeField]
    string carFileName; 
	[SerializeField]
    public int colorId;
    public int carCost;
    public int PaintCost;
    public int SellPrice;
	public bool isRusted;
    public List<UnitDataBrinenex> repairOrderUnitBrinenex = new List<UnitDataBrinenex>();
    public List<UnitDataBrinenex> allOrderUnitBrinenex = new List<UnitDataBrinenex>();
    public List<DirtData> dirtsToFix = new List<DirtData>();

    [SerializeField]
    public DateTime SellFinish = DateTime.MinValue;

    public SellCarType sellCarType;
    public RepairOrderBrinenex()
    {
    }

    public CarDataPresetBrinenex carDataPreset
    {
        get
        {
            if (_carDataPreset == null)
            {
                CarsDataListBrinenexSO carListSo = GameLogic.CarListManager;
                if (carListSo != null)
                {
                    _carDataPreset = carListSo.GetCarDataPreset(carId);
                }
            }
            return _carDataPreset;
        }
        set
        {
            _carDataPreset = value;
        }
    }

    public string carSpriteFileName
    {
        get
        {
            // The name is made once from the current time and kept in the saved field, so later
            // reads and the trophy copy use the same file.
            if (carFileName == null || carFileName.Length < 1)
            {
                carFileName = "car" + DateTime.Now.ToString("yyMMddHHmmss") + ".png";
            }
            Debug.Log("FILe name :" + carFileName);
            return carFileName;
        }
    }
    public Color carColor
    {
        get
        {
            // colorId must be a valid index into CarPainMaterials, as must the one used by
            // carMaterial.
            return GameLogic.GameLogicManager.CarPainMaterials[colorId].color;
        }
    }
    public Material carMaterial
    {
        get
        {
            return GameLogic.GameLogicManager.CarPainMaterials[colorId];
        }
    }

    public int GetUnitsValue()
    {
        int unitsValue = 0;
        // A unit with a repair entry adds the price share won back by repair: price 500, current
        // status 90 and entry status 40 give 500*50/100 = 250. A unit without one adds
        // price*(status-100)/100, which is negative below 100. The cast truncates toward zero.
        for (int i = 0; i < allOrderUnitBrinenex.Count; i++)
        {
            UnitDataBrinenex unit = allOrderUnitBrinenex[i];
            UnitDataBrinenex repairOrderUnit = repairOrderUnitBrinenex.Find(delegate (UnitDataBrinenex d)
            {
                return d.unitDataId == unit.unitDataId && d.unitSubId == unit.unitSubId;
            });
            if (repairOrderUnit != null)
                unitsValue += (int)((unit.unitDataPreset.price) * (unit.unitStatus - repairOrderUnit.unitStatus) / 100f);
            else
                unitsValue += (int)((unit.unitDataPreset.price) * (unit.unitStatus - 100) / 100f);
        }
        return unitsValue;
    }
    public int GetUnitsCost()
    {
        int unitsCost = 0;
        for (int i = 0; i < repairOrderUnitBrinenex.Count; i++)
        {
            UnitDataBrinenex unit = GetAllUnitDataElementForRepairOrderData(repairOrderUnitBrinenex[i]);
            // Only units repaired to 100 or more count, each at its full preset price.
            if (unit != null && unit.unitStatus > 99)
            {
                unitsCost += unit.unitDataPreset.price;
            }
        }
        return unitsCost;
    }
    public int GetAllPartsValue()
    {
        int partsValue = 0;
        for (int i = 0; i < allOrderUnitBrinenex.Count; i++)
        {
            UnitDataBrinenex unit = allOrderUnitBrinenex[i];
            if (unit != null)
            {
                // Sums price times status percent without dividing by 100, so a part at status 100
                // adds 100 times its price.
                partsValue += (unit.unitDataPreset.price * unit.unitStatus);
            }
        }
        return partsValue;
    }
    public int GetRepairBonusValue()
    {
		 return GetPaintingBonus() + GetPartsBonusValue();
    }
    public int GetPaintingBonus()
    {
        // The bonus is 100 times the index of the first entry greater than colorId: with entries
        // 5, 10 and 20, colorId 7 gives 100 and colorId 25 gives 0.
        for (int i = 0; i < GameLogic.GameLogicManager.PaintTypeRange.Count; i++)
        {
            if (colorId < GameLogic.GameLogicManager.PaintTypeRange[i])
            {
                return (i * 100);
            }
        }
        return 0;
    }
    public int GetPartsBonusValue()
    {
        int partsBonus = 0;
        for (int i = 0; i < repairOrderUnitBrinenex.Count; i++)
        {
            UnitDataBrinenex unit = GetAllUnitDataElementForRepairOrderData(repairOrderUnitBrinenex[i]);
            if (unit != null)
            {
                // One matched unit below 100 cancels the whole parts bonus; each finished unit
                // adds the base times one more than its tools requirement, and units without a
                // match are skipped.
                if (unit.unitStatus > 99)
                {
                    partsBonus += GameLogic.GameLogicManager.RepairBonusPerPartBase * (unit.unitDataPreset.toolsRequired + 1);
                }
                else
                {
                    return 0;
                }
            }
        }
        return partsBonus;
    }
    public int GetSellPrice()
    {
        return GetTotalCost() + GetRepairBonusValue();
    }
    public int GetTotalCost()
    {
        return carCost + GetUnitsValue();
    }
    public float GetDirtStatus()
    {
        float status = 0;
        for (int i = 0; i < dirtsToFix.Count; i++)
        {
            status += (dirtsToFix[i].status / 2f);
        }
        // An order with no dirt (a theft) has nothing to clean and counts as clean; each dirt counts
        // half its status, so an order needs dirt status 200 to reach 100.
        if (dirtsToFix.Count == 0)
        {
            return 1f;
        }
        status /= dirtsToFix.Count;
        return status;
    }
    public float GetPartsStatus()
    {
        float status = 0;
        for (int i = 0; i < repairOrderUnitBrinenex.Count; i++)
        {
            UnitDataBrinenex unit = GetAllUnitDataElementForRepairOrderData(repairOrderUnitBrinenex[i]);
            if (unit != null)
            {
                // Units without a match add nothing but still count in the divisor below, and an
                // order with no repair entries reports 0.
                status += unit.unitStatus / 100f;
            }
        }
        if (repairOrderUnitBrinenex.Count > 0)
        {
            status /= repairOrderUnitBrinenex.Count;
        }
        return status;
    }
    public int GetReparirStatus()
    {
        float dirtStatus = GetDirtStatus();
        float partsStatus = GetPartsStatus();
        // Averages the two fractions as a percent and floors the result: parts 1.0 and dirt 0.9
        // give 95.
        int status = Mathf.FloorToInt((((partsStatus + dirtStatus) * 100) / 2));


        // cardsList[carId] guards the unlock, so the copy, trophy count and save happen once per
        // car; carId must index cardsList.
        if (status >= 100 && !MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.cardsList[carId])
        {
            FileLoaderEditorHelper.CopyFiles(carSpriteFileName, "trophy_car" + carId + ".png", true);
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.cardsList[carId] = true;
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyList[(int)TrophyType.CarCardsCollected]++;
            MonoBehaviourSingleton<PersistenceData>.Instance.Save();
            TrophyManager.Instance.OnTrophy(TrophyType.CarCardsCollected);
        }

        return status;
    }
    public void TakePicture()
    {
        // Marks the card without raising the trophy counter, and GetReparirStatus then skips its
        // unlock for this car.
        MonoBehaviourSingleton<CameraLogic>.Instance.ScreenCarToFile("trophy_car" + carId + ".png");
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.cardsList[carId] = true;
        MonoBehaviourSingleton<PersistenceData>.Instance.Save();
    }

    public UnitDataBrinenex GetAllUnitDataElementForRepairOrderData(UnitDataBrinenex unit)
    {
        return allOrderUnitBrinenex.Find(delegate (UnitDataBrinenex d)
        {
            return d.unitDataId == unit.unitDataId && d.unitSubId == unit.unitSubId;
        });
    }

    public void Generate(int carId, int carNewColorId, int price, float carDamage)
    {
        // Setting the property caches the preset, so the getter does not look it up again.
        carDataPreset = GameLogic.CarListManager.GetCarDataPreset(carId);
        this.carId = carId;
        this.colorId = carNewColorId;
        EngineTypeBrinenex EngineType = carDataPreset.engineType;

        // Every ten repaired cars raise the tool tier by one, so 25 repairs give 2.
        int maxTools = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.RepairedCars / 10;

        List<UnitDataPresetBrinenex> unitsPresetList = GameLogic.UnitDataManager.AllUnitDataPresetsForRepairList(EngineType, maxTools);
        // dmg is capped at 70: damage 0.6 gives 40 and a damageFactor of 0.30 to 0.49, because
        // these Range calls take ints and exclude the upper end. The special values -1 and -2 give
        // dmg 70.
        int dmg = (int)Mathf.Min((1 - carDamage) * 100, 70);
        float damageFactor = UnityEngine.Random.Range(Mathf.Max(dmg - 10, 1), Mathf.Min(dmg + 10, 90)) / 100f;
        // At least one unit is damaged, even with a small pool.
        int count = (int)Mathf.Max(unitsPresetList.Count * damageFactor, 1);

		float goodUnitCost = 0;
		// A wreck (-2) gets a unit of preset 1 and still falls through to the random units below,
		// since only -1 takes the other branch.
		if (carDamage == -2)
		{
            int id = 1;
            UnitDataPresetBrinenex p = GameLogic.UnitDataManager.GetUnitDataPreset(id);
            UnitDataBrinenex unit = new UnitDataBrinenex(p, 0);
            unit.unitStatus = UnityEngine.Random.Range(Mathf.Max(dmg - 30, 1), Mathf.Min(dmg + 20, 80));
            repairOrderUnitBrinenex.Add(unit);
			goodUnitCost += (unit.unitDataPreset.price * (1 - unit.unitStatus));
		}
		if (carDamage == -1)
		{
			// A theft (-1) damages only a single unit of preset 2.
			count = 1;
            int id = 2;
            UnitDataPresetBrinenex p = GameLogic.UnitDataManager.GetUnitDataPreset(id);
            UnitDataBrinenex unit = new UnitDataBrinenex(p, 0);
            unit.unitStatus = UnityEngine.Random.Range(Mathf.Max(dmg - 30, 1), Mathf.Min(dmg + 20, 80));
            repairOrderUnitBrinenex.Add(unit);
            goodUnitCost += (unit.unitDataPreset.price * (1 - unit.unitStatus));
        }
        else
        {
			
            for (int i = 0; i < count; i++)
            {
                int presetIndex = UnityEngine.Random.Range(0, unitsPresetList.Count);
                UnitDataPresetBrinenex p = unitsPresetList[presetIndex];
                // engineIndex selects the sub-unit count listed for this car's engine type.
                int engineIndex = p.engineType.FindIndex(delegate (EngineTypeBrinenex eType)
                {
                    return eType == EngineType;
                });
                int subCount = p.subIdCount[engineIndex];

                for (int j = 0; j < subCount; j++)
                {
                    // Sub-unit 0 is always damaged; each further sub-unit is damaged with a
                    // (99-dmg) percent chance, which is 59 percent for dmg 40.
                    if (j == 0 || UnityEngine.Random.Range(0, 100) > dmg)
                    {
                        UnitDataBrinenex unit = new UnitDataBrinenex(p, j);
                        // Status falls between dmg-30, at least 1, and dmg+19, at most 79, so dmg
                        // 40 gives 10 to 59.
                        unit.unitStatus = UnityEngine.Random.Range(Mathf.Max(dmg - 30, 1), Mathf.Min(dmg + 20, 80));
						repairOrderUnitBrinenex.Add(unit);
						goodUnitCost += (unit.unitDataPreset.price * (1 - unit.unitStatus));
                    }
                }
                // Removing the preset keeps it from being chosen twice.
                unitsPresetList.Remove(p);
            }
        }
        goodUnitCost /= 100;
		Debug.Log("Repair Cost Value=" + goodUnitCost.ToString() + "  Tools Level:" + maxTools.ToString());
        this.carCost = price;
		isRusted = false;
		if (carDamage == -1)
		{
			///theft has no		
		}
		else if (carDamage == -2)
		{
			///wreck rusted only
			for (int i = 0; i < 1; i++)
			{
				DirtData data = new DirtData(i);
				isRusted = true;
				dirtsToFix.Add(data);
			}
		}
		else
		{
			// There are at most about 12 dirt spots, scaled by damageFactor; for damageFactor 0.5 it
			// gives 6.
			for (int i = 0; i < (12f * damageFactor); i++)
			{
				isRusted = true;
				DirtData data = new DirtData(i);
				dirtsToFix.Add(data);
			}
		}
        // The order joins the saved list, but the save itself is not written here.
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.repairOrders.Add(this);
    }
}
