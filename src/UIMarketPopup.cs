/*
 * Confirmation popup for buying a part from the market or selling one from the warehouse. It shows
 * the part, sets its labels from the storage type and runs the caller's callback on Yes. Yes does
 * not hide the popup; OnClose clears the callback and hides it, and the back button closes it
 * while it is enabled.
 */
using UnityEngine;
using System;

public class UIMarketPopup : MonoBehaviour {
    public UIUnitStorageElement unitStorageElement;
    public UILabel buySellLabel;
    public UILabel topLabel;
    UnitDataBrinenex unitDataBrinenex;  
    System.Action confirmAction;      

    public void SetMarketPopup(UnitDataBrinenex data, System.Action okAction , UnitStorageType popupType) {
        unitDataBrinenex = data;
        confirmAction = okAction;
        unitStorageElement.SetUIElement(unitDataBrinenex);
        gameObject.SetActive(true);
        // Any other storage type leaves the labels as they were.
        if (popupType == UnitStorageType.MarketUnit) {
            buySellLabel.text = Localization.Get("ui_buy");
            topLabel.text = Localization.Get("ui_buypart");
        } else if(popupType == UnitStorageType.WarehouseUnit) {
            buySellLabel.text = Localization.Get("ui_sell");
            topLabel.text = Localization.Get("ui_sellpart");
            
        }
    }

    void OnEnable() {
        HardwareButtonService.AddListener(OnClose);
    }

    void OnDisable() {
        HardwareButtonService.RemoveListener(OnClose);
    }

    public void OnClickYes() {
        if (confirmAction != null) {
            confirmAction();
        }
    }

    public void OnClose() {
        confirmAction = null;
        gameObject.SetActive(false);
    }

}
