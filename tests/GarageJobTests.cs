// The garage jobs (2 to 9 of JOBS.md): the save, the car on the stand, taking parts off and fitting
// them, the engine views, body work and the repair order screen, played through the start's scene.
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Helpers shared by the garage tests, built on GameTest's Run, Find and Restart: they open the
/// parked car, switch views and send taps and holds at the screen position of a part's collider.
/// </summary>
public abstract class GarageTest : GameTest
{
	protected static string SaveFile
	{
		// The save file's full path, the folder from GetPath joined directly with SaveName, so it
		// is the file a fresh test save writes into the temporary folder.
		get { return PersistenceData.GetPath() + PersistenceData.SaveName; }
	}

	protected static CarBrinenex Car
	{
		get { return Game.carBrinenex; }
	}

	// A returning player opens the parked tutorial car from the parking and repairs it.
	protected RepairOrderBrinenex BringCar()
	{
		SkipTutorial();
		return OpenCar();
	}

	protected RepairOrderBrinenex OpenCar()
	{
		// The order is read before the taps, because once Repair is pressed the order is expected
		// to become Game.currentRepairOrder.
		RepairOrderBrinenex order = Game.parkingRepairOrderList[0];
		Run("call UI/MainButtons/Parking OnClick");
		// Each step waits some frames so screen transitions and the car's set-up finish before the
		// next button is looked up by its path; the waits are 1, 1 and 2 seconds at the stub's
		// fixed 60 frames a second.
		Run("frames 60");
		Run("call UI/Parking/scroll/Slots/Slot(Clone) OnClick");
		Run("frames 60");
		Run("call UI/RepairOrder/Buttons/Repair OnClick");
		Run("frames 120");
		return order;
	}

	protected void ShowEngine()
	{
		// The same button toggles between the engine and body views, so calling ShowEngine a
		// second time goes back to the body.
		Run("call UI/Repair/ButtonEngineBody OnClick");
		Run("frames 120");
	}

	protected UnitBrinenex Unit(string name)
	{
		// Engine units are searched before body units; First throws if no part has that name,
		// which fails the test.
		return Car.engineUnits.Concat(Car.bodyUnits).First(u => u.name == name);
	}

	protected static string At(GameObject go)
	{
		// The part's world position goes through the main camera to screen pixels, formatted with
		// the invariant culture so the decimal mark is a dot, and with at most one decimal, so x
		// 640 comes out as "640".
		Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
		return p.x.ToString("0.#", CultureInfo.InvariantCulture) + " " + p.y.ToString("0.#", CultureInfo.InvariantCulture);
	}

	protected void Tap(UnitBrinenex unit)
	{
		Run("tap " + At(unit.collision));
	}

	// Select the part by a tap, then hold on it for the given seconds.
	protected void Hold(UnitBrinenex unit, string seconds)
	{
		// A tap on a part that is already selected clears the selection, as LooksAtTheCar checks,
		// so the tap is skipped for a part selected by an earlier hold.
		if (Car.selectedUnit != unit)
		{
			Tap(unit);
		}
		Run("hold " + At(unit.collision) + " " + seconds);
	}

	// The path `call` takes to this object, with #k where siblings share its name.
	protected static string PathOf(GameObject go)
	{
		string path = null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			// Siblings with a parent are read through GetChild in child order; an object without a
			// parent is compared against the scene roots instead.
			Transform[] same = (t.parent != null ? Enumerable.Range(0, t.parent.childCount).Select(i => t.parent.GetChild(i)) : EngineHost.SceneRoots().Select(g => g.transform))
				.Where(s => s.name == t.name).ToArray();
			// The index counts only among same-named siblings and is added only when there are two
			// or more, so the second of several "Color(Clone)" rows becomes "Color(Clone)#1", as
			// DoesBodyWork uses.
			string part = t.name + (same.Length > 1 ? "#" + System.Array.IndexOf(same, t) : "");
			path = path == null ? part : part + "/" + path;
		}
		return path;
	}
}

