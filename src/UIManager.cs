using System;
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviourSingleton<UIManager>
{
    /// <summary>
    /// Execute(val) activates these and deactivates the objects in deactivate; Execute(false) swaps
    /// the two, and Set skips null entries.
    /// </summary>
    public List<GameObject> activate;
    public List<GameObject> deactivate;
    public UITweenAlpha BackgroundSprite;
    public UI2DSprite TouchFill;

    public GameObject PromotionUI;
    public GameObject TopUI;
    public GameObject MainButtonsUI;
    public GameObject RepairUI;
    public GameObject OptionsUI;
    public GameObject InAppsUI;
    public GameObject MoneyShopUI;
    public GameObject InAppsPopupUI;
    public GameObject InAppVipPackPopupUI;
    public GameObject FindNewBarnPopupUI;
    [HideInInspector]
    public UIInApps UIInApps;
    public UIColorBuyPopup ColorBuyPopupUI;
    public UIGoldToMoneyPopup GoldToMoneyPopupUI;
    public GameObject LevelUI;
    public GameObject MapBuyPopupUI;
    public GameObject TrophiesUi;
    public GameObject MapSpecialCar;    
    public GameObject MapButtonsUI;
    public GameObject MapBarnRefreshButton;
    public GameObject ParkingUI;
    public GameObject ParkingSlotBuyUI;
    public GameObject RepairOrderUI;
    public GameObject SellCarUI;
    public GameObject PartsWarehouseStorageUI;
    public GameObject PartsMarketStorageUI;
    public GameObject PartsMarketPopupUI;
    public GameObject SellWarehousePartsPopupUI;
    public GameObject ToolsUI;
    public UIToolsPopup ToolsPopupUI;
    public GameObject Workshop;
    public GameObject EngineBlueprint;

    public GameObject MapUI;
    public GameObject BuyMissingPartsPopup;
    public GameObject dialyRewards;
    public UIButton taskButton;
    public UIRepair uiRepair;
    public UILoadingScreen LoadingScreen;
    public UIRequiredInfo infoRequiredUI;
    public UIExitGameWindow exitGameWindowUI;
    public UITrophyElement trophyElementPopup;

    bool isPhotoMode = false;
    void Awake()
    {
        exitGameWindowUI.SetExitGameWindow();
    }
    void OnEnable()
    {
        // With TouchFill unassigned, OnEnable returns here and none of the startup state below is
        // applied.
        if (TouchFill == null)
            return;

        TouchFill.gameObject.SetActive(false);
        // Start from the baseline panels, with the background object active but switched off, the
        // workshop shown and promotions visible.
        Execute(true);
        BackgroundSprite.gameObject.SetActive(true);
        BackgroundSprite.SetEnabled(false, true);
        ShowGarage();
        PromotionsManager.Instance.isVisible = true;
    }
	void OnDisable()
    {
    }
    void Update()
    {
        // The daily reward is checked only after the tutorial, and only while a rewarded ad is
        // ready or the VIP bundle is owned.
        if (PersistenceData.Instance.SaveData.isTutorialCompleted)
        {
            if (AdsManager.Instance.IsRewardReady() || PersistenceData.Instance.SaveData.VipBundle)
            {
                // Days from the stored reward date to today's midnight. Each grant stores today
                // and saves, so ts is zero on the next frame and the popup opens once per day, not
                // every frame.
                TimeSpan ts = DateTime.Today - PersistenceData.Instance.SaveData.DialyRewardDate;
                if (ts.TotalDays >= 1 && ts.TotalDays < 2)
                {
                    // Exactly one day later the streak advances, capped at 4: day 2 becomes 3, and
                    // day 4 stays 4.
                    PersistenceData.Instance.SaveData.DialyRewardDay = Mathf.Min(PersistenceData.Instance.SaveData.DialyRewardDay + 1, 4);
                    PersistenceData.Instance.SaveData.DialyRewardDate = DateTime.Today;
                    PersistenceData.Instance.Save();
                    OnShowPopupWindowMain(true);
                    dialyRewards.SetActive(true);
                }
                else if (ts.TotalDays >= 2)
                {
                    // Two or more days missed reset the streak to 0; less than one day changes
                    // nothing.
                    PersistenceData.Instance.SaveData.DialyRewardDay = 0;
                    PersistenceData.Instance.SaveData.DialyRewardDate = DateTime.Today;
                    PersistenceData.Instance.Save();
                    OnShowPopupWindowMain(true);
                    dialyRewards.SetActive(true);
                }
            }
        }
    }
    public void Execute(bool val = true)
    {
        for (int i = 0; i < activate.Count; ++i)
            Set(activate[i], val);

        for (int i = 0; i < deactivate.Count; ++i)
            Set(deactivate[i], !val);
    }

    void Set(GameObject go, bool state)
    {
        if (go != null)
        {
            NGUITools.SetActive(go, state);
        }
    }

    public void OnShowPopupWindowMain(bool value = true)
    {
        // Returns in edit mode or when MapUI is unassigned, because MapUI.activeSelf is read
        // below.
        if (!Application.isPlaying || MapUI == null)
            return;

        // value true means a popup is opening, so both bars hide. On close the repair UI returns
        // only if the map is not open, and the main buttons also need uiRepair.colorsEnabled to be
        // false.
        MainButtonsUI.SetActive(!value && !MapUI.activeSelf && !uiRepair.colorsEnabled);
        RepairUI.SetActive(!value && !MapUI.activeSelf);
        BackgroundSprite.SetEnabled(value, false);
        PromotionsManager.Instance.isVisible = !value;
        // Closing a popup asks PromotionsManager to show its VIP pack popup.
        if (!value) PromotionsManager.Instance.ShowVipPackPopup();
    }

    public void OnShowPopupWindowMap(bool value = true)
    {
        PromotionsManager.Instance.isVisible = !value;
        // Map buttons come back only when the popup is closed and the map is active.
        MapButtonsUI.SetActive(!value && MapUI.activeSelf);        
        // The refresh button is shown while saved barns do not exceed MaxBarns: with MaxBarns 5,
        // five barns show it and six hide it.
        MapBarnRefreshButton.SetActive(PersistenceData.Instance.SaveData.MapBarns.Count <= GameLogic.GameLogicManager.MaxBarns);
        BackgroundSprite.SetEnabled(value, false);
    }

    public void OnBodyFixAndColors(bool value = true)
    {
        MainButtonsUI.SetActive(!value);        
        uiRepair.SetButtons(value);
    }
    
    public void ShowGarageWindow()
    {
        // Order matters: hiding the map first makes OnShowPopupWindowMap(false) hide the map
        // buttons, and OnShowPopupWindowMain(true) then leaves main buttons and repair UI hidden.
        // Callers that want them back call OnShowPopupWindowMain(false) afterwards, as the buy
        // popup does.
        MapUI.SetActive(false);
        MapBuyPopupUI.SetActive(false);                
        OnShowPopupWindowMap(false);
        OnShowPopupWindowMain(true);    
    }
    public void ShowGarage(bool value = true)
    {
        if (value)
            PromotionsManager.Instance.ShowVipPackPopup();
        // Workshop and EngineBlueprint are kept opposite: one active, the other not.
        Workshop.SetActive(value);
        EngineBlueprint.SetActive(!value);
    }

    public void ShowTouchFillBar(bool show)
    {
        // The fill is reset to zero on both show and hide, so each new press starts empty.
        if (show)
            SoundManager.Instance.PlaySound(SoundTypeBrinenex.Assembly);
        TouchFill.gameObject.SetActive(show);
        TouchFill.fillAmount = 0f;
    }


    public void UpdateTouchFillBar(float value)
    {
        // Progress is divided by the current mode's full duration: value 1.5 with DeatachTime 3
        // gives fill 0.5, reaching 1 at the full time.
        if (GameLogic.Instance.isDisassemblyMode)
            TouchFill.fillAmount = value / GameLogic.Instance.DeatachTime;
        else
            TouchFill.fillAmount = value / GameLogic.Instance.AtachTime;
    }

    #region UIActions

    public void HideAllWindows()
    {
        Execute(true);       
    }

    public void OnOptions()
    {
        Execute(true);
        OptionsUI.SetActive(true);
    }

    public void OnTools()
    {
        // The panel switch runs as the loading screen's callback. ExecuteTools is public, so it
        // can also be called directly, as the buy popup does right after returning to the garage.
        LoadingScreen.SetEnabled(new Action(ExecuteTools));
    }

    public void ExecuteTools()
    {
        Execute(true);
        ToolsUI.SetActive(true);
    }

    public void OnTrophies()
    {
        LoadingScreen.SetEnabled(new Action(ExecuteTrophies));
    }

    public void ExecuteTrophies()
    {
        Execute(true);
        TrophiesUi.SetActive(true);
    }

    public void OnInApps()
    {
        LoadingScreen.SetEnabled(new Action(ExecuteOnInApps));
    }

    void ExecuteOnInApps()
    {
        Execute(true);
        InAppsUI.SetActive(true);
    }

    public void OnMoneyShop()
    {
        LoadingScreen.SetEnabled(new Action(ExecuteOnMoneyShop));
    }

    void ExecuteOnMoneyShop()
    {
        Execute(true);
        MoneyShopUI.SetActive(true);
    }

    public void OnMap()
    {
        LoadingScreen.SetEnabled(new Action(ShowMap));
    }

    void ShowMap()
    {
        // After the baseline reset, the refresh button follows the same barn-count rule as
        // OnShowPopupWindowMap.
        Execute(true);        
        MapUI.SetActive(true);
        MapBarnRefreshButton.SetActive(PersistenceData.Instance.SaveData.MapBarns.Count <= GameLogic.GameLogicManager.MaxBarns);
        MapButtonsUI.SetActive(true);
    }


    public void OnParking()
    {
        LoadingScreen.SetEnabled(new Action(ShowParking));
    }

    void ShowParking()
    {
        Execute(true);
        ParkingUI.SetActive(true);
    }

    public void OnRepairOrder()
    {
        LoadingScreen.SetEnabled(new Action(ShowRepairOrder));
    }

    void ShowRepairOrder()
    {
        Execute(true);
        RepairOrderUI.SetActive(true);
    }

    public void OnWarehouse()
    {
        LoadingScreen.SetEnabled(new Action(ShowWarehouse));
    }

    void ShowWarehouse()
    {
        Execute(true);
        PartsWarehouseStorageUI.SetActive(true);
    }

    public void OnMarket()
    {
        LoadingScreen.SetEnabled(new Action(ShowMarket));
    }

    void ShowMarket()
    {
        Execute(true);
        PartsMarketStorageUI.SetActive(true);
    }

    public void OnRefreshBarns()
    {        
        FindNewBarnPopupUI.SetActive(true);
    }

    public void OnSpecialFind()
    {
        MapSpecialCar.SetActive(true);
    }

    public void OnCameraTogle()
    {        
        // Forwards the camera toggle to the MapUI component on the map object.
        MapUI.GetComponent<MapUI>().OnCameraTogle();
    }

    public void OnBackMap()
    {
        LoadingScreen.SetEnabled(new Action(ExecureBackMap));
    }

    void ExecureBackMap()
    {
        Execute(true);
        // Leaving the map: baseline reset, then the main buttons come back and the background is
        // switched off.
        MainButtonsUI.SetActive(true);
        BackgroundSprite.SetEnabled(false, false);        
    }
    public void ShowInAppPopup(Action sucessAction)
    {
        UIInApps UIInAppsUI = InAppsPopupUI.GetComponent<UIInApps>();
        // The success callback is stored before activation, so the popup has it as soon as it
        // shows. The buy popup passes retry methods such as OnSpinCarClick.
        UIInAppsUI.InAppAction = sucessAction;
        InAppsPopupUI.SetActive(true);
    }

    public void ShowInAppVipPackPopup(IAPurchase.IAP_TYPE vipType = IAPurchase.IAP_TYPE.IAP_VIPBUNDLE)
    {
        UIInAppVipPackPopup UIInAppVipPackPopupUI = InAppVipPackPopupUI.GetComponent<UIInAppVipPackPopup>();
        // The popup is set up for the requested pack type before it is shown.
        UIInAppVipPackPopupUI.SetVipPackPopup(vipType);
        InAppVipPackPopupUI.SetActive(true);
    }

    public void ShowToolsRequiredInfo()
    {
        // Both info helpers share infoRequiredUI and differ only in the string key passed.
        infoRequiredUI.OnShowInfo("tools_required");
    }

    public void ShowFullStorageInfo()
    {
        infoRequiredUI.OnShowInfo("storage_required");
    }

#endregion
}
