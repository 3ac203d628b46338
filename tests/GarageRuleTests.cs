// The rules the garage jobs rest on: repair order values, missing parts, the order parts come off
// and go on in, and the save with its fallbacks for old saves.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;
using Xunit;

public class GarageRuleTests : GarageTest
{
	/// <summary>
	/// Builds one part record from a preset id, a sub id and a wear status; in these tests a status
	/// of 100 is a sound part and anything lower is worn.
	/// </summary>
	static UnitDataBrinenex U(int id, int subId, int status)
	{
		return new UnitDataBrinenex(id, subId) { unitStatus = status };
	}

	[Fact]
	public void RepairOrderValuesBonusesAndStatus()
	{
		SkipTutorial();
		// hood (1500, tools 1) fitted new, wheel (800, tools 1) not yet, a door untouched, a bumper (1000) worn to 60
		RepairOrderBrinenex o = new RepairOrderBrinenex { carId = 2, carCost = 10000, colorId = 5 };
		o.repairOrderUnitBrinenex.AddRange(new[] { U(1, 0, 40), U(2, 1, 50) });
		o.allOrderUnitBrinenex.AddRange(new[] { U(1, 0, 100), U(2, 1, 50), U(4, 0, 100), U(3, 1, 60) });
		o.dirtsToFix.AddRange(new[] { new DirtData(0, 2), new DirtData(1, 1) });
		// The 900 matches the hood rising from 40 to 100 on its 1500 value, and the 400 matches
		// the bumper's 40 points lost on 1000; the wheel stays at 50 on both lists, so it adds
		// nothing.
		Assert.Equal(900 - 400, o.GetUnitsValue());
		// Total cost is the car cost plus the units value: 10000 + 500 = 10500.
		Assert.Equal(10500, o.GetTotalCost());
		Assert.Equal(100, o.GetPaintingBonus());
		// The parts bonus is zero while the wheel on the full list is still at 50.
		Assert.Equal(0, o.GetPartsBonusValue());
		Assert.Equal(75, o.GetReparirStatus());
		// The car's card stays unearned while the repair status is below 100.
		Assert.False(Save.cardsList[2]);

		o.allOrderUnitBrinenex[1].unitStatus = 100;
		// With every part on the full list back at 100, the bonus becomes 2 * 200 * 2 = 800.
		Assert.Equal(2 * 200 * 2, o.GetPartsBonusValue());
		// The wheel's rise from 50 to 100 on 800 now adds 400, so the sell price is 10000 + 900 +
		// 400 - 400 + 100 + 800 = 11800.
		Assert.Equal(10000 + 900 + 400 - 400 + 100 + 800, o.GetSellPrice());
		// Colour 0 earns no painting bonus, colour 5 earns 100 and colour 31 earns 700; colour 32
		// earns nothing again.
		o.colorId = 0;
		Assert.Equal(0, o.GetPaintingBonus());
		o.colorId = 31;
		Assert.Equal(700, o.GetPaintingBonus());
		o.colorId = 32;
		Assert.Equal(0, o.GetPaintingBonus());

		o.dirtsToFix[1].status = 2;
		// The trophy counter is read first, so the check below can show it rises by exactly one.
		long cards = Save.trophyList[4];
		Assert.Equal(100, o.GetReparirStatus());
		// The second call at 100 must not count the card again, which is why the counter ends only
		// one higher.
		Assert.Equal(100, o.GetReparirStatus());
		Assert.True(Save.cardsList[2]);
		Assert.Equal(cards + 1, Save.trophyList[4]);
	}

