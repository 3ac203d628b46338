/*
 * Runs the barn purchase popup on the map: it shows the barn's price, countdown, car condition and
 * three candidate cars with win chances. Buying spends money and starts a spin that picks one car
 * by a weighted random roll, or car 0 in the tutorial barn, then animates a highlight cycling over
 * the three cars until it lands on the winner. Gold bids move chance toward one car, and respins
 * cost gold. The won car is committed to parking when the popup is disabled or the car is
 * delivered, and the barn is removed from save data.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class UIMapBuyPopup : MonoBehaviour {
    public MapBarnLogic mapBarnLogic;    
    public UILabel barnPriceLabel;
    public UILabel barnTimeLabel;    
    public UILabel carStateLabel;
    public UILabel spinValueLabel;
    public UI2DSprite backgroundSprite;
    public UIButton buyButton;
    public UIButton spinButton;
    public UIButton repairButton;
    public UIButton buyTools;
    public MapBuyPopupCarUI[] cars;
    /// <summary>
    /// Index of the won car. A value of 0 or more means a result is pending and will be committed
    /// to parking on disable; -1 means none.
    /// </summary>
    int WinCar = -1;
    /// <summary>
    /// Animation cursor: it starts at the winner index and is incremented on every spin step, so it
    /// is always read modulo 3.
    /// </summary>
    int carId = -1;
    /// <summary>
    /// Repair order created when the won car is added to parking, kept so the deliver click moves
    /// that same car to the garage.
    /// </summary>
    RepairOrderBrinenex newRepairOrder;

    // Use this for initialization
    void Start() {
    }

    bool spinCar = false;
    float dt = 0, stepTimer = 0;
    /// <summary>
    /// Builds up toward the one-second refresh of the countdown label.
    /// </summary>
    float dtTime = 0;
    /// <summary>
    /// Highlight moves made in the current spin, from 0 to 15.
    /// </summary>
    int steps = 0;
    
    // Update is called once per frame
    void Update() {
        if (spinCar) {
            dt += Time.deltaTime;
            stepTimer += Time.deltaTime;
            if (steps < 15) {
                // Pacing slows slightly as the spin goes on: step 0 gives speed 0.5 and a 0.2 s
                // wait, step 14 gives speed 0.675 and about 0.214 s.
                float speed = (0.2f + (0.005f * steps)) * 2.5f;
                if (stepTimer >= (0.2f + (0.001 * steps))) {
                    stepTimer = 0;
                    
                    steps++;                    
                    // Fifteen moves from the winner index land back on it, because 15 % 3 == 0:
                    // winner 2 ends with carId 17, and 17 % 3 = 2.
                    cars[(++carId) % 3].PlayScale(speed);
                    Debug.Log("Popup:"+ carId);
                }
            }
            // The spin ends once all 15 moves are done and the current car's scale tween is at
            // least halfway. The buttons then unlock, and bids are re-enabled except in the
            // tutorial barn.
            if (steps >= 15 && cars[carId % 3].GetTweenFactor() >= 0.5f) {
                spinCar = false;
                cars[carId % 3].StopScale();
                Debug.Log("END Popup:" + carId);
                if (!mapBarnLogic.TutorialBarn) {
                    for (int i = 0; i < 3; i++) {
                        cars[i].EnableBid(true);
                    }
                }
                cars[carId % 3].SetWinningGlow(true);
                spinButton.enabled = true;
                repairButton.enabled = true;
                spinButton.SetState(UIButtonColor.State.Normal, false);                
                repairButton.SetState(UIButtonColor.State.Normal, false);
            }
        }

        dtTime += Time.deltaTime;
        // OnEnable sets dtTime to 2, so the label refreshes on the first frame instead of after a
        // second.
        if (dtTime >= 1d)
        {
            dtTime = 0;
            TimeSpan span = mapBarnLogic.EndTime - System.DateTime.Now;
            if (span.TotalSeconds > 0)
            {
                // Shows the time left until the barn's EndTime as hours, minutes and seconds; once
                // it has passed, the localized last_chance text is shown.
                barnTimeLabel.text = span.Hours.ToString("00") + ":" + span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
            }
            else
            {
                barnTimeLabel.text = Localization.Get("last_chance");
            }
        }
    }

    void OnEnable() {
        dtTime = 2;
        // Clear glow, bid state and scaling left over from a previous spin.
        spinCar = false;
        // While the popup is open, the back button closes it through the loading screen; the
        // listener is removed in OnDisable.
        HardwareButtonService.AddListener(OnBackClick);
        UIManager.Instance.OnShowPopupWindowMap(true);
        for (int i = 0; i < 3; i++) {                    
            cars[i].SetWinningGlow(false);
            cars[i].EnableBid(true);
            cars[i].StopScale();
        }
        // Tools gate: when ToolsLevel - 1 < BarnLevel, only the buy-tools button is shown.
        // ToolsLevel 2 with BarnLevel 2 gives 1 < 2, so it is gated; ToolsLevel 3 gives 2 < 2, so
        // buying is allowed. ToolsLevel 0 is never gated.
        if((PersistenceData.Instance.SaveData.ToolsLevel - 1) < mapBarnLogic.BarnLevel && PersistenceData.Instance.SaveData.ToolsLevel != 0)
        {
            buyTools.gameObject.SetActive(true);
            buyButton.gameObject.SetActive(false);
            barnPriceLabel.gameObject.SetActive(false);
            barnTimeLabel.gameObject.SetActive(false);
            spinButton.gameObject.SetActive(false);
            repairButton.gameObject.SetActive(false);
            carStateLabel.gameObject.SetActive(false);
        }
        else
        {
            buyTools.gameObject.SetActive(false);
            buyButton.gameObject.SetActive(true);
            barnPriceLabel.gameObject.SetActive(true);
            barnTimeLabel.gameObject.SetActive(true);
            spinButton.gameObject.SetActive(false);
            repairButton.gameObject.SetActive(false);
            carStateLabel.gameObject.SetActive(true);
        }        
    }

    void OnDisable() {
        // Closing after a spin commits the won car: it goes to parking and the map barns refresh.
        // AddCarToParking resets WinCar, so this happens once.
        if (WinCar >= 0) {
            newRepairOrder = AddCarToParking();
            UIManager.Instance.MapUI.GetComponent<MapUI>().RefreshBarns();
        }
        UIManager.Instance.OnShowPopupWindowMap(false);
        HardwareButtonService.RemoveListener(OnBackClick);
        
    }

    public void OnBackClick() {
        UIManager.Instance.LoadingScreen.SetEnabled(new Action(ExecuteClose));
    }

    void ExecuteClose() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// mapBarnLogic must be set before the popup is enabled because OnEnable reads BarnLevel. Setup
    /// runs behind the loading screen, and activating the popup is its last step.
    /// </summary>
    public void SetMapBarnLogic(MapBarnLogic elem) {
        mapBarnLogic = elem;
        UIManager.Instance.LoadingScreen.SetEnabled(new Action(SetMapBuyPopup));
    }

    void SetMapBuyPopup() {        
        backgroundSprite.sprite2D = GameLogic.SpriteManager.GetSprite("barn_bg_" + mapBarnLogic.barnSpriteId);
        // Respin price is (spinCount + 1) * 10: 10 for the first respin, then 20, and so on.
        spinValueLabel.text = ((mapBarnLogic.spinCount + 1) * 10).ToString();
        barnPriceLabel.text =  mapBarnLogic.BarnPrice.ToString("N0") + " $";
        // Condition is shown as the undamaged percentage capped at 95: PartsDamage 0.3 shows 70%,
        // and 0 shows 95%.
        carStateLabel.text = Mathf.Min((1 - mapBarnLogic.PartsDamage) * 100, 95) + "%";
        for (int i = 0; i < mapBarnLogic.BarnCarCount(); i++) {

		    // Too few car slots or a missing barn car aborts before activation, so the popup stays
		    // hidden.
		    if (cars.Length < mapBarnLogic.BarnCarCount() || mapBarnLogic.GetBarnCar(i) == null) {
				Debug.LogError("Buy CAR ERROR UI UIMapBuyPopup");
				return;
			}
            // Bid price is 2 + bidCount * 2: 2 for the first bid, then 4.
            cars[i].SetCarValue(mapBarnLogic.GetBarnCar(i), mapBarnLogic.BarnCarChance[i], 2 + mapBarnLogic.bidCount * 2, this);            
        }
        gameObject.SetActive(true);
    }

    MapBuyPopupCarUI currentCar;

    /// <summary>
    /// Retries the bid on the car remembered when gold ran short, once the in-app popup reports
    /// success.
    /// </summary>
    public void OnCarBidInApp()
    {
        OnCarBid(currentCar);
    }

    public void OnCarBid(MapBuyPopupCarUI car) {
        // A car already at the 90 cap cannot be bid on, and nothing is charged.
        for (int i = 0; i < 3; i++) {
            if(cars[i] == car)
            {
                if (mapBarnLogic.BarnCarChance[i] >= 90)
                {
                    return;
                }
            }
        }
        // Gold is charged before any chance changes. When gold is short, the car is stored and the
        // in-app popup is opened with a retry.
        if (GameLogic.Instance.Gold >= (2 + mapBarnLogic.bidCount * 2)) {
            GameLogic.Instance.Gold -= (2 + mapBarnLogic.bidCount * 2);
        } else {
            currentCar = car;
            UIManager.Instance.ShowInAppPopup(OnCarBidInApp);
            return;
        }             

        mapBarnLogic.bidCount++;
        // Donors are the other cars still above the floor of 5; they share the 4 points the bid
        // target gains.
        int donorCount = 0;
        for (int i = 0; i < 3; i++) {
            if(cars[i] == car)
            {
                continue;
            }
            if (mapBarnLogic.BarnCarChance[i] > 5)
            {
                donorCount++;
            }
        }
        for (int i = 0; i < 3; i++) {
            if (cars[i] == car) {
                // The target gains 4, capped at 90: 84 becomes 88, and 87 becomes 90. Bidding on
                // the first car of 40, 30, 30 gives 44, 28, 28, so the total stays 100 while
                // donors have room.
                if (mapBarnLogic.BarnCarChance[i] < 86) {
                    mapBarnLogic.BarnCarChance[i] += 4;
                } else {
                    mapBarnLogic.BarnCarChance[i] = 90;
                }                
            } else {
                // Integer split: with two donors each loses 2, with one donor it loses 4;
                // donorCount is 0 when both others are at the floor.
                if (mapBarnLogic.BarnCarChance[i] > (5 + (4/donorCount))) {
                    mapBarnLogic.BarnCarChance[i] -= 4/donorCount;
                } else {
                    // A donor that cannot lose its full share is clamped to the floor: 6 with a
                    // share of 2 becomes 5.
                    mapBarnLogic.BarnCarChance[i] = 5;
                }   
            }
        }
        // Refresh all three cars with the new chances and the next bid price.
        for (int i = 0; i < 3; i++) {
            cars[i].SetWinChance(mapBarnLogic.BarnCarChance[i], 2 + mapBarnLogic.bidCount * 2);
        }
    }

    public void OnBuyCar() {
        // Parking is checked before money. Each shortfall opens a popup whose callback runs
        // OnBuyCar again.
        if (GameLogic.Instance.IsParkingEmpty()) {
            if (GameLogic.Instance.Money >= mapBarnLogic.BarnPrice) {
                GameLogic.Instance.Money -= mapBarnLogic.BarnPrice;
                if (mapBarnLogic.TutorialBarn) {
                    // The tutorial barn always awards car 0.
                    SpinCar(0);
                } else {
                    SpinCar();
                }
                buyButton.gameObject.SetActive(false);
                barnPriceLabel.gameObject.SetActive(false);
                barnTimeLabel.gameObject.SetActive(false);
                carStateLabel.gameObject.SetActive(false);
                spinButton.gameObject.SetActive(true);
                repairButton.gameObject.SetActive(true);
                // Spin and repair buttons are visible but locked until Update finishes the
                // animation.
                spinButton.SetState(UIButtonColor.State.Disabled, true);
                repairButton.SetState(UIButtonColor.State.Disabled, true);
                spinButton.enabled = false;
                repairButton.enabled = false;
            } else {
                UIManager.Instance.GoldToMoneyPopupUI.ShowBuy(mapBarnLogic.BarnPrice - GameLogic.Instance.Money, new Action(OnBuyCar));
            }
        } else {
            UIManager.Instance.ParkingSlotBuyUI.GetComponent<UIParkingSlotBuy>().ShowBuyParkingSlot(new Action(OnBuyCar));
        }
    }

    public void OnSpinCarClick() {
        // Needs strictly more gold than the price; otherwise the in-app popup retries. A paid
        // respin raises spinCount, so the label moves from 10 to 20.
        if (GameLogic.Instance.Gold > ((mapBarnLogic.spinCount + 1) * 10)) {
            GameLogic.Instance.Gold -= ((mapBarnLogic.spinCount + 1) * 10);
            mapBarnLogic.spinCount++;
            spinValueLabel.text = ((mapBarnLogic.spinCount + 1) * 10).ToString();
            SpinCar();
        } else {
            UIManager.Instance.ShowInAppPopup(OnSpinCarClick);
        }
    }


    void SpinCar(int forceWin = -1) {
        GetComponent<PlaySoundBRINENEX>().PlaySound();
        spinButton.gameObject.SetActive(true);
        repairButton.gameObject.SetActive(true);
        spinButton.SetState(UIButtonColor.State.Disabled, false);
        repairButton.SetState(UIButtonColor.State.Disabled, false);
        spinButton.enabled = false;
        repairButton.enabled = false;
        // Index 1 is kept as the winner if the roll passes all three chances.
        WinCar =carId= 1;
        if (forceWin < 0)
        {
            // The roll from 0 to 99 is walked through the chances in turn: with 50, 30, 20 and
            // roll 65, the first fails, the roll becomes 15, and 15 < 30 picks car 1.
            int roll = UnityEngine.Random.Range(0, 100);
            Debug.Log("SpinCar Value : " + roll);
            for (int i = 0; i < 3; i++)
            {
                if (roll < mapBarnLogic.BarnCarChance[i])
                {
                    WinCar = carId = i;
                    break;
                }
                roll -= mapBarnLogic.BarnCarChance[i];
            }
            Debug.Log("SpinCar Value : " + roll);
        }
        else
        {
            WinCar = carId = forceWin;
        }
        Debug.Log("SpinCar Value car: " + carId);
        // Reset the animation and start all cars scaling with bids locked; Update finishes the
        // spin.
        steps = 0;
        spinCar = true;
        dt = 0;
        for (int i = 0; i < 3; i++) {            
            cars[i].SetWinningGlow(false);
            cars[i].EnableBid(false);
            cars[i].StartScale();
        }
    }

    public void OnDeliverCarClick() {
        UIManager.Instance.LoadingScreen.SetEnabled(new Action(ExecuteDeliverCarClick));
    }

    void ExecuteDeliverCarClick()
    {
        // ShowGarageWindow deactivates this popup, so OnDisable usually has already added the car
        // and stored newRepairOrder. The null check avoids a second add, and AddCarToParking
        // returns null once carId is -1.
        UIManager.Instance.ShowGarageWindow();
        UIManager.Instance.OnShowPopupWindowMain(false);
        if (newRepairOrder == null)
        {
            newRepairOrder = AddCarToParking();
        }
        if (newRepairOrder != null)
        {
            GameLogic.Instance.MoveCarToGarage(newRepairOrder, true);
        }
    }

    RepairOrderBrinenex AddCarToParking() {                     
        if (carId > -1) {
            // Modulo 3 because carId has advanced during the animation.
            int carDataId = cars[carId % 3].carDataPreset.carDataId;
            // With int bounds the maximum is excluded, so the repair order id is 0 or 1.
            int repairOrderId = UnityEngine.Random.Range(0, 2);
            RepairOrderBrinenex newRepairOrder = GameLogic.Instance.AddCarToParking(carDataId, repairOrderId, mapBarnLogic.BarnPrice,mapBarnLogic.PartsDamage);
            // LastBarnBuy is updated only when the barn count is still at or above MaxBarns,
            // before this barn is removed.
            if (PersistenceData.Instance.SaveData.MapBarns.Count >= GameLogic.GameLogicManager.MaxBarns)
            {
                PersistenceData.Instance.SaveData.LastBarnBuy = System.DateTime.Now;
            }
                        
            Debug.Log("New Barn "+ PersistenceData.Instance.SaveData.LastBarnBuy.AddHours(GameLogic.GameLogicManager.NewBarnTime));
            
            // Removing the barn, saving and resetting both indices makes a later call return null,
            // so the car is not added twice.
            PersistenceData.Instance.SaveData.MapBarns.Remove(mapBarnLogic);            
            PersistenceData.Instance.Save();
            WinCar = carId = -1;
            return newRepairOrder;
        }
        return null;
    }

    public void OnBuyToolsClick()
    {
        UIManager.Instance.LoadingScreen.SetEnabled(new Action(ExecuteClick));
    }

    void ExecuteClick()
    {
        // Shows the garage with main buttons restored, then opens the tools panel directly without
        // a second loading screen.
        UIManager.Instance.ShowGarageWindow();
        UIManager.Instance.OnShowPopupWindowMain(false);
        UIManager.Instance.ExecuteTools();
    }
}