public class GarageJobTests : GarageTest
{
	[Fact]
	public void KeepsTheGame()
	{
		// The constructor's Restart has already loaded the first scene, and that is expected to
		// write the save before any change is made.
		Assert.True(File.Exists(SaveFile));
		SkipTutorial();
		Game.Money = 1234;
		// Reading the file straight after setting Money shows the money is written to disk at
		// once, not only at exit.
		Assert.Equal(1234, ((SaveData)EasySerializer.DeserializeObjectFromFile(SaveFile)).Money);
		Restart();
		Assert.Equal(1234, Save.Money);
		Assert.Equal(100, Save.TutorialState);
		Assert.Single(Game.parkingRepairOrderList);

		Run("call PersistenceData ResetSave");
		// ResetSave is expected to write a fresh save back to disk, with the starting money of
		// 50000.
		Assert.Equal(50000, ((SaveData)EasySerializer.DeserializeObjectFromFile(SaveFile)).Money);
		Run("call PersistenceData DeleteSave");
		Assert.False(File.Exists(SaveFile));
		Restart();
		// After DeleteSave, a restart is expected to create the file again with the tutorial not
		// yet begun.
		Assert.True(File.Exists(SaveFile));
		Assert.Equal(0, Save.TutorialState);
	}

	[Fact]
	public void BringsCarIntoGarage()
	{
		SkipTutorial();
		// The hood was taken off and the first dent fixed and painted on an earlier visit.
		RepairOrderBrinenex order = Game.parkingRepairOrderList[0];
		// The order is changed before the car is opened, so the car built from it must show the
		// hood off and the first dent done.
		order.allOrderUnitBrinenex.First(u => u.unitDataId == 1).unitStatus = 0;
		order.dirtsToFix[0].status = 2;
		OpenCar();
		Assert.Equal("Car_01(Clone)", Commands.Find("Garage/CarContainer").transform.GetChild(0).name);
		Assert.Same(order, Game.currentRepairOrder);
		Assert.Same(order, Car.repairOrder);
		Assert.True(Car.enabled);
		Assert.All(Car.bodyUnits, u => Assert.Contains(u.unitData, order.allOrderUnitBrinenex));
		Assert.False(Unit("unit_hood_0").isAttached);
		Assert.False(Unit("unit_hood_0").gameObject.activeSelf);
		Assert.Equal(order.dirtsToFix.Count, Car.dirts.Count);
		// Every dent gets an object, but the dent whose status was set to 2 is expected to stay
		// hidden.
		Assert.Equal(order.dirtsToFix.Count - 1, Car.dirts.Count(d => d.gameObject.activeInHierarchy));
		Assert.False(Car.dirts.First(d => d.dirtDataId == 0).gameObject.activeSelf);
		Assert.Equal("broken_engine1", Commands.Find("NGUI Sound").GetComponent<AudioSource>().clip.name);
	}

	[Fact]
	public void LooksAtTheCar()
	{
		BringCar();
		Transform cam = Camera.main.transform, pivot = Commands.Find("CameraLogic/CarPivot").transform;
		Vector3 from = cam.position;
		// A horizontal drag across the screen is expected to orbit the camera around the car.
		Run("drag 100 650 500 650");
		Assert.True(Vector3.Distance(from, cam.position) > 1f);

		float zoom = Vector3.Distance(cam.position, pivot.position);
		// A negative scroll is expected to zoom out, moving the camera away from the pivot.
		EngineHost.SetScroll(-10f);
		Run("frames 30");
		Assert.True(Vector3.Distance(cam.position, pivot.position) > zoom + 0.5f);

		// Still for five seconds, then the camera turns by itself.
		Run("frames 120");
		from = cam.position;
		Run("frames 100");
		Assert.True(Vector3.Distance(from, cam.position) < 0.01f);
		// The 30, 120 and 100 frames since the scroll come to about 4.2 s at 1/60 s each, under
		// five, so the camera has to be still; the next 200 frames take it to about 7.5 s.
		Run("frames 200");
		Assert.True(Vector3.Distance(from, cam.position) > 0.1f);

		UnitBrinenex door = Unit("unit_door_0");
		Tap(door);
		Assert.Same(door, Car.selectedUnit);
		Assert.True(door.isSelected);
		Tap(door);
		Assert.Null(Car.selectedUnit);
		Assert.False(door.isSelected);
		Tap(door);
		// A tap near the screen's top-left corner, away from the car, is expected to clear the
		// selection.
		Run("tap 20 700");
		Assert.Null(Car.selectedUnit);
	}