	[Fact]
	public void GeneratesOrdersByDamage()
	{
		SkipTutorial();
		// A damage of -1 produces a theft order: a single wheel worn to between 40 and 79, with no
		// dirt and no rust.
		RepairOrderBrinenex theft = Game.AddCarToParking(2, 3, 7000, -1f);
		UnitDataBrinenex stolen = Assert.Single(theft.repairOrderUnitBrinenex);
		Assert.Equal(2, stolen.unitDataId);
		Assert.InRange(stolen.unitStatus, 40, 79);
		Assert.Empty(theft.dirtsToFix);
		Assert.False(theft.isRusted);
		Assert.InRange(theft.GetReparirStatus(), 50, 100);

		// A damage of -2 produces a wreck order: the hood comes first among several parts, with
		// one dirt spot and rust.
		RepairOrderBrinenex wreck = Game.AddCarToParking(2, 3, 7000, -2f);
		Assert.Equal(1, wreck.repairOrderUnitBrinenex[0].unitDataId);
		Assert.True(wreck.repairOrderUnitBrinenex.Count > 1);
		Assert.Single(wreck.dirtsToFix);
		Assert.True(wreck.isRusted);

		// A positive damage of 0.4 gives six to nine dirt spots and parts worn to between 30 and
		// 79, none needing tools, and the car's cost and colour pass straight into the order.
		RepairOrderBrinenex worn = Game.AddCarToParking(2, 3, 7000, 0.4f);
		Assert.InRange(worn.dirtsToFix.Count, 6, 9);
		Assert.All(worn.repairOrderUnitBrinenex, u => Assert.InRange(u.unitStatus, 30, 79));
		Assert.All(worn.repairOrderUnitBrinenex, u => Assert.Equal(0, u.unitDataPreset.toolsRequired));
		Assert.Contains(worn.repairOrderUnitBrinenex, u => u.unitSubId == 0);
		Assert.Equal((7000, 3, true), (worn.carCost, worn.colorId, worn.isRusted));
		// Skip(1) passes over the order that was already saved before this test, so the three new
		// orders must follow it in the order they were added.
		Assert.Equal(new[] { theft, wreck, worn }, Save.repairOrders.Skip(1));
	}

	[Fact]
	public void MissingPartsCostAndPurchase()
	{
		SkipTutorial();
		UnitStorageBrinenex store = Game.unitWarehouseStorage;
		RepairOrderBrinenex o = new RepairOrderBrinenex { carId = 1 };
		// three worn wheels (800) and a sound hood; the warehouse holds one sound and one worn wheel
		o.allOrderUnitBrinenex.AddRange(new[] { U(2, 0, 50), U(2, 1, 0), U(2, 2, 99), U(1, 0, 100) });
		store.AddUnitToStorage(2, 100);
		store.AddUnitToStorage(2, 60);
		// The sound warehouse wheel covers one of the three worn wheels, while the wheel at 60
		// covers none, so two wheels at 800 are missing.
		Assert.Equal(2 * 800, store.GetMissingUnitsCost(o));
		store.BuyAllMissingUnits(o);
		// The two bought wheels join the one already there, giving three sound wheels.
		Assert.Equal(3, store.IsUnitInStorage(2));
		Assert.Equal(0, store.GetMissingUnitsCost(o));
		// A second purchase finds nothing missing. The file on disk then holds four parts, the
		// three sound wheels and the worn one, so a purchase is saved straight away.
		store.BuyAllMissingUnits(o);
		Assert.Equal(4, ((SaveData)EasySerializer.DeserializeObjectFromFile(SaveFile)).unitWarehouseStorage.ShowStorageList().Count);

		// An old save's order has no full parts list: every part on the repair list is missing.
		RepairOrderBrinenex old = new RepairOrderBrinenex { carId = 1 };
		old.repairOrderUnitBrinenex.AddRange(new[] { U(1, 0, 40), U(4, 0, 70), U(4, 1, 100) });
		// Even the door at 100 is charged: 1500 + 2 * 2000 = 5500.
		Assert.Equal(1500 + 2 * 2000, store.GetMissingUnitsCost(old));

		// The popup asks 5500 money and 21 gold; a shortfall of either buys nothing and offers more.
		UIBuyMarketPartsPopup popup = Get<UIBuyMarketPartsPopup>("UI/BuyMissingParts");
		popup.gameObject.SetActive(true);
		popup.SetPartsCost(old);
		Assert.Equal(("5500", "21"), (popup.PartsCostLabel.text, popup.PartsGoldCostLabel.text));
		Game.Money = 5000;
		// With 5000 money against 5500, the click opens the gold-to-money offer instead of buying.
		Run("call UI/BuyMissingParts/Yes OnClick");
		Assert.True(Commands.Find("UI/GoldToMoneyPopup").activeSelf);
		Game.Gold = 20;
		popup.gameObject.SetActive(true);
		// With 20 gold against 21, the click opens the store instead.
		Run("call UI/BuyMissingParts/Yes OnClick");
		Assert.True(Commands.Find("UI/InAppsPopup").activeSelf);
		// Neither refused click took money or gold or added a part.
		Assert.Equal((5000, 20, 4), (Game.Money, Game.Gold, store.ShowStorageList().Count));
		// The first order's missing parts were all bought, so both prices read zero.
		popup.SetPartsCost(o);
		Assert.Equal(("0", "0"), (popup.PartsCostLabel.text, popup.PartsGoldCostLabel.text));
	}

