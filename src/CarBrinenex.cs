/*
 * Runs one car in the repair scene. It binds a repair order's saved unit and dirt records to the
 * unit and dirt components in the scene. It turns pointer input into unit selection,
 * hold-to-attach or hold-to-detach, camera pivot moves and dirt filling, and it drives paint and
 * rust changes through ColorChange. SetOrder must run before StartOrder, because loading units and
 * dirts reads repairOrder, and StartOrder enables the component so Update begins polling input.
 * Selection state (selectedGroup, selectedUnit, selectedDirt) is shared by touch handling, dirt
 * mode and body/engine switching. Changes are written through PersistenceData.Instance.Save as
 * they happen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
/// <summary>
/// Serializable so Unity can store these fields and show them in the inspector; CarBrinenex itself
/// reads none of them.
/// </summary>
[System.Serializable]
public class CarDataPresetBrinenex
{
    public string name;
    public int carDataId; //unikalne ID samochodu
    public string carResourceName;
    public EngineTypeBrinenex engineType;
    public Sprite carSprite;
    public Sprite carMaskSprite;
    public int carLevel;
    public int chance;
    public int carBodyPrice;
    public int carEnginePartsPrice;
    public Sprite carRustSprite;
};

public class CarBrinenex : MonoBehaviour {
    /// <summary>
    /// True while the player is stepping through unfinished dirts; SetDirtFixing turns it off once
    /// every dirt has status 1 or more.
    /// </summary>
    private bool isDirtFixMode;
    public DirtInfo selectedDirt;
    /// <summary>
    /// Pixel threshold for the drag distance summed in OnPointerDrag; a release below it counts as
    /// a tap. A drag of 4 px sideways and 3 px down totals 7, so it is still a tap.
    /// </summary>
    private float maxRotationAmount = 10;
    /// <summary>
    /// Pointer position set at touch down and refreshed every frame in UpdateTouching, so OnTouchUp
    /// raycasts from the release point.
    /// </summary>
    private Vector3 inputPosition = Vector3.zero;
    private RaycastHit hit;
    public GameObject bodyContainer;
    public GameObject engineContainer;
    [NonSerialized]
    public GameObject engineGo;
    public List<UnitBrinenex> bodyUnits = new List<UnitBrinenex>();
    [NonSerialized]
    public List<UnitBrinenex> engineUnits = new List<UnitBrinenex>();
    [NonSerialized]
    public List<UnitDataBrinenex> unitDatas = new List<UnitDataBrinenex>();
    /// <summary>
    /// Rebuilt by LoadAndSetDirts; it holds only the dirts that have a matching entry in
    /// repairOrder.dirtsToFix.
    /// </summary>
    public List<DirtInfo> dirts = new List<DirtInfo>();
    ExplodePartManager explodePartManager;
    [NonSerialized]
    public bool isTouch;
    /// <summary>
    /// Sum of |dx|+|dy| for the current press, reset in OnTouchDown and compared with
    /// maxRotationAmount on release.
    /// </summary>
    private float rotationAmount;
    public Transform selectedGroup;
    public GameObject collisionBody;
    [NonSerialized]
    public UnitBrinenex selectedUnit;
    [NonSerialized]
    public bool isCameraDistanceAuto;
    [NonSerialized]
    public RepairOrderBrinenex repairOrder;
    [NonSerialized]
    public bool isRemovingDirtAnim;
    public Transform changeColorPosT;
    /// <summary>
    /// A press counts as holding only when OnTouchDown found it on the already selected unit and
    /// every requirement passed.
    /// </summary>
    bool isHoldingOnUnit;
    float holdingTime;
    /// <summary>
    /// Makes the hold action fire once per press; it is reset to true on the next touch down or on
    /// an early release.
    /// </summary>
    bool attachOnce = false;
    /// <summary>
    /// Chooses the engine prefab name in ShowEngine; SetEngineType changes it.
    /// </summary>
    EngineTypeBrinenex engineType = EngineTypeBrinenex.V8_OHV;

    public GameObject RimPrefab;
    public void Awake()
    {
        // Kept disabled until StartOrder, so Update does not read input before an order is bound.
        enabled = false;
        if (bodyUnits == null || bodyUnits.Count <= 0)
        {
            // Includes inactive children, so units hidden at start are still collected.
            bodyUnits = new List<UnitBrinenex>(bodyContainer.GetComponentsInChildren<UnitBrinenex>(true));
        }
    }

    void OnEnable()
    {
        // Removing with a new delegate instance in OnDisable still matches this one, because C#
        // delegate equality compares target and method.
        GameInput.PointerDrag += new GameInput.DragEventHandler(OnPointerDrag);
    }

    void OnDisable()
    {
        GameInput.PointerDrag -= new GameInput.DragEventHandler(OnPointerDrag);
    }

    void Update()
    {
        // The GetOverUI check keeps presses on UI elements from starting a car touch; a release is
        // handled only while a touch is active.
        if (!isTouch && GameInput.GetDown() && !GameInput.GetOverUI())
        {
            OnTouchDown();
        }
        else if (isTouch && GameInput.GetUp())
        {
            OnTouchUp();
        }

        if (isTouch)
        {
            UpdateTouching();
        }
        if (isRemovingDirtAnim)
        {
            // Stays true unless some dirt still has alpha left after this frame's step, so dirts
            // below status 1 or already at alpha 0 never hold the animation open.
            bool isAllAlphaRemoved = true;
            for (int i = 0; i < dirts.Count; i++)
            {
                DirtInfo curDirt = dirts[i];
                if (curDirt.GetStatus() >= 1 && curDirt.GetAlpha() > 0)
                {
                    // Takes away 1 × deltaTime each frame. A true result is treated as fully faded
                    // and marks the dirt status 2.
                    if (!curDirt.RemoveAlpha(1f * Time.deltaTime))
                    {
                        isAllAlphaRemoved = false;
                    }
                    else
                    {
                        curDirt.SetStatus(2, true);
                    }
                }
            }
            // The flag clears on the first frame where no dirt is left fading.
            if (isAllAlphaRemoved)
            {
                isRemovingDirtAnim = false;
                Debug.Log("isAllAlphaRemoved");
            }
        }
    }
    public void RemoveSzpachlaAnim(int colorId, int colorPrice)
    {
        // Plays the sound and clears dirt selection on every call, even when a fade is already
        // running.
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(SoundTypeBrinenex.Lakier);
        DeselecDirt();
        // The guard stops a second call from restarting the fade or overwriting the saved paint
        // cost.
        if (!isRemovingDirtAnim)
        {
            isRemovingDirtAnim = true;
            Debug.Log("isRemovingDirtAnim");
            for (int i = 0; i < dirts.Count; i++)
            {
                // Only dirts at exactly status 1 are moved to status 2 here; Update then fades
                // everything at status 1 or more.
                if (dirts[i].GetStatus() == 1)
                {
                    dirts[i].SetStatus(2, false);
                }
            }

            //Set VALUES for oreder
            repairOrder.PaintCost = colorPrice;
            repairOrder.colorId = colorId;
            PersistenceData.Instance.Save();
        }

        // Rust is removed only once every dirt has at least status 1. Clearing isRusted first
        // means later calls skip this step.
        if (IsDirtFixed() && repairOrder.isRusted)
        {
            repairOrder.isRusted = false;
            ChangeColorRemoveRust();
        }
        //Set changeColor position
        Vector3 pos = transform.position + transform.forward * 2 + new Vector3(0, .5f, 0);
        if (changeColorPosT)
        {
            pos = changeColorPosT.position;
        }
        //Play all effect from start to end
        ChangeCarPaintMaterial(repairOrder.carMaterial, pos);
        repairOrder.colorId = colorId;
        PersistenceData.Instance.Save();
    }

    public void ChangeCarPaintMaterial(Material newColorMat, Vector3 startAnimPos)
    {
        // Needs a ColorChange on the same GameObject; the effect starts at startAnimPos.
        ColorChange colorChange = GetComponent<ColorChange>();
        colorChange.StartEffectWithCustomMaterial(startAnimPos, newColorMat, SaveCarSprite);
    }

    public void ChangeColorMaterial(Material newMaterial)
    {
        // Swaps the material on each ColorChange renderer at once, with no effect and no save.
        ColorChange colorChange = GetComponent<ColorChange>();
        for (int i = 0; i < colorChange.renderers.Count; i++)
        {
            colorChange.renderers[i].material = newMaterial;
        }
    }

    public void ColorChangeSetRust()
    {
        ColorChange colorChange = GetComponent<ColorChange>();
        colorChange.SetRust();
    }

    public void ChangeColorRemoveRust()
    {
        ColorChange colorChange = GetComponent<ColorChange>();
        colorChange.RemoveRust();
    }

    public void ToggleExplodeEngine()
    {
        // The engine must be shown, and its prefab loaded, before the explode manager inside it
        // can be found.
        if (!engineContainer.activeSelf || engineGo == null)
        {
            ShowEngine();
        }
        DeselectUnit();
        if (explodePartManager == null)
        {
            // Looked up lazily from children, because the manager comes with the engine prefab
            // that LoadEngine instantiates.
            explodePartManager = GetComponentInChildren<ExplodePartManager>();
        }
        if (explodePartManager)
        {
            explodePartManager.OnExplodeCompleted = null; //bez tego - coś wykonuje się jeszcze raz na zakończenie
            // The returned direction tells which way the animation runs. Broken parts appear only
            // after an outward explode finishes, and they are hidden at once when it plays back.
            ExplodePartManager.AnimationDirection dir = explodePartManager.PlayExplodeAnim();
            if (dir == ExplodePartManager.AnimationDirection.forwardTowardsDetails)
            {
                explodePartManager.OnExplodeCompleted = ShowBrokenParts;
            }
            else
            {
                HideBrokenParts();
            }
        }
    }


    /// <summary>
    /// Resets input and selection fields and re-enables the collision body. It clears selectedUnit
    /// without calling its Deselect, and only body units are reset.
    /// </summary>
    public void SetBaseValues()
    {
        isTouch = false;
        rotationAmount = 0;
        maxRotationAmount = 10;
        inputPosition = Vector3.zero;
        selectedGroup = null;
        selectedUnit = null;
        if (collisionBody)
        {
            collisionBody.SetActive(true);
        }
        foreach (UnitBrinenex unit in bodyUnits)
        {
            unit.SetBaseValues();
        }
    }

    void OnTouchDown()
    {
        holdingTime = 0;
        isHoldingOnUnit = false;
        attachOnce = true;
        isTouch = true;
        rotationAmount = 0;
        inputPosition = GameInput.GetPosition();

        // A hold can start only when a unit is already selected and the press lands on that same
        // unit's collider.
        if (selectedUnit != null)
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(inputPosition), out hit))
            {
                if (hit.collider != null)
                {
                    ColliderInfo colliderInfo = hit.collider.GetComponent<ColliderInfo>();
                    if (colliderInfo != null)
                    {
                        if (colliderInfo.unit == selectedUnit)
                        {
                            // Assembly mode needs a detached unit that can be attached;
                            // disassembly mode needs one that can be detached.
                            if (
                                ((!selectedUnit.isAttached && selectedUnit.canBeAttached && !GameLogic.Instance.isDisassemblyMode)
                                || (selectedUnit.canBeDetached && GameLogic.Instance.isDisassemblyMode))
                                )
                            {
                                // During the explode animation the press is ignored, so no hold
                                // starts.
                                if(explodePartManager != null && explodePartManager.isExplodingOn)
                                {
                                    return;
                                }
                                // The tools requirement is checked before storage space, so the
                                // tools message takes precedence. In both cases no hold starts.
                                if (PersistenceData.Instance.SaveData.ToolsLevel < selectedUnit.unitData.unitDataPreset.toolsRequired)
                                {
                                    UIManager.Instance.ShowToolsRequiredInfo();
                                }
                                else
                                {
                                    if (GameLogic.Instance.unitWarehouseStorage.IsStorageFull())
                                    {
                                        UIManager.Instance.ShowFullStorageInfo();
                                    }
                                    else
                                    {
                                        isHoldingOnUnit = true;
                                        UIManager.Instance.ShowTouchFillBar(isHoldingOnUnit);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    void UpdateTouching()
    {
        Vector3 currentInputPosition = GameInput.GetPosition();

        // The hold timer feeds the on-screen fill bar each frame until the mode's threshold
        // passes.
        if (isHoldingOnUnit && attachOnce)
        {
            holdingTime += Time.deltaTime;
            UIManager.Instance.UpdateTouchFillBar(holdingTime);
            // In disassembly mode the unit is detached after DeatachTime seconds. Setting isTouch
            // false means Update never calls OnTouchUp for this press.
            if (GameLogic.Instance.isDisassemblyMode && holdingTime > GameLogic.Instance.DeatachTime)
            {

                selectedUnit.Detach();
                // Keeps the selection only if the unit still reports itself selected after Detach.
                if (!selectedUnit.isSelected)
                {
                    selectedUnit = null;
                }
                attachOnce = false;
                UIManager.Instance.ShowTouchFillBar(false);
                isTouch = false;
                isHoldingOnUnit = false;
            }
            else if (!GameLogic.Instance.isDisassemblyMode && holdingTime > GameLogic.Instance.AtachTime)
            {
                UIManager.Instance.PartsWarehouseStorageUI.GetComponent<UIUnitSorage>().ShowForUnit(selectedUnit);
                attachOnce = false;
                UIManager.Instance.ShowTouchFillBar(false);
            }
        }
        inputPosition = currentInputPosition;
    }

    void OnTouchUp()
    {
        isTouch = false;
        UIManager.Instance.ShowTouchFillBar(false);
        // A release during a hold, before or after the threshold, only resets hold state and skips
        // tap selection.
        if (isHoldingOnUnit)
        {//klikasz i nagle puszczasz
            isHoldingOnUnit = false;
            attachOnce = true;
            return;
        }

        if (explodePartManager != null)
        {
            // While the engine is exploded or its parts are shown, taps do not change selection.
            if (explodePartManager.isExplodingOn || explodePartManager.isShowPartsOn())
            {
                return;
            }
        }
        // Only short movements count as taps; longer drags were camera or dirt drags.
        if (rotationAmount < maxRotationAmount)
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(inputPosition), out hit))
            {
                if (hit.collider != null)
                {
                    ColliderInfo colliderInfo = hit.collider.GetComponent<ColliderInfo>();
                    if (colliderInfo != null)
                    {
                        // The tutorial can block selecting this unit, which ends the tap with
                        // nothing changed.
                        if (!TutorialManager.Instance.CanSelectUnit(colliderInfo.unit))
                        {
                            return;
                        }
                        else if (engineUnits.Contains(colliderInfo.unit))
                        {

                            // The first tap on an engine unit switches to the engine group.
                            // SelectGroup also deselects any unit, and SelectUnit then selects the
                            // tapped one.
                            if (selectedGroup != engineContainer.transform)
                            {
                                SelectGroup(engineContainer.transform, false);
                                CameraLogic.Instance.SetPivotPos(colliderInfo.GetPivot().position, false, false);
                            }
                            else
                            {
                                // Tapping inside the engine group with nothing selected re-applies
                                // the engine zoom.
                                if (selectedUnit == null)
                                {
                                    CameraLogic.Instance.SetGroupCameraZoom(engineContainer.name);
                                }

                                if (selectedUnit != colliderInfo.unit)
                                {
                                    CameraLogic.Instance.SetPivotPos(colliderInfo.GetPivot().position, false, false);
                                }
                            }
                            // SelectUnit toggles, so tapping the selected unit again deselects it.
                            SelectUnit(colliderInfo.unit);
                        }
                        else if (bodyUnits.Contains(colliderInfo.unit))
                        {

                            if (selectedGroup != bodyContainer.transform)
                            {
                                SelectGroup(bodyContainer.transform, false);
                                CameraLogic.Instance.SetPivotPos(colliderInfo.GetPivot().position, false, false);
                            }
                            else
                            {
                                if (selectedUnit != colliderInfo.unit)
                                {
                                    CameraLogic.Instance.SetPivotPos(colliderInfo.GetPivot().position, false, false);
                                }
                            }
                            SelectUnit(colliderInfo.unit);
                        }
                        else
                        {
                            // Colliders that belong to neither list drop any other selected unit.
                            // Dirt colliders stop there, changing neither pivot nor selection.
                            if (selectedUnit != null)
                            {
                                if (colliderInfo.unit != selectedUnit)
                                {
                                    DeselectUnit();
                                }
                            }
                            if (colliderInfo.dirt == null)
                            {
                                CameraLogic.Instance.SetPivotPos(colliderInfo.GetPivot().position, false, false);
                                SelectUnit(colliderInfo.unit);
                            }
                        }
                    }
                }
            }
                else
                {
                    // A ray that hits nothing deselects the current unit.
                    if (selectedUnit != null)
                    {
                        DeselectUnit();
                    }
                }
        }
    }

    bool CanDrag()
    {
        // On mobile, drags count only with exactly one finger down.
        if (Application.isMobilePlatform && Input.touchCount != 1)
        {
            return false;
        }

        if (isRemovingDirtAnim)
        {
            return false;
        }

        if (!isTouch)
        {
            return false;
        }

        return true;
    }

	private void OnPointerDrag (Vector2 previousPosition, Vector2 currentPosition, int pointerID)  // animowanie szpachlowania
    {
        if (!CanDrag())
        {
            return;
        }

        // Accumulates Manhattan pixel distance over the press. Moves of (3,4) then (−2,0) give 7 +
        // 2 = 9, still under the tap threshold of 10.
        rotationAmount += Mathf.Abs(currentPosition.x - previousPosition.x) + Mathf.Abs(currentPosition.y - previousPosition.y);

		// Calculate normalised drag offset
		var x = (currentPosition.x - previousPosition.x) / Screen.width;
		var y = (currentPosition.y - previousPosition.y) / Screen.height;

        RaycastHit hit;
        // Only a selected dirt at status 0 takes filling, and only while the ray from the current
        // pointer hits that dirt's own collision object.
        if (selectedDirt != null && selectedDirt.GetStatus()==0 && Physics.Raycast(Camera.main.ScreenPointToRay(GameInput.GetPosition()), out hit))
        {
            if (hit.collider && selectedDirt.collision == hit.collider.gameObject)
            {
                Vector2 pos = new Vector2(x, y);
                // Offsets of x = 0.03 and y = 0.04 give a blend of 0.05 for this frame.
                float blend = pos.magnitude;
                Debug.Log (blend);
                bool isFixedSucessfully = selectedDirt.AddBlendSzpachla(blend);
                // When the dirt reports it is done, it moves to status 1. SetDirtFixing then jumps
                // to the next unfinished dirt while the mode is on, and clearing isTouch stops
                // further drags until a new press.
                if (isFixedSucessfully)
                {
                    selectedDirt.SetStatus(1, true); //szpachla
                    SetDirtFixing(isDirtFixMode);
                    isTouch = false;
                    PersistenceData.Instance.Save();
                }
            }
        }
	}

    public void ExplodeEngineCameraLogic()
    {
        DeselectUnit();
    }

    public void SetEngineType(EngineTypeBrinenex engine)
    {
        // Affects only the next engine load, because ShowEngine loads an engine only while
        // engineGo is null.
        engineType = engine;
    }

    //Set car carDataPresetBrinenex later created repairqOrder
    public void SetOrder(RepairOrderBrinenex repOrder)
    {
        Debug.Log("SetOrder " + repOrder);
        // Binding an order clears selection. Units are loaded before dirts, the engine is hidden,
        // and the paint is applied without the effect.
        repairOrder = repOrder;
        selectedUnit = null;
        selectedGroup = null;

        if (bodyUnits == null || bodyUnits.Count <= 0)
        {
            bodyUnits = new List<UnitBrinenex>(bodyContainer.GetComponentsInChildren<UnitBrinenex>(true));
        }


        LoadAndSetUnits(bodyUnits);
        LoadAndSetDirts();
        engineContainer.SetActive(false);
        GetComponent<ColorChange>().SetMaterialInstant(repairOrder.carMaterial);

        // Rust is reapplied from the order's flag, so a saved rusted car shows rust on load.
        if (repairOrder.isRusted)
        {
            ColorChangeSetRust();
        }
        // Takes a fresh car picture for the order right after loading.
        SaveCarSprite();
    }

    public void SaveCarSprite()
    {
        // Also runs as the ColorChange callback when the paint effect ends; the picture goes to
        // the order's sprite file name and is then saved.
        CameraLogic.Instance.ScreenCarToFile(repairOrder.carSpriteFileName);
        PersistenceData.Instance.Save();
    }

    //Start create and fix car
    public void StartOrder()
    {
        Debug.Log("StartOrder");
        // Registers this car as the current one and enables Update. The collision body is found by
        // tag, so it is null if no object has that tag, which SetBaseValues checks.
        GameLogic.Instance.carBrinenex = this;
        enabled = true;
        collisionBody = GameObject.FindGameObjectWithTag("CollisionBody");
        ShowBody();
    }

    private void LoadAndSetDirts()
    {
        // Without the include-inactive flag, only active DirtInfo children are found.
        dirts = new List<DirtInfo>(GetComponentsInChildren<DirtInfo>());

        if (repairOrder != null)
        {
            // Trims the order's list to the scene's dirt count. With 5 entries and 3 scene dirts,
            // RemoveRange(3, 2) drops the last two.
            if (dirts.Count < repairOrder.dirtsToFix.Count)
            {
                //dirts count in body is smaller thant referance in repairOrder.dirtsToFix list
                int removeAmmount = repairOrder.dirtsToFix.Count - dirts.Count;
                repairOrder.dirtsToFix.RemoveRange(dirts.Count, removeAmmount);
                PersistenceData.Instance.Save();
            }
            // Runs backwards so RemoveAt does not shift dirts not yet visited. Dirts are matched
            // by dirtDataId, and an unmatched dirt loses its decal and leaves the list, so
            // IsDirtFixed ignores it.
            for (int i = dirts.Count - 1; i >= 0; i--)
            {
                DirtInfo dirt = dirts[i];
                DirtData dirtDataInRepOrder = repairOrder.dirtsToFix.Find(d => d.dirtDataId == dirt.dirtDataId);
                if (dirtDataInRepOrder != null)
                {
                    dirt.Set(dirtDataInRepOrder);
                }
                else
                {
                    dirt.RemoveDecal();
                    dirts.RemoveAt(i);
                }
            }
        }
    }

    //Load Unit and it status (attached/not attached) when save file exist and load all setup to unitBrinenex
    void LoadAndSetUnits(List<UnitBrinenex> units)
    {
        // Without an order only the warning is logged; the method goes on, and each unit is still
        // Set before any order lookup.
        if (repairOrder == null)
        {
            Debug.LogWarning("repairOrder == null - stworzyc RepairOrderBrinenex przed dodaniem samochodu i przy stowrzeniu samochodu odpalic carBrinenex.SetOrder(RepairOrderBrinenex repOrder)");
        }

        foreach (UnitBrinenex unit in units)
        {
            unit.Set();

            // Both records are looked up by the pair unitDataId plus unitSubId, one in
            // repairOrderUnitBrinenex and one in allOrderUnitBrinenex.
            UnitDataBrinenex curUnit = null, firstLayerUnit = null;
            //Unit read in order
            if (repairOrder != null)
                curUnit = repairOrder.repairOrderUnitBrinenex.Find(d => d.unitDataId == unit.unitDataId && d.unitSubId == unit.unitSubId);
            if (repairOrder != null)
               firstLayerUnit = repairOrder.allOrderUnitBrinenex.Find(d => d.unitDataId == unit.unitDataId && d.unitSubId == unit.unitSubId);
            if (firstLayerUnit != null)
            {
                unit.Set(firstLayerUnit, curUnit);
            }
            else
            {
                //if not exist rap create default unit
                if (curUnit != null)
                    firstLayerUnit = new UnitDataBrinenex(curUnit);
                else
                    firstLayerUnit = new UnitDataBrinenex(unit.unitDataId, unit.unitSubId);

                unit.Set(firstLayerUnit, curUnit);

                //add to rap
                repairOrder.allOrderUnitBrinenex.Add(firstLayerUnit);
            }
        }

        // Run as a separate pass, so SetCanBeAttached is called only after every unit in the list
        // has been Set.
        foreach (UnitBrinenex unit in units)
        {
            if (!unit.isAttached)
            {
                unit.SetCanBeAttached();
            }
        }
    }

    public void ShowBrokenParts()
    {
        // Acts on engine units only.
        foreach (UnitBrinenex unit in engineUnits)
        {
            unit.ShowBrokenPart(true);
        }
    }

    public void HideBrokenParts()
    {
        foreach (UnitBrinenex unit in engineUnits)
        {
            unit.ShowBrokenPart(false);
        }
    }

    bool SelectGroup(Transform group, bool setPos)
    {
        // Reselecting the current group does nothing and returns false; otherwise unit and group
        // are cleared first.
        if (selectedGroup == group)
        {
            return false;
        }
        DeselectUnit();
        DeselectGroup();
        selectedGroup = group;
        // With setPos the camera pivot moves to the group's origin; every caller in this class
        // passes false and sets the pivot itself.
        if (setPos)
        {
            CameraLogic.Instance.SetPivotPos(selectedGroup.position, true, true);
        }

        selectedGroup.gameObject.SetActive(true);
        // Camera zoom is looked up by the group object's name.
        CameraLogic.Instance.SetGroupCameraZoom(group.name);
        return true;
    }

    void DeselectGroup()
    {
        if (selectedGroup != null)
        {
            selectedGroup = null;
        }
    }

    public void SelectUnit(UnitBrinenex unit)
    {
        // Works as a toggle: passing the selected unit deselects it, and passing null just clears
        // the selection.
        if (selectedUnit != null)
        {
            if (selectedUnit == unit)
            {
                DeselectUnit();
                return;
            }
            else
            {
                DeselectUnit();
            }
        }
        selectedUnit = unit;

        if (selectedUnit == null)
        { return; }
        selectedUnit.Select();
    }

    public void DeselectUnit()
    {
        if (selectedUnit == null)
        { return; }
        selectedUnit.Deselect();
        selectedUnit = null;
    }

    /// <summary>
    /// True when every dirt has status 1 or more; an empty list gives true.
    /// </summary>
    public bool IsDirtFixed()
    {
        for (int i = 0; i < dirts.Count; i++)
        {
            if (dirts[i].GetStatus() < 1)
            {
                return false;
            }
        }
        return true;
    }

    public bool IsDirtFixMode()
    {
        return isDirtFixMode;
    }

    #region Dirt fix mode
    public void SetDirtFixing(bool state)
    {
        // Picks the first dirt in list order below status 1. When one is found the method returns
        // early, so UIManager is notified only when the mode ends or nothing is left.
        if (state)
        {// start
            for (int i = 0; i < dirts.Count; i++)
            {
                if (dirts[i].GetStatus() < 1)
                {
                    SelectDirt(dirts[i]);
                    isDirtFixMode = true;
                    return;
                }
            }
            isDirtFixMode = false;
            DeselecDirt();
        }
        else
        {
            DeselecDirt();
            isDirtFixMode = false;
        }
        UIManager.Instance.OnBodyFixAndColors(isDirtFixMode);
    }
    public void SelectDirt(DirtInfo newSelect)
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(SoundTypeBrinenex.Szpachla);
        // The camera is saved only on the first selection, so ResetTargetCamera in DeselecDirt
        // returns to the view from before dirt mode.
        if (selectedDirt == null)
        {
            CameraLogic.Instance.SaveTargetCamera();
        }
        selectedDirt = newSelect;
        ColliderInfo dirtColliderInfo = selectedDirt.GetComponentInChildren<ColliderInfo>();
        // The camera target is one unit along the collider's forward axis from its pivot; movement
        // clamping is turned off while a dirt is selected.
        Vector3 newPos = dirtColliderInfo.GetPivot().position + dirtColliderInfo.transform.forward;
        SelectGroup(selectedDirt.transform, false);
        CameraLogic.Instance.SetPivotPos(dirtColliderInfo.GetPivot().position, false, false);
        CameraLogic.Instance.SetTargetCameraPos(newPos);
        CameraLogic.Instance.SetClampMove(false);
    }
    public void DeselecDirt()
    {
        // Does nothing when no dirt is selected; otherwise it returns to the body group and
        // restores the camera.
        if (selectedDirt != null)
        {
            selectedDirt = null;
            DeselectGroup();
            SelectGroup(bodyContainer.transform, false);
            CameraLogic.Instance.SetClampMove(true);
            CameraLogic.Instance.ResetTargetCamera();
        }
    }
    #endregion

    #region Assembly and dissembly Mode
    public void SetAssemblyMode()
    {
        // Ignored while an attach or detach is in progress.
        if (GameLogic.isAtachingDetaching) { return; }

        foreach (UnitBrinenex unit in engineUnits)
        {
            unit.SetAssemblyMode(true);
        }
        foreach (UnitBrinenex unit in bodyUnits)
        {
            unit.SetAssemblyMode(true);
        }

        if (selectedUnit != null && selectedUnit.isSelected)
        {
            // A selected unit stays selected if it is attached or can be attached, and Select is
            // run again; otherwise it is deselected.
            if (selectedUnit.isAttached || selectedUnit.canBeAttached)
            {
                selectedUnit.Select();
            }
            else
            {
                DeselectUnit();
            }
        }
    }
    public void SetDissemblyMode()
    {
        // Ignored while an attach or detach is in progress.
        if (GameLogic.isAtachingDetaching) { return; }

        foreach (UnitBrinenex unit in engineUnits)
        {
            unit.SetAssemblyMode(false);
        }
        foreach (UnitBrinenex unit in bodyUnits)
        {
            unit.SetAssemblyMode(false);
        }

        if (selectedUnit != null && selectedUnit.isSelected)
        {
            // Only an attached unit stays selected in disassembly mode.
            if (selectedUnit.isAttached)
            {
                selectedUnit.Select();
            }
            else
            {
                DeselectUnit();
            }
        }
    }
    #endregion

    #region Show body, show engine
    void BackShowBody()
    {
        // Plays the tap sound, then shows the body.
        Audio.PlayOneTime(SoundType.Tap);
        ShowBody();
    }
    public void ShowBody()
    {
        // Does nothing outside play mode. Every direct child of bodyContainer is reactivated, and
        // the body group becomes selected.
        if (!Application.isPlaying) { return; }

        engineContainer.SetActive(false);
        bodyContainer.SetActive(true);
        isTouch = false;

        foreach (Transform body in bodyContainer.transform)
        {
            body.gameObject.SetActive(true);
        }
        if (bodyUnits == null || bodyUnits.Count <= 0)
        {
            bodyUnits = new List<UnitBrinenex>(bodyContainer.GetComponentsInChildren<UnitBrinenex>(true));
        }

        SelectGroup(bodyContainer.transform, false);
        CameraLogic.Instance.SetClampMove(true);
        CameraLogic.Instance.SetRenderSettings(false);
    }

    public void ShowEngine()
    {
        // Does nothing outside play mode. Leaving the body ends dirt selection, and the group and
        // camera switch to the engine.
        if (!Application.isPlaying) { return; }

        DeselecDirt();
        engineContainer.SetActive(true);
        bodyContainer.SetActive(false);
        isTouch = false;

        if (engineGo == null)
        {
            // The engine is loaded once. LoadEngine fills engineUnits, and LoadAndSetUnits then
            // binds them to the order.
            engineGo = LoadEngine(Declarations.GetEngineName(engineType));
            LoadAndSetUnits(engineUnits);
        }
        if (engineGo != null)
        {
            engineGo.SetActive(true);
        }

        // If no prefab was found, units already under engineContainer are used instead.
        if (engineUnits == null || engineUnits.Count <= 0)
        {
            engineUnits = new List<UnitBrinenex>(engineContainer.GetComponentsInChildren<UnitBrinenex>(true));
        }

        SelectGroup(engineContainer.transform, false);
        CameraLogic.Instance.SetClampMove(false);
        CameraLogic.Instance.SetRenderSettings(true);

    }

    GameObject LoadEngine(string engineName)
    {
        // The prefab is read from an Engines folder under Resources, instantiated under
        // engineContainer with a zero local transform, and null is returned if it is missing.
        GameObject engine = Resources.Load<GameObject>("Engines/" + engineName);
        if (engine)
        {
            GameObject engineGameObj = Instantiate(engine, engineContainer.transform);
            engineGameObj.transform.localPosition = Vector3.zero;
            engineGameObj.transform.localRotation = Quaternion.identity;
            engineGameObj.SetActive(true);
            if (Application.isPlaying)
            {
                engineUnits = new List<UnitBrinenex>(engineGameObj.GetComponentsInChildren<UnitBrinenex>(true));
            }
            return engineGameObj;
        }
        return null;
    }
    #endregion

    
    public bool IsAllDirtReadyToRemove()
    {
        // Unlike IsDirtFixed, an empty list gives false and every dirt must sit exactly at status
        // 1.
        if (dirts.Count <= 0)
        {
            return false;
        }
        for (int i = 0; i < dirts.Count; i++)
        {
            if (dirts[i].GetStatus() != 1)
            {
                return false;
            }
        }
        return true;
    }


    #region debug
    /// <summary>
    /// Editor context menu entry that logs the order and both unit lists.
    /// </summary>
    [ContextMenu("Debug repairOrder")]
    void Debug_repairOrder()
    {
        if (repairOrder != null)
        {
            Debug.Log(repairOrder);
            Debug.Log("repairOrderUnitBrinenex");
            foreach (UnitDataBrinenex ue in repairOrder.repairOrderUnitBrinenex)
            {
                Debug.Log(ue);
            }
            Debug.Log("\n");
            Debug.Log("allOrderUnitBrinenex");
            foreach (UnitDataBrinenex ue in repairOrder.allOrderUnitBrinenex)
            {
                Debug.Log(ue);
            }
            Debug.Log("\n");
        }
        else
        {
            Debug.Log("null");
        }
    }
    #endregion

    #region Fix Rims Missing Prefabs

    /// <summary>
    /// Editor context menu entry that rebuilds the rim on each of the four wheel mounts from
    /// RimPrefab.
    /// </summary>
    [ContextMenu("Load_Rims_Prefabs")]
    void Load_Rims()
    {
        AddRim ("wheel_mount_L_front");
        AddRim ("wheel_mount_R_front");
        AddRim ("wheel_mount_L_rear");
        AddRim ("wheel_mount_R_rear");
    }

    private void AddRim(string ObjectName)
    {
        GameObject WheelBoss = null;

        // Searches inactive objects too and takes the first exact name match.
        Transform[] transforms = bodyContainer.transform.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < transforms.Length; i++)
        {
            if (transforms[i].name.Equals (ObjectName))
            {
                WheelBoss = transforms [i].gameObject;
                break;
            }
        }



        if (WheelBoss != null)
        {
            // Children are destroyed from last to first so the remaining indices stay valid;
            // DestroyImmediate removes them at once instead of at frame end.
            for (int i = WheelBoss.transform.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate (WheelBoss.transform.GetChild (i).gameObject);
            }
            // The rim is parented to the mount, then reset to zero local position and rotation.
            GameObject Rim = Instantiate<GameObject>(RimPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero), WheelBoss.transform);
            Rim.transform.localPosition = Vector3.zero;
            Rim.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        else
        {
            Debug.LogWarning ("NO OBJECT:" + ObjectName);
        }
    }

    #endregion
}
