/*
 * Container for the in-app shop. On first enable it links every child UIInAppButton back to
 * itself. When shown as a full window (isPopup false) it tells UIManager to show or hide the main
 * popup state. A successful purchase runs InAppAction and, in popup mode, closes at once.
 */
using System;
using UnityEngine;

public class UIInApps : MonoBehaviour
{
	private UIManager managerUI;

	private bool isInit;

	/// <summary>
	/// Selects popup mode: no main-window toggling, and it closes right after a purchase.
	/// </summary>
	public bool isPopup;

	public Action InAppAction;

	private void Init()
	{
		if (!isInit)
		{
			isInit = true;
			managerUI = MonoBehaviourSingleton<UIManager>.Instance;
			// Passing true also finds buttons on inactive children.
			UIInAppButton[] componentsInChildren = base.gameObject.GetComponentsInChildren<UIInAppButton>(true);
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].uiInApps = this;
			}
		}
	}

	private void OnEnable()
	{
		Init();
        HardwareButtonService.AddListener(OnClose);
		ASingleton<IAPurchase>.Instance.StartManually();
		if (managerUI != null && !isPopup)
		{
			managerUI.OnShowPopupWindowMain(true);
		}
	}

	private void OnDisable()
	{
        HardwareButtonService.RemoveListener(OnClose);
		if (managerUI != null && !isPopup)
		{
			managerUI.OnShowPopupWindowMain(false);
		}
		if (InAppAction != null)
		{
			// The action is dropped on hide, so it never runs for a later opening.
			InAppAction = null;
		}
	}

	public void OnSuccessParent()
	{
		if (InAppAction != null)
		{
			InAppAction();
		}
		// In popup mode the shop closes at once, without the loading-screen fade.
		if (isPopup)
		{
			OnCloseExecute();
		}
	}

	public void OnClose()
	{
		// The shop is hidden only after the loading screen has faded in.
		MonoBehaviourSingleton<UIManager>.Instance.LoadingScreen.SetEnabled(OnCloseExecute);
	}

	private void OnCloseExecute()
	{
		base.gameObject.SetActive(false);
	}
}