	[Fact]
	public void PartsComeOffChildrenFirstAndGoOnParentsFirst()
	{
		BringCar();
		ShowEngine();
		UnitBrinenex head = Unit("unit_cylinder_head_0"), cover = Unit("unit_valve_cover_0"), alternator = Unit("unit_alternator_0");
		// The head cannot come off while its valve cover is still on, and GetFirstNeedDetached
		// names the cover as the part that blocks it.
		head.SetCanBeDetached();
		Assert.Same(cover, head.GetFirstNeedDetached());
		Assert.False(head.Detach());
		cover.SetCanBeDetached();
		Assert.True(cover.Detach());
		// A part that is already off cannot be detached again.
		Assert.False(cover.Detach());
		Assert.Null(head.GetFirstNeedDetached());
		head.SetCanBeDetached();
		Assert.True(head.Detach());
		// The cover cannot go on while the head it sits on is off.
		Assert.False(cover.canBeAttached);
		// Sixty frames let the removal finish before the mode changes.
		Run("frames 60");

		Game.SetAssemblyMode();
		alternator.SetCanBeDetached();
		// Assembly mode refuses detaching.
		Assert.False(alternator.Detach());
		cover.SetCanBeAttached();
		Assert.False(cover.canBeAttached);
		Car.selectedUnit = cover;
		Assert.False(cover.Attach());
		long fitted = Save.trophyList[0];
		Car.selectedUnit = head;
		Assert.True(head.Attach());
		Assert.False(head.Attach());
		Assert.True(cover.canBeAttached);
		// Only the successful attach raised the fitted counter, and it raised it by one.
		Assert.Equal(fitted + 1, Save.trophyList[0]);
		Run("frames 60");

		Game.SetDisassemblyMode();
		Car.selectedUnit = cover;
		// Disassembly mode refuses attaching.
		Assert.False(cover.Attach());
		Assert.Equal(2, Game.unitWarehouseStorage.ShowStorageList().Count);
	}

	[Fact]
	public void SaveRoundTrip()
	{
		RepairOrderBrinenex order = BringCar();
		SaveData s = Save;
		s.VipBundle = true;
		s.ParkingSize = 7;
		s.Money = 123;
		s.Gold = 45;
		s.ToolsLevel = 3;
		s.FasterTools = true;
		s.Language = "Polish";
		s.colorsUnlocked[3] = true;
		s.trophyList[2] = 99;
		s.trophyAchieved[1] = 2;
		s.cardsList[5] = true;
		s.DialyRewardDay = 3;
		s.LastBarnBuy = new DateTime(2020, 5, 6);
		s.unitWarehouseStorage.AddUnitToStorage(4, 70);
		order.dirtsToFix[0].status = 2;
		order.SellFinish = new DateTime(2030, 1, 2);
		// Writing to a separate file leaves the game's own save untouched.
		string file = Application.persistentDataPath + "/copy.dat";
		EasySerializer.SerializeObjectToFile(s, file);
		SaveData r = (SaveData)EasySerializer.DeserializeObjectFromFile(file);

		Assert.Equal((7, 123, 45, 3, true, true, "Polish", 3), (r.ParkingSize, r.Money, r.Gold, r.ToolsLevel, r.FasterTools, r.VipBundle, r.Language, r.DialyRewardDay));
		Assert.Equal((s.TutorialState, s.DialyRewardDate, s.LastBarnBuy), (r.TutorialState, r.DialyRewardDate, r.LastBarnBuy));
		Assert.Equal(s.colorsUnlocked, r.colorsUnlocked);
		Assert.Equal(s.trophyList, r.trophyList);
		Assert.Equal(s.trophyAchieved, r.trophyAchieved);
		Assert.Equal(s.cardsList, r.cardsList);
		Assert.Equal(s.MapBarns.Count, r.MapBarns.Count);
		UnitDataBrinenex part = Assert.Single(r.unitWarehouseStorage.ShowStorageList());
		Assert.Equal((4, 70, UnitStorageType.WarehouseUnit), (part.unitDataId, part.unitStatus, r.unitWarehouseStorage.storageType));
		RepairOrderBrinenex back = Assert.Single(r.repairOrders);
		Assert.Equal((order.carId, order.carCost, order.colorId, order.SellFinish, order.carSpriteFileName), (back.carId, back.carCost, back.colorId, back.SellFinish, back.carSpriteFileName));
		Assert.Equal(order.dirtsToFix.Select(d => (d.dirtDataId, d.status)), back.dirtsToFix.Select(d => (d.dirtDataId, d.status)));
		// Parts are compared by their text form, since the records read back are new objects.
		Assert.Equal(order.allOrderUnitBrinenex.Select(u => u.ToString()), back.allOrderUnitBrinenex.Select(u => u.ToString()));
		Assert.Equal(order.repairOrderUnitBrinenex.Select(u => u.ToString()), back.repairOrderUnitBrinenex.Select(u => u.ToString()));
	}