	[Fact]
	public void TakesPartOff()
	{
		BringCar();
		ShowEngine();
		UnitBrinenex head = Unit("unit_cylinder_head_0"), cover = Unit("unit_valve_cover_0"), alternator = Unit("unit_alternator_0");
		UILabel info = Get<UILabel>("UI/RequiredInfo/Label");
		// The alternator needs better tools than a fresh save has, so the hold fails and the hint
		// label names the tools.
		Hold(alternator, "1.2");
		Assert.True(alternator.isAttached);
		Assert.Equal("tools_required", info.text);

		Save.ToolsLevel = 4;
		Hold(head, "1.2");
		// With the valve cover still on, the head stays attached even with enough tools; the same
		// hold removes it only after the cover is off.
		Assert.True(head.isAttached);
		// Filling the storage to its maximum makes the next removal fail for lack of space.
		for (int i = 0; i < GameLogic.GameLogicManager.StorageMax; i++)
		{
			Game.unitWarehouseStorage.AddUnitToStorage(0);
		}
		Hold(cover, "1.2");
		Assert.True(cover.isAttached);
		Assert.Equal("storage_required", info.text);

		Game.unitWarehouseStorage.ClearStorage();
		// The status is read before removal, because the stored part is expected to take it while
		// the unit on the car drops to 0.
		int status = cover.unitData.unitStatus;
		Hold(cover, "1.2");
		Run("frames 60");
		Assert.False(cover.isAttached);
		Assert.False(cover.gameObject.activeSelf);
		Assert.Equal(0, cover.unitData.unitStatus);
		UnitDataBrinenex stored = Assert.Single(Game.unitWarehouseStorage.ShowStorageList());
		Assert.Equal((11, status), (stored.unitDataId, stored.unitStatus));
		Hold(head, "1.2");
		Assert.False(head.isAttached);
		// Reading the file shows both removed parts were saved to disk as they went into storage.
		Assert.Equal(2, ((SaveData)EasySerializer.DeserializeObjectFromFile(SaveFile)).unitWarehouseStorage.ShowStorageList().Count);
	}

	[Fact]
	public void FitsPart()
	{
		BringCar();
		ShowEngine();
		Save.ToolsLevel = 4;
		UnitBrinenex head = Unit("unit_cylinder_head_0"), cover = Unit("unit_valve_cover_0");
		Hold(cover, "1.2");
		Hold(head, "1.2");
		Run("frames 60");
		// A spare part with status 90 is added so the fitting screen offers a choice besides the
		// parts taken off.
		Game.unitWarehouseStorage.AddUnitToStorage(11, 90);
		Run("call UI/Repair/EngineDisassembly OnClick");
		// With the head off, the valve cover is expected to stay hidden and unfit for attaching.
		Assert.False(cover.gameObject.activeSelf);
		Assert.False(cover.canBeAttached);

		// A hold on a part that is off opens the warehouse list of parts that can go in its place.
		Hold(head, "1");
		Run("frames 60");
		Assert.Single(Rows());
		Run("call " + PathOf(Rows()[0].gameObject) + " OnClick");
		Run("frames 60");
		Assert.True(head.isAttached);
		Assert.Equal(100, head.unitData.unitStatus);
		Assert.True(cover.gameObject.activeSelf);

		Hold(cover, "1");
		Run("frames 60");
		UIUnitStorageElement[] rows = Rows();
		Assert.Equal(2, rows.Length);
		// Two rows are offered, the cover taken off and the spare at 90; the spare is chosen, so
		// the cover left in storage must be the original.
		Run("call " + PathOf(rows.First(r => r.unitDataBrinenex.unitStatus == 90).gameObject) + " OnClick");
		Run("frames 60");
		Assert.True(cover.isAttached);
		Assert.Equal(90, cover.unitData.unitStatus);
		Assert.NotEqual(90, Assert.Single(Game.unitWarehouseStorage.ShowStorageList()).unitStatus);

		// A body part taken off in the body view goes back on the same way.
		ShowEngine();
		Run("call UI/Repair/EngineAssembly OnClick");
		UnitBrinenex hood = Unit("unit_hood_0");
		int status = hood.unitData.unitStatus;
		Hold(hood, "1.2");
		Run("frames 60");
		Assert.False(hood.isAttached);
		Run("call UI/Repair/EngineDisassembly OnClick");
		Hold(hood, "1");
		Run("frames 60");
		Run("call " + PathOf(Rows().First(r => r.unitDataBrinenex.unitDataId == hood.unitData.unitDataId).gameObject) + " OnClick");
		Run("frames 60");
		Assert.True(hood.isAttached);
		Assert.Equal(status, hood.unitData.unitStatus);
	}

