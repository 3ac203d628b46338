/*
 * Builds and runs the repair screen's button panel. Awake creates one paint button per non-null
 * car paint material and tags each with a paint category. Choosing a category shows only that
 * category's buttons and flags a grid reposition, which Update performs on the next frame. Every
 * frame Update checks for a current car, shows the selected unit and calls SetButtons, which sets
 * each group's visibility from engine view, disassembly mode, dirt-fix state and repair progress.
 * Categories other than basic and none must be unlocked in save data; otherwise a buy popup opens
 * with the same handler as its callback.
 */
using UnityEngine;
using System.Collections.Generic;

public enum BodyColorType
{
	Color_Basic,
	Color_Standard,
	Color_Metalic,
	Color_Fluorescent,
	Color_Cameleon,
	Color_Pearl,
	Color_Paterns,
	Color_None
}


public class UIRepair : MonoBehaviour {

	/// <summary>
	/// The category whose paint buttons are shown; Color_None shows the category chooser instead of
	/// the color scroll.
	/// </summary>
	public BodyColorType bodyColorType;



	public GameObject ColorButtonPrefab;
	public GameObject ColorButtonBack;
	public GameObject BodyGroup;
	public GameObject ColorButton;
	public GameObject FixBodyButton;
	public GameObject FotoButton;
	public GameObject ButtonEngineBody;
	public GameObject EngineGroup;
	public GameObject EngineAssembly;
	public GameObject EngineDisassembly;
	public GameObject StorageElementPrefab;
	public GameObject ColorContainer;
	public GameObject ColorGrid;
	public GameObject ColorScroll;
	public UIScrollView CollorScrollView;
	public GameObject ColorTypes;
	public GameObject[] ColorTypesLocked;
	

	UIGrid colorGrid;
	UIColorPaintButtonPrefab colorPaintButton;
	/// <summary>
	/// Whether the color panel is open; the panel is shown only once dirt is fixed.
	/// </summary>
	public bool colorsEnabled = false;

	UIUnitStorageElement unitStorageElement;

	private List<UIColorPaintButtonPrefab> colorsList = new List<UIColorPaintButtonPrefab>();
	
	private bool hasCar=true;

	/// <summary>
	/// Set by RefreshColor so that Update repositions the grid and scroll view after buttons change
	/// visibility.
	/// </summary>
	bool refreshColors=false;

	// Use this for initialization
	void Awake () 
	{
		unitStorageElement = StorageElementPrefab.GetComponent<UIUnitStorageElement>();
		StorageElementPrefab.SetActive(false);

		colorGrid = ColorGrid.GetComponent<UIGrid>();

		ColorButtonPrefab.SetActive (false);
		colorsList.Clear ();
		List<Material> mats = GameLogic.GameLogicManager.CarPainMaterials;
		for(int i=0;i<mats.Count;i++)
		{
			if(mats[i]!=null)
			{
				UIColorPaintButtonPrefab cData = NGUITools.AddChild(ColorGrid, ColorButtonPrefab).GetComponent<UIColorPaintButtonPrefab>();
				cData.gameObject.SetActive(true);


				// The category is one past the index of the first PaintTypeRange threshold above
				// the material index; if no threshold is above it, it stays Color_Basic. With
				// thresholds 10 and 20, material 5 maps to Color_Standard, 15 to Color_Metalic and
				// 25 to Color_Basic.
				BodyColorType cType = BodyColorType.Color_Basic;
				for(int ri=0;ri<GameLogic.GameLogicManager.PaintTypeRange.Count;ri++)
				{
					if(i<GameLogic.GameLogicManager.PaintTypeRange[ri])
					{
						cType = (BodyColorType)(ri+1);
						break;
					}
				}
				Debug.Log("COlorType:" + cType.ToString());

				// The material index is passed, not the button count, so null materials leave gaps
				// in the indices.
				cData.SetColorDisplay(mats[i], i,cType);
				colorsList.Add(cData);
			}
		}

		colorGrid.repositionNow = true;

	}

	void Start()
	{
		hasCar = true;
	}

	public void SetButtons(bool visible = true)
	{

	
		bool isEngine = MonoBehaviourSingleton<GameLogic>.Instance.IsEngineVisible ();

		bool isDirtFixed = false;
		bool isFixding = false;
		bool isRepairComplete = false;
		if(MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex!=null)
		{
			isDirtFixed = MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.IsDirtFixed();
			isFixding =MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.IsDirtFixMode();

			// Repair counts as complete at 100 percent or more, which enables the photo button.
			isRepairComplete = MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.repairOrder.GetReparirStatus() >= 100;

		}

		bool isDisassembly = MonoBehaviourSingleton<GameLogic>.Instance.isDisassemblyMode;


		EngineGroup.SetActive (isEngine && visible);
		EngineAssembly.SetActive (!isDisassembly && visible);
		EngineDisassembly.SetActive (isDisassembly && visible);


		BodyGroup.SetActive (!isEngine && visible);
		ColorContainer.SetActive (colorsEnabled && isDirtFixed);
		ColorButtonBack.SetActive (colorsEnabled || isFixding);
		ColorScroll.SetActive ((bodyColorType != BodyColorType.Color_None));
		ColorTypes.SetActive ((bodyColorType == BodyColorType.Color_None));



		ColorButton.SetActive (isDirtFixed);
		FotoButton.SetActive (isRepairComplete);
		FixBodyButton.SetActive (!isDirtFixed);




		if(isDirtFixed)
		{
			// Lock entries 0 to 5 follow the colorsUnlocked slots used by OnColorStandard through
			// OnColorPatern, so ColorTypesLocked and colorsUnlocked each need at least six
			// entries.
			for(int i=0;i<6;i++)
			{
				bool isBought = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.colorsUnlocked[i];
		
				ColorTypesLocked[i].SetActive(!isBought);
			}
		}
	}

