using System;
using UnityEngine;

/// <summary>
/// Renders one parking tile in one of three modes: a car with repair progress and an optional sell
/// countdown, an empty slot, or the expand-parking tile. Update refreshes the sell countdown once a
/// second while a car is present. Clicks on a car tile open either the repair order screen or the
/// sell screen behind the loading screen; other tiles open the parking slot purchase.
/// </summary>
public class UICarParkingElementPrefab : MonoBehaviour
{
    public UILabel elementName;
    public UI2DSprite elementSprite;
    public UILabel elementState;
    public UILabel elementPrice;
    public UILabel sellTime;
    public UIProgressBar elementStateProgress;
    public Sprite buySprite;
    public Sprite emptyCarSprite;

    public GameObject elementGarageOn;

    RepairOrderBrinenex repairOrder;

    UIRepairOrder repairOrderUI;
    // Use this for initialization
    void Awake()
    {
        // Caches the repair order screen that car tiles open on click.
        this.repairOrderUI = MonoBehaviourSingleton<UIManager>.Instance.RepairOrderUI.GetComponent<UIRepairOrder>();
    }

    public void SetUICarParkingElement(RepairOrderBrinenex repairOrderValue, bool Expand)
    {
        // Stored before any branch, so it is null for both empty and expand tiles; Update and the
        // click handler rely on that.
        this.repairOrder = repairOrderValue;

        if (!Expand)
        {
            if (this.repairOrder != null)
        {
            this.elementName.text = this.repairOrder.carDataPreset.name;

            // A sprite file saved for this order takes priority over the preset's default sprite.
            if (this.repairOrder != null && FileLoaderEditorHelper.IsSpriteFileExists(this.repairOrder.carSpriteFileName, true))
            {
                this.elementSprite.sprite2D = FileLoaderEditorHelper.LoadSpriteFromFile(this.repairOrder.carSpriteFileName, true);
            }
            else
            {
                this.elementSprite.sprite2D = this.repairOrder.carDataPreset.carSprite;
            }
            this.elementPrice.text = this.repairOrder.carCost.ToString();
            this.elementState.text = this.repairOrder.GetReparirStatus().ToString() + "%";
            // Repair status is a percentage converted to the bar's 0 to 1 range; 75 becomes 0.75.
            this.elementStateProgress.value = (float)(this.repairOrder.GetReparirStatus()) / 100;
            // A SellFinish later than DateTime.MinValue marks a car that is being sold, so only
            // then is the countdown shown.
            if (DateTime.Compare(repairOrder.SellFinish, DateTime.MinValue) > 0)
            {
                    this.sellTime.gameObject.SetActive(true);
                TimeSpan dateDiff = repairOrder.SellFinish - DateTime.Now;
                this.sellTime.text = dateDiff.Hours.ToString("00") + ":" + dateDiff.Minutes.ToString("00") + ":" + dateDiff.Seconds.ToString("00");
            }
            else
            {
                    sellTime.gameObject.SetActive(false);
                }

            // Highlights the tile whose order is the one currently in the garage.
            bool isCurrentGarage = MonoBehaviourSingleton<GameLogic>.Instance.currentRepairOrder != null && MonoBehaviourSingleton<GameLogic>.Instance.currentRepairOrder == repairOrder;

            this.elementGarageOn.SetActive( isCurrentGarage );
        }
        else
        {
                elementGarageOn.SetActive(false);

                this.elementName.text = Localization.Get("empty_garage_title");
            this.elementSprite.sprite2D = this.emptyCarSprite;
                this.sellTime.gameObject.SetActive(false);
                this.elementState.text = string.Empty;
            this.elementPrice.text = string.Empty;
            this.elementStateProgress.value = 0;


                // Empty slots get their UIButton disabled.
                this.GetComponent<UIButton>().enabled = false;
        }
        }
        else
        {
            this.elementGarageOn.SetActive(false);
            
            this.elementName.text = Localization.Get("parking_expand");
            this.elementSprite.sprite2D = this.buySprite;
            this.sellTime.gameObject.SetActive(false);
            this.elementState.text = Localization.Get("ui_cost");
            this.elementStateProgress.value = 0;
            // The expansion price scales with the current size: GarageExpandBase times
            // ParkingSize, so a base of 500 with 4 slots shows 2000.
            this.elementPrice.text = (GameLogic.GameLogicManager.GarageExpandBase * MonoBehaviourSingleton<GameLogic>.Instance.ParkingSize).ToString();
        }
    }


    private float dt;
    void Update()
    {
        dt += Time.deltaTime;
        // Counts accumulated time so the countdown is recomputed about once a second.
        if (dt > 1f)
        {
            dt = 0f;
            if (this.repairOrder != null)
            {
                if (DateTime.Compare(repairOrder.SellFinish, DateTime.MinValue) > 0)
                {
                    TimeSpan dateDiff = repairOrder.SellFinish - DateTime.Now;
                    this.sellTime.text = dateDiff.Hours.ToString("00") + ":" + dateDiff.Minutes.ToString("00") + ":" + dateDiff.Seconds.ToString("00");
                }
            }
        }
    }

    public void OnClickCarParkingElement()
    {
        // Tiles without an order, both empty and expand, lead to the parking slot purchase.
        if (this.repairOrder != null)
        {
            MonoBehaviourSingleton<UIManager>.Instance.LoadingScreen.SetEnabled(this.ExecuteParkingElement, true);
        }
        else
        {
            MonoBehaviourSingleton<UIManager>.Instance.ParkingUI.GetComponent<UICarParking>().ShowParkingSlotBuy();
        }
    }

    private void ExecuteParkingElement()
    {
        MonoBehaviourSingleton<UIManager>.Instance.ParkingUI.SetActive(false);
        // A SellFinish still at or below DateTime.MinValue means the car is not being sold, so the
        // repair screen opens; otherwise the sell screen opens and receives the parking UI object.
        if (DateTime.Compare( repairOrder.SellFinish, DateTime.MinValue ) <= 0)
        {
            repairOrderUI.SetRepairOrder( repairOrder, true );
            repairOrderUI.gameObject.SetActive(true);
        }
        else
        {
            MonoBehaviourSingleton<UIManager>.Instance.SellCarUI.GetComponent<UISellCar>().SetSellCar(repairOrder, MonoBehaviourSingleton<UIManager>.Instance.ParkingUI);
            MonoBehaviourSingleton<UIManager>.Instance.SellCarUI.SetActive(true);

        }
    }
}
