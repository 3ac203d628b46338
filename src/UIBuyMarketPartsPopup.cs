/*
 * Offers to buy every repair part missing for a repair order. The price is the missing parts'
 * money cost plus a gold fee derived from it. SetPartsCost must run first, since it stores the
 * order and both costs that OnClickYes charges. When funds fall short, it opens a top-up popup
 * that calls OnClickYes again, and it closes itself in every branch.
 */
using UnityEngine;

public class UIBuyMarketPartsPopup : MonoBehaviour
{
    private int partsCost;
    private int goldCost;

    public UILabel PartsCostLabel;
    public UILabel PartsGoldCostLabel;

    private RepairOrderBrinenex currentRepairOrder;

    public void SetPartsCost(RepairOrderBrinenex repairOrder)
    {
        this.currentRepairOrder = repairOrder;
        int missingCost = MonoBehaviourSingleton<GameLogic>.Instance.unitWarehouseStorage.GetMissingUnitsCost(currentRepairOrder);
        this.partsCost = missingCost;
        if (missingCost > 0)
        {
            // The gold fee is one gold per full 500 of missing cost plus 10; for example, 1234
            // gives 2 + 10 = 12.
            this.goldCost = (int)(missingCost / 500f) + 10;
        }
        else
        {
            // With nothing missing (zero or a negative result), no gold is charged.
            this.goldCost = 0;
        }
        this.PartsCostLabel.text = missingCost.ToString();
        this.PartsGoldCostLabel.text = this.goldCost.ToString();
    }

    void OnEnable()
    {
        HardwareButtonService.AddListener(OnClose);
    }
    void OnDisable()
    {
        HardwareButtonService.RemoveListener(OnClose);
    }

    /// <summary>
    /// Gold is checked before money, so a player short on both sees the in-app popup first.
    /// </summary>
    public void OnClickYes() {
        if (MonoBehaviourSingleton<GameLogic>.Instance.Gold >= this.goldCost)
        {
            if (MonoBehaviourSingleton<GameLogic>.Instance.Money >= this.partsCost)
            {
                MonoBehaviourSingleton<GameLogic>.Instance.Gold -= this.goldCost;
                MonoBehaviourSingleton<GameLogic>.Instance.Money -= this.partsCost;
                // The spent parts money is added to the PartsBuyCost trophy counter before the
                // trophy manager is notified.
                MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyList[(int)TrophyType.PartsBuyCost] += this.partsCost;
                ASingleton<TrophyManager>.Instance.OnTrophy(TrophyType.PartsBuyCost);
                MonoBehaviourSingleton<GameLogic>.Instance.unitWarehouseStorage.BuyAllMissingUnits(currentRepairOrder);

            }
            else {
                // Asks the gold-to-money popup to cover only the shortfall, with OnClickYes as the
                // retry; the stored order and costs stay set after closing, so the retry uses
                // them.
                MonoBehaviourSingleton<UIManager>.Instance.GoldToMoneyPopupUI.ShowBuy(this.partsCost - MonoBehaviourSingleton<GameLogic>.Instance.Money, this.OnClickYes);

            }
        }
        else
        {
            MonoBehaviourSingleton<UIManager>.Instance.ShowInAppPopup(this.OnClickYes);
        }
        // Runs on success and on both shortfall paths, so the popup always hides after a click.
        this.OnClose();
    }

    public void OnClose()
    {
        this.gameObject.SetActive(false);
    }
}
