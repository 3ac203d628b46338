/*
 * Lets the player pick any car from the car list and pay gold to create a barn holding it. Each
 * enable rebuilds one entry per car, defers the table and scroll layout to the next Update, and
 * dims the confirm button until a car is chosen. Confirming charges gold, saves the new barn,
 * places it on the map, closes this window and opens the barn buy popup for it.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMapCustomCar : MonoBehaviour {
    public GameObject carsParent;
    public GameObject carsElementPrefab;
    public UIScrollView scroll;
    public UILabel serchPrice;

    UITable table;
    UIAnchor anchor;
    bool scrolFix;
    List<UICarElement> tableChilds;
    UIManager uiManager;
    UICarElement currentSelected;
    public UICarElement bigCarSelected;
    public UIWidget confirmClikButton;

    /// <summary>
    /// Init can run from Awake or again later; this flag makes its setup happen once.
    /// </summary>
    bool isInit = false;

    void Awake()
    {
        Init();
    }

    void Init()
    {
        if (!isInit)
        {
            uiManager = UIManager.Instance;
            isInit = true;
            table = carsParent.GetComponent<UITable>();
            anchor = carsParent.GetComponent<UIAnchor>();
            // The prefab is a hidden template; each clone is activated on its own.
            carsElementPrefab.SetActive(false);
            tableChilds = new List<UICarElement>();
        }
    }
 
    void OnDisable() {
        HardwareButtonService.RemoveListener(OnClose);
        // Closing lets the main and map button bars return.
        uiManager.OnShowPopupWindowMain(false);
        uiManager.OnShowPopupWindowMap(false);
    }
    void OnEnable() {
        HardwareButtonService.AddListener(OnClose);
        uiManager.OnShowPopupWindowMain(true);
        uiManager.OnShowPopupWindowMap(true);
        confirmClikButton.alpha = 0.1f;
        bool firstSpawn = true;
        if (firstSpawn) {
            // Previous entries are destroyed first, so the list matches carList on every enable.
            for (int i = tableChilds.Count - 1; i >= 0; i--) {
                Destroy(tableChilds[i].gameObject);
            }
            tableChilds.Clear();
            List<CarDataPresetBrinenex> cl = GameLogic.CarListManager.carList;
            
            for (int i = 0; i < cl.Count; i++) {
                UICarElement el = NGUITools.AddChild(carsParent, carsElementPrefab).GetComponent<UICarElement>();
                el.gameObject.SetActive(true);
                el.SetCarValue(cl[i], this);
                tableChilds.Add(el);
            }
        }
        // Layout is deferred to the next Update so the table repositions with the newly added
        // children.
        scrolFix = true;
    }
    
    void Update() {
        if (scrolFix) {
            scrolFix = false;
            table.repositionNow = true;
            anchor.enabled = true;
            scroll.ResetPosition();
            scroll.UpdateScrollbars();
            scroll.UpdatePosition();
            scroll.RestrictWithinBounds(true);
            scroll.verticalScrollBar.value = 0.00001f;
        }
    }

    public void SetCurrentSelected(UICarElement newSelected) {
        currentSelected = newSelected;
        // Displayed price is (100 - chance) * 2, so chance 70 shows 60; the amount charged comes
        // from CarSerchPrice.
        serchPrice.text = ((100 - currentSelected.carDataPreset.chance) * 2).ToString();
        for (int i = 0; i < tableChilds.Count; i++) {
            // Only the selected entry shows its highlight sprite.
            tableChilds[i].selectSprite.SetActive(currentSelected == tableChilds[i]);
        }
        bigCarSelected.SetCarValue(currentSelected.carDataPreset);
        confirmClikButton.alpha = 1;
    }

    public void OnClose() {
        gameObject.SetActive(false);
    }

    public void OnDeliverCarClick() {                
        // Nothing happens until a car is selected.
        if(currentSelected == null)
        {
            return;
        }
        if (GameLogic.Instance.Gold >= GameLogic.GameLogicManager.CarSerchPrice(currentSelected.carDataPreset.chance)) {
            GameLogic.Instance.Gold -= GameLogic.GameLogicManager.CarSerchPrice(currentSelected.carDataPreset.chance);
            MapBarnLogic newBarn = new MapBarnLogic(currentSelected.carDataPreset.carLevel, currentSelected.carDataPreset.carDataId);
            PersistenceData.Instance.SaveData.MapBarns.Add(newBarn);
            MapBarnLogic.FixBarnsIs(newBarn);
            // The barn is saved before it is placed on the map.
            PersistenceData.Instance.Save();
            UIManager.Instance.MapUI.GetComponent<MapUI>().AddBarnToMap(newBarn);
            // This window closes first, then the buy popup opens for the new barn behind the
            // loading screen.
            OnClose();
            UIManager.Instance.MapBuyPopupUI.GetComponent<UIMapBuyPopup>().SetMapBarnLogic(newBarn);

        } else {
            UIManager.Instance.ShowInAppPopup(OnDeliverCarClick);
            return;
        }
    }
}
