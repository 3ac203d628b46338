/*
 * Popup for buying a new barn with gold, with a countdown to the next barn. OnEnable fills in the
 * labels and enables the OK button only while there are at most 5 barns. Update refreshes the
 * countdown once a second from LastBarnBuy plus NewBarnTime. OnFindNewBarn spends the gold, adds
 * the barn through MapUI, saves and closes. If gold is short, it opens the in-app popup instead.
 */
using System;
using UnityEngine;

public class UIFindNewBarnPopup : MonoBehaviour
{
	public UILabel nextBarnLabel;

	public UILabel GoldCostLabel;

	public UIButton OkButton;

	private int costValue;

	/// <summary>
	/// Starts at 1 so the first Update refreshes the countdown right away.
	/// </summary>
	private float dt = 1f;

	private void OnEnable()
	{
        HardwareButtonService.AddListener(OnClose);
        // This shows the raw purchase time only until the first Update replaces it.
        nextBarnLabel.text = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.LastBarnBuy.ToString();
		GoldCostLabel.text = GameLogic.GameLogicManager.FindNewBarnCost.ToString();
		// The button is turned off and back on around the state change.
		OkButton.gameObject.SetActive(false);
		// With 6 or more barns the button is disabled.
		if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.MapBarns.Count > 5)
		{
			OkButton.SetState(UIButtonColor.State.Disabled, true);
			OkButton.enabled = false;
		}
		else
		{
			OkButton.SetState(UIButtonColor.State.Normal, true);
			OkButton.enabled = true;
		}
		OkButton.gameObject.SetActive(true);
	}

	private void Update()
	{
		dt += Time.deltaTime;
		if (dt >= 1f)
		{
			dt = 0f;
			DateTime nextBarnTime = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.LastBarnBuy.AddHours(GameLogic.GameLogicManager.NewBarnTime);
			TimeSpan timeLeft = nextBarnTime - DateTime.Now;
			if (timeLeft.TotalSeconds > 0.0)
			{
				// Hours is the hours part of the span (0–23), not the total hours.
				nextBarnLabel.text = timeLeft.Hours.ToString("00") + ":" + timeLeft.Minutes.ToString("00") + ":" + timeLeft.Seconds.ToString("00");
			}
			else
			{
				nextBarnLabel.text = "--:--:--";
			}
		}
	}

	public void OnFindNewBarn()
	{
		if (MonoBehaviourSingleton<GameLogic>.Instance.Gold >= GameLogic.GameLogicManager.FindNewBarnCost)
		{
			MonoBehaviourSingleton<GameLogic>.Instance.Gold -= GameLogic.GameLogicManager.FindNewBarnCost;
			MonoBehaviourSingleton<UIManager>.Instance.MapUI.GetComponent<MapUI>().FindNewBarn();
			MonoBehaviourSingleton<PersistenceData>.Instance.Save();
			OnClose();
			return;
		}
		// This method is handed to ShowInAppPopup as its callback.
		MonoBehaviourSingleton<UIManager>.Instance.ShowInAppPopup(OnFindNewBarn);
	}

	public void OnDisable()
	{
        HardwareButtonService.RemoveListener(OnClose);
	}

	public void OnClose()
	{
		base.gameObject.SetActive(false);
	}
}