	static UIUnitStorageElement[] Rows()
	{
		// Only active rows are counted, so row objects that are present but hidden are left out.
		return Commands.Find("UI/Warehouse/scroll/Parts").GetComponentsInChildren<UIUnitStorageElement>().Where(r => r.gameObject.activeSelf).ToArray();
	}

	[Fact]
	public void ShowsEngineAndExplodedView()
	{
		BringCar();
		ShowEngine();
		Assert.True(Car.engineContainer.activeSelf);
		Assert.False(Car.bodyContainer.activeSelf);
		Assert.True(Commands.Find("Garage/EngineBlueprint").activeSelf);
		// A part that is damaged but not wrecked, with a status between 0 and 100, is picked to
		// watch the exploded view.
		UnitBrinenex broken = Car.engineUnits.First(u => u.unitData.unitStatus > 0 && u.unitData.unitStatus < 100);
		Vector3 at = broken.transform.position;
		Run("call UI/Repair/EngineGroup/Explode OnClick");
		Run("frames 20");
		// Twenty frames into the animation the broken state is not shown yet; it is expected by
		// eighty frames.
		Assert.False(broken.isShowBroken);
		Run("frames 60");
		Assert.True(broken.isShowBroken);
		Assert.True(Vector3.Distance(at, broken.transform.position) > 0.05f);
		Run("call UI/Repair/EngineGroup/Explode OnClick");
		Run("frames 60");
		Assert.False(broken.isShowBroken);
		Assert.True(Vector3.Distance(at, broken.transform.position) < 0.001f);
		ShowEngine();
		Assert.True(Car.bodyContainer.activeSelf);
		Assert.False(Car.engineContainer.activeSelf);
	}

