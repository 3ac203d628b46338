/*
 * Tools upgrade window that shows each tool level as bought, buyable or locked from the saved
 * ToolsLevel, and sells the faster-tools upgrade for gold. Clicking a level stores its index;
 * behind the loading screen, the window then closes and opens the tools popup for that level,
 * where the purchase happens. Init runs once, on the first enable, to cache the UI manager and set
 * up the faster-tools item.
 */
using System.Collections.Generic;
using UnityEngine;


public class UITools : MonoBehaviour
{
    /// <summary>
    /// Indexed by tool level; GameLogicManager.ToolsPrice needs at least as many entries.
    /// </summary>
    public List<UIToolsElement> toolsElements;
    public UIToolsElement fasterTools;
	
	private UIManager managerUI;

    private bool isInit = false;

    /// <summary>
    /// Set by OnTools1–5 and read later by OnToolsBuy, after the loading screen finishes.
    /// </summary>
    private int level;

    private void Init()
    {
        if (!isInit)
        {
            isInit = true;
            managerUI = MonoBehaviourSingleton<UIManager>.Instance;

            SetToolsState();

            // The VIP bundle counts as owning faster tools, so the item shows as done with price
            // 0.
            if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.FasterTools || MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle)
            {
                fasterTools.SetToolsState(ToolsEnum.ToolsDone);
                fasterTools.SetToolsPrice(0, true);
            }
            else
            {
                fasterTools.SetToolsState(ToolsEnum.ToolsPrice);
                fasterTools.SetToolsPrice(GameLogic.GameLogicManager.FasterToolsPrice, true);
            }
        }
    }

	void OnEnable()
	{
        Init();
        HardwareButtonService.AddListener(OnClose);
		managerUI.OnShowPopupWindowMain(true);
		
		// Rerun on every enable so a level bought in the popup shows as done when this window
		// returns.
		SetToolsState();
	}

	void OnDisable()
	{
        HardwareButtonService.RemoveListener(OnClose);
		if (managerUI != null) 
		managerUI.OnShowPopupWindowMain(false);
	}

	public void SetToolsState()
	{
        // ToolsLevel is the highest owned index, so +1 is the next buyable one: with ToolsLevel 1,
        // elements 0–1 are done, 2 has a price and 3 onward are locked.
        int currentToolsLevel = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel + 1;
        for(int i = 0; i < toolsElements.Count; ++i)
        {
            toolsElements[i].SetToolsState(currentToolsLevel > i ? ToolsEnum.ToolsDone : (currentToolsLevel == i) ?  ToolsEnum.ToolsPrice : ToolsEnum.ToolsLocked);
            toolsElements[i].SetToolsPrice(GameLogic.GameLogicManager.ToolsPrice[i]);
        }
	}

	public void OnTools1()
	{
        level = 0;
		ToolsBuy();
	}

	public void OnTools2()
	{
        level = 1;
        ToolsBuy();
	}

	public void OnTools3()
	{
        level = 2;
        ToolsBuy();
	}

	public void OnTools4()
	{
        level = 3;
        ToolsBuy();
	}

	public void OnTools5()
	{
        level = 4;
        ToolsBuy();
	}

	public void OnFasterTools()
	{
	    // Clicks are ignored once faster tools are owned or with the VIP bundle.
	    if (!MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.FasterTools 
            && !MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle)
	    {
	        if (MonoBehaviourSingleton<GameLogic>.Instance.Gold >= GameLogic.GameLogicManager.FasterToolsPrice)
	        {
                MonoBehaviourSingleton<GameLogic>.Instance.Gold -= GameLogic.GameLogicManager.FasterToolsPrice;
	            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.FasterTools = true;
                MonoBehaviourSingleton<PersistenceData>.Instance.Save();
	            fasterTools.SetToolsState(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.FasterTools ? ToolsEnum.ToolsDone : ToolsEnum.ToolsPrice);
                fasterTools.SetToolsPrice(GameLogic.GameLogicManager.FasterToolsPrice, true);
	        }
	        else
	        {
	            // Not enough gold: the in-app popup gets this method as its callback to retry.
	            MonoBehaviourSingleton<UIManager>.Instance.ShowInAppPopup(OnFasterTools);
	        }
	    }
	}

	void ToolsBuy()
	{
        MonoBehaviourSingleton<UIManager>.Instance.LoadingScreen.SetEnabled(OnToolsBuy);
	}

    public void OnToolsBuy()
    {
        // Hides this window directly, since the loading screen is already showing.
        OnCloseExecute();
        MonoBehaviourSingleton<UIManager>.Instance.ToolsPopupUI.ShowToolsPopup(this.level);
    }

	public void OnClose()
	{
        MonoBehaviourSingleton<UIManager>.Instance.LoadingScreen.SetEnabled(OnCloseExecute);
	}

    private void OnCloseExecute()
    {
        gameObject.SetActive(false);
    }
}
