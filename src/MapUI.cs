/*
 * Builds the barn map screen. It creates one MapButtonElementUI per saved barn at a spawner
 * position, adds extra tutorial or runtime barns, and shows a once-a-second countdown until a new
 * barn becomes available. All created buttons are tracked in tableChilds, so RefreshBarns can
 * destroy them before rebuilding from the saved MapBarns list. Enabling and disabling the screen
 * swaps two UIManager popup-window flags in opposite directions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapUI : MonoBehaviour
{
    public GameObject camera3d;
    private Vector3 mPosition;
    private Vector3 zoomOffset;
    private Vector3 cameraBase;


    public BoxCollider2D coliderSide;

    public BoxCollider2D coliderTop;

    public float scrollSpeed = -1f;
    public float scrollSpeedTop = -6f;

    public BoxCollider raycastColider;

    private UIManager uiManager;

    public Transform cameraSide;
    public Transform cameraTop;

    public GameObject BarnMapButtonPrefab;

    public List<GameObject> mapElements;

    public GameObject barnSpawnerGroup;
    public GameObject[] barnSpawners;

    public UILabel RefreshTimer;
    /// <summary>
    /// Starts at 1 so the first Update fills the refresh timer immediately.
    /// </summary>
    private float dt = 1f;

    float zoomTweenValue;

    /// <summary>
    /// Every button this screen has created, whether from RefreshBarns, AddTutorialBarn or
    /// AddBarnToMap, so a rebuild removes them all.
    /// </summary>
    private List<MapButtonElementUI> tableChilds;

    // Use this for initialization
    void Awake()
    {
        this.uiManager = MonoBehaviourSingleton<UIManager>.Instance;

        // The prefab acts as a hidden template; each clone is activated individually after
        // NGUITools.AddChild.
        this.BarnMapButtonPrefab.SetActive(false);

        tableChilds = new List<MapButtonElementUI>();

    }

    void Start()
    {

    }

    void OnEnable()
    {
        if (this.uiManager != null)
        {
            this.uiManager.OnShowPopupWindowMain(true);
            this.uiManager.OnShowPopupWindowMap(false);
        }

        // The static barn refresh runs before the rebuild, so the buttons reflect the barn list as
        // it stands after that refresh.
        MapBarnLogic.OnGameStartRefreshBarns();
        RefreshBarns();
    }

    private void GameInput_ZoomGesture(float distanceDelta)
    {
    }

    public void RefreshBarns()
    {

        // Destroys in reverse and then clears, so no stale buttons survive the rebuild.
        for (int i = tableChilds.Count - 1; i >= 0; i--)
        {
            GameObject.Destroy(tableChilds[i].gameObject);
        }
        tableChilds.Clear();

        List<MapBarnLogic> barns = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.MapBarns;

        for (int i = 0; i < barns.Count; i++)
        {
            GameObject mapElementObj  = NGUITools.AddChild(gameObject, BarnMapButtonPrefab);
            MapButtonElementUI barnInfoPrefab = mapElementObj.GetComponent<MapButtonElementUI>();
            barnInfoPrefab.gameObject.SetActive(true);
            // A barn's MapPositionId indexes barnSpawners directly, so it must fall within that
            // array's bounds.
            GameObject spawner = barnSpawners[barns[i].MapPositionId];
            barnInfoPrefab.gameObject.transform.position = spawner.transform.position;
            // Every barn button gets the same -28 degree tilt around X.
            barnInfoPrefab.gameObject.transform.localEulerAngles = new Vector3(-28f, 0, 0);
            barnInfoPrefab.SetUIElement(barns[i]);
            tableChilds.Add(barnInfoPrefab);
        }
    }

    public void FindNewBarn() {
        MapBarnLogic.FindNewBarn();
        RefreshBarns();
    }

    public MapButtonElementUI AddTutorialBarn() {
        List<MapBarnLogic> barns = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.MapBarns;
        // The tutorial barn is appended to the saved MapBarns list, so it also takes part in later
        // RefreshBarns calls.
        MapBarnLogic mapBarnLogic = new MapBarnLogic(-1, -1);
        barns.Add(mapBarnLogic);

        GameObject mapElementObj = NGUITools.AddChild(gameObject, BarnMapButtonPrefab);
        MapButtonElementUI barnInfoPrefab = mapElementObj.GetComponent<MapButtonElementUI>();
        barnInfoPrefab.gameObject.SetActive(true);

        // The three car chances are set to 70, 15 and 15, which sum to 100.
        mapBarnLogic.BarnCarChance[0] = 70;
        mapBarnLogic.BarnCarChance[1] = 15;
        mapBarnLogic.BarnCarChance[2] = 15;
        mapBarnLogic.TutorialBarn = true;
        mapBarnLogic.PartsDamage = -2f;
        // Unlike RefreshBarns, this uses a local position at the parent's origin instead of a
        // spawner.
        barnInfoPrefab.gameObject.transform.localPosition = new Vector3(0, 0f, 0f);
        barnInfoPrefab.gameObject.transform.localEulerAngles = new Vector3(-28f, 0, 0);
        barnInfoPrefab.SetUIElement(mapBarnLogic);

        tableChilds.Add(barnInfoPrefab);
        return barnInfoPrefab;
    }

    /// <summary>
    /// Adds a button for the given barn without touching the saved MapBarns list; a later
    /// RefreshBarns removes the button unless the barn is also in that list.
    /// </summary>
    public MapButtonElementUI AddBarnToMap(MapBarnLogic barn) {
        GameObject mapElementObj = NGUITools.AddChild(gameObject, BarnMapButtonPrefab);
        MapButtonElementUI barnInfoPrefab = mapElementObj.GetComponent<MapButtonElementUI>();
        barnInfoPrefab.gameObject.SetActive(true);

        barnInfoPrefab.gameObject.transform.localPosition = new Vector3(0,0,0);
        barnInfoPrefab.gameObject.transform.localEulerAngles = new Vector3(-28f, 0, 0);
        barnInfoPrefab.SetUIElement(barn);

        tableChilds.Add(barnInfoPrefab);
        return barnInfoPrefab;
    }

    void OnDisable()
    {
        if (this.uiManager != null)
        {
            // Reverses the window flags that OnEnable set.
            this.uiManager.OnShowPopupWindowMap(true);
            this.uiManager.OnShowPopupWindowMain(false);
        }

        GameInput.ZoomGesture -= GameInput_ZoomGesture;
    }

    private void Update()
    {
        dt += Time.deltaTime;
        if (dt >= 1f)
        {
            dt = 0f;
            // The next barn is due NewBarnTime hours after the last purchase; for a purchase at
            // 10:00 with NewBarnTime 4, at 12:30:15 the label shows 01:29:45.
            DateTime barnBuyDate = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.LastBarnBuy.AddHours(GameLogic.GameLogicManager.NewBarnTime);
            TimeSpan dateDiff = barnBuyDate - DateTime.Now;
            if (dateDiff.TotalSeconds > 0)
            {
                this.RefreshTimer.text = dateDiff.Hours.ToString("00") + ":" + dateDiff.Minutes.ToString("00") + ":" + dateDiff.Seconds.ToString("00");
            }
            else
            {
                // Placeholder shown once the wait has elapsed.
                this.RefreshTimer.text = "--:--:--";
            }
        }
    }


    public void OnCameraTogle()
    {
    }
}
