/*
 * Central garage controller, kept as a singleton. Awake loads the save data and mirrors its stored
 * repair orders into parkingRepairOrderList. Money, gold, tools level and parking size are
 * properties that write through to the save data and save on every set. AddCarToParking creates
 * orders, and MoveCarToGarage spawns the order's car prefab into carContainer and binds its
 * CarBrinenex. RemoveCarFromParking either sells at once or starts a timed auction that Update
 * finishes. Static properties load shared assets from Resources on first use and cache them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameLogic : MonoBehaviourSingleton<GameLogic>
{
    /// <summary>
    /// These static caches outlive this instance. Each getter below loads its asset by name when
    /// its cache is null, so a missing asset is looked up again on every access.
    /// </summary>
    static UnitDataManagerBrinenex _UnitDataManager;
    static CarsDataListBrinenexSO _CarListManager;
    static GameLogicManager _GameLogicManager;
    static SpriteManager _SpriteManager;
    [SerializeField]
    public UnitStorageBrinenex unitWarehouseStorage;
    [SerializeField]
    public UnitStorageBrinenex unitMarketStorage;
    public List<RepairOrderBrinenex> parkingRepairOrderList;
    public Transform carContainer;
    [HideInInspector]
    public GameObject currentCar;
    /// <summary>
    /// Static and shared by all instances. While it holds any unit, SetAssemblyMode and
    /// SetDisassemblyMode do nothing.
    /// </summary>
    public static List<UnitBrinenex> attachingDetechingUnits = new List<UnitBrinenex>();
    public bool isDisassemblyMode = true;
    public CarBrinenex carBrinenex;
    public RepairOrderBrinenex currentRepairOrder;
    UIManager uiManager;
    public static UnitDataManagerBrinenex UnitDataManager
    {
        get
        {
            if (_UnitDataManager == null)
            {
                _UnitDataManager = Resources.Load<UnitDataManagerBrinenex>("UnitDataManagerBrinenex");
            }
            return _UnitDataManager;
        }
        set { _UnitDataManager = value; }
    }
    public static CarsDataListBrinenexSO CarListManager
    {
        get
        {
            if (_CarListManager == null)
            {
                _CarListManager = Resources.Load<CarsDataListBrinenexSO>("CarsDataListBrinenexSO");
            }
            return _CarListManager;
        }
        set { _CarListManager = value; }
    }

    public static GameLogicManager GameLogicManager
    {
        get
        {
            if (_GameLogicManager == null)
            {
                _GameLogicManager = Resources.Load<GameLogicManager>("GameLogicManager");
            }
            return _GameLogicManager;
        }
        set { _GameLogicManager = value; }
    }

    public static SpriteManager SpriteManager
    {
        get
        {
            if (_SpriteManager == null)
            {
                _SpriteManager = Resources.Load<SpriteManager>("SpritesManager");
            }
            return _SpriteManager;
        }
        set { _SpriteManager = value; }
    }

    public int ParkingSize
    {
        get
        {
            return MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ParkingSize;
        }
        set
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ParkingSize = value;
            MonoBehaviourSingleton<PersistenceData>.Instance.Save();
        }
    }

    /// <summary>
    /// True when at least one parking slot is free: a size of 3 with 2 orders gives true, and with
    /// 3 orders gives false.
    /// </summary>
    public bool IsParkingEmpty()
    {
        return ParkingSize > parkingRepairOrderList.Count;
    }
    public EngineTypeBrinenex currentEngineType
    {
        get{
            if(currentRepairOrder != null)
            {
                return currentRepairOrder.carDataPreset.engineType;
            }
            // ALL is returned when no order is in the garage.
            return EngineTypeBrinenex.ALL;
        }
    }

    public static bool isAtachingDetaching
    {
        get
        {
            return attachingDetechingUnits.Count > 0;
        }
    }

    public float DeatachTime
    {
        get
        {
            // Either upgrade halves the detach time from 1.0 to 0.5 seconds. AtachTime below
            // likewise drops from 0.8 to 0.4.
            if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.FasterTools || MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle)
            {
                return 0.5f;
            }
            else
            {
                return 1.0f;
            }
        }
    }

    public float AtachTime
    {
        get
        {
            if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.FasterTools || MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle)
            {
                return 0.4f;
            }
            else
            {
                return 0.8f;
            }
        }
    }

    public int Money
    {
        get
        {
            return MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Money;
        }
        // Every assignment saves, so Money += x reads the value, then writes it and saves once.
        set
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Money = value;
            MonoBehaviourSingleton<PersistenceData>.Instance.Save();
        }
    }

    public int Gold
    {
        get
        {
            return MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Gold;
        }
        set
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Gold = value;
            MonoBehaviourSingleton<PersistenceData>.Instance.Save();
        }
    }

    public int ToolsLevel
    {
        get
        {
            return MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel;
        }
        set
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel = value;
            MonoBehaviourSingleton<PersistenceData>.Instance.Save();
        }
    }

    void Awake()
    {
        // The save data must be loaded before anything below reads it.
        if (!MonoBehaviourSingleton<PersistenceData>.Instance.wasLoaded)
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.Load();
        }

        currentRepairOrder = null;
        // A new list holding the same order objects as the save data, so a removal must update
        // both lists, as RemoveCarFromParking does.
        parkingRepairOrderList = new List<RepairOrderBrinenex>();
        List<RepairOrderBrinenex> repairOrderList = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.repairOrders;
        for (int i = 0; i < repairOrderList.Count; i++)
        {
            parkingRepairOrderList.Add(repairOrderList[i]);
        }

        // Warehouse storage is the saved object itself, while market storage is created anew on
        // every Awake.
        unitWarehouseStorage = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.unitWarehouseStorage;
        unitMarketStorage = new UnitStorageBrinenex(UnitStorageType.MarketUnit);
        uiManager = MonoBehaviourSingleton<UIManager>.Instance;
        // The task button stays disabled until MoveCarToGarage enables it.
        uiManager.taskButton.enabled = false;
        uiManager.taskButton.SetState(UIButtonColor.State.Disabled, true);
    }

    void Start()
    {
        MapBarnLogic.OnGameStartRefreshBarns();
    }

    public void CleanMemory()
    {
        // Stopping any running cleanup first keeps at most one in progress. StartCoroutine is
        // skipped when the object is inactive, because Unity does not run coroutines there.
        StopCoroutine("Do_CleaningMemory");
        if(gameObject.activeSelf)
        StartCoroutine("Do_CleaningMemory");
    }

    IEnumerator Do_CleaningMemory()
    {
        // Waiting until the end of the frame lets objects destroyed this frame go away first, so
        // their assets count as unused.
        yield return new WaitForEndOfFrame();
        AsyncOperation op = Resources.UnloadUnusedAssets();
        Debug.Log("Do_CleaningMemory");
        while (!op.isDone)
        {
            yield return null;
        }
        yield return null;
        // The garbage collection runs only after the unload finishes and one more frame passes.
        System.GC.Collect();
        Debug.Log("Do_CleaningMemory Finish");
    }

    public void ClearCarContainer()
    {
        int count = carContainer.childCount;
        bool wasRemove = false;
        // Destroy is deferred to the end of the frame, so childCount and the child indices stay
        // valid throughout the loop.
        for (int i = count - 1; i >= 0; i--)
        {
            Transform child = carContainer.GetChild(i);
            if (child)
            {
                wasRemove = true;
                Destroy(child.gameObject);
            }
        }
        // Cleanup runs only if a child was actually destroyed.
        if(wasRemove)
        {
            CleanMemory();
        }
    }

    public GameObject SpawnCar(string prefabName)
    {
        // The old car is cleared even when the name is empty or the prefab is missing. In that
        // case currentCar stays null and the method returns null.
        ClearCarContainer();
        currentCar = null;
        if (!string.IsNullOrEmpty(prefabName))
        {
            // Example: prefab name Pickup loads Cars/Pickup from Resources.
            string carResourcePath = Declarations.PATH_CARS + prefabName;
            GameObject carPrefab = Resources.Load<GameObject>(carResourcePath);
            if (carPrefab)
            {
                GameObject carGo = Instantiate(carPrefab, carContainer);
                carGo.transform.localPosition = Vector3.zero;
                currentCar = carGo;
                currentCar.SetActive(true);
                return carGo;
            }
        }
        return null;
    }

    public void SetAssemblyMode()
    {
        // Ignored while any unit is attaching or detaching, so the mode cannot change in the
        // middle of that action.
        if (isAtachingDetaching)
        {
            return;
        }
        if (MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex != null)
        {
            isDisassemblyMode = false;
            MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.SetAssemblyMode();
        }
    }

    public void SetDisassemblyMode()
    {
        if (isAtachingDetaching)
        {
            return;
        }
        if (MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex != null)
        {
            isDisassemblyMode = true;
            MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.SetDissemblyMode();
        }
    }

    public void SetBodyColorId(int colorId, int colorPrice = 0)
    {
        if (MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex != null)
        {
            MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.RemoveSzpachlaAnim(colorId, colorPrice);
        }
    }

    public void OnClickEngine()
    {
        // The toggle runs as a callback of the loading screen rather than immediately.
        MonoBehaviourSingleton<UIManager>.Instance.LoadingScreen.SetEnabled(ExecuteClickEngine, true);
    }

    void ExecuteClickEngine()
    {
        if (carBrinenex != null)
        {
            // The body container's visibility decides the direction. If the body is visible, the
            // engine is shown and ShowGarage gets false; otherwise the body is shown and
            // ShowGarage gets true.
            if (carBrinenex.bodyContainer.activeSelf)
            {
                carBrinenex.ShowEngine();
                uiManager.ShowGarage(false);
            }
            else
            {
                carBrinenex.ShowBody();
                uiManager.ShowGarage(true);
            }
        }
    }

    public bool IsEngineVisible()
    {
        if (carBrinenex != null)
        {
            return carBrinenex.engineContainer.activeSelf;
        }
        return false;
    }

    public void OnClickEngineExplode()
    {
        if (carBrinenex != null)
        {
            carBrinenex.ToggleExplodeEngine();
        }
    }

    void MoveCarToGarage()
    {
        uiManager.taskButton.SetState(UIButtonColor.State.Normal, true);
        uiManager.taskButton.enabled = true;
        // Assumes the prefab exists and has CarBrinenex; a null here throws.
        GameObject carGo = SpawnCar(currentRepairOrder.carDataPreset.carResourceName);
        carBrinenex = carGo.GetComponent<CarBrinenex>();
        carBrinenex.SetEngineType(currentRepairOrder.carDataPreset.engineType);
        carBrinenex.SetOrder(currentRepairOrder);
        carBrinenex.StartOrder();
        SetDisassemblyMode();
        uiManager.ShowGarage(true);
        // A repair status below 100 plays the broken-engine sound; 100 or more plays the
        // fine-engine sound.
        if (currentRepairOrder.GetReparirStatus() < 100)
        {
            MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(SoundTypeBrinenex.BrokenEngine);
        }
        else
        {
            MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(SoundTypeBrinenex.FineEngine);
        }
    }

    public void MoveCarToGarage(RepairOrderBrinenex newRepairOrder, bool instant = false)
    {
        // Set first because the parameterless overload reads currentRepairOrder, whether it runs
        // now or later from the loading screen.
        currentRepairOrder = newRepairOrder;

        if (instant)
        {
            MoveCarToGarage();
        }
        else
        {
            uiManager.LoadingScreen.SetEnabled(MoveCarToGarage, true);
        }
    }

    public RepairOrderBrinenex AddCarToParking(int carId, int carColorId, int price, float carDamage = 0f)
    {
        RepairOrderBrinenex order = new RepairOrderBrinenex();
        order.Generate(carId, carColorId, price, carDamage);
        parkingRepairOrderList.Add(order);
        // The barn-buy trophy counter is incremented in place, and its new value is logged as the
        // number of cars bought.
        int cars = (int)++MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyList[(int)TrophyType.BarnBuyCount];
        int inapCount = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.InappsCount;
        MonoBehaviourSingleton<FlurryLogic>.Instance.LogCarBuy(cars, ParkingSize, Money, Gold, ToolsLevel, inapCount, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle);
        ASingleton<TrophyManager>.Instance.OnTrophy(TrophyType.BarnBuyCount);
        // Saved once at the end, after the order and the counters have changed.
        MonoBehaviourSingleton<PersistenceData>.Instance.Save();
        return order;
    }

    public void RemoveCarFromParking(RepairOrderBrinenex carRepair, bool instant)
    {
        if (instant)
        {
            // Goes through the Money setter, which saves immediately.
            MonoBehaviourSingleton<GameLogic>.Instance.Money += carRepair.SellPrice;
            SellCarType sellType = carRepair.sellCarType;
            int cars = ++MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.RepairedCars;
            int inapCount = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.InappsCount;
            MonoBehaviourSingleton<FlurryLogic>.Instance.LogCarSell(cars, sellType, ParkingSize, Money, Gold, ToolsLevel, inapCount, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle);
            FileLoaderEditorHelper.RemoveSpriteFile(carRepair.carSpriteFileName, true);
            // Removed from both lists, since the parking list is a separate list over the same
            // orders.
            parkingRepairOrderList.Remove(carRepair);
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.repairOrders.Remove(carRepair);
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyList[(int)TrophyType.CarSellIncome] += carRepair.SellPrice;
            ASingleton<TrophyManager>.Instance.OnTrophy(TrophyType.CarSellIncome);
        }
        else
        {
            // Starts an auction instead: SellFinish is set to now plus SellAuctionTime hours, and
            // Update later sells the order with instant set to true. For example, a
            // SellAuctionTime of 2 set at 14:00 ends at 16:00.
            carRepair.SellFinish = System.DateTime.Now.AddHours(GameLogic.GameLogicManager.SellAuctionTime);
        }
        // An order that is sold or put up for auction while in the garage also takes its car out
        // of the garage.
        if (carRepair == currentRepairOrder)
        {
            RemoveCarFromGarage();
        }
        
        MonoBehaviourSingleton<PersistenceData>.Instance.Save();
    }

    float auctionCheckTimer;
    void Update()
    {
        // Checks about once a second. The timer resets to 0, dropping the part above one second.
        auctionCheckTimer += Time.deltaTime;
        if (auctionCheckTimer > 1.0f)
        {
            auctionCheckTimer = 0;
            // Iterates backwards because RemoveCarFromParking removes the order from this list.
            for (int i = parkingRepairOrderList.Count - 1; i >= 0; i--)
            {
                // A SellFinish of DateTime.MinValue means no auction is running. Only a set time
                // that has already passed triggers the sale, compared in local time.
                if (System.DateTime.Compare(parkingRepairOrderList[i].SellFinish, System.DateTime.MinValue) > 0 
                    && parkingRepairOrderList[i].SellFinish < System.DateTime.Now)
                {
                    RemoveCarFromParking(parkingRepairOrderList[i], true);
                }
            }
        }
    }

    public void RemoveCarFromGarage()
    {
        // Nothing happens without a spawned car; in that case currentRepairOrder is left as it is.
        if (currentCar != null)
        {
            uiManager.ShowGarage(true);
            currentRepairOrder = null;
            uiManager.taskButton.SetState(UIButtonColor.State.Disabled, true);
            uiManager.taskButton.enabled = false;
            ClearCarContainer();
        }
    }

    public void ToogleCarCleanDirty()
    {
        // Only logs; no state changes.
        Debug.Log("Toggle Clean Dirty");
    }
}
