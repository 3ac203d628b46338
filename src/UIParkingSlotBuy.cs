/*
 * Shows the price of one more parking slot. When gold covers it, the button deducts the price,
 * grows ParkingSize by one, runs the optional callback and closes. The price is GarageExpandBase
 * times ParkingSize: with a base of 500 and a size of 4 it costs 2000, and the next slot costs
 * 2500.
 */
using UnityEngine;
using System;

public class UIParkingSlotBuy : MonoBehaviour {

	public UILabel costLabel;
	
	System.Action SlotBuyAction;


	public void ShowBuyParkingSlot(System.Action action = null)
	{
		this.gameObject.SetActive(true);
		costLabel.text = (GameLogic.GameLogicManager.GarageExpandBase * MonoBehaviourSingleton<GameLogic>.Instance.ParkingSize).ToString();
		SlotBuyAction = action;
	}

	public void OnEnable()
	{
		HardwareButtonService.AddListener (OnClose);
	}

	public void OnDisable()
	{
		HardwareButtonService.RemoveListener (OnClose);
	}

	public void OnBuyParkingSlot()
	{
		if(MonoBehaviourSingleton<GameLogic>.Instance.Gold>=GameLogic.GameLogicManager.GarageExpandBase * MonoBehaviourSingleton<GameLogic>.Instance.ParkingSize)
		{
			MonoBehaviourSingleton<GameLogic>.Instance.Gold -= GameLogic.GameLogicManager.GarageExpandBase * MonoBehaviourSingleton<GameLogic>.Instance.ParkingSize;
			++MonoBehaviourSingleton<GameLogic>.Instance.ParkingSize;
			if(SlotBuyAction!=null)
			{
				SlotBuyAction();
			}

			OnClose();
		}
		else
		{
			// When gold falls short, the in-app popup gets this method as its retry.
			MonoBehaviourSingleton<UIManager>.Instance.ShowInAppPopup(OnBuyParkingSlot);
			return;
		}
	}

	public void OnClose()
	{
		SlotBuyAction = null;
		this.gameObject.SetActive(false);
	}
}
