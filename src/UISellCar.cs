/*
 * Shows the sale screen for one repair order and offers three ways to sell it: free at the base
 * price, after a rewarded ad at 110%, or for gold at 125%. Without the VIP bundle, the free sale
 * shows an auction timer. SetSellCar must run with the order and the opening window before Update,
 * which reads the order's SellFinish every second. Each sell path writes SellPrice and sellCarType
 * on the order, and SellCar then removes the car from parking and, behind the loading screen,
 * OnSellClose closes or reshows the opening window. Leaving without selling goes through
 * OnCloseClick, which also serves the hardware back button registered in OnEnable.
 */
using System;
using UnityEngine;

public class UISellCar : MonoBehaviour
{
    public UILabel carNameLabel;
	public UI2DSprite carSprite;
    public UI2DSprite carMaskSprite;
    public UILabel totalCostLabel;
    public UILabel repairBonusLabel;
    public UILabel sellPriceLabel;
    public UILabel repairStatusLabel;
    public UIProgressBar repairStatusProgres;

    public UILabel freeSellTimerLabel;
    public UILabel freeSellPriceLabel;
    public GameObject freeAdditionalText;

    public UILabel adSellButtonLabel;
    public GameObject adSellSprite;
    public UILabel adSellText;
    public UILabel adsSellPriceLabel;

    public UILabel premiumSellCostLabel;
    public UILabel premiumSellPriceLabel;

    /// <summary>
    /// Order being sold, set by SetSellCar and read by Update and every sell path.
    /// </summary>
    private RepairOrderBrinenex currentRepairOrder;
    /// <summary>
    /// Window that opened this screen; cleared after each close so a later close does not reshow an
    /// old window.
    /// </summary>
    private GameObject parentWindow;
    private UIManager managerUI;

    /// <summary>
    /// Gold cost of the premium sale, put back to 20 on every enable; ChangePremiumPrice can change
    /// it while the screen is open.
    /// </summary>
    private int premiumPriceValue = 20;

    public UIWidget ButtonShowroom;

    void OnEnable()
    {
        if (managerUI == null)
        {
            managerUI = MonoBehaviourSingleton<UIManager>.Instance;
        }
        managerUI.OnShowPopupWindowMain(true);
        HardwareButtonService.AddListener(OnCloseClick);
        premiumPriceValue = 20;
        premiumSellCostLabel.text = premiumPriceValue.ToString();
        // Starting at 1 makes the first Update pass exceed the one-second threshold, so labels
        // refresh on the first frame.
        dt = 1f;
    }

    /// <summary>
    /// Seconds since the last refresh; Update acts once this passes 1 and then resets it to 0.
    /// </summary>
    float dt = 0;
    void Update()
    {
        dt += Time.deltaTime;
        if(dt > 1)
        {
            dt = 0;
            // DateTime.MinValue means no timed sale has started, so the label SetSellCar wrote is
            // kept. Hours is only the hours part of the span, so 1 h 5 min 3 s shows "01:05:03".
            if (DateTime.Compare(currentRepairOrder.SellFinish, DateTime.MinValue) > 0)
            {
                TimeSpan span = currentRepairOrder.SellFinish - DateTime.Now;
                freeSellTimerLabel.text = span.Hours.ToString("00") + ":" + span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
            }

            // Runs after the timer update, so for VIP owners the instant-sale text replaces the
            // countdown on each pass; otherwise the showroom button is visible only while a
            // rewarded ad is ready.
            if (!MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle)
            {
                if (ASingleton<AdsManager>.Instance.IsRewardReady())
                {
                    ButtonShowroom.alpha = 1;
                }
                else
                {
                    ButtonShowroom.alpha = 0;
                }
            }
            else
            {
                ButtonShowroom.alpha = 1;

                freeSellTimerLabel.text = Localization.Get("sale_instant");
                freeAdditionalText.SetActive(false);

                adSellButtonLabel.text = Localization.Get("ui_sell_now");
                adSellSprite.SetActive(false);
                adSellText.text = Localization.Get("sale_instant");
            }
        }
    }

    public void OnDisable()
    {
        HardwareButtonService.RemoveListener(OnCloseClick);
    }

	public void SetSellCar(RepairOrderBrinenex repairOrder, GameObject parentWin)
	{
        parentWindow = parentWin;
		this.currentRepairOrder = repairOrder;

        this.carNameLabel.text = this.currentRepairOrder.carDataPreset.name;
        if (FileLoaderEditorHelper.IsSpriteFileExists(repairOrder.carSpriteFileName))
        {
            this.carSprite.sprite2D = FileLoaderEditorHelper.LoadSpriteFromFile(repairOrder.carSpriteFileName);
        }
        else
        {
            this.carSprite.sprite2D = this.currentRepairOrder.carDataPreset.carSprite;
        }
        // Prices are shown as plain numbers with a " $" suffix.
        this.repairBonusLabel.text = this.currentRepairOrder.GetRepairBonusValue().ToString() + " $";
        this.sellPriceLabel.text = this.currentRepairOrder.GetSellPrice() + " $";
        this.totalCostLabel.text = this.currentRepairOrder.GetTotalCost() + " $";
        this.repairStatusLabel.text = this.currentRepairOrder.GetReparirStatus() + "%";
        // Repair status is a percentage mapped to the bar's 0–1 range, e.g. 75 becomes 0.75.
        this.repairStatusProgres.value = this.currentRepairOrder.GetReparirStatus() / 100f;

        if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle)
        {
            freeSellTimerLabel.text = Localization.Get("sale_instant");
            freeAdditionalText.SetActive(false);

            adSellButtonLabel.text = Localization.Get("ui_sell_now");
            adSellSprite.SetActive(false);
            adSellText.text = Localization.Get("sale_instant");
        }
        else
	    {
            // No sale started yet, so the full auction length is shown in hours, e.g.
            // SellAuctionTime 3 gives "03:00:00".
            if (System.DateTime.Compare(currentRepairOrder.SellFinish, System.DateTime.MinValue) == 0)
            {
                freeSellTimerLabel.text = GameLogic.GameLogicManager.SellAuctionTime.ToString("00") + ":00:00";
            }
            else
            {
                TimeSpan span = currentRepairOrder.SellFinish - DateTime.Now;
                freeSellTimerLabel.text = span.Hours.ToString("00") + ":" + span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
            }
        }

