/*
 * Shows the units of the market or warehouse storage as table rows built from an inactive prefab.
 * In browse mode rows are filtered by part type and, optionally, by the current engine type. In
 * fit mode, entered through ShowForUnit, only parts matching one car unit are shown. A row click
 * leads to OnPopupConfirmClick, either through the market popup or directly. That method buys into
 * the warehouse, sells for a status-scaled price, or copies a warehouse part's status onto the car
 * unit. Rebuilds run as LoadingScreen callbacks, and each sets scrolFix so Update restores the
 * scroll view and table layout on the next frame.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parts list screen used as the market (buy) or the warehouse (sell, or fit into a selected car
/// unit when unitBrinenex is set).
/// </summary>
public class UIUnitSorage : MonoBehaviour {

	public UnitStorageType storageType;
	public UILabel popupList;
	public UIToggle curentCarCheck;
	private UIMarketPopup marketPopup;

	public GameObject storageParent;
	public GameObject storageElementPrefab;
	public UIScrollView scroll;

	public GameObject buySellPopup;
	public GameObject buttonBuySell;

	public GameObject rollup;
	public UILabel storageSize;


	/// <summary>
	/// The filter chosen from the rollup; ALL_PARTS lets every part type through.
	/// </summary>
	private UnitType unitType = UnitType.ALL_PARTS;
	private EngineTypeBrinenex engineType;
	private bool isCurrentCar = false;
	/// <summary>
	/// Non-null means fit mode. OnDisable clears it.
	/// </summary>
	private UnitBrinenex unitBrinenex = null;

	UITable table;
	UIAnchor anchor;
	bool scrolFix;
	List<UIUnitStorageElement> tableChilds;
	UIUnitStorageElement selectedUnitStorage;
	UIManager uiManager;
	UnitStorageBrinenex unitStorage;
	bool isInit = false;

	// Use this for initialization
	void Awake () {
		Init();
		unitType = UnitType.ALL_PARTS;
		popupList.text = Localization.Get(unitType.ToString() );
	}

	/// <summary>
	/// Guarded by isInit, because ShowForUnit can call it on an inactive object before Awake has
	/// run. The prefab is kept inactive, and each copy made from it is activated one by one.
	/// </summary>
	void Init()
	{

		if(isInit == false)
		{
			uiManager = MonoBehaviourSingleton<UIManager>.Instance;
			marketPopup = uiManager.PartsMarketPopupUI.GetComponent<UIMarketPopup>();
			isInit = true;
			table = storageParent.GetComponent<UITable>();
			anchor = storageParent.GetComponent<UIAnchor>();
			storageElementPrefab.SetActive(false);
			tableChilds = new List<UIUnitStorageElement>();
		}
	}

	void OnDisable()
	{
		HardwareButtonService.RemoveListener(OnBackClick);
		uiManager.OnShowPopupWindowMain(false);
		// Clearing unitBrinenex returns the screen to browse mode next time it opens.
		unitBrinenex = null;
	}

	void OnEnable()
	{
		HardwareButtonService.AddListener(OnBackClick);
		uiManager.OnShowPopupWindowMain(true);
		rollup.SetActive(false);
		// The current-car toggle appears only in browse mode while a repair order is open.
		curentCarCheck.gameObject.SetActive( unitBrinenex == null && GameLogic.Instance.currentRepairOrder != null);
		if(buttonBuySell!=null)
		{
			// && binds tighter than ||. A market screen with no open order hides the button, and a
			// warehouse screen always shows it.
			buttonBuySell.SetActive( unitBrinenex == null && GameLogic.Instance.currentRepairOrder != null || storageType == UnitStorageType.WarehouseUnit);
		}
		if(buySellPopup!=null)
		{
			buySellPopup.SetActive(false);
		}
		if(curentCarCheck.gameObject.activeSelf)
		{
			curentCarCheck.Set( true, true );
		}

		// The storage source is chosen again on every enable, from storageType.
		if(storageType == UnitStorageType.WarehouseUnit)
		{
			unitStorage = GameLogic.Instance.unitWarehouseStorage;
		}
		else
		{
			unitStorage = GameLogic.Instance.unitMarketStorage;
		}
		ReorderChilds();
	}

	public void ShowForUnit(UnitBrinenex newunitBrinenex)
	{
		Init();
		unitBrinenex = newunitBrinenex;
		// The unit is stored before activation, so OnEnable already sees fit mode when ExecuteShow
		// activates the object.
		uiManager.LoadingScreen.SetEnabled(ExecuteShow, true);
	}

	void ExecuteShow()
	{
		gameObject.SetActive(true);
		ExecureReorderChilds();
	}

	public void ReorderChilds()
	{
		uiManager.LoadingScreen.SetEnabled(ExecureReorderChilds, true);
	}

	void ExecureReorderChilds()
	{
		// Rows are rebuilt only when the storage reports a change or no rows exist. Otherwise the
		// existing rows are only filtered again. An empty storage therefore rebuilds on every call
		// and produces no rows.
		var dirty = unitStorage.GetIsDirty();
		if(dirty || tableChilds.Count == 0)
		{

			for(int i = tableChilds.Count -1; i>=0; i--)
			{
				Destroy(tableChilds[i].gameObject);
			}
			tableChilds.Clear();

			var unitStorageList = unitStorage.ShowStorageList();

			for(int i = 0; i< unitStorageList.Count; i++)
			{
				var element = NGUITools.AddChild(storageParent, storageElementPrefab).GetComponent<UIUnitStorageElement>();
				element.gameObject.SetActive(true);
				element.SetUIElement(unitStorageList[i], OnStorateElementClick );
				tableChilds.Add( element );
			}
		}
		if (storageSize != null) {
			// Counts all rows, hidden ones included. With 12 parts and a limit of 30 it reads
			// "12/30".
			storageSize.text = tableChilds.Count.ToString() + "/" + GameLogic.GameLogicManager.StorageMax.ToString();	
		}
		

		// The scroll view stays hidden while rows are toggled, and Update shows it again one frame
		// later.
		scroll.gameObject.SetActive(false);


		engineType = GameLogic.Instance.currentEngineType;

		popupList.text = Localization.Get(unitType.ToString() );

		isCurrentCar = curentCarCheck.value;

		for(int i = 0; i< tableChilds.Count; i++)
		{
			if(unitBrinenex == null)
			{
				// Browse mode: with the filter set to ENGINE and the current-car toggle on, a row
				// shows only if it is an engine part whose preset lists the current engine type.
				bool showCheck = tableChilds[i].unitDataBrinenex.unitDataPreset.unitType == unitType || unitType == UnitType.ALL_PARTS;

				bool currentEngineCheck = true;
				if(isCurrentCar)
				{
					// Only parts whose preset lists the current engine type pass.
					currentEngineCheck = tableChilds[i].unitDataBrinenex.unitDataPreset.engineType.Contains(engineType);
				}

				tableChilds[i].gameObject.SetActive(  showCheck && currentEngineCheck );
			}
			else
			{
				// Fit mode ignores the type and engine filters and matches on the preset id alone.
				var matchesUnit = tableChilds[i].unitDataBrinenex.unitDataPreset.unitDataPresetId == unitBrinenex.unitDataId ;
				tableChilds[i].gameObject.SetActive(  matchesUnit  );
			}
		}
		scrolFix = true;
	}

	public void OnStorateElementClick(UIUnitStorageElement unitStorageElement)
	{
		selectedUnitStorage = unitStorageElement;

		// In fit mode a click fits the part at once and closes the screen. Otherwise the market
		// popup opens with OnPopupConfirmClick as its confirm action.
		if(unitBrinenex != null)
		{
			OnPopupConfirmClick();
			gameObject.SetActive(false);
		}
		else
		{
			marketPopup.SetMarketPopup(selectedUnitStorage.unitDataBrinenex,OnPopupConfirmClick,storageType);
		}


	}

	public void OnPopupConfirmClick()
	{
		if(storageType == UnitStorageType.MarketUnit)
		{
			// When money is short, the gold-to-money popup gets the shortfall and this method as
			// its callback. For example, price 500 with 320 money asks for 180, and the purchase
			// retries afterwards.
			if(GameLogic.Instance.Money >= selectedUnitStorage.unitDataBrinenex.unitDataPreset.price)//kupno
			{
				GameLogic.Instance.Money -= selectedUnitStorage.unitDataBrinenex.unitDataPreset.price;
				GameLogic.Instance.unitWarehouseStorage.AddUnitToStorage(selectedUnitStorage.unitDataBrinenex);
				// The PartsBuyCost trophy adds up the total money spent, not the number of
				// purchases.
				MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyList[(int)TrophyType.PartsBuyCost] += selectedUnitStorage.unitDataBrinenex.unitDataPreset.price;
				MonoBehaviourSingleton<PersistenceData>.Instance.Save();
				TrophyManager.Instance.OnTrophy(TrophyType.PartsBuyCost);
			}
			else
			{
				uiManager.GoldToMoneyPopupUI.ShowBuy(selectedUnitStorage.unitDataBrinenex.unitDataPreset.price - GameLogic.Instance.Money,OnPopupConfirmClick);
			}

		}
		else if(storageType == UnitStorageType.WarehouseUnit)
		{
			if(unitBrinenex != null) //uwzglednia uzywanie w samochodzie
			{


				// The car unit takes over the stored part's status. After Attach, the car's
				// selection is cleared if the unit no longer reports itself selected.
				unitBrinenex.unitData.unitStatus = selectedUnitStorage.unitDataBrinenex.unitStatus;
				unitBrinenex.Attach();

				if(GameLogic.Instance.carBrinenex != null && GameLogic.Instance.carBrinenex.selectedUnit == unitBrinenex)
				{
					if(unitBrinenex.isSelected == false)
					{
						GameLogic.Instance.carBrinenex.selectedUnit = null;
					}
				}
			}

			else //sprzedaz
			{
				// The sale pays the price scaled by status and truncated; price 250 at 37% gives
				// 92.5, so 92 is paid.
				GameLogic.Instance.Money += (int) (((float)selectedUnitStorage.unitDataBrinenex.unitDataPreset.price) * selectedUnitStorage.unitDataBrinenex.unitStatus / 100);
				MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyList[(int)TrophyType.PartsSellCount] ++;
				TrophyManager.Instance.OnTrophy(TrophyType.PartsSellCount);
				marketPopup.OnClose();
			}
			// Both warehouse branches use up the part. It is removed from storage and from the row
			// list, its row is destroyed, the state is saved and the list is refreshed. Market
			// rows stay after a purchase.
			GameLogic.Instance.unitWarehouseStorage.RemoveUnitFromStorage(selectedUnitStorage.unitDataBrinenex);
			tableChilds.Remove(selectedUnitStorage);
			Destroy(selectedUnitStorage.gameObject);

			MonoBehaviourSingleton<PersistenceData>.Instance.Save();
			ReorderChilds();
		}

	}

	/// <summary>
	/// The warehouse opens the sell-all popup wired to OnSellAllParts. The market opens the
	/// buy-missing-parts popup priced from the current repair order.
	/// </summary>
	public void ShowBuySellAllPopupParts()
	{
		buySellPopup.SetActive(true);
		if(storageType == UnitStorageType.WarehouseUnit)
		{
			var sellPopupParts = buySellPopup.GetComponent<UISellWarehousePartsPopup>();
			sellPopupParts.YesClickAction = OnSellAllParts;
		}
		else
		{
			var buyPopupParts = MonoBehaviourSingleton<UIManager>.Instance.BuyMissingPartsPopup.GetComponent<UIBuyMarketPartsPopup>();
			buyPopupParts.gameObject.SetActive(true);
			buyPopupParts.SetPartsCost(GameLogic.Instance.currentRepairOrder);
		}
	}

	public void OnSellAllParts()
	{
		var sellPopupParts = buySellPopup.GetComponent<UISellWarehousePartsPopup>();
		var storageList = GameLogic.Instance.unitWarehouseStorage.ShowStorageList();
		
		// Walks from the end, so a removal at index i leaves the indices still to be visited
		// unchanged.
		for(int i = storageList.Count - 1; i>=0 ; i--)
		{
			UnitDataBrinenex unitData = storageList[i];
			// With the toggle on, only parts below 100% are sold. With it off, every part is sold.
			if(sellPopupParts.allPartsToggle.value==true && unitData.unitStatus < 100 || sellPopupParts.allPartsToggle.value==false)//sprzedaz
			{
				GameLogic.Instance.Money += (int) (((float)unitData.unitDataPreset.price) * unitData.unitStatus / 100);
				GameLogic.Instance.unitWarehouseStorage.RemoveUnitFromStorage(unitData);
				MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyList[(int)TrophyType.PartsSellCount] ++;
				TrophyManager.Instance.OnTrophy(TrophyType.PartsSellCount);
			}
		}
		// Saves once, after the whole batch.
		MonoBehaviourSingleton<PersistenceData>.Instance.Save();
		ReorderChilds();
	}

	public void ShowRollup()
	{
		rollup.SetActive(!rollup.activeSelf);
	}

	/// <summary>
	/// Each SelectRollup method sets its filter, closes the rollup and rebuilds the view.
	/// </summary>
	public void SelectRollupALL()
	{
		unitType = UnitType.ALL_PARTS;
		rollup.SetActive(false);
		ReorderChilds();
	}

	public void SelectRollupENGINE()
	{
		unitType = UnitType.ENGINE;
		rollup.SetActive(false);
		ReorderChilds();
	}
	public void SelectRollupEXHAUST()
	{
		unitType = UnitType.EXHAUST;
		rollup.SetActive(false);
		ReorderChilds();
	}
	public void SelectRollupGEARBOX()
	{
		unitType = UnitType.GEARBOX;
		rollup.SetActive(false);
		ReorderChilds();
	}
	public void SelectRollupCHASIS()
	{
		unitType = UnitType.CHASSIS;
		rollup.SetActive(false);
		ReorderChilds();
	}

	public void SelectRollupBREAKS()
	{
		unitType = UnitType.BREAKS;
		rollup.SetActive(false);
		ReorderChilds();
	}

	/// <summary>
	/// Consumes the flag set by a rebuild. It reshows the scroll view, repositions the table,
	/// re-enables the anchor, resets the scroll and nudges the vertical scrollbar.
	/// </summary>
	void Update()
	{
		if(scrolFix)
		{
			scrolFix = false;
			scroll.gameObject.SetActive(true);
			table.repositionNow = true;
			anchor.enabled = true;
			scroll.ResetPosition();
			scroll.UpdateScrollbars();
			scroll.UpdatePosition();
			scroll.RestrictWithinBounds(true);
			scroll.verticalScrollBar.value = 0.00001f;
		}

	}

	/// <summary>
	/// The hardware back button closes the screen through the loading screen, and OnDisable then
	/// drops the listener and fit mode.
	/// </summary>
	public void OnBackClick()
	{
		uiManager.LoadingScreen.SetEnabled(ExecuteClose, true);
	}

	void ExecuteClose()
	{
		gameObject.SetActive(false);
	}

}