	public void OnColorButtonClick()
	{	
		colorsEnabled = !colorsEnabled;

		MonoBehaviourSingleton<UIManager>.Instance.OnBodyFixAndColors (colorsEnabled);
	}

	public void OnFotoButtonClick()
	{
		MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.repairOrder.TakePicture ();
	}


	public void OnFixBodyButtonClick()
	{
		colorsEnabled = false;
		// Flips dirt-fix mode and then reads it back, so the back button, the UI manager and the
		// button groups all follow the new state.
		MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.SetDirtFixing (!MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.IsDirtFixMode() );
		ColorButtonBack.SetActive (MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.IsDirtFixMode ());
		MonoBehaviourSingleton<UIManager>.Instance.OnBodyFixAndColors (MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.IsDirtFixMode ());
		SetButtons (true);

	}

	public void OnBackClick()
	{
		colorsEnabled = false;
		ColorButtonBack.SetActive (false);

		if (MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex != null) 
		{
			MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.SetDirtFixing (false);
		}
	}

	public void OnColorBasic()
	{
		// Basic paints need no unlock.
		bodyColorType = BodyColorType.Color_Basic;
		RefreshColor();
		SetButtons (true);

	}

	public void OnColorStandard()
	{
		// Slot 0 unlocks this category; if it is locked, the buy popup calls this handler again as
		// its callback.
		if(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.colorsUnlocked[0])
		{
			bodyColorType = BodyColorType.Color_Standard;
			RefreshColor();
			SetButtons (true);
		}
		else
		{
			MonoBehaviourSingleton<UIManager>.Instance.ColorBuyPopupUI.ShowBuyColorSet(0,OnColorStandard);

		}

	}

	public void OnColorMetalic()
	{
		if(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.colorsUnlocked[1])
		{
			bodyColorType = BodyColorType.Color_Metalic;
			RefreshColor();
			SetButtons (true);
		}
		else
		{
			MonoBehaviourSingleton<UIManager>.Instance.ColorBuyPopupUI.ShowBuyColorSet(1,OnColorMetalic);
		}
	}

	public void OnColorFluorescent()
	{
		if(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.colorsUnlocked[2])
		{
			bodyColorType = BodyColorType.Color_Fluorescent;
			RefreshColor();
			SetButtons (true);
		}
		else
		{
			MonoBehaviourSingleton<UIManager>.Instance.ColorBuyPopupUI.ShowBuyColorSet(2,OnColorFluorescent);
		}
	}

	public void OnColorCameleon()
	{
		if(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.colorsUnlocked[3])
		{
			bodyColorType = BodyColorType.Color_Cameleon;
			RefreshColor();
			SetButtons (true);
		}
		else
		{
			MonoBehaviourSingleton<UIManager>.Instance.ColorBuyPopupUI.ShowBuyColorSet(3,OnColorCameleon);
		}
	}
	
	public void OnColorPearl()
	{
		if(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.colorsUnlocked[4])
		{
			bodyColorType = BodyColorType.Color_Pearl;
			RefreshColor();
			SetButtons (true);
		}
		else
		{
			MonoBehaviourSingleton<UIManager>.Instance.ColorBuyPopupUI.ShowBuyColorSet(4,OnColorPearl);
		}
	}
	
	public void OnColorPatern()
	{
		if(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.colorsUnlocked[5])
		{
			bodyColorType = BodyColorType.Color_Paterns;
			RefreshColor();
			SetButtons (true);
		}
		else
		{
			MonoBehaviourSingleton<UIManager>.Instance.ColorBuyPopupUI.ShowBuyColorSet(5,OnColorPatern);
		}
	}

	public void OnColorNone()
	{
		// No RefreshColor is needed here: with Color_None the scroll is hidden and the category
		// chooser is shown.
		bodyColorType = BodyColorType.Color_None;
		SetButtons (true);
	}

	private void RefreshColor()
	{
		// Hides every button outside the chosen category; the grid only lays out again in the next
		// Update.
		for(int i=0;i<colorsList.Count;i++)
		{
			colorsList[i].gameObject.SetActive(colorsList[i].bodyColorType==bodyColorType);
		}

		refreshColors=true;
	}

	// Update is called once per frame
	void Update () 
	{
		if(refreshColors)
		{
			refreshColors = false;

			// Grid layout runs here rather than in RefreshColor, after the buttons' active states
			// have changed.
			colorGrid.repositionNow = true;	
			colorGrid.Reposition();
			CollorScrollView.ResetPosition();
			CollorScrollView.UpdateScrollbars();
			CollorScrollView.horizontalScrollBar.value = 0.01f;
		}

		// hasCar is true while a car is present. Buttons are rebuilt every frame.
		hasCar = MonoBehaviourSingleton<GameLogic>.Instance.currentCar != null;

		if (hasCar) 
		{
			//Set current unit element
			if(MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.selectedUnit)
			{					
				StorageElementPrefab.SetActive(true);
				unitStorageElement.SetUIElement (MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.selectedUnit.unitData, null);

			}
			else
			{
				StorageElementPrefab.SetActive(false);
			}

			ButtonEngineBody.SetActive(true);
			// With a car present the groups follow game state. Without one, SetButtons(false)
			// hides the engine and body groups, while the other buttons still follow their own
			// state.
			SetButtons (true);
		}
		else
		{
			ButtonEngineBody.SetActive(false);
			SetButtons (false);
		}
	}
}