        freeSellPriceLabel.text = this.currentRepairOrder.GetSellPrice() + " $";
        // Bonus prices are truncated to int, e.g. a base of 999 shows 1098 here (from 1098.9) and
        // 1248 for premium (from 1248.75).
        adsSellPriceLabel.text = ((int)(this.currentRepairOrder.GetSellPrice() * 1.1f)).ToString() + " $";
        premiumSellPriceLabel.text = ((int)(this.currentRepairOrder.GetSellPrice() * 1.25f)).ToString() + " $";
	}
    /// <summary>
    /// The free sale is instant only for VIP owners; otherwise RemoveCarFromParking gets false.
    /// </summary>
    public void OnSellCar()
    {
        this.currentRepairOrder.SellPrice = this.currentRepairOrder.GetSellPrice();
        this.currentRepairOrder.sellCarType = SellCarType.Free;
        SellCar(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle);
    }

    /// <summary>
    /// VIP owners skip the ad and get its reward at once.
    /// </summary>
    public void OnSellCarAD()
    {
        if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle)
        {
            OnComplededReward();
        }
        else
        {
            ASingleton<AdsManager>.Instance.ShowReward(OnComplededReward);
        }
    }

    /// <summary>
    /// Ad completion callback, also called directly for VIP owners. The reward counter is
    /// incremented before logging in both cases. It then sells instantly at 110% of the base price.
    /// </summary>
    void OnComplededReward()
    {
        MonoBehaviourSingleton<FlurryLogic>.Instance.LogWatchAds(AdsManager.ADS_TYPE.REWARDED, "UNITY_SELL_CAR", ++ASingleton<AdsManager>.Instance.rewardCount);
        this.currentRepairOrder.SellPrice = (int)(this.currentRepairOrder.GetSellPrice() * 1.1f);
        this.currentRepairOrder.sellCarType = SellCarType.Ads;
        this.SellCar(true);
    }

    /// <summary>
    /// The new price lasts until the next OnEnable resets it to 20.
    /// </summary>
    public void ChangePremiumPrice(int value)
    {
        this.premiumPriceValue = value;
        this.premiumSellCostLabel.text = this.premiumPriceValue.ToString();
    }

    public void OnSellCarPremium()
    {
        if (MonoBehaviourSingleton<GameLogic>.Instance.Gold >= this.premiumPriceValue)
        {
            MonoBehaviourSingleton<GameLogic>.Instance.Gold -= this.premiumPriceValue;
            this.currentRepairOrder.SellPrice = (int)(this.currentRepairOrder.GetSellPrice() * 1.25);
            this.currentRepairOrder.sellCarType = SellCarType.Premium;
            this.SellCar(true);
        }
        else
        {
            // Not enough gold: the in-app popup gets this method as its callback so the sale can
            // be retried.
            MonoBehaviourSingleton<UIManager>.Instance.ShowInAppPopup(OnSellCarPremium);
            return;
        }
    }

    /// <summary>
    /// The car leaves parking first; the window change waits for the loading screen to call
    /// OnSellClose.
    /// </summary>
    private void SellCar(bool instant)
    {
        MonoBehaviourSingleton<GameLogic>.Instance.RemoveCarFromParking(this.currentRepairOrder,instant);
        MonoBehaviourSingleton<UIManager>.Instance.LoadingScreen.SetEnabled(OnSellClose);
    }

    /// <summary>
    /// The opener may be a repair order window, which is closed through its own method, or the
    /// parking window, which is shown again. This relies on parentWindow set by SetSellCar.
    /// </summary>
    private void OnSellClose()
    {
        UIRepairOrder repairOrderUI = parentWindow.GetComponent<UIRepairOrder>();
        if (repairOrderUI != null)
        {
            repairOrderUI.ExecureClose();
        }

        gameObject.SetActive(false);
        UICarParking carParkingUI = parentWindow.GetComponent<UICarParking>();
        if (carParkingUI != null)
        {
            carParkingUI.gameObject.SetActive(true);
        }
        parentWindow = null;
    }

    public void OnCloseClick()
    {
        // Shared by the close button and the hardware back button; the actual close waits for the
        // loading screen.
        managerUI.LoadingScreen.SetEnabled(OnClose);
    }

    /// <summary>
    /// Reshows the opener; with none, tells UIManager the popup has ended, undoing the true sent in
    /// OnEnable.
    /// </summary>
    public void OnClose()
    {
        gameObject.SetActive(false);
        if(parentWindow != null)
        {
            parentWindow.SetActive(true);
        }
        else
        {
            managerUI.OnShowPopupWindowMain(false);
        }
        parentWindow = null;
    }
}
