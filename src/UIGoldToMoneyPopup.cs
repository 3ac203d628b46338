/*
 * Popup that covers a money shortfall by converting gold. ShowBuy stores the amount, its gold
 * price and a completion callback, then shows the popup. OnYesClick trades the gold, runs the
 * callback and closes.
 */
using System;
using UnityEngine;

public class UIGoldToMoneyPopup : MonoBehaviour
{
	public UILabel goldLabel;

	public UILabel moneyLabel;

	/// <summary>
	/// Cleared on close, so a callback never runs for a later, unrelated opening.
	/// </summary>
	private Action CompletedAction;

	private int money;

	private int gold;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void ShowBuy(int shortMoney, Action act)
	{
		money = shortMoney;
		// The gold price is money divided by the PremiumToMoney rate, rounded up by CeilToInt.
		gold = Mathf.CeilToInt(money / GameLogic.GameLogicManager.PremiumToMoney);
		CompletedAction = act;
		base.gameObject.SetActive(true);
		moneyLabel.text = money.ToString("### ### ### ###");
		goldLabel.text = gold.ToString("### ### ### ###");
	}

	private void OnEnable()
	{
        HardwareButtonService.AddListener(OnClose);
	}

	private void OnDisable()
	{
        HardwareButtonService.RemoveListener(OnClose);
	}

	public void OnYesClick()
	{
		if (MonoBehaviourSingleton<GameLogic>.Instance.Gold >= gold)
		{
			MonoBehaviourSingleton<GameLogic>.Instance.Gold -= gold;
			MonoBehaviourSingleton<GameLogic>.Instance.Money += money;
			if (CompletedAction != null)
			{
				// The caller's action runs only after the money has been added.
				CompletedAction();
			}
			OnClose();
		}
		else
		{
			// When gold is short, the in-app popup opens with this handler as its callback.
			MonoBehaviourSingleton<UIManager>.Instance.ShowInAppPopup(OnYesClick);
		}
	}

	public void OnClose()
	{
		CompletedAction = null;
		base.gameObject.SetActive(false);
	}
}