	// A save written by an older game: only the values it had, read back as SaveData.
	[Serializable]
	class OldSave : ISerializable
	{
		public bool withVip;

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// SetType makes the formatter record the object as SaveData, so reading the file back
			// builds a SaveData from only these keys.
			info.SetType(typeof(SaveData));
			info.AddValue("m_version", 1f);
			info.AddValue("m_camrot", false);
			info.AddValue("m_sfx", false);
			info.AddValue("m_music", true);
			info.AddValue("m_ps", 3);
			info.AddValue("m_money", 777);
			info.AddValue("m_gold", 8);
			info.AddValue("m_tools", 2);
			info.AddValue("m_cars", 4);
			info.AddValue("m_lang", "German");
			info.AddValue("m_tutorial", 100);
			info.AddValue("m_f_tools", true);
			// Leaving this flag false drops the m_vip key, which is how a save from before VIP
			// looks.
			if (withVip)
			{
				info.AddValue("m_vip", false);
			}
			// A null warehouse forces the loader to build its own empty storage.
			info.AddValue("m_ws", null, typeof(UnitStorageBrinenex));
		}
	}

	[Fact]
	public void OldSavesFallBack()
	{
		EasySerializer.SerializeObjectToFile(new OldSave { withVip = true }, SaveFile);
		Restart();
		// The values that were written survive; the sound flag was written as false.
		Assert.Equal((777, 8, 2, 3, "German", false, true), (Save.Money, Save.Gold, Save.ToolsLevel, Save.ParkingSize, Save.Language, Save.Sfx, Save.FasterTools));
		// Every value the old save lacks falls back: the reward date becomes today, the reward day
		// becomes zero, the parking and warehouse start empty, the arrays get their full sizes,
		// barns are generated and the last barn purchase is set to now.
		Assert.Equal((DateTime.Today, 0), (Save.DialyRewardDate, Save.DialyRewardDay));
		Assert.Empty(Game.parkingRepairOrderList);
		Assert.Empty(Save.unitWarehouseStorage.ShowStorageList());
		Assert.Equal(UnitStorageType.WarehouseUnit, Save.unitWarehouseStorage.storageType);
		Assert.True(Save.colorsUnlocked.Length >= 6);
		Assert.Equal((20, 20, 20), (Save.trophyList.Length, Save.trophyAchieved.Length, Save.cardsList.Length));
		Assert.NotEmpty(Save.MapBarns);
		Assert.True(DateTime.Now - Save.LastBarnBuy < TimeSpan.FromMinutes(1));

		// A save from before VIP keeps its money and progress; only the VIP value falls back.
		EasySerializer.SerializeObjectToFile(new OldSave(), SaveFile);
		// This copy is read straight from the file without a restart, so the values checked are
		// exactly what deserializing produced.
		SaveData r = (SaveData)EasySerializer.DeserializeObjectFromFile(SaveFile);
		Assert.Equal((777, 8, 2, 3, "German", false, true, 100, false), (r.Money, r.Gold, r.ToolsLevel, r.ParkingSize, r.Language, r.Sfx, r.FasterTools, r.TutorialState, r.VipBundle));
	}
}
