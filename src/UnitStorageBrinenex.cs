/*
 * Keeps a list of part data for one storage, either a warehouse or a market. A market storage is
 * filled with one entry per part preset when it is created. Every add, remove and clear marks the
 * list dirty. `ShowStorageList` re-sorts lazily, only when the list is dirty or the localization
 * language has changed since the last sort. The repair-order helpers count the parts an order
 * needs per preset id and compare that number with stock in full condition (status 100), either to
 * price the shortfall or to add the missing parts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class UnitStorageBrinenex {
	[Header("Typ Magazyn/Sklep czesci")]
	public UnitStorageType storageType;

	[SerializeField] 
	private List<UnitDataBrinenex> unitStorage;

	private string sortLanguage;
	/// <summary>
	/// Starts dirty, so the first `ShowStorageList` call always refreshes names and sorts.
	/// </summary>
	private bool isDirty = true;

	public UnitStorageBrinenex(UnitStorageType newStorageType)
	{
		unitStorage = new List<UnitDataBrinenex>();
		storageType = newStorageType;
		sortLanguage = Localization.language;

		if (storageType == UnitStorageType.MarketUnit) {
			List<UnitDataPresetBrinenex> unitDataPresetList = GameLogic.UnitDataManager.unitDataPresetList;
			for (int i = 0; i < unitDataPresetList.Count; ++i) 
			{
				UnitDataBrinenex newUnit = new UnitDataBrinenex(unitDataPresetList[i], -1);
				unitStorage.Add(newUnit);
			}
			unitStorage.Sort(delegate(UnitDataBrinenex p1, UnitDataBrinenex p2){return p1.LocalizedName.CompareTo(p2.LocalizedName);});
		}
	}
	
	// Return unit count in this storage
	public int IsUnitInStorage(int presetId, int MinState = 100) 
	{
		// Returns the number of entries for the preset whose status is at least `MinState`, not a
		// yes-or-no answer.
		List<UnitDataBrinenex> objects = unitStorage.FindAll(p => p.unitDataId == presetId && p.unitStatus >= MinState);
		if (objects != null)
		{
			return objects.Count;
		}
		else
		{
			return 0;
		}
	}

	public void AddUnitToStorage(int presetId, int currentUnitState = 100)
	{
		isDirty = true;
		UnitDataManagerBrinenex unitDataManager = GameLogic.UnitDataManager;
			
		UnitDataPresetBrinenex predefUnit = unitDataManager.GetUnitDataPreset(presetId);
		UnitDataBrinenex newUnit = new UnitDataBrinenex(predefUnit, -1);
		// The new part takes the condition given by the caller, 100 by default.
		newUnit.unitStatus = currentUnitState;
		unitStorage.Add(newUnit);
	}

	public void AddUnitToStorage(UnitDataBrinenex value)
	{
		isDirty = true;
		UnitDataBrinenex newUnit = new UnitDataBrinenex(value);
		// The sub id is set to -1 for every entry added this way.
		newUnit.unitSubId = -1;
		unitStorage.Add(newUnit);
	}

	public void RemoveUnitFromStorage(UnitDataBrinenex oldUnit)
	{
		isDirty = true;
		unitStorage.Remove(oldUnit); 
	}
	public void ClearStorage () {
			isDirty = true;
			unitStorage.RemoveAll(p => true);
		}
		public bool GetIsDirty () {
			return isDirty || GetLanguageChange();
		}
		public bool GetLanguageChange () {
			// A null language from a deserialized instance is swapped for a non-null string before
			// `Equals` is called.
			if (sortLanguage == null) {
				sortLanguage = string.Empty; // boot first time
			}
			if (!sortLanguage.Equals (Localization.language)) {
				return true;
			}
			return false;
		}
		public void SortOnLanguageChange() {
			if (GetLanguageChange () || isDirty) {
				for(int i = 0; i < unitStorage.Count; i++)
				{
					unitStorage[i].ChangeLanguage();
				}
				sortLanguage = Localization.language;
				// Sorts by localized name, and equal names go in descending status order, so a
				// "Brake" entry at 100 comes before one at 40.
				unitStorage.Sort(delegate(UnitDataBrinenex p1, UnitDataBrinenex p2){
					if (p1.LocalizedName.CompareTo(p2.LocalizedName) != 0) 
					{
						return p1.LocalizedName.CompareTo(p2.LocalizedName);
					}
					else{
						return p2.unitStatus.CompareTo(p1.unitStatus);
					}
				});
				isDirty = false;	
			}
		}
		public List<UnitDataBrinenex> ShowStorageList()
		{
			SortOnLanguageChange();
			return unitStorage;
		}
		public bool IsStorageFull() {
			// Full once the count reaches the game's storage limit.
			return (unitStorage.Count >= GameLogic.GameLogicManager.StorageMax);
		}
	
	// ###### SAVE AND LOAD FOR STORAGE ########
	public void SaveStorage()
	{
	}
	
	public void LoadStorage()
	{
	}

	private Dictionary<int, int> GetMissingUnitsIds(RepairOrderBrinenex ro)
	{
		Dictionary<int, int> requiredUnits = new Dictionary<int, int>();
		// Counts the order's parts below status 100, keyed by preset id. Three id-7 parts at 30,
		// 100 and 50 give {7: 2}.
		if (ro.allOrderUnitBrinenex != null && ro.allOrderUnitBrinenex.Count > 0) {
			for (int i = 0; i < ro.allOrderUnitBrinenex.Count; i++) {
				int unitId = ro.allOrderUnitBrinenex[i].unitDataPreset.unitDataPresetId;
				if (ro.allOrderUnitBrinenex [i].unitStatus < 100) {
					if (requiredUnits.ContainsKey (unitId)) {
						requiredUnits [unitId] += 1;
					} else {
						requiredUnits.Add (unitId, 1);
					}
				}
			}
		} else {
			// backup for old saves
			for (int i = 0; i < ro.repairOrderUnitBrinenex.Count; i++) {
				// Here every part listed in the order counts, with no status filter.
				int unitId = ro.repairOrderUnitBrinenex[i].unitDataId;
				if (requiredUnits.ContainsKey (unitId)) {
					requiredUnits [unitId] += 1;
				} else {
					requiredUnits.Add (unitId, 1);
				}
			}
		}
		return requiredUnits;
	}
	public int GetMissingUnitsCost(RepairOrderBrinenex ro)
	{
		int cost = 0;

		Dictionary<int, int> requiredUnits = GetMissingUnitsIds (ro);

		foreach (KeyValuePair<int, int> unitToCheck in requiredUnits)
		{
			// Only full-condition stock is counted. With 3 needed, 1 in stock and a price of 50,
			// the cost grows by 2 × 50 = 100.
			int unitsInStorage = IsUnitInStorage(unitToCheck.Key, 100);

			if (unitToCheck.Value > unitsInStorage )
			{
				int unitPrice = GameLogic.UnitDataManager.GetUnitDataPreset(unitToCheck.Key).price;
				cost += ( unitToCheck.Value - unitsInStorage ) * unitPrice;
			}
		}

		return cost;
	}

	public void BuyAllMissingUnits(RepairOrderBrinenex ro)
	{
		Dictionary<int, int> requiredUnits = GetMissingUnitsIds (ro);

		foreach (KeyValuePair<int, int> unitToCheck in requiredUnits)
		{
			int unitsInStorage = IsUnitInStorage(unitToCheck.Key, 100);
			
			// if unit quantity in order is greater - add the missing ones
			if (unitToCheck.Value > unitsInStorage )
			{
				int needs = unitToCheck.Value - unitsInStorage;

				for (int i=0; i<needs; ++i){
					// Each missing part is added in full condition, and the storage is saved once
					// after all of them.
					AddUnitToStorage (unitToCheck.Key, 100);				
				}
			}
		}

		MonoBehaviourSingleton<PersistenceData>.Instance.Save ();
	}
}