	[Fact]
	public void DoesBodyWork()
	{
		RepairOrderBrinenex order = BringCar();
		Run("call UI/Repair/BodyGroup/FixBodyButton OnClick");
		// Each round drags across the dent the car has selected, until no dent is left; the count
		// of 300 ends the loop if the dents never clear.
		for (int n = 0; n < 300 && Car.selectedDirt != null; n++)
		{
			Run("frames 30");
			Vector3 p = Camera.main.WorldToScreenPoint(Car.selectedDirt.collision.transform.position);
			Run("drag " + (int)(p.x - 80) + " " + (int)p.y + " " + (int)(p.x + 80) + " " + (int)p.y);
		}
		Assert.All(order.dirtsToFix, d => Assert.Equal(1, d.status));
		// Filled dents count once toward the trophy, not again when the car is brought back.
		long filled = Save.trophyList[(int)TrophyType.DirtRemoveCount];
		OpenCar();
		Assert.Equal(filled, Save.trophyList[(int)TrophyType.DirtRemoveCount]);
		int gold = Game.Gold, money = Game.Money;
		Run("call UI/Repair/BodyGroup/ColorButton OnClick");
		Run("call UI/Repair/ColorContainer/ColorTypes/Color_Standard OnClick");
		Run("call UI/ColorBuyPopup OnBuyColorSet");
		Assert.True(Save.colorsUnlocked[0]);
		// Unlocking the standard colour set costs the first of ColorTypesCosts in gold.
		Assert.Equal(gold - GameLogic.GameLogicManager.ColorTypesCosts[0], Game.Gold);
		Run("call UI/Repair/ColorContainer/ColorScroll/ColorGrid/Color(Clone)#1 OnClick");
		Run("frames 120");
		// Painting takes the order's PaintCost of 15 from the money and moves every dent to status
		// 2.
		Assert.Equal(money - 15, Game.Money);
		Assert.Equal((1, 15, false), (order.colorId, order.PaintCost, order.isRusted));
		Assert.All(order.dirtsToFix, d => Assert.Equal(2, d.status));
		Assert.All(Car.GetComponent<ColorChange>().renderers, r => Assert.Equal(0f, r.material.GetFloat("_Rust")));

		// With the broken parts replaced the car is finished, and its photo makes the trophy card.
		order.allOrderUnitBrinenex.AddRange(order.repairOrderUnitBrinenex.Select(u => new UnitDataBrinenex(u.unitDataId, u.unitSubId)));
		Run("frames 2");
		string card = Application.persistentDataPath + "/trophy_car1.png", sprite = Application.persistentDataPath + "/" + order.carSpriteFileName;
		// The files are deleted first, so finding them afterwards shows this photo wrote them.
		File.Delete(card);
		File.Delete(sprite);
		Run("call UI/Repair/BodyGroup/FotoButton OnClick");
		// The sprite is saved by calling SaveCarSprite on the car object directly.
		Run("call Garage/CarContainer/Car_01(Clone) SaveCarSprite");
		Run("frames 2");
		Assert.True(File.Exists(card) && File.Exists(sprite));
		Assert.True(Save.cardsList[1]);
	}

	[Fact]
	public void ShowsRepairOrderAndBuysMissingParts()
	{
		RepairOrderBrinenex order = BringCar();
		ShowEngine();
		Run("call UI/MainButtons/RepairOrder OnClick");
		Run("frames 60");
		UIRepairOrder screen = Get<UIRepairOrder>("UI/RepairOrder");
		Assert.Equal(("30000$", "0$", "0$", "30000$"), (screen.carValueLabel.text, screen.patsValueLabel.text, screen.bodyValueLabel.text, screen.totalValueLabel.text));
		Assert.Equal(order.GetReparirStatus() + "%", screen.repairStatusLabel.text);
		Assert.True(order.GetReparirStatus() > 0);
		Assert.Equal(order.repairOrderUnitBrinenex.Select(u => u.unitDataPreset.unitName),
			screen.repairOrderElementParent.GetComponentsInChildren<UIUnitRepairOrderElement>().Select(e => e.elementName.text));

		// The gold fee is the part cost divided by 500 in integer division, plus 10; a cost of
		// 2400 gives 4 + 10 = 14.
		int cost = order.repairOrderUnitBrinenex.Sum(u => u.unitDataPreset.price), fee = cost / 500 + 10;
		Run("call UI/RepairOrder/Buttons/BuyMissing OnClick");
		UIBuyMarketPartsPopup popup = Get<UIBuyMarketPartsPopup>("UI/BuyMissingParts");
		Assert.Equal((cost.ToString(), fee.ToString()), (popup.PartsCostLabel.text, popup.PartsGoldCostLabel.text));
		Run("call UI/BuyMissingParts/Yes OnClick");
		// Both totals start from a fresh save's 50000 money and 100 gold.
		Assert.Equal((50000 - cost, 100 - fee), (Game.Money, Game.Gold));
		// Each part bought is expected in storage as new, with status 100, one for every part the
		// order lists.
		Assert.Equal(order.repairOrderUnitBrinenex.Select(u => u.unitDataId).OrderBy(i => i),
			Game.unitWarehouseStorage.ShowStorageList().Where(u => u.unitStatus == 100).Select(u => u.unitDataId).OrderBy(i => i));
	}
}
