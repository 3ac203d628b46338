/*
 * Detail popup for one tool level, opened by ShowToolsPopup from the tools window. It shows the
 * level's state and price, its tool and engine pictures, and the units whose toolsRequired equals
 * that level. Only the level right after the saved ToolsLevel can be bought; a purchase spends
 * money, saves the level, records it as trophy progress and closes the popup. Closing, by button
 * or back key, hides the popup and reopens the tools window through UIManager.OnTools.
 */
using UnityEngine;

public class UIToolsPopup : MonoBehaviour
{
    public UIToolsElement toolsElement;
	public UILabel partsNames;

	public GameObject[] toolsSprites;
	public GameObject[] enginesSprites;
	public UILabel partsName;
	public UILabel engineName;
	
	private UIManager managerUI;
	
	private bool isInit = false;
	
	/// <summary>
	/// Set by ShowToolsPopup and read by OnToolsBuyClicked.
	/// </summary>
	private int level;
	
	private void Init()
	{
		if (!isInit)
		{
			isInit = true;
			managerUI = MonoBehaviourSingleton<UIManager>.Instance;
		}
	}
	
	void OnEnable()
	{
		Init();
        HardwareButtonService.AddListener(OnClose);
		managerUI.OnShowPopupWindowMain(true);
	}
	
	void OnDisable()
	{
        HardwareButtonService.RemoveListener(OnClose);
		if (managerUI != null) 
		managerUI.OnShowPopupWindowMain(false);
	}
	
	public void OnClose()
	{
		MonoBehaviourSingleton<UIManager>.Instance.LoadingScreen.SetEnabled(OnCloseExecute);
	}
	
	private void OnCloseExecute()
	{
		gameObject.SetActive(false);
		managerUI.OnTools();
	}

    public void ShowToolsPopup(int toolsLevel)
    {
		level = toolsLevel;
		// Activated before filling, so OnEnable runs first and caches managerUI.
		gameObject.SetActive(true);
		
        int currentToolsLevel = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel + 1;
        toolsElement.SetToolsState(currentToolsLevel > toolsLevel ? ToolsEnum.ToolsDone : (currentToolsLevel == toolsLevel) ?  ToolsEnum.ToolsPrice : ToolsEnum.ToolsLocked);
        toolsElement.SetToolsPrice(GameLogic.GameLogicManager.ToolsPrice[toolsLevel]);

        // toolsSprites and enginesSprites are parallel arrays; only the pair at the shown level is
        // active.
        for (int i = 0; i < toolsSprites.Length; i++)
		{
			toolsSprites[i].SetActive(i == toolsLevel);
			enginesSprites[i].SetActive(i == toolsLevel);
		}
		
		engineName.text = Localization.Get("tools_engine_info") + Localization.Get("tools_engine_info_" + toolsLevel);
		
		// Every matching unit name is followed by ", ", the last one included.
		partsNames.text = string.Empty;
		
		var units = GameLogic.UnitDataManager.unitDataPresetList;
		for (int i = 0; i < units.Count; i++)
		{
			var unit = units[i];
			if (unit.toolsRequired == toolsLevel)
			{
				partsNames.text += Localization.Get(unit.unitName) + ", ";
			}
		}
    }
	
	public void OnToolsBuyClicked()
	{
		// Only the next level can be bought; clicks for any other level do nothing.
		if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel + 1 == level)
		{
			if (MonoBehaviourSingleton<GameLogic>.Instance.Money >= GameLogic.GameLogicManager.ToolsPrice[level])
			{
				MonoBehaviourSingleton<GameLogic>.Instance.Money -= GameLogic.GameLogicManager.ToolsPrice[level];
				MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel = level;
                // The tools trophy's progress is the owned level index itself.
                MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyList[(int)TrophyType.ToolsLevel] = level;
                MonoBehaviourSingleton<PersistenceData>.Instance.Save();
                ASingleton<TrophyManager>.Instance.OnTrophy(TrophyType.ToolsLevel);
				OnClose();
			}
			else
			{
				// Short of money: the popup offers to convert gold for the gap (e.g. price 5000
				// with 3200 money asks for 1800) and then retries this method.
				MonoBehaviourSingleton<UIManager>.Instance.GoldToMoneyPopupUI.ShowBuy(GameLogic.GameLogicManager.ToolsPrice[level] - MonoBehaviourSingleton<GameLogic>.Instance.Money, OnToolsBuyClicked);
			}
		}
	}
}
