/*
 * Lists the parking slots. It builds one element per slot of ParkingSize, filled from
 * parkingRepairOrderList or left empty, plus a final expand tile, and shows the occupancy count.
 * The list is rebuilt from scratch each time the screen is enabled, and expanding parking reloads
 * the screen by toggling it off and on. The hardware back button is registered while the screen is
 * active and closes it behind the loading screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICarParking : MonoBehaviour
{
    public UIScrollView scroll;
    public GameObject parkingElementPrefab;
    public GameObject parkingElementParent;

    public UILabel ParkingSize;

    private List<UICarParkingElementPrefab> tableChilds;
    private UITable table;
    private UIManager managerUI;

    /// <summary>
    /// Guards Init, which both Awake and OnEnable call, so setup runs only once.
    /// </summary>
    private bool isInit;

    void Awake()
    {
        this.Init();
    }

    private void Init()
    {
        if (!this.isInit)
        {
            this.isInit = true;
            // The prefab is a hidden template that is cloned for every tile.
            this.parkingElementPrefab.SetActive(false);
            this.table = this.parkingElementParent.GetComponent<UITable>();
            this.table.repositionNow = true;
            this.tableChilds = new List<UICarParkingElementPrefab>();
            this.managerUI = MonoBehaviourSingleton<UIManager>.Instance;
        }
    }

    void OnEnable()
    {
        this.Init();
        if (managerUI != null)
        {
            managerUI.OnShowPopupWindowMain(true);
        }
        this.ShowCarParkingelements();
        HardwareButtonService.AddListener(OnBackClick);
    }

    public void RefreshCarParkingUI()
    {
        // A refresh positions the scrollbar at 0.99, whereas opening the screen uses the default
        // near 0.
        ShowCarParkingelements(0.99f);
    }

    private void ShowCarParkingelements(float scoll = 0.0001f)
    {
        // The flag is always true, so every call rebuilds the list.
        bool refresh = true;
        if (refresh)
        {
            for (int i = tableChilds.Count - 1; i >= 0; i--)
            {
                GameObject.Destroy(tableChilds[i].gameObject);
            }
            tableChilds.Clear();

            List<RepairOrderBrinenex> repairOrders = MonoBehaviourSingleton<GameLogic>.Instance.parkingRepairOrderList;
            // Slots are created for ParkingSize, not for the order count; with ParkingSize 4 and 2
            // orders, 2 filled tiles, 2 empty tiles and 1 expand tile are made, and the label
            // reads "2/4".
            for (int i = 0; i < MonoBehaviourSingleton<GameLogic>.Instance.ParkingSize; i++)
            {
                if (i < repairOrders.Count)
                {
                    UICarParkingElementPrefab carParkinPrefab = NGUITools.AddChild(this.parkingElementParent, this.parkingElementPrefab).GetComponent<UICarParkingElementPrefab>();
                    carParkinPrefab.gameObject.SetActive(true);
                    carParkinPrefab.SetUICarParkingElement(repairOrders[i], false);
                    this.tableChilds.Add(carParkinPrefab);
                }
                else
                {
                    UICarParkingElementPrefab carParkinPrefab = NGUITools.AddChild(this.parkingElementParent, this.parkingElementPrefab).GetComponent<UICarParkingElementPrefab>();
                    carParkinPrefab.gameObject.SetActive(true);
                    carParkinPrefab.SetUICarParkingElement(null, false);
                    this.tableChilds.Add(carParkinPrefab);
                }
            }

            // The expand tile is always appended after the slots.
            UICarParkingElementPrefab carParkingExpandPrefab = NGUITools.AddChild(this.parkingElementParent, this.parkingElementPrefab).GetComponent<UICarParkingElementPrefab>();
            carParkingExpandPrefab.gameObject.SetActive(true);
            carParkingExpandPrefab.SetUICarParkingElement(null, true);
            this.tableChilds.Add(carParkingExpandPrefab);

            this.ParkingSize.text = repairOrders.Count.ToString() + "/" + MonoBehaviourSingleton<GameLogic>.Instance.ParkingSize.ToString();
            this.table.enabled = true;
            this.table.repositionNow = true;

            // The scroll view is reset and its bars updated before the scrollbar value is applied.
            this.scroll.ResetPosition();
            this.scroll.UpdateScrollbars();
            this.scroll.verticalScrollBar.value = scoll;
        }
    }

    public void ShowParkingSlotBuy()
    {
        MonoBehaviourSingleton<UIManager>.Instance.ParkingSlotBuyUI.GetComponent<UIParkingSlotBuy>().ShowBuyParkingSlot(this.ExpandParkingAction);
    }

    /// <summary>
    /// Runs after a parking slot is bought; the reload happens behind the loading screen.
    /// </summary>
    public void ExpandParkingAction()
    {
        managerUI.LoadingScreen.SetEnabled(this.OnReloadParking, true);
    }

    /// <summary>
    /// Deactivating and reactivating runs OnDisable and then OnEnable, which rebuilds the tiles
    /// with the new ParkingSize and registers the back listener again.
    /// </summary>
    public void OnReloadParking()
    {
        this.gameObject.SetActive(false);
        this.gameObject.SetActive(true);
    }

    public void OnBackClick()
    {

        managerUI.LoadingScreen.SetEnabled(this.Close, true);

    }


    void Close()
    {
        this.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        if (managerUI != null)
        {
            managerUI.OnShowPopupWindowMain(false);
        }

        HardwareButtonService.RemoveListener(OnBackClick);
    }
}
