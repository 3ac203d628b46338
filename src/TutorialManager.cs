/*
 * Runs a scripted, step-by-step tutorial whose progress is an integer step kept in the persisted
 * save data. Awake either starts the tutorial through YesTutorial, which resets money, gold,
 * storage and parking and sets up a repair order, or removes it through NoTutorial. The
 * Tutorial1Action coroutine walks the Tutorials popup array from the saved step. For each step it
 * runs setup, shows the popup, runs post-show actions, waits until the popup object is destroyed,
 * saves step i + 1 and runs post-close actions. The fields tutorialState, isTutorialRunning,
 * brokenPart, loadingLock and marketButtons are shared by the coroutine, Update, CanSelectUnit and
 * SetEnableButtons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Manager for tutorial actions
/// </summary>

public class TutorialManager : MonoBehaviourSingleton<TutorialManager>
{
#region Public Fields
    /// <summary>
    /// GameObject containig all in-scene persons.
    /// </summary>
    public GameObject TutorialObj;

    /// <summary>
    /// Array of GameObjects containing in-game tutor persons.
    /// </summary>
    public GameObject[] persons;

    /// <summary>
    /// Array of GameObjects containing buttons for disabling
    /// </summary>
    public GameObject[] DisableButtons;

    /// <summary>
    /// List of GameObjects containing buttons 
    /// </summary>
    private List<GameObject> marketButtons;

    /// <summary>
    /// Array of UI Tutorial Popups
    /// </summary>
    public UITutorialPopup[] Tutorials;      //PopUp Array

#endregion Public Fields

#region Private Fields
    /// <summary>
    /// Cached Repair Order to show for player in 3rd tutorial Step
    /// </summary>
    private RepairOrderBrinenex repairOrder;
    
    /// <summary>
    /// Cached broken part found with repair order
    /// </summary>
    [HideInInspector]
    public UnitBrinenex brokenPart;

    /// <summary>
    /// Indicate that tutorial is running
    /// </summary>
    private bool isTutorialRunning;

    /// <summary>
    /// Current tutorial state to perform next ation in time.
    /// </summary>
    private int tutorialState;

    /// <summary>
    /// Loading screen show/hide lock
    /// </summary>
    private bool loadingLock;

#endregion Private Fields

#region Unity

    /// <summary>
    /// Init Tutorial or remove from scene if already passed.
    /// </summary>
    void Awake()
    {
        // Created before anything else because SetEnableButtons loops over this list without a
        // null check, and it is reached from YesTutorial and from the end of the coroutine.
        marketButtons = new List<GameObject>();

        // Set before branching so Update cannot restart the coroutine during the first frames;
        // NoTutorial sets it back to false.
        isTutorialRunning = true;
        // The branch reads isTutorialCompleted, while NoTutorial, FinishTutorial and the
        // coroutine's ending write only TutorialState.
        if (!MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.isTutorialCompleted)
        {
            TutorialObj.SetActive(true);
            if(persons!=null)
                for (int i = 0; i < persons.Length; i++)
                {
                    // Every person and popup starts hidden; the coroutine activates each popup
                    // only when its step is reached.
                    persons[i].SetActive(false);
                }
            if(Tutorials!=null)
                for (int i = 0; i < Tutorials.Length; i++)
                {
                    Tutorials[i].gameObject.SetActive(false);
                }
            YesTutorial();

        }
        else {
            NoTutorial();
        }
    }

    /// <summary>
    /// ContextMenu exposes this method in the editor's component menu; 100 is the same finished
    /// value that NoTutorial and the end of Tutorial1Action write.
    /// </summary>
    [ContextMenu("Finish Tutorial")]
    public void FinishTutorial() {
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.TutorialState = 100;
        MonoBehaviourSingleton<PersistenceData>.Instance.Save();
    }
    /// <summary>
    /// Actions for no tutorial
    /// </summary>
    public void NoTutorial() {
        // Writing 100 marks the tutorial finished in the save, and clearing isTutorialRunning
        // makes CanSelectUnit accept every unit.
        Destroy(TutorialObj);
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.TutorialState = 100;
        MonoBehaviourSingleton<PersistenceData>.Instance.Save();
        isTutorialRunning = false;
    }

    /// <summary>
    /// Cleanup Player Data
    /// Set MONEY and GOLD to initial
    /// Create start Repair Order
    /// </summary>
    public void YesTutorial() {

        // The saved step is cached before it is overwritten below, so the checks against 22, 30
        // and 50 see the step the player actually reached rather than the reset value.
        tutorialState = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.TutorialState;
        MonoBehaviourSingleton<GameLogic>.Instance.Money = 50000;
        MonoBehaviourSingleton<GameLogic>.Instance.Gold = 100;
        MonoBehaviourSingleton<GameLogic>.Instance.unitWarehouseStorage.ClearStorage();

        // The predicate matches every non-null entry, so all real repair orders are removed from
        // both lists and only null entries would remain.
        MonoBehaviourSingleton<GameLogic>.Instance.parkingRepairOrderList
            .RemoveAll(p => p != null);
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.repairOrders
            .RemoveAll(p => p != null);
        MonoBehaviourSingleton<PersistenceData>.Instance.Save();
        MonoBehaviourSingleton<GameLogic>.Instance.ParkingSize = 2;

        // Steps below 22 restart the tutorial from step 0, and later steps restart at 22. For
        // example, saved step 12 creates the order, moves the car to the garage and saves 0, so
        // the coroutine begins at popup 0.
        if (tutorialState < 22)
        {
            // The order is created only once per component, and a second YesTutorial call reuses
            // it. Step 5 reads its first unit, which is safe because resuming from 22 or later
            // never reaches step 5.
            if (repairOrder == null)
            {
                repairOrder = 
                    MonoBehaviourSingleton<GameLogic>.Instance.AddCarToParking(1, 4, 30000);
            }
            MonoBehaviourSingleton<GameLogic>.Instance.MoveCarToGarage(repairOrder, false);

            MonoBehaviourSingleton<UIManager>.Instance.OnShowPopupWindowMain(false);

            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.TutorialState = 0;
            MonoBehaviourSingleton<PersistenceData>.Instance.Save();
        } else {
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.TutorialState = 22;
            MonoBehaviourSingleton<PersistenceData>.Instance.Save();
        }

        // Action buttons stay locked for early steps and are unlocked again at steps 39, 43 and 47
        // and when the coroutine ends.
        if (tutorialState <= 30)
        {
            SetEnableButtons(false);
        }
        // At 50 or above the coroutine is not started, so its end-of-tutorial cleanup does not run
        // from here.
        if (tutorialState < 50) { // final screen 50 - stop
            StartCoroutine("Tutorial1Action");
        }
    }

    /// <summary>
    /// Define is it possible to select unit for participating in gameplay.
    /// </summary>
    /// <param name="unit">Unit which is selecting.</param>
    /// <returns></returns>
    public bool CanSelectUnit(UnitBrinenex unit)
    {
        // Selection is restricted only while the tutorial runs, the saved step is between 5 and 15
        // inclusive, and a broken part has been found. For example, at step 7 with brokenPart set
        // to unit X, selecting X returns true and any other unit returns false. Outside that
        // window every unit returns true.
        if (isTutorialRunning 
            && MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.TutorialState >= 5
            && MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.TutorialState <= 15
            && brokenPart != null)
        {
            if (brokenPart == unit)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Per Tick listener for checking some specific tutorial game states.
    /// </summary>
    void Update()
    {
        int currentState = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.TutorialState;
        // This fires only when something else has lowered the saved step below the cached one
        // after the coroutine stopped, because the coroutine keeps isTutorialRunning true for its
        // whole run. The string-based Stop and Start match the way YesTutorial starts the
        // coroutine.
        if (tutorialState > currentState && !isTutorialRunning) { //tutorial step passed jump
            isTutorialRunning = true;
            StopCoroutine("Tutorial1Action");
            StartCoroutine("Tutorial1Action");
        }
    }
    /// <summary>
    /// coroutine for tutorial actions
    /// </summary>
    /// <returns></returns>
    IEnumerator Tutorial1Action()
    {
        // Kept true for the whole run so Update does not restart the coroutine midway.
        isTutorialRunning = true;
        // The starting step is read once. Each iteration acts only when the saved step equals i,
        // and because the coroutine itself saves i + 1 after each popup, the next index normally
        // matches.
        int tutState = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.TutorialState;
        
        for (int i = tutState; i < Tutorials.Length; i++)
        {
            Debug.Log("Tutorial :" + (i + 1));
            if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.TutorialState == i)
            {
                #region tutor_actions_on_init
                if (i == 0)
                {
                    // Step 0 waits a fixed two seconds instead of waiting on the popup's
                    // ShowCondidion.
                    yield return new WaitForSeconds(2f);
                } 
                else if (i == 5)
                {
                    // The broken part is the car engine unit whose unitDataId matches the first
                    // unit of the cached repair order. CanSelectUnit and steps 6 to 16 then use
                    // this part.
                    UnitDataBrinenex part = this.repairOrder.repairOrderUnitBrinenex[0];
                    brokenPart = MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.engineUnits.Find(p => p.unitDataId == part.unitDataId);
                    MonoBehaviourSingleton<CameraLogic>.Instance.SetPivotPos(brokenPart.transform.position);
                    // The same camera pivot, position and zoom are used again at steps 14 and 16
                    // to frame the broken part.
                    MonoBehaviourSingleton<CameraLogic>.Instance.SetTargetCameraPos(new Vector3(-0.248f, 1.396f, -1.264f));
                    MonoBehaviourSingleton<CameraLogic>.Instance.SetTargetCameraZoom(1.5f);
                    Tutorials[i].actionPart = brokenPart;
                }
                else if (i == 6)
                {
                    Tutorials[i].actionPart = brokenPart;
                    // Step 6 waits until the broken part is detached, or brokenPart becomes null,
                    // and then pauses one second before the popup appears.
                    yield return new WaitWhile(() =>
                    {
                        return brokenPart != null && brokenPart.isAttached;
                    });
                    yield return new WaitForSeconds(1f);
                }
                else if (i == 8)
                {
                    yield return new WaitForEndOfFrame();
                    MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.DeselectUnit();
                    // Step 8 records every storage element under the popup's ShowCondidion in
                    // marketButtons, so the final SetEnableButtons(true) unlocks them. Meanwhile
                    // each element is made unclickable by disabling its collider, button state,
                    // element and button component.
                    UIUnitStorageElement[] storageElems = this.Tutorials[i].ShowCondidion.GetComponentsInChildren<UIUnitStorageElement>();
                    for (int j = 0; j < storageElems.Length; j++)
                    {
                        marketButtons.Add(storageElems[j].gameObject);
                        bool state = false;
                        storageElems[j].gameObject.SetActive(false);
                        BoxCollider2D c = storageElems[j].GetComponent<BoxCollider2D>();
                        if (c != null)
                            c.enabled = state;
                        storageElems[j].GetComponent<UIButton>().SetState(state ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
                        storageElems[j].enabled = state;
                        storageElems[j].GetComponent<UIButton>().enabled = state;
                        storageElems[j].gameObject.SetActive(true);



                        // The matching element is moved to the front and its parent UITable is
                        // repositioned. If brokenPart is null, every element matches, so each is
                        // moved to the front in turn. Elements A, B, C therefore end up ordered C,
                        // B, A.
                        if (brokenPart == null || (brokenPart != null && storageElems[j].unitDataBrinenex.unitDataId == brokenPart.unitDataId))
                        {
                            // make first visible for tutor click over broken part for disassemble 
                            storageElems[j].gameObject.transform.SetAsFirstSibling();
                            // The code expects the element's parent to hold a UITable; enabling it
                            // and setting repositionNow lays out the new order.
                            var table = storageElems[j].gameObject.transform.parent.GetComponent<UITable>();
                            table.enabled = true;
                            table.repositionNow = true;
                        }
                        
                    }
                    yield return new WaitForSeconds(.5f);
                }
                else if (i == 14)
                {
                    
                    // Step 14 frames the broken part again before its popup and hands the part to
                    // the popup as actionPart.
                    MonoBehaviourSingleton<CameraLogic>.Instance.SetPivotPos(brokenPart.transform.position);
                    MonoBehaviourSingleton<CameraLogic>.Instance.SetTargetCameraPos(new Vector3(-0.248f, 1.396f, -1.264f));
                    MonoBehaviourSingleton<CameraLogic>.Instance.SetTargetCameraZoom(1.5f);
                    Tutorials[i].actionPart = brokenPart;
                }
                else if (i == 16)
                {
                    // Step 16 waits until the broken part is attached again, then shows the garage
                    // behind the loading screen.
                    MonoBehaviourSingleton<CameraLogic>.Instance.SetPivotPos(brokenPart.transform.position);
                    MonoBehaviourSingleton<CameraLogic>.Instance.SetTargetCameraPos(new Vector3(-0.248f, 1.396f, -1.264f));
                    MonoBehaviourSingleton<CameraLogic>.Instance.SetTargetCameraZoom(1.5f);

                    yield return new WaitWhile(() =>
                    {
                        return brokenPart != null && !brokenPart.isAttached;
                    });
                    yield return new WaitForSeconds(1f);

                    // The lock is set before the loading screen starts, and ExecuteShowGarage
                    // clears it in the loading callback. The WaitWhile below holds the step until
                    // that callback has run.
                    loadingLock = true;
                    MonoBehaviourSingleton<UIManager>.Instance.LoadingScreen.SetEnabled(() =>
                    {
                        ExecuteShowGarage();
                    }, true);
                    yield return new WaitWhile(() =>
                    {
                        return loadingLock == true;
                    });
                    yield return new WaitForSeconds(1f);
                }
                else if (i == 20)
                {
                    // Step 20 sets the premium price to 0 on the UISellCar component found two
                    // parents above the popup's action button.
                    Tutorials[i].actionButton.transform.parent.parent.GetComponent<UISellCar>().ChangePremiumPrice(0);
                }
                else if (i == 25)
                {
                    // Step 25 makes MapUI add a tutorial barn and uses its UIButton as the popup's
                    // action button.
                    UIButton btn = MonoBehaviourSingleton<UIManager>.Instance.MapUI.GetComponent<MapUI>().AddTutorialBarn().GetComponent<UIButton>();
                    Tutorials[i].SetActionButton(btn);
                }
                else if (i == 30)
                {
                    // Step 30 waits four seconds before showing.
                    yield return new WaitForSeconds(4f);
                }
                else if (i == 33)
                {
                    // Step 33 turns on dirt-fixing mode if it is off. After the popup shows, it
                    // waits until the dirt is fixed and then fires the click action.
                    if (!MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.IsDirtFixMode())
                    {
                        MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.SetDirtFixing(true);
                    }
                }
                else if (i == 34) //wait until dirt removed
                {
                    // Step 34 is shown only once the car reports its dirt fixed.
                    yield return new WaitWhile(() =>
                    {
                        return !MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.IsDirtFixed();
                    });
                }
                else if (i == 37)
                {
                    // Step 37's popup click calls OnClickNewPaint, which sets the body colour id.
                    Tutorials[i].ClickAction = OnClickNewPaint;
                }
                else if (i == 39) //wait until a unit that requires tools is selected, then reset tools
                {
                    Debug.Log("Tutorial Section 3  START");
                    // Step 39 polls every 0.1 s until the selected unit needs tools or the repair
                    // engine group is visible. It then refunds the price of every tool level from
                    // 1 to ToolsLevel - 1 and resets ToolsLevel to 0. For example, level 3 adds
                    // ToolsPrice[1] + ToolsPrice[2].
                    SetEnableButtons(true);
                    bool exit = false;
                    while (exit == false)
                    {
                        if (MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex != null)
                        {
                            if ((MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.selectedUnit != null &&
                                 MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.selectedUnit.unitData.unitDataPreset
                                     .toolsRequired > 0) ||
                                MonoBehaviourSingleton<UIManager>.Instance.uiRepair.EngineGroup.activeSelf)
                            {
                                exit = true;
                                int toolsLevel = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel;
                                for (int toolIndex = 1; toolIndex < toolsLevel; toolIndex++)
                                {
                                    if (toolsLevel > toolIndex - 1)
                                    {
                                        MonoBehaviourSingleton<GameLogic>.Instance.Money +=
                                            GameLogic.GameLogicManager.ToolsPrice[toolIndex];
                                    }
                                }

                                MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel = 0;
                                MonoBehaviourSingleton<PersistenceData>.Instance.Save();
                                // After the refund, money below ToolsPrice[1] is topped up by that
                                // price once, so the player can buy the first tool level again.
                                if (MonoBehaviourSingleton<GameLogic>.Instance.Money <
                                    GameLogic.GameLogicManager.ToolsPrice[1])
                                {
                                    MonoBehaviourSingleton<GameLogic>.Instance.Money +=
                                        GameLogic.GameLogicManager.ToolsPrice[1];
                                }
                            }
                        }

                        yield return new WaitForSeconds(.1f);
                    }

                    Debug.Log("While EXIT");
                }
                else if (i == 43) //wait for reparing completed
                {
                    Debug.Log("Tutorial Section 4  START");
                    SetEnableButtons(true);
                    bool exit = false;
                    while (exit == false)
                    {
                        // Step 43 polls every 0.1 s until the repair status reaches 100, then
                        // opens the garage through the loading screen. Unlike step 16, it does not
                        // wait for loadingLock.
                        if (MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex != null &&
                            MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.repairOrder.GetReparirStatus() >= 100)
                        {
                            MonoBehaviourSingleton<UIManager>.Instance.LoadingScreen.SetEnabled(() =>
                            {
                                ExecuteShowGarage();
                            }, true);
                            exit = true;
                        }

                        yield return new WaitForSeconds(.1f);
                    }

                    Debug.Log("While EXIT");
                }
                else if (i == 47) //wait for main buttons shown
                {
                    Debug.Log("Tutorial Section 4  START");
                    SetEnableButtons(true);
                    bool exit = false;
                    while (exit == false)
                    {
                        // Step 47 polls every 0.1 s until the main buttons panel is active.
                        if (MonoBehaviourSingleton<UIManager>.Instance.MainButtonsUI.activeSelf)
                        {
                            exit = true;
                        }

                        yield return new WaitForSeconds(.1f);
                    }

                    Debug.Log("While EXIT");
                }
                else
                {
                    // The default case waits while ShowCondidion exists and is inactive; a popup
                    // with no ShowCondidion is shown at once.
                    yield return new WaitWhile(() =>
                    {
                        return (Tutorials[i].ShowCondidion != null && !Tutorials[i].ShowCondidion.activeSelf);
                    });
                }
                #endregion
                Tutorials[i].gameObject.SetActive(true);
                #region tutor_actions_after_opened
                if (i == 5)
                {
                    // Step 5 fires the popup's click action only after the broken part has been
                    // detached.
                    yield return new WaitWhile(() =>
                    {
                        return brokenPart != null && brokenPart.isAttached;
                    });
                    Tutorials[i].OnClickAction();
                }
                else if (i == 9) //set needed part icon as action for tutorial
                {
                    // Step 9 uses the first storage element matching the broken part as the
                    // popup's action button, or the first element when brokenPart is null.
                    MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.DeselectUnit();
                    UIUnitStorageElement[] storageElems = this.Tutorials[i].ShowCondidion.GetComponentsInChildren<UIUnitStorageElement>();
                    for (int j = 0; j < storageElems.Length; j++)
                    {
                        if (brokenPart == null || (brokenPart != null && storageElems[j].unitDataBrinenex.unitDataId == brokenPart.unitDataId))
                        {
                            Tutorials[i].SetActionButton(storageElems[j].gameObject.GetComponent<UIButton>());
                            break;
                        }
                    }
                }
                else if (i == 14)
                {
                    // Step 14 waits for ShowCondidion to become active, clears actionPart, then
                    // fires the click action.
                    yield return new WaitWhile(() =>
                    {
                        return !Tutorials[i].ShowCondidion.activeSelf;
                    });
                    Tutorials[i].actionPart = null;
                    Tutorials[i].OnClickAction();
                }
                else if (i == 15)
                {
                    // Step 15 waits until at least one storage element exists, then picks the one
                    // with the broken part's id and status 100, the top of the unit's 0 to 100
                    // status range.
                    yield return new WaitWhile(() =>
                    {
                        return Tutorials[i].ShowCondidion.GetComponentsInChildren<UIUnitStorageElement>().Length == 0;
                    });
                    UIUnitStorageElement[] storageElems = this.Tutorials[i].ShowCondidion.GetComponentsInChildren<UIUnitStorageElement>();
                    for (int j = 0; j < storageElems.Length; j++)
                    {
                        if (brokenPart == null || 
                            (brokenPart != null 
                                && storageElems[j].unitDataBrinenex.unitDataId == brokenPart.unitDataId
                                && storageElems[j].unitDataBrinenex.unitStatus == 100))
                        {
                            Tutorials[i].SetActionButton(storageElems[j].gameObject.GetComponent<UIButton>());
                            break;
                        }
                    }
                }
                else if (i == 33)
                {
                    yield return new WaitWhile(() =>
                    {
                        return !MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.IsDirtFixed();
                    });
                    Tutorials[i].OnClickAction();
                }
                #endregion
                // Unity reports a destroyed object as equal to null, so the step advances only
                // once the popup object is destroyed; deactivating it is not enough.
                yield return new WaitWhile(() =>
                {
                    return Tutorials[i] != null;
                });

                // Both the cached and saved step become i + 1 and are saved at once, so a restart
                // resumes at the next step, subject to the reset to 0 or 22 in YesTutorial.
                tutorialState = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.TutorialState = i + 1;
                MonoBehaviourSingleton<PersistenceData>.Instance.Save();

                #region tutor_actions_after_closed
                if (i == 3) //check for exploding animation and position when click a "deselect parts"
                {
                    // After popup 3 closes, the camera is moved and the coroutine waits while the
                    // explode animation is still on. Step 4 triggers OnClickEngineExplode and
                    // waits the same way.
                    MonoBehaviourSingleton<CameraLogic>.Instance.SetPivotPos(new Vector3(-2.2f, 0.8f, -0.7f));
                    MonoBehaviourSingleton<CameraLogic>.Instance.SetTargetCameraPos(new Vector3(1.3f, 1.9f, -2.57f));
                    var explodePartManager = MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.gameObject.GetComponentInChildren<ExplodePartManager>();
                    yield return new WaitWhile(() =>
                    {
                        return explodePartManager.isExplodingOn;
                    });
                }
                else if(i == 4) //set to normal state
                {
                    var explodePartManager = MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.gameObject.GetComponentInChildren<ExplodePartManager>();
                    MonoBehaviourSingleton<GameLogic>.Instance.OnClickEngineExplode();
                    yield return new WaitWhile(() =>
                    {
                        return explodePartManager.isExplodingOn;
                    });
                }
                else
                {
                    // Every other step waits one frame before the next iteration.
                    yield return new WaitForEndOfFrame();
                }
                #endregion
            }
        }
        // This point is reached after the last popup index. The ending unlocks the buttons,
        // destroys persons and TutorialObj, and saves the finished value 100.
        isTutorialRunning = false;
        SetEnableButtons(true);


        //Destroy persons
        if (persons != null)
            for (int i = 0; i < persons.Length; i++)
                Destroy(persons[i]);

        //Destroy tutor object
        Destroy(TutorialObj);
        MonoBehaviourSingleton<FlurryLogic>.Instance.LogTutorialStep("Tutorial Completed", 50); 
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.TutorialState = 100;
        MonoBehaviourSingleton<PersistenceData>.Instance.Save();
    }

#endregion Unity

#region Internal Logic

    /// <summary>
    /// Show Menu & Garage screen
    /// </summary>
    private void ExecuteShowGarage()
    {
        // The lock is released first so the WaitWhile at step 16 can continue. The unit is then
        // deselected, the body shown and the garage opened.
        loadingLock = false;
        MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.DeselectUnit();
        MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.ShowBody();
        MonoBehaviourSingleton<UIManager>.Instance.ShowGarage(true);
    }
    
    /// <summary>
    /// Set enable disable for action buttons
    /// </summary>
    private void SetEnableButtons(bool enable = true)
    {
        // A null DisableButtons array is skipped. Inactive buttons are included, and each button's
        // original active state is restored after the collider, colour state and enabled flags are
        // switched.
        if (DisableButtons != null)
        {
            for (int i = 0; i < DisableButtons.Length; i++)
            {
                List<UIButton> btns = new List<UIButton>();
                DisableButtons[i].GetComponentsInChildren<UIButton>(true, btns);

                for (int j = 0; j < btns.Count; j++)
                {
                    bool wasActive = btns[j].gameObject.activeSelf;
                    btns[j].gameObject.SetActive(false);
                    BoxCollider2D c = btns[j].GetComponent<BoxCollider2D>();
                    if (c != null)
                        c.enabled = enable;
                    btns[j].SetState(enable ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
                    btns[j].enabled = enable;
                    btns[j].GetComponent<UIButton>().enabled = enable;
                    btns[j].gameObject.SetActive(wasActive);
                }
            }
        }

        // marketButtons is filled only at step 8, so before then this loop does nothing.
        for (int i = 0; i < marketButtons.Count; i++)
        {
            List<UIButton> btns = new List<UIButton>();
            marketButtons[i].GetComponentsInChildren<UIButton>(true, btns);

            for (int j = 0; j < btns.Count; j++)
            {
                bool wasActive = btns[j].gameObject.activeSelf;
                btns[j].gameObject.SetActive(false);
                BoxCollider2D c = btns[j].GetComponent<BoxCollider2D>();
                if (c != null)
                    c.enabled = enable;
                btns[j].SetState(enable ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
                btns[j].enabled = enable;
                btns[j].GetComponent<UIButton>().enabled = enable;
                btns[j].gameObject.SetActive(wasActive);
            }
        }
    }

    /// <summary>
    /// Assigned as step 37's ClickAction.
    /// </summary>
    public void OnClickNewPaint()
    {
        MonoBehaviourSingleton<GameLogic>.Instance.SetBodyColorId(6);
    }

#endregion Internal Logic
}
