/*
 * Button that trades a fixed amount of gold for money. GoldToMoneyId picks the entry in the shop
 * value and cost tables.
 */
using UnityEngine;

public class UIGoldToMoneyButton : MonoBehaviour
{
	/// <summary>
	/// Index into both MoneyShopValue and MoneyPremiumCost.
	/// </summary>
	public int GoldToMoneyId;

	public UILabel MoneyLabel;

	public UILabel GoldLabel;

	private int gold;

	private int money;

	private void OnEnable()
	{
		money = GameLogic.GameLogicManager.MoneyShopValue[GoldToMoneyId];
		gold = GameLogic.GameLogicManager.MoneyPremiumCost[GoldToMoneyId];
		MoneyLabel.text = money.ToString("### ### ### ###") + " $";
		GoldLabel.text = gold.ToString("### ### ### ###");
	}

	private void Update()
	{
	}

	private void OnClick()
	{
		// When gold is short, the in-app popup opens with this handler as its callback.
		if (MonoBehaviourSingleton<GameLogic>.Instance.Gold >= gold)
		{
			MonoBehaviourSingleton<GameLogic>.Instance.Gold -= gold;
			MonoBehaviourSingleton<GameLogic>.Instance.Money += money;
			MonoBehaviourSingleton<PersistenceData>.Instance.Save();
		}
		else
		{
			MonoBehaviourSingleton<UIManager>.Instance.ShowInAppPopup(OnClick);
		}
	}
}
