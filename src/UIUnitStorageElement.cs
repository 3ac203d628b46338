/*
 * Fills one storage row with a unit's name, sprite, status percentage and progress bar, a
 * status-scaled price and an optional tools level. A click on the row passes the row itself to the
 * callback given in SetUIElement.
 */
using UnityEngine;

public class UIUnitStorageElement : MonoBehaviour {

	public UILabel elementName;
	public UI2DSprite elementSprite;
	public UILabel elementState;
	public UILabel elementPrice;
	public UIProgressBar elementStateProgress;
	public UILabel elementToolsRequired;
	[System.NonSerialized]
	public UnitDataBrinenex unitDataBrinenex;

	private UIButton button;
	private System.Action<UIUnitStorageElement> actionCallback;
	
	public void SetUIElement(UnitDataBrinenex data, System.Action<UIUnitStorageElement> action = null)
	{
		unitDataBrinenex = data;

		elementName.text = unitDataBrinenex.LocalizedName;
		elementSprite.sprite2D = data.unitDataPreset.sprite;
		elementState.text = data.unitStatus.ToString() + "%";
		elementStateProgress.value = data.unitStatus / 100f;
		// Price scaled by status; price 250 at 40% shows "100$".
		elementPrice.text = (data.unitDataPreset.price *  data.unitStatus / 100).ToString() + "$";
		if(elementToolsRequired!=null)
		{
			// The shown level is one above the stored value, so 0 reads "tools_level 1".
			elementToolsRequired.text = Localization.Get("tools_level") +" " + (data.unitDataPreset.toolsRequired + 1).ToString();
		}
		button = this.gameObject.GetComponent<UIButton>();

		if(button)
		{
			EventDelegate.Add(button.onClick, OnSelfClick);
		}

		actionCallback = action;
	}
		
	public void OnSelfClick()
	{
		// With no callback given, a click does nothing.
		if(actionCallback!=null)
		{
			actionCallback(this);
		}
	}


}
