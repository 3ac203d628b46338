/*
 * Confirmation popup that runs the opener's YesClickAction on yes; closing, also by the back
 * button, clears that action and hides the popup.
 */
using UnityEngine;

public class UISellWarehousePartsPopup : MonoBehaviour
{
    public UIToggle allPartsToggle;

    /// <summary>
    /// Set by the opener; OnClickYes does nothing while it is null and does not close the popup
    /// itself.
    /// </summary>
    public System.Action YesClickAction;

    void OnEnable()
    {
        HardwareButtonService.AddListener(OnClose);
    }

    void OnDisable()
    {
        HardwareButtonService.RemoveListener(OnClose);
    }

    public void OnClickYes()
    {
        if(YesClickAction != null)
        {
            YesClickAction();
        }
    }

    public void OnClose()
    {
        YesClickAction = null;
        gameObject.SetActive(false);
    }
}
