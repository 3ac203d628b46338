/*
 * Fills one repair-order row with the part's localized name and a status that shows the done label
 * above 99, otherwise a percentage, e.g. 75 becomes "75%".
 */
using UnityEngine;

public class UIUnitRepairOrderElement : MonoBehaviour {
	public UILabel elementName;

	public UILabel elementIsFixed;

	public void SetRepairOrderElementUI(UnitDataBrinenex data)
	{
		elementName.text = Localization.Get(data.unitDataPreset.unitName);

		if(data.unitStatus > 99)
		{
			elementIsFixed.text = Localization.Get("car_status_done");
		}
		else
		{
			elementIsFixed.text = data.unitStatus.ToString() + "%";
		}

		elementIsFixed.gameObject.SetActive(true);
	}
}
