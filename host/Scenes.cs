// The start's scenes, built as the Unity scenes hold them: the game's real components, created
// inactive, given the inspector values their code reads, then activated in the order the scripts
// need (their Awake and OnEnable run then). Scene 0 `Loading`, scene 1 `Main`.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;

/// <summary>
/// Builds the two scenes for the host: scene 0 is a single LoadingManager, and scene 1 is assembled
/// in BuildMain. Every helper below leaves Awake and OnEnable waiting until a root is switched on,
/// so each inspector value is set before the game's scripts read it.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The tutorial gets this many step popups, Step0 to Step49. The plan in BuildMain only names
	/// steps up to 48, so the other steps get no condition or action button.
	/// </summary>
	public const int TutorialSteps = 50;

	public static void Register()
	{
		// Go with a null parent returns an inactive root, so LoadingManager gets no Awake until
		// the final SetActive(true).
		EngineHost.RegisterScene(0, "Loading", () => Add<LoadingManager>(Go("LoadingManager", null)).gameObject.SetActive(true));
		EngineHost.RegisterScene(1, "Main", BuildMain);
		// Prefabs.Register reads GameLogic's car and unit data to build the car, engine and rim
		// prefabs.
		Prefabs.Register();
	}

	/// <summary>
	/// Creates every root inactive and records it in roots, then switches them all on at the end in
	/// creation order. gl stays null until GameLogic is added near the end; the button lambdas
	/// capture the variable, not its value, so a click that comes after activation reaches the
	/// GameLogic.
	/// </summary>
	static void BuildMain()
	{
		List<GameObject> roots = new List<GameObject>();
		// Records each root, so the last loop activates it; objects made with Go alone and never
		// listed here (such as the Editor/Marker prefab) stay inactive.
		Func<string, GameObject> root = name => { GameObject go = Go(name, null); roots.Add(go); return go; };
		GameLogic gl = null;

		// Managers first: the UI, GameLogic and the tutorial reach them from their Awake.
		Add<PersistenceData>(root("PersistenceData"));
		// These are added with AddComponent, not Add, so they get no inspector values. They also
		// stay off the fill list, which is cleared anyway before the UI is built.
		foreach (Type t in new[] { typeof(HardwareButtonService), typeof(AdsManager), typeof(FlurryLogic), typeof(AppsFlyerLogic), typeof(TrophyManager), typeof(PromotionsManager), typeof(GameInput), typeof(RenridexAutorotation) })
		{
			root(t.Name).AddComponent(t);
		}
		GameObject iap = root("IAPurchase");
		Add<IAPurchase>(iap, "ScreenIndicator", Go("ScreenIndicator", iap.transform));
		GameObject fps = root("FPS");
		Add<Text>(fps);
		Add<FPS>(fps);
		GameObject sound = root("SoundManager");
		// Clips numbers its files from 1, so "music", 2 loads Sounds/music1 and Sounds/music2. An
		// array can be given for a list field, because Set converts it.
		Add<SoundManager>(sound, "music", Add<AudioSource>(Go("Music", sound.transform)), "clip", Clips("music", 2), "assemblyPart", Clips("assembly", 2),
			"lakier", Clips("lakier", 1), "szpachla", Clips("szpachla", 1), "fineEngine", Clips("fine_engine", 1), "brokenEngine", Clips("broken_engine", 1));

		// The 3D side: camera with its image effects, the garage, the floor collider.
		GameObject camGo = root("MainCamera");
		// The tag is what lets Camera.main find this camera.
		camGo.tag = "MainCamera";
		camGo.transform.position = new Vector3(-4.5f, 1.8f, 0f);
		Camera cam = Add<Camera>(camGo);
		Add<TonemappingColorGrading>(camGo).colorGrading.enabled = true;
		Add<PostProcessingBehaviour>(camGo);
		Add<AudioListener>(camGo);
		GameObject garage = root("Garage");
		Transform carContainer = Go("CarContainer", garage.transform).transform;
		GameObject workshop = Go("Workshop", garage.transform);
		// The editor helpers of the scene: mesh normals gizmos, a Bezier curve, and a camera path
		// decorated with markers.
		Add<MeshFilter>(workshop, "sharedMesh", new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward }, normals = new[] { Vector3.up, Vector3.up, Vector3.up },
			tangents = new[] { new Vector4(1f, 0f, 0f, 1f), new Vector4(1f, 0f, 0f, 1f), new Vector4(1f, 0f, 0f, -1f) } });
		Add<MeshVizualizer>(workshop);
		Add<BezierCurve>(Go("BezierCurve", garage.transform), "points", new[] { new Vector3(-3f, 0f, 0f), new Vector3(-1f, 2f, 0f), new Vector3(1f, 2f, 0f), new Vector3(3f, 0f, 0f) });
		GameObject cameraPath = Go("CameraPath", garage.transform);
		// Seven points make two cubic segments that share the point at index 3. The first and last
		// points are both (-4, 2, 0), which closes the loop. The three modes keep their enum
		// default.
		BezierSpline spline = Add<BezierSpline>(cameraPath, "loop", true, "modes", new BezierControlPointMode[3], "points", new[] { new Vector3(-4f, 2f, 0f), new Vector3(-4f, 2f, 4f),
			new Vector3(4f, 2f, 4f), new Vector3(4f, 2f, 0f), new Vector3(4f, 2f, -4f), new Vector3(-4f, 2f, -4f), new Vector3(-4f, 2f, 0f) });
		GameObject marker = Go("Marker", null);
		// Marker is a root that is not recorded in roots, so it stays inactive. It acts only as
		// the prefab whose transform the decorator copies along the spline.
		EngineHost.RegisterPrefab("Editor/Marker", marker);
		Add<SplineDecorator>(Go("Decorator", cameraPath.transform), "spline", spline, "frequency", 2, "lookForward", true, "items", new[] { marker.transform });
		GameObject blueprint = Go("EngineBlueprint", garage.transform, false);
		GameObject floor = root("CollisionBody");
		// A 0.1-thick box centred at y -0.05 puts the floor's top face at y 0, which is where the
		// prefab cars stand their wheels.
		floor.tag = "CollisionBody";
		Add<BoxCollider>(floor, "center", new Vector3(0f, -0.05f, 0f), "size", new Vector3(20f, 0.1f, 20f));

		// The UI: UIManager with every panel it names.
		GameObject ui = root("UI");
		Transform u = ui.transform;
		// Empties the fill list. It drops the components added so far (the managers, sound, camera
		// and garage, and the Loading scene's LoadingManager), so Fill only covers the UI built
		// from here to the Fill() call.
		fill.Clear();
		UIManager m = Add<UIManager>(ui);
		GameObject top = Add<UITop>(Go("Top", u)).gameObject;
		// W adds the widget with AddComponent, not Add, so labels made this way are never filled.
		UILabel money = W<UILabel>(top.transform, "Money");
		Add<TweenScale>(money.gameObject, "from", new Vector3(1.2f, 1.2f, 1.2f));
		Add<PlaySoundBRINENEX>(money.gameObject, "audioClip", Clip("money"));
		UILabel gold = W<UILabel>(top.transform, "Gold");
		Add<TweenScale>(gold.gameObject, "from", new Vector3(1.2f, 1.2f, 1.2f));
		Set(top.GetComponent<UITop>(), "Money", money, "Gold", gold);

		GameObject mainButtons = Add<UIMainButtons>(Go("MainButtons", u)).gameObject;
		Dictionary<string, UIButton> main = new Dictionary<string, UIButton>();
		// The buttons are kept by name, so the tutorial plan and UIManager's taskButton can refer
		// to them.
		foreach (KeyValuePair<string, Action> b in new Dictionary<string, Action> { { "Map", m.OnMap }, { "Parking", m.OnParking }, { "RepairOrder", m.OnRepairOrder },
			{ "Warehouse", m.OnWarehouse }, { "Market", m.OnMarket }, { "Tools", m.OnTools }, { "Trophies", m.OnTrophies }, { "Shop", m.OnInApps },
			{ "MoneyShop", m.OnMoneyShop }, { "Options", m.OnOptions } })
		{
			// Btn rebuilds each Action as an EventDelegate.Callback on the same target and method,
			// so the UIButton calls the UIManager method directly.
			main[b.Key] = Btn(mainButtons.transform, b.Key, b.Value);
		}

		UIRepair repair = Add<UIRepair>(Go("Repair", u), "bodyColorType", BodyColorType.Color_None);
		Transform r = repair.transform;
		UIButton engineBody = Btn(r, "ButtonEngineBody", () => gl.OnClickEngine());
		UIButton disassembly = Btn(r, "EngineDisassembly", () => gl.SetAssemblyMode());
		UIButton assembly = Btn(r, "EngineAssembly", () => gl.SetDisassemblyMode());
		GameObject engineGroup = Go("EngineGroup", r);
		UIButton explode = Btn(engineGroup.transform, "Explode", () => gl.OnClickEngineExplode());
		GameObject bodyGroup = Go("BodyGroup", r);
		UIButton fixBody = Btn(bodyGroup.transform, "FixBodyButton", repair.OnFixBodyButtonClick);
		UIButton colorButton = Btn(bodyGroup.transform, "ColorButton", repair.OnColorButtonClick);
		UIButton foto = Btn(bodyGroup.transform, "FotoButton", repair.OnFotoButtonClick);
		UIButton colorBack = Btn(r, "ColorButtonBack", repair.OnBackClick);
		GameObject colorContainer = Go("ColorContainer", r);
		GameObject colorTypes = Go("ColorTypes", colorContainer.transform);
		Action[] typeClicks = { repair.OnColorBasic, repair.OnColorStandard, repair.OnColorMetalic, repair.OnColorFluorescent, repair.OnColorCameleon, repair.OnColorPearl, repair.OnColorPatern };
		UIButton[] typeButtons = new UIButton[typeClicks.Length];
		for (int i = 0; i < typeClicks.Length; i++)
		{
			// Each colour-type button is named after BodyColorType cast from its index, which
			// lines it up with the handler at the same position in typeClicks.
			typeButtons[i] = Btn(colorTypes.transform, ((BodyColorType)i).ToString(), typeClicks[i]);
		}
		// W gives a scroll view its Fill at once, because a widget made through W is never on the
		// fill list.
		UIScrollView colorScroll = W<UIScrollView>(colorContainer.transform, "ColorScroll");
		Btn(colorScroll.transform, "Types", repair.OnColorNone);
		UIGrid colorGrid = W<UIGrid>(colorScroll.transform, "ColorGrid");
		GameObject colorPrefab = Go("Color", colorGrid.transform);
		Add<UIColorPaintButtonPrefab>(colorPrefab, "colorObject", Add<MeshRenderer>(colorPrefab));
		// The field names are the ones UIRepair declares, spelled as they are there. Every type
		// button but the first gets a "Locked" child, which makes six entries for
		// ColorTypesLocked.
		Set(repair, "ColorButtonPrefab", colorPrefab, "ColorButtonBack", colorBack.gameObject, "BodyGroup", bodyGroup, "ColorButton", colorButton.gameObject,
			"FixBodyButton", fixBody.gameObject, "FotoButton", foto.gameObject, "ButtonEngineBody", engineBody.gameObject, "EngineGroup", engineGroup,
			"EngineAssembly", assembly.gameObject, "EngineDisassembly", disassembly.gameObject, "StorageElementPrefab", StorageElement(r, "SelectedUnit").gameObject,
			"ColorContainer", colorContainer, "ColorGrid", colorGrid.gameObject, "ColorScroll", colorScroll.gameObject, "CollorScrollView", colorScroll,
			"ColorTypes", colorTypes, "ColorTypesLocked", typeButtons.Skip(1).Select(b => Go("Locked", b.transform)).ToArray());

		GameObject reward = Add<UIRewardButton>(Go("RewardButton", u, false)).gameObject;
		UITweenAlpha background = Add<UITweenAlpha>(Go("Background", u, false));
		GameObject loading = Go("Loading", u);
		Add<UIPanel>(loading);
		W<UILabel>(loading.transform, "Label");
		GameObject info = Go("RequiredInfo", u, false);
		// The required-info label fades from alpha 1 to 0 over 3 seconds.
		Add<TweenAlpha>(W<UILabel>(info.transform, "Label").gameObject, "from", 1f, "to", 0f, "duration", 3f);
		GameObject exit = Go("ExitGame", u);
		UIExitGameWindow exitWindow = Add<UIExitGameWindow>(exit, "containerWindow", Go("Window", exit.transform));
		Btn(exitWindow.containerWindow.transform, "Yes", exitWindow.OnClickYes);
		Btn(exitWindow.containerWindow.transform, "No", exitWindow.OnClickNo);
		Add<FPSCounter>(Go("FPSCounter", u));

		// Panels and popups, inactive until a screen opens them.
		UIOptions options = Panel<UIOptions>(u, "Options", "postProcessingProfile", ScriptableObject.CreateInstance<PostProcessingProfile>());
		// Ten inactive flag children, one per language name. The GameObject[] is converted by Set
		// if the field is a list.
		Set(options, "Flags", new[] { "English", "French", "German", "Russian", "Spanish", "Polish", "Portuguese", "Japanese", "ChineseSimplified", "Italian" }
			.Select(l => Go(l, options.transform, false)).ToArray());
		UIInApps inApps = Store(u, "InApps", false);
		UIInApps inAppsPopup = Store(u, "InAppsPopup", true);
		GameObject moneyShop = Go("MoneyShop", u, false);
		// One offer per entry of MoneyShopValue, numbered from 0, so the game's data must already
		// be loaded when the scene is built.
		for (int i = 0; i < GameLogic.GameLogicManager.MoneyShopValue.Count; i++)
		{
			Add<UIGoldToMoneyButton>(Go("Offer" + i, moneyShop.transform), "GoldToMoneyId", i);
		}
		Btn(moneyShop.transform, "Close", m.HideAllWindows);
		UIInAppVipPackPopup vipPopup = Panel<UIInAppVipPackPopup>(u, "VipPackPopup");
		UIFindNewBarnPopup findBarn = Panel<UIFindNewBarnPopup>(u, "FindNewBarnPopup");
		Set(findBarn, "OkButton", Btn(findBarn.transform, "OkButton", findBarn.OnFindNewBarn));
		UIColorBuyPopup colorBuy = Panel<UIColorBuyPopup>(u, "ColorBuyPopup");
		Set(colorBuy, "ColorsSprites", Enumerable.Range(0, 6).Select(i => Go("Colors" + i, colorBuy.transform)).ToArray());
		UIGoldToMoneyPopup goldToMoney = Panel<UIGoldToMoneyPopup>(u, "GoldToMoneyPopup");

		MapUI map = Panel<MapUI>(u, "Map");
		GameObject barn = Go("Barn", map.transform);
		// MapButtonElementUI is added before the button parts, so a `call` on the barn finds its
		// OnElementClick first.
		Button(barn, Add<MapButtonElementUI>(barn).OnElementClick);
		GameObject spawners = Go("Spawners", map.transform);
		GameObject[] spawnerList = new GameObject[16];
		for (int i = 0; i < spawnerList.Length; i++)
		{
			spawnerList[i] = Go("Spawner" + i, spawners.transform);
			// The sixteen spawners form a 4 by 4 grid centred on the map. For example, i = 5 gives
			// x = 1*200-300 = -100 and y = 1*150-225 = -75, and the corners reach ±300 and ±225.
			spawnerList[i].transform.localPosition = new Vector3(i % 4 * 200 - 300, i / 4 * 150 - 225, 0);
		}
		Set(map, "BarnMapButtonPrefab", barn, "barnSpawnerGroup", spawners, "barnSpawners", spawnerList);
		GameObject mapButtons = Add<UIMapButtons>(Go("MapButtons", u, false)).gameObject;
		Btn(mapButtons.transform, "Back", m.OnBackMap);
		Btn(mapButtons.transform, "SpecialCar", m.OnSpecialFind);
		UIButton mapRefresh = Btn(map.transform, "MapRefresh", m.OnRefreshBarns);
		// The refresh button starts hidden under the map panel; UIManager gets it as
		// MapBarnRefreshButton.
		mapRefresh.gameObject.SetActive(false);

		UIMapBuyPopup mapBuy = Panel<UIMapBuyPopup>(u, "MapBuyPopup");
		Add<PlaySoundBRINENEX>(mapBuy.gameObject, "audioClip", Clip("spin"));
		MapBuyPopupCarUI[] cars = new MapBuyPopupCarUI[3];
		for (int i = 0; i < cars.Length; i++)
		{
			GameObject card = Go("Car" + i, mapBuy.transform);
			Add<TweenScale>(card, "to", new Vector3(1.1f, 1.1f, 1.1f));
			UI2DSprite flash = W<UI2DSprite>(card.transform, "Flash");
			UI2DSprite glow = W<UI2DSprite>(card.transform, "Glow");
			Add<TweenAlpha>(glow.gameObject, "from", 0f);
			// The flash sprite's alpha tween becomes the card's tweenerAlpha, and the glow sprite
			// becomes its winningGlow.
			cars[i] = Add<MapBuyPopupCarUI>(card, "tweenerAlpha", Add<TweenAlpha>(flash.gameObject, "from", 0f), "winningGlow", glow);
			// cars[i] is already assigned here, so the Bid button is bound to this card's own
			// OnBidClick.
			Set(cars[i], "bidButton", Btn(card.transform, "Bid", cars[i].OnBidClick));
		}
		Set(mapBuy, "cars", cars, "buyButton", Btn(mapBuy.transform, "Buy", mapBuy.OnBuyCar), "spinButton", Btn(mapBuy.transform, "Spin", mapBuy.OnSpinCarClick),
			"repairButton", Btn(mapBuy.transform, "Deliver", mapBuy.OnDeliverCarClick), "buyTools", Btn(mapBuy.transform, "BuyTools", mapBuy.OnBuyToolsClick));
		Btn(mapBuy.transform, "Close", mapBuy.OnBackClick);

		UIMapCustomCar customCar = Panel<UIMapCustomCar>(u, "MapSpecialCar");
		UIScrollView customScroll = W<UIScrollView>(customCar.transform, "scroll");
		GameObject carList = Go("Cars", customScroll.transform);
		Add<UITable>(carList);
		Add<UIAnchor>(carList);
		// confirmClikButton takes the Deliver button's UI2DSprite, which Button adds first.
		Set(customCar, "scroll", customScroll, "carsParent", carList, "carsElementPrefab", CarElement(carList.transform, "Car").gameObject,
			"bigCarSelected", CarElement(customCar.transform, "Selected"), "confirmClikButton", Btn(customCar.transform, "Deliver", customCar.OnDeliverCarClick).GetComponent<UI2DSprite>());
		Btn(customCar.transform, "Close", customCar.OnClose);

		UICarParking parking = Panel<UICarParking>(u, "Parking");
		UIScrollView parkingScroll = W<UIScrollView>(parking.transform, "scroll");
		GameObject slots = Go("Slots", parkingScroll.transform);
		Add<UITable>(slots);
		GameObject slot = Go("Slot", slots.transform);
		// The parking slot's two sprites are loaded from Resources by name. Button is added after
		// the element component, so the button's collider and sprite go on the same object.
		Button(slot, Add<UICarParkingElementPrefab>(slot, "buySprite", Resources.Load<Sprite>("parking_buy"), "emptyCarSprite", Resources.Load<Sprite>("parking_empty")).OnClickCarParkingElement);
		Set(parking, "scroll", parkingScroll, "parkingElementPrefab", slot, "parkingElementParent", slots);
		Btn(parking.transform, "Close", parking.OnBackClick);
		UIParkingSlotBuy slotBuy = Panel<UIParkingSlotBuy>(u, "ParkingSlotBuy");
		Btn(slotBuy.transform, "Buy", slotBuy.OnBuyParkingSlot);
		Btn(slotBuy.transform, "Close", slotBuy.OnClose);

		UIBuyMarketPartsPopup buyMissing = Panel<UIBuyMarketPartsPopup>(u, "BuyMissingParts");
		Btn(buyMissing.transform, "Yes", buyMissing.OnClickYes);
		Btn(buyMissing.transform, "Close", buyMissing.OnClose);
		UIRepairOrder order = Panel<UIRepairOrder>(u, "RepairOrder", "MissingPartsPopup", buyMissing.gameObject);
		UIScrollView orderScroll = W<UIScrollView>(order.transform, "scroll");
		GameObject orderParts = Go("Parts", orderScroll.transform);
		Add<UITable>(orderParts);
		UIGrid orderButtons = W<UIGrid>(order.transform, "Buttons");
		UIButton orderSell = Btn(orderButtons.transform, "Sell", order.OnSellCarClick);
		// The three order buttons sit in a UIGrid, which becomes actionButtonsGrid. BuyMissing is
		// added to the grid after the Set, and it is not a field.
		Set(order, "scroll", orderScroll, "repairOrderElementParent", orderParts, "repairOrderElementPrefab", Add<UIUnitRepairOrderElement>(Go("Part", orderParts.transform)).gameObject,
			"actionButtonsGrid", orderButtons, "buttonRepairCar", Btn(orderButtons.transform, "Repair", order.OnRepairClick),
			"buttonParkCar", Btn(orderButtons.transform, "Park", order.OnToParkingClick), "buttonSellCar", orderSell);
		Btn(orderButtons.transform, "BuyMissing", order.BuyMissingParts);
		Btn(order.transform, "Close", order.OnCloseClick);

		UISellCar sell = Panel<UISellCar>(u, "SellCar");
		// Each sell button is named "Button" inside its own container, so it is found by a path
		// such as .../SellCar/Premium/Button.
		UIButton sellFree = Btn(Go("Free", sell.transform).transform, "Button", sell.OnSellCar);
		UIButton sellAd = Btn(Go("Ad", sell.transform).transform, "Button", sell.OnSellCarAD);
		UIButton sellPremium = Btn(Go("Premium", sell.transform).transform, "Button", sell.OnSellCarPremium);
		Set(sell, "ButtonShowroom", sellAd.GetComponent<UI2DSprite>());
		Btn(sell.transform, "Close", sell.OnCloseClick);

		UISellWarehousePartsPopup sellParts = Panel<UISellWarehousePartsPopup>(u, "SellWarehouseParts");
		Btn(sellParts.transform, "Yes", sellParts.OnClickYes);
		Btn(sellParts.transform, "Close", sellParts.OnClose);
		// The warehouse's back button is discarded. The market's back button is kept for tutorial
		// step 12.
		UIUnitSorage warehouse = Storage(u, "Warehouse", UnitStorageType.WarehouseUnit, sellParts.gameObject, out _);
		UIUnitSorage market = Storage(u, "Market", UnitStorageType.MarketUnit, buyMissing.gameObject, out UIButton marketBack);
		GameObject marketPopupGo = Go("MarketPopup", u, false);
		UIMarketPopup marketPopup = Add<UIMarketPopup>(marketPopupGo, "unitStorageElement", StorageElement(marketPopupGo.transform, "Part"));
		UIButton marketYes = Btn(marketPopup.transform, "Yes", marketPopup.OnClickYes);
		UIButton marketClose = Btn(marketPopup.transform, "Close", marketPopup.OnClose);

		UITools tools = Panel<UITools>(u, "Tools");
		Action[] toolClicks = { tools.OnTools1, tools.OnTools2, tools.OnTools3, tools.OnTools4, tools.OnTools5 };
		// Gives the five tool buttons Tools1 to Tools5 a handler each. The tutorial later reads
		// toolsElements[1], the second one.
		Set(tools, "toolsElements", toolClicks.Select((a, i) => ToolsElement(tools.transform, "Tools" + (i + 1), a)).ToList(),
			"fasterTools", ToolsElement(tools.transform, "FasterTools", tools.OnFasterTools));
		Btn(tools.transform, "Close", tools.OnClose);
		UIToolsPopup toolsPopup = Panel<UIToolsPopup>(u, "ToolsPopup");
		// The popup's element is a button with no handler of its own.
		Set(toolsPopup, "toolsElement", ToolsElement(toolsPopup.transform, "Element", null),
			"toolsSprites", Enumerable.Range(0, 5).Select(i => Go("Tools" + i, toolsPopup.transform)).ToArray(),
			"enginesSprites", Enumerable.Range(0, 5).Select(i => Go("Engine" + i, toolsPopup.transform)).ToArray());
		UIButton toolsBuy = Btn(toolsPopup.transform, "Buy", toolsPopup.OnToolsBuyClicked);
		Btn(toolsPopup.transform, "Close", toolsPopup.OnClose);

		UITrophy trophies = Panel<UITrophy>(u, "Trophies");
		GameObject cards = Go("Cards", trophies.transform);
		Set(trophies, "TrophyPrefab", Add<UITrophyCarElement>(Go("Card", cards.transform), "mystery", Resources.Load<Sprite>("mystery")).gameObject);
		// One element per TrophyType value, named after the value, so the list grows with the
		// enum.
		foreach (TrophyType t in Enum.GetValues(typeof(TrophyType)))
		{
			Trophy(trophies.transform, t.ToString(), t);
		}
		Btn(trophies.transform, "Close", trophies.OnClose);
		// The literal 0 is the first TrophyType. The popup is created active through Go, so it is
		// switched off by hand to start hidden.
		UITrophyElement trophyPopup = Trophy(u, "TrophyPopup", 0, "isTrophyPopup", true);
		trophyPopup.gameObject.SetActive(false);
		UI2DSprite trophyBack = W<UI2DSprite>(trophyPopup.transform, "Background");
		// The popup scales in from half size over 0.5 s while its background fades to alpha 0 over
		// 2 s. OnAnimFinish is hooked to the scale tween's end.
		Set(trophyPopup, "moveTween", Add<TweenScale>(trophyPopup.gameObject, "from", new Vector3(0.5f, 0.5f, 0.5f), "duration", 0.5f),
			"alphaTween", Add<TweenAlpha>(trophyBack.gameObject, "to", 0f, "duration", 2f));
		trophyPopup.moveTween.AddOnFinished(trophyPopup.OnAnimFinish);

		GameObject daily = Go("DailyRewards", u, false);
		for (int i = 0; i < 5; i++)
		{
			Add<UIDailyReward>(Go("Day" + i, daily.transform), "dailyRewardId", i);
		}

		// LevelUI is given as null on purpose: Set records it, so Fill leaves it null instead of
		// creating a child.
		Set(m, "activate", new List<GameObject> { top, mainButtons, repair.gameObject },
			"deactivate", new List<GameObject> { options.gameObject, inApps.gameObject, moneyShop, inAppsPopup.gameObject, vipPopup.gameObject, findBarn.gameObject,
				colorBuy.gameObject, goldToMoney.gameObject, mapBuy.gameObject, trophies.gameObject, customCar.gameObject, mapButtons, mapRefresh.gameObject,
				parking.gameObject, slotBuy.gameObject, order.gameObject, sell.gameObject, warehouse.gameObject, market.gameObject, marketPopup.gameObject,
				sellParts.gameObject, tools.gameObject, toolsPopup.gameObject, map.gameObject, buyMissing.gameObject, daily },
			"BackgroundSprite", background, "PromotionUI", reward, "TopUI", top, "MainButtonsUI", mainButtons, "RepairUI", repair.gameObject,
			"OptionsUI", options.gameObject, "InAppsUI", inApps.gameObject, "MoneyShopUI", moneyShop, "InAppsPopupUI", inAppsPopup.gameObject,
			"InAppVipPackPopupUI", vipPopup.gameObject, "FindNewBarnPopupUI", findBarn.gameObject, "ColorBuyPopupUI", colorBuy, "GoldToMoneyPopupUI", goldToMoney,
			"MapBuyPopupUI", mapBuy.gameObject, "TrophiesUi", trophies.gameObject, "MapSpecialCar", customCar.gameObject, "MapButtonsUI", mapButtons,
			"MapBarnRefreshButton", mapRefresh.gameObject, "ParkingUI", parking.gameObject, "ParkingSlotBuyUI", slotBuy.gameObject, "RepairOrderUI", order.gameObject,
			"SellCarUI", sell.gameObject, "PartsWarehouseStorageUI", warehouse.gameObject, "PartsMarketStorageUI", market.gameObject,
			"PartsMarketPopupUI", marketPopup.gameObject, "SellWarehousePartsPopupUI", sellParts.gameObject, "ToolsUI", tools.gameObject, "ToolsPopupUI", toolsPopup,
			"Workshop", workshop, "EngineBlueprint", blueprint, "MapUI", map.gameObject, "BuyMissingPartsPopup", buyMissing.gameObject, "dialyRewards", daily, "LevelUI", null,
			"taskButton", main["RepairOrder"], "uiRepair", repair, "LoadingScreen", Add<UILoadingScreen>(loading), "infoRequiredUI", Add<UIRequiredInfo>(info),
			"exitGameWindowUI", exitWindow, "trophyElementPopup", trophyPopup);

		// The tutorial: one popup a step, shown when its condition object is active; its OK button
		// sits over the step's action button and presses it.
		object[] plan = {
			1, null, engineBody, 2, engineGroup, explode, 7, null, main["Market"], 8, market.gameObject, null, 9, market.gameObject, null,
			10, marketPopup.gameObject, marketYes, 11, marketPopup.gameObject, marketClose, 12, market.gameObject, marketBack,
			13, null, disassembly, 14, warehouse.gameObject, null, 15, warehouse.gameObject, null, 17, null, main["RepairOrder"], 18, order.gameObject, orderSell,
			19, sell.gameObject, null, 20, sell.gameObject, sellPremium, 22, null, main["Map"], 23, map.gameObject, null, 24, map.gameObject, null,
			26, mapBuy.gameObject, mapBuy.buyButton, 27, mapBuy.repairButton.gameObject, null, 28, null, mapBuy.repairButton, 31, null, fixBody,
			35, null, colorButton, 36, colorTypes, typeButtons[0], 37, colorScroll.gameObject, null, 40, null, main["Tools"],
			41, tools.gameObject, tools.toolsElements[1].GetComponent<UIButton>(), 42, toolsPopup.gameObject, toolsBuy,
			44, null, main["RepairOrder"], 45, order.gameObject, orderSell, 46, sell.gameObject, sellFree, 48, null, main["Parking"] };
		// The Tutorial object and each step start inactive; TutorialManager gets them as
		// TutorialObj and Tutorials.
		GameObject tutorial = Go("Tutorial", u, false);
		UITutorialPopup[] steps = new UITutorialPopup[TutorialSteps];
		for (int i = 0; i < steps.Length; i++)
		{
			// plan is a flat list of triples: step, condition, action. Array.IndexOf matches the
			// boxed step number, so for i = 2, p = 3, which gives condition engineGroup and button
			// explode. A step that is missing from the plan gives -1, and both fields are set to
			// null.
			int p = Array.IndexOf(plan, i);
			GameObject step = Go("Step" + i, tutorial.transform, false);
			UILabel text = W<UILabel>(step.transform, "Text");
			// The step text is the localized key tutorial_<i>, read while the scene is being
			// built.
			text.text = Localization.Get("tutorial_" + i);
			Add<TweenAlpha>(text.gameObject, "from", 0f, "duration", 0.5f);
			Btn(step.transform, "OK", null);
			steps[i] = Add<UITutorialPopup>(step, "ShowCondidion", p < 0 ? null : plan[p + 1], "actionButton", p < 0 ? null : plan[p + 2], "Person", null,
				"LogFlurryStep", true, "FlurryDescription", "Tutorial step " + i, "FlurryStep", i);
		}
		// Runs once the UI is complete and before GameLogic, CameraLogic and TutorialManager are
		// added, so those three are never filled.
		Fill();
		// Comes after Fill, because curentCarCheck is given no value in this method, and an unset
		// widget field is only created by Fill.
		EventDelegate.Add(market.curentCarCheck.onChange, market.ReorderChilds);

		// From here gl is set, so the closures on ButtonEngineBody, EngineDisassembly,
		// EngineAssembly and Explode reach this GameLogic.
		gl = Add<GameLogic>(root("GameLogic"), "carContainer", carContainer);
		GameObject camLogic = root("CameraLogic");
		Transform carPivot = Go("CarPivot", camLogic.transform).transform;
		carPivot.position = new Vector3(0f, 0.9f, 0f);
		Transform cameraPivot = Go("CameraPivot", camLogic.transform).transform;
		cameraPivot.position = new Vector3(0f, 0.9f, -3f);
		cameraPivot.LookAt(carPivot);
		// The car pivot is 0.9 up at the origin and the camera pivot is 3 units behind it. Both
		// the pivot and the main camera are turned towards the car pivot before any script wakes.
		camGo.transform.LookAt(carPivot);
		// The render camera's object is inactive, so its Camera does nothing until the game
		// switches it on.
		GameObject renderCam = Go("RenderCamera", camLogic.transform, false);
		Add<CameraLogic>(camLogic, "carPivot", carPivot, "pivotBack", Point(camLogic, "PivotBack", new Vector3(0f, 0.9f, -0.8f)),
			"pivotFront", Point(camLogic, "PivotFront", new Vector3(0f, 0.9f, 0.8f)), "cameraPivot", cameraPivot, "mainCamera", cam, "renderTextCamera", Add<Camera>(renderCam), "splines", new[] { spline });
		Add<TutorialManager>(root("TutorialManager"), "TutorialObj", tutorial, "Tutorials", steps, "DisableButtons", new[] { mainButtons });

		foreach (GameObject go in roots)
		{
			go.SetActive(true);
		}
	}

	// ---- builders of the parts used more than once ----

	static UIInApps Store(Transform parent, string name, bool popup)
	{
		// isPopup separates the full store from its popup copy, which uses the same six purchase
		// buttons named after their IAP_TYPE.
		UIInApps store = Panel<UIInApps>(parent, name, "isPopup", popup);
		foreach (IAPurchase.IAP_TYPE t in new[] { IAPurchase.IAP_TYPE.IAP_GOLD1, IAPurchase.IAP_TYPE.IAP_GOLD2, IAPurchase.IAP_TYPE.IAP_GOLD3,
			IAPurchase.IAP_TYPE.IAP_GOLD4, IAPurchase.IAP_TYPE.IAP_GOLD5, IAPurchase.IAP_TYPE.IAP_VIPBUNDLE })
		{
			Add<UIInAppButton>(Go(t.ToString(), store.transform), "purchaseType", t);
		}
		Btn(store.transform, "Close", store.OnClose);
		return store;
	}

	static UIUnitSorage Storage(Transform parent, string name, UnitStorageType type, GameObject buySellPopup, out UIButton back)
	{
		// The storage panel starts inactive. Its element prefab lives inside the Parts table,
		// which storageParent points to.
		GameObject go = Go(name, parent, false);
		UIScrollView scroll = W<UIScrollView>(go.transform, "scroll");
		GameObject parts = Go("Parts", scroll.transform);
		Add<UITable>(parts);
		Add<UIAnchor>(parts);
		UIUnitSorage storage = Add<UIUnitSorage>(go, "storageType", type, "scroll", scroll, "storageParent", parts,
			"storageElementPrefab", StorageElement(parts.transform, "Part").gameObject, "buySellPopup", buySellPopup);
		Set(storage, "buttonBuySell", Btn(go.transform, "BuySell", storage.ShowBuySellAllPopupParts).gameObject);
		// The back button is returned so the caller can use it in the tutorial plan.
		back = Btn(go.transform, "Back", storage.OnBackClick);
		return storage;
	}

	static UIUnitStorageElement StorageElement(Transform parent, string name)
	{
		GameObject go = Go(name, parent);
		// Unlike CarElement, the button parts come first here and the storage element after, and
		// the button has no handler.
		Button(go, null);
		return Add<UIUnitStorageElement>(go);
	}

	// The card's own OnClick comes first, so `call <card> OnClick` reaches it.
	static UICarElement CarElement(Transform parent, string name)
	{
		GameObject go = Go(name, parent);
		UICarElement car = Add<UICarElement>(go);
		Button(go, null);
		return car;
	}

	static UIToolsElement ToolsElement(Transform parent, string name, Action onClick)
	{
		// Btn runs first, so the tools element shares the button's object, and a null onClick
		// leaves the button with no handler.
		return Add<UIToolsElement>(Btn(parent, name, onClick).gameObject);
	}

	static UITrophyElement Trophy(Transform parent, string name, TrophyType type, params object[] fields)
	{
		GameObject go = Go(name, parent);
		// The caller's field pairs are applied first; trophyType and the three Star sprites are
		// set after them.
		UITrophyElement trophy = Add<UITrophyElement>(go, fields);
		Set(trophy, "trophyType", type, "trophyStars", Enumerable.Range(0, 3).Select(i => W<UI2DSprite>(go.transform, "Star" + i)).ToArray());
		return trophy;
	}

	static Transform Point(GameObject parent, string name, Vector3 position)
	{
		Transform t = Go(name, parent.transform).transform;
		// This sets the world position, not the local one; under CameraLogic at the origin the two
		// are the same.
		t.position = position;
		return t;
	}

	static AudioClip Clip(string name)
	{
		// A sound missing from Resources gives a null clip.
		return Resources.Load<AudioClip>("Sounds/" + name);
	}

	static AudioClip[] Clips(string name, int count)
	{
		return Enumerable.Range(1, count).Select(i => Clip(name + i)).ToArray();
	}

	// ---- objects, components and inspector values ----

	// A root is created inactive; a child takes its place under the parent, active or not.
	static GameObject Go(string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		// A root is always created inactive. A child keeps its own flag, but it stays hidden until
		// every parent is active.
		go.SetActive(active && parent != null);
		if (parent != null)
		{
			// worldPositionStays false keeps the new object's local position at zero under its
			// parent.
			go.transform.SetParent(parent, false);
		}
		return go;
	}

	static T Panel<T>(Transform parent, string name, params object[] fields) where T : Component
	{
		// Panels are inactive children, so the component's Awake waits until a screen switches the
		// panel on.
		return Add<T>(Go(name, parent, false), fields);
	}

	static T Add<T>(GameObject go, params object[] fields) where T : Component
	{
		T c = go.AddComponent<T>();
		// The values are set straight after AddComponent, while the object is still inactive, so
		// Awake sees them. The component is then queued for Fill.
		Set(c, fields);
		fill.Add(c);
		return c;
	}

	// A widget of the given type on a new child; a button is clickable (widget, collider, UIButton).
	static T W<T>(Transform parent, string name) where T : Component
	{
		return (T)Widget(Go(name, parent), typeof(T));
	}

	static Component Widget(GameObject go, Type type)
	{
		// A GameObject or Transform "widget" is just the new child's transform; Fill later stores
		// its gameObject where the field wants one.
		if (type == typeof(GameObject) || type == typeof(Transform))
		{
			return go.transform;
		}
		if (type == typeof(UIButton))
		{
			return Button(go, null);
		}
		Component w = go.AddComponent(type);
		if (w is UIScrollView)
		{
			// Scroll views made here are not on the fill list, so their empty fields are filled at
			// once.
			Fill(w);
		}
		return w;
	}

	static UIButton Btn(Transform parent, string name, Action onClick)
	{
		return Button(Go(name, parent), onClick);
	}

	static UIButton Button(GameObject go, Action onClick)
	{
		// The sprite and the 2D collider make the button hittable. The sprite is added first, so
		// GetComponent<UI2DSprite> on a button returns it.
		go.AddComponent<UI2DSprite>();
		go.AddComponent<BoxCollider2D>();
		UIButton b = go.AddComponent<UIButton>();
		if (onClick != null)
		{
			// Action and EventDelegate.Callback are different delegate types, so the callback is
			// rebuilt from the Action's own target and method instead of cast.
			EventDelegate.Add(b.onClick, (EventDelegate.Callback)Delegate.CreateDelegate(typeof(EventDelegate.Callback), onClick.Target, onClick.Method));
		}
		return b;
	}

	// Inspector values by field name (public or [SerializeField], or a property); lists convert to
	// the field's array or list type. A value set here, null included, is left alone by Fill.
	public static void Set(object target, params object[] pairs)
	{
		// pairs must alternate name and value: an even index is a field or property name, and the
		// next entry is its value.
		for (int i = 0; i < pairs.Length; i += 2)
		{
			string name = (string)pairs[i];
			object value = pairs[i + 1];
			FieldInfo f = Field(target.GetType(), name);
			// A public or non-public field, on any base class, wins over a property; properties
			// are looked up only when no field matches, and only public ones.
			Type type = f != null ? f.FieldType : target.GetType().GetProperty(name).PropertyType;
			// Converts a list whose type differs from the member's. For example, a
			// List<UIToolsElement> given for a UIToolsElement[] field is copied into a new array
			// of five, and a GameObject[] given for a List<GameObject> is added entry by entry.
			if (value is IList list && !type.IsInstanceOfType(value))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList copy = type.IsArray ? Array.CreateInstance(element, list.Count) : (IList)Activator.CreateInstance(type);
				for (int j = 0; j < list.Count; j++)
				{
					if (type.IsArray)
					{
						copy[j] = list[j];
					}
					else
					{
						copy.Add(list[j]);
					}
				}
				value = copy;
			}
			if (f != null)
			{
				f.SetValue(target, value);
			}
			else
			{
				target.GetType().GetProperty(name).SetValue(target, value);
			}
			// Recorded even when the value is null, so Fill does not overwrite it.
			given.Add(Tuple.Create(target, name));
		}
	}

	public static FieldInfo Field(Type type, string name)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			// DeclaredOnly at each level is what reaches private fields of base classes, which
			// GetField on the derived type would not return. The most derived match wins.
			FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
			if (f != null)
			{
				return f;
			}
		}
		return null;
	}

	/// <summary>
	/// Components added through Add, waiting for Fill; emptied by Fill and again before each
	/// main-scene UI build.
	/// </summary>
	static readonly List<Component> fill = new List<Component>();
	/// <summary>
	/// (component, field name) pairs already given by Set, kept only until the next Fill.
	/// </summary>
	static readonly HashSet<Tuple<object, string>> given = new HashSet<Tuple<object, string>>();
	/// <summary>
	/// Field types that are filled with a new child object rather than an empty value.
	/// </summary>
	static readonly Type[] widgets = { typeof(GameObject), typeof(Transform), typeof(UILabel), typeof(UI2DSprite), typeof(UIWidget), typeof(UIButton),
		typeof(UIToggle), typeof(UIProgressBar), typeof(UIScrollView), typeof(UITable), typeof(UIGrid) };

	// The UI's inspector values nobody set: each empty widget field gets a new child widget named
	// after the field, and lists, arrays, strings and serializable classes are made empty, as Unity
	// deserializes them.
	static void Fill()
	{
		// Fills every queued component, then clears both lists so the next build starts empty.
		foreach (Component c in fill.ToArray())
		{
			Fill(c);
		}
		fill.Clear();
		given.Clear();
	}

	static void Fill(Component c)
	{
		// Walks each declared level up to MonoBehaviour, so inherited serialized fields are filled
		// too. Components that are not MonoBehaviours are skipped entirely.
		for (Type t = c.GetType(); c is MonoBehaviour && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				Type type = f.FieldType;
				// Skips a field unless it is public without [NonSerialized] or marked
				// [SerializeField], and also skips any non-null or Set-given value. Value-type
				// fields box to non-null, so they are never touched.
				if (!(f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null || given.Contains(Tuple.Create((object)c, f.Name)))
				{
					continue;
				}
				if (widgets.Contains(type))
				{
					// The new child takes the field's name. An unset UIToggle field called x
					// becomes a child "x" with a UIToggle, so `show` and paths can reach it.
					Component w = Widget(Go(f.Name, c.transform), type);
					f.SetValue(c, type == typeof(GameObject) ? w.gameObject : (object)w);
				}
				else if (type == typeof(string))
				{
					f.SetValue(c, "");
				}
				else if (type.IsArray)
				{
					f.SetValue(c, Array.CreateInstance(type.GetElementType(), 0));
				}
				else if (!typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract
					&& (type.IsDefined(typeof(SerializableAttribute), false) || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
					&& type.GetConstructor(Type.EmptyTypes) != null)
				{
					f.SetValue(c, Activator.CreateInstance(type));
				}
			}
		}
	}
}
