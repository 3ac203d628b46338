/*
 * Displays one repair order: its car, part values, paint cost and repair progress, plus one list
 * row per order unit. On enable it uses an order handed in earlier through SetRepairOrder if that
 * call asked for the parking screen on close. Otherwise it takes the game's current repair order
 * and closes at once when there is none. Closing, selling and moving the car all go through the
 * loading screen with a callback. Closing reopens the parking screen or lowers the main popup
 * state, depending on the parking flag, which is then cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIRepairOrder : MonoBehaviour {

	public GameObject MissingPartsPopup;

	public UILabel carNameLabel;
	public UI2DSprite carSprite;
	
	public UILabel carValueLabel;
	public UILabel patsValueLabel;
	public UILabel bodyValueLabel;
	public UILabel totalValueLabel;
	
	public UILabel repairStatusLabel;
	public UIProgressBar repairStatusProgres;
	
	public GameObject repairOrderElementPrefab;
	public GameObject repairOrderElementParent;
	
	public UIGrid actionButtonsGrid;

	public UIButton buttonRepairCar;
	public UIButton buttonParkCar;
	public UIButton buttonSellCar;

	public UIScrollView scroll;

	public UILabel totalPartsPrice;

	private List<UIUnitRepairOrderElement> tableChilds;
	private UITable table;

	/// <summary>
	/// When true, OnEnable keeps the order set by SetRepairOrder, and closing returns to the
	/// parking screen.
	/// </summary>
	private bool showParkingOnClose = false;

	private RepairOrderBrinenex currentRepairOrder;
	private UIManager managerUI;

	bool isInit = false;

	// Use this for initialization
	private void Awake () 
	{
		Init ();
	}

	private void Init()
	{
		if (!isInit) {
			isInit = true;
			
			repairOrderElementPrefab.SetActive (false);
			
			table = repairOrderElementParent.GetComponent<UITable> ();
			tableChilds = new List<UIUnitRepairOrderElement> ();
			managerUI = MonoBehaviourSingleton<UIManager>.Instance;
		}
	}

	private void OnDisable () 
	{
		HardwareButtonService.RemoveListener(OnCloseClick);
	}

	private void OnEnable()
	{
		Init ();

		managerUI.OnShowPopupWindowMain (true);
		
		HardwareButtonService.AddListener(OnCloseClick);

		if (!showParkingOnClose) 
		{
			if(MonoBehaviourSingleton<GameLogic>.Instance.currentRepairOrder==null)
			{
				OnCloseClick();
				return;
			}
			else
			{
				SetRepairOrder(MonoBehaviourSingleton<GameLogic>.Instance.currentRepairOrder,false);

			}

		}
		

		// An order shown from the garage gets the park button; any other order gets the repair
		// button.
		bool isGarageOrder = MonoBehaviourSingleton<GameLogic>.Instance.currentRepairOrder != null && MonoBehaviourSingleton<GameLogic>.Instance.currentRepairOrder == currentRepairOrder;
		
		buttonRepairCar.gameObject.SetActive (!isGarageOrder);
		buttonParkCar.gameObject.SetActive (isGarageOrder);

		SetRepairOrderUI ();
		actionButtonsGrid.repositionNow = true;
	}
	
	public void SetRepairOrder(RepairOrderBrinenex data, bool parkingOnClose)
	{
		// Init runs here because this may be called while the object is inactive, before Awake has
		// run.
		Init ();
		currentRepairOrder = data;
		showParkingOnClose = parkingOnClose;
	}

	private void SetRepairOrderUI()
	{	
		if(currentRepairOrder == null)
		{
			return;
		}

		totalPartsPrice.text = currentRepairOrder.GetAllPartsValue().ToString();

		carNameLabel.text = currentRepairOrder.carDataPreset.name;
		carSprite.sprite2D = currentRepairOrder.carDataPreset.carSprite;
		
		carValueLabel.text = currentRepairOrder.carCost.ToString() +"$";
		patsValueLabel.text = currentRepairOrder.GetUnitsValue().ToString() +"$";
		
		totalValueLabel.text = currentRepairOrder.GetTotalCost().ToString()+ "$";
		
		repairStatusLabel.text = currentRepairOrder.GetReparirStatus().ToString() +"%";
		// Status is a percentage, so 75 becomes a bar value of 0.75.
		repairStatusProgres.value = currentRepairOrder.GetReparirStatus()/100f;

		bodyValueLabel.text = currentRepairOrder.PaintCost.ToString() +"$";

		bool isChanged = true;
		
		if(isChanged)
		{
			// Old rows are destroyed and the list cleared before rebuilding, so rows never pile up
			// across openings.
			for(int i=tableChilds.Count-1;i>=0;i--)
			{
				Destroy(tableChilds[i].gameObject);
			}
			tableChilds.Clear ();
			
			for(int i=0;i<currentRepairOrder.repairOrderUnitBrinenex.Count;i++)
			{
				UIUnitRepairOrderElement element = NGUITools.AddChild (repairOrderElementParent, repairOrderElementPrefab).GetComponent<UIUnitRepairOrderElement>();
				element.gameObject.SetActive (true);

				// Prefers the full unit data found for the order entry, falling back to the entry
				// itself when none is found.
				UnitDataBrinenex repairElementUnit = currentRepairOrder.GetAllUnitDataElementForRepairOrderData(currentRepairOrder.repairOrderUnitBrinenex[i]);

				if(repairElementUnit == null)
				{
					repairElementUnit = currentRepairOrder.repairOrderUnitBrinenex[i];
				}


				element.SetRepairOrderElementUI (repairElementUnit);

				tableChilds.Add (element);
				
			}
			table.repositionNow = true;
			scroll.ResetPosition();
		}

		// A car image saved to file, when present, replaces the preset sprite set above.
		if(FileLoaderEditorHelper.IsSpriteFileExists(currentRepairOrder.carSpriteFileName,true))
		{
			carSprite.sprite2D = FileLoaderEditorHelper.LoadSpriteFromFile (currentRepairOrder.carSpriteFileName,true);
		}
		else
		{
			carSprite.sprite2D = currentRepairOrder.carDataPreset.carSprite;
		}


	}


	
	public void OnCloseClick()
	{
		managerUI.LoadingScreen.SetEnabled(ExecureClose,true);
	}

	public void ExecureClose()
	{
		gameObject.SetActive (false);
		
		if (showParkingOnClose) {
			managerUI.ParkingUI.SetActive (true);
			
		} else {
			managerUI.OnShowPopupWindowMain (false);
		}
		
		// Cleared so the next opening reads the game's current order again.
		showParkingOnClose = false;


	}

	public void OnToParkingClick()
	{
		MonoBehaviourSingleton<GameLogic>.Instance.RemoveCarFromGarage ();
		OnCloseClick ();
	}

	public void OnRepairClick()
	{
		// Clearing the flag makes the close step lower the main popup state instead of opening the
		// parking screen.
		showParkingOnClose = false;

		MonoBehaviourSingleton<GameLogic>.Instance.MoveCarToGarage (currentRepairOrder, false);
		OnCloseClick ();
	}

	public void OnSellCarClick()
	{
		managerUI.LoadingScreen.SetEnabled(ExecuteSellCar,true);
	}

	private void ExecuteSellCar()
	{
		transform.gameObject.SetActive (false);
		managerUI.SellCarUI.SetActive (true);
		UISellCar sellUI = managerUI.SellCarUI.GetComponent<UISellCar> ();
		sellUI.SetSellCar (currentRepairOrder,gameObject);
	}

	public void BuyMissingParts()
	{		
		UIBuyMarketPartsPopup marketPopup = MonoBehaviourSingleton<UIManager>.Instance.BuyMissingPartsPopup.GetComponent<UIBuyMarketPartsPopup> ();
		marketPopup.gameObject.SetActive (true);
		marketPopup.SetPartsCost (currentRepairOrder);
	}



}
