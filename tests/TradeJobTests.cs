// One test per trade job: parking, selling, parts market, warehouse, tools, gold to money, the map,
// buying from a barn and the custom car search.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TradeJobTests : TradeTest
{
	[Fact]
	public void Job10_ParkingListsCarsOpensASaleAndBuysASlotWithGold()
	{
		// The first parked car goes on sale for 30 minutes, so its slot shows a sell timer
		// starting at 00:29. Parking reads 1/2, and the second slot shows the empty-slot title.
		SkipTutorial();
		RepairOrderBrinenex car = Game.parkingRepairOrderList[0];
		car.SellFinish = DateTime.Now.AddMinutes(30);
		Open("OnParking");
		Assert.Equal("1/2", Text("UI/Parking/ParkingSize"));
		Assert.Equal(car.carDataPreset.name, Text(Slots + "/Slot(Clone)#0/elementName"));
		Assert.StartsWith("00:29:", Text(Slots + "/Slot(Clone)#0/sellTime"));
		Assert.Equal("empty_garage_title", Text(Slots + "/Slot(Clone)#1/elementName"));

		// A car for sale opens its sale; closing it comes back to the parking.
		Click(Slots + "/Slot(Clone)#0");
		Assert.True(Active("UI/SellCar"));
		Assert.False(Active("UI/Parking"));
		Click("UI/SellCar/Close");
		Assert.True(Active("UI/Parking"));

		// The last element buys a slot for GarageExpandBase x size in gold.
		Assert.Equal("20", Text(Slots + "/Slot(Clone)#2/elementPrice"));
		Click(Slots + "/Slot(Clone)#2");
		Click("UI/ParkingSlotBuy/Buy");
		// Paying 20 of the 100 starting gold leaves 80 and raises the size from 2 to 3. Four rows
		// then show: one car, two empty slots and the buy element.
		Assert.Equal(80, Save.Gold);
		Assert.Equal(3, Save.ParkingSize);
		Assert.Equal("1/3", Text("UI/Parking/ParkingSize"));
		Assert.Equal(4, Rows(Slots, "Slot(Clone)").Count);
	}

	[Fact]
	public void Job11_FreeSaleWaitsForTheAuctionThenGameLogicSellsTheCar()
	{
		// The free offer shows the plain price behind a two-hour timer. The ad offer is price ×
		// 1.1 and premium is price × 1.25, both truncated to int, so 10000 shows 11000 and 12500.
		SkipTutorial();
		RepairOrderBrinenex car = Game.parkingRepairOrderList[0];
		int price = car.GetSellPrice();
		OpenSale();
		Assert.Equal("02:00:00", Text("UI/SellCar/freeSellTimerLabel"));
		Assert.Equal(price + " $", Text("UI/SellCar/freeSellPriceLabel"));
		Assert.Equal((int)(price * 1.1f) + " $", Text("UI/SellCar/adsSellPriceLabel"));
		Assert.Equal((int)(price * 1.25f) + " $", Text("UI/SellCar/premiumSellPriceLabel"));

		// The free sale keeps the car parked and money at 50000. SellFinish lands within the last
		// minute before two hours from now.
		Click("UI/SellCar/Free/Button");
		Assert.Contains(car, Game.parkingRepairOrderList);
		Assert.Equal(50000, Game.Money);
		Assert.InRange(car.SellFinish, DateTime.Now.AddHours(2).AddMinutes(-1), DateTime.Now.AddHours(2));

		// Moving SellFinish one second into the past and running 70 frames lets the game itself
		// sell the car. After a restart the saved orders are empty, money has gained the price,
		// and one repaired car is counted.
		car.SellFinish = DateTime.Now.AddSeconds(-1);
		Run("frames 70");
		Assert.Empty(Game.parkingRepairOrderList);
		Restart();
		Assert.Empty(Save.repairOrders);
		Assert.Equal(50000 + price, Save.Money);
		Assert.Equal(1, Save.RepairedCars);
	}

	[Fact]
	public void Job12_MarketBrowsesByTypeForTheCurrentCarAndBuysAPart()
	{
		SkipTutorial();
		// Moving the first parked car into the garage makes its engine the current one the market
		// filters by.
		Game.MoveCarToGarage(Game.parkingRepairOrderList[0], true);
		EngineTypeBrinenex engine = Game.currentEngineType;
		var presets = GameLogic.UnitDataManager.unitDataPresetList;
		Open("OnMarket");
		// The current car's toggle is on: only the parts that fit its engine are listed.
		Assert.True(Get<UIToggle>("UI/Market/curentCarCheck").value);
		int fits = presets.Count(p => p.engineType.Contains(engine));
		// Fewer fitting presets than presets in total proves the filter really removes parts.
		Assert.True(fits < presets.Count);
		Assert.Equal(fits, Rows("UI/Market/scroll/Parts", "Part(Clone)").Count);

		// Choosing ENGINE narrows the list to parts that both fit the engine and are of type
		// ENGINE.
		Run("call UI/Market SelectRollupENGINE");
		Run("frames 120");
		Assert.Equal("ENGINE", Text("UI/Market/popupList"));
		var rows = Rows("UI/Market/scroll/Parts", "Part(Clone)");
		Assert.Equal(presets.Count(p => p.engineType.Contains(engine) && p.unitType == UnitType.ENGINE), rows.Count);

		// The first row's part is found by its shown name, so its price and id can be checked
		// after the purchase.
		string name = Text(rows[0] + "/elementName");
		UnitDataPresetBrinenex part = presets.First(p => p.unitName == name);
		Click(rows[0], 2);
		Assert.Equal("ui_buypart", Text("UI/MarketPopup/topLabel"));
		Click("UI/MarketPopup/Yes", 2);
		// Buying takes exactly the part's price from 50000 and stores one of that part.
		Assert.Equal(50000 - part.price, Save.Money);
		Assert.Equal(1, Game.unitWarehouseStorage.IsUnitInStorage(part.unitDataPresetId));
	}

	[Fact]
	public void Job13_WarehouseSellsAPartByConditionThenOnlyDamagedThenAll()
	{
		SkipTutorial();
		UnitStorageBrinenex store = Game.unitWarehouseStorage;
		// Adds ids 18, 24, 10 and 0 with conditions 50, 100, 75 and 100. The expected sums scale
		// price with condition: the head at 50 sells for head / 2 (integer, so 301 gives 150) and
		// the plug at 75 for plug × 3 / 4.
		store.AddUnitToStorage(18, 50);
		store.AddUnitToStorage(24, 100);
		store.AddUnitToStorage(10, 75);
		store.AddUnitToStorage(0, 100);
		int head = GameLogic.UnitDataManager.GetUnitDataPreset(18).price;
		int plug = GameLogic.UnitDataManager.GetUnitDataPreset(10).price;
		int full = GameLogic.UnitDataManager.GetUnitDataPreset(24).price + GameLogic.UnitDataManager.GetUnitDataPreset(0).price;
		Open("OnWarehouse");
		Assert.Equal("4/100", Text("UI/Warehouse/storageSize"));

		Click(Row("UI/Warehouse/scroll/Parts", "Part(Clone)", "unit_cylinder_head"), 2);
		Assert.Equal("ui_sellpart", Text("UI/MarketPopup/topLabel"));
		// Selling a single part takes two Yes taps.
		Click("UI/MarketPopup/Yes");
		Click("UI/MarketPopup/Yes");
		Assert.Equal(50000 + head / 2, Save.Money);
		Assert.Equal("3/100", Text("UI/Warehouse/storageSize"));

		Click("UI/Warehouse/BuySell", 2);
		// With allPartsToggle on, only the plug is sold, the one damaged part left, so storage
		// drops to 2/100. With it off, the two full-condition parts go at full price and storage
		// empties.
		Get<UIToggle>("UI/SellWarehouseParts/allPartsToggle").value = true;
		Click("UI/SellWarehouseParts/Yes");
		Assert.Equal(50000 + head / 2 + plug * 3 / 4, Save.Money);
		Assert.Equal("2/100", Text("UI/Warehouse/storageSize"));

		Get<UIToggle>("UI/SellWarehouseParts/allPartsToggle").value = false;
		Click("UI/SellWarehouseParts/Yes");
		Assert.Equal(50000 + head / 2 + plug * 3 / 4 + full, Save.Money);
		Assert.Equal("0/100", Text("UI/Warehouse/storageSize"));
		Assert.Empty(store.ShowStorageList());
	}

	[Fact]
	public void Job14_ToolsBuyTheNextLevelForMoneyAndFasterToolsForGold()
	{
		SkipTutorial();
		Open("OnTools");
		// At tools level 0, level 1 is done, level 2 shows its 10 000 $ price, and level 3 is
		// locked.
		Assert.True(Active("UI/Tools/Tools1/doneObj"));
		Assert.True(Active("UI/Tools/Tools2/priceObj"));
		Assert.True(Active("UI/Tools/Tools3/lockedObj"));
		Assert.Equal("10 000 $", Text("UI/Tools/Tools2/CostPrice"));

		Click("UI/Tools/Tools2");
		Assert.True(Active("UI/ToolsPopup"));
		Click("UI/ToolsPopup/Buy", 240);
		// Buying level 2 for 10000 leaves 40000 and ToolsLevel 1. Level 2 turns done and level 3
		// becomes buyable.
		Assert.Equal(40000, Save.Money);
		Assert.Equal(1, Save.ToolsLevel);
		Assert.True(Active("UI/Tools"));
		Assert.True(Active("UI/Tools/Tools2/doneObj"));
		Assert.True(Active("UI/Tools/Tools3/priceObj"));

		int gold = Save.Gold;
		Click("UI/Tools/FasterTools", 2);
		// FasterTools costs 50 gold and sets the detach time to 0.5.
		Assert.Equal(gold - 50, Save.Gold);
		Assert.True(Save.FasterTools);
		Assert.True(Active("UI/Tools/FasterTools/doneObj"));
		Assert.Equal(0.5f, Game.DeatachTime);
	}

	[Fact]
	public void Job15_GoldCoversAMoneyShortfallAndTheShopSellsMoney()
	{
		SkipTutorial();
		// With 100 money, buying the first listed part opens the gold-to-money popup for the
		// shortfall, price − 100. For example, a shortfall of 1000 at a rate of 100 asks for 10
		// gold.
		Game.Money = 100;
		Open("OnMarket");
		string row = Rows("UI/Market/scroll/Parts", "Part(Clone)")[0];
		UnitDataPresetBrinenex part = GameLogic.UnitDataManager.unitDataPresetList.First(p => p.unitName == Text(row + "/elementName"));
		Click(row, 2);
		Click("UI/MarketPopup/Yes", 2);
		Assert.True(Active("UI/GoldToMoneyPopup"));
		int shortfall = part.price - 100;
		int gold = Mathf.CeilToInt(shortfall / GameLogic.GameLogicManager.PremiumToMoney);
		Assert.Equal(shortfall.ToString(), Text("UI/GoldToMoneyPopup/moneyLabel"));
		Assert.Equal(gold.ToString(), Text("UI/GoldToMoneyPopup/goldLabel"));
		Run("call UI/GoldToMoneyPopup OnYesClick");
		Assert.False(Active("UI/GoldToMoneyPopup"));
		Assert.Equal(100 - gold, Save.Gold);
		// Confirming spends that gold and tops money up exactly to the price, so money ends at 0
		// and the part is stored.
		Assert.Equal(0, Save.Money);
		Assert.Equal(1, Game.unitWarehouseStorage.IsUnitInStorage(part.unitDataPresetId));

		Open("OnMoneyShop");
		// The first offer trades 10 gold for 10 000 $, so gold drops by another 10, to 90 − gold.
		Assert.Equal("10 000 $", Text("UI/MoneyShop/Offer0/MoneyLabel"));
		Assert.Equal("10", Text("UI/MoneyShop/Offer0/GoldLabel"));
		Run("call UI/MoneyShop/Offer0 OnClick");
		Assert.Equal(90 - gold, Save.Gold);
		Assert.Equal(10000, Save.Money);
	}

	[Fact]
	public void Job19_MapShowsBarnsWithTimersAndFindsANewBarnForGold()
	{
		SkipTutorial();
		Open("OnMap");
		var barns = Rows("UI/Map", "Barn(Clone)");
		Assert.Equal(GameLogic.GameLogicManager.MaxBarns, barns.Count);
		// Each barn timer starts just under four hours, and the refresh timer shows dashes.
		Assert.All(barns, b => Assert.StartsWith("03:59:", Text(b + "/timeLabel")));
		Assert.Equal("--:--:--", Text("UI/Map/RefreshTimer"));

		Click("UI/Map/MapRefresh", 2);
		Assert.True(Active("UI/FindNewBarnPopup"));
		Assert.Equal("20", Text("UI/FindNewBarnPopup/GoldCostLabel"));
		Assert.Equal("--:--:--", Text("UI/FindNewBarnPopup/nextBarnLabel"));
		// Finding a barn costs 20 gold, so 100 becomes 80. The map grows to six barns and still
		// has six after a restart, so the new barn was saved.
		Click("UI/FindNewBarnPopup/OkButton", 2);
		Assert.False(Active("UI/FindNewBarnPopup"));
		Assert.Equal(80, Save.Gold);
		Assert.Equal(6, Save.MapBarns.Count);
		Assert.Equal(6, Rows("UI/Map", "Barn(Clone)").Count);
		Restart();
		Assert.Equal(6, Save.MapBarns.Count);
	}

	[Fact]
	public void Job20_BarnSaleSpinsForACarRespinsForGoldAndDeliversTheWinner()
	{
		SkipTutorial();
		Open("OnMap");
		MapBarnLogic barn = Save.MapBarns[0];
		Click("UI/Map/Barn(Clone)#0");
		// The popup shows the barn price with N0 grouping and each of the three cars with its win
		// chance.
		Assert.Equal(barn.BarnPrice.ToString("N0") + " $", Text("UI/MapBuyPopup/barnPriceLabel"));
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal(barn.GetBarnCar(i).name, Text("UI/MapBuyPopup/Car" + i + "/carNameLabel"));
			Assert.Equal(barn.BarnCarChance[i] + "%", Text("UI/MapBuyPopup/Car" + i + "/winChanceLabel"));
		}

		Click("UI/MapBuyPopup/Buy", 300);
		Assert.Equal(50000 - barn.BarnPrice, Save.Money);
		// Buying pays BarnPrice. A respin costs 10 gold (100 becomes 90), and the label then shows
		// 20, the next spin's price.
		Click("UI/MapBuyPopup/Spin", 300);
		Assert.Equal(90, Save.Gold);
		Assert.Equal("20", Text("UI/MapBuyPopup/spinValueLabel"));
		// Exactly one car glows after the spins, and its index is the winner.
		int won = Enumerable.Range(0, 3).Single(i => Active("UI/MapBuyPopup/Car" + i + "/Glow"));

		// Delivering adds the winner as a second parked order and makes it the current order with
		// its car object created. It also removes the barn from the map, and both orders survive a
		// restart.
		Click("UI/MapBuyPopup/Deliver");
		Assert.False(Active("UI/MapBuyPopup"));
		Assert.Equal(2, Game.parkingRepairOrderList.Count);
		RepairOrderBrinenex order = Game.parkingRepairOrderList[1];
		Assert.Equal(barn.GetBarnCar(won).carDataId, order.carDataPreset.carDataId);
		Assert.Same(order, Game.currentRepairOrder);
		Assert.NotNull(Game.carBrinenex);
		Assert.DoesNotContain(barn, Save.MapBarns);
		Restart();
		Assert.Equal(2, Save.repairOrders.Count);
	}

	[Fact]
	public void Job21_CustomSearchPaysGoldForABarnHoldingTheChosenCar()
	{
		SkipTutorial();
		Save.ToolsLevel = 1;
		Open("OnMap");
		Click("UI/MapButtons/SpecialCar", 2);
		var cars = Rows("UI/MapSpecialCar/scroll/Cars", "Car(Clone)");
		Assert.Equal(GameLogic.CarListManager.carList.Count, cars.Count);
		// Cars above the tools level are locked: no collider takes the tap.
		Assert.False(Get<BoxCollider2D>(cars.First(c => Get<UICarElement>(c).carDataPreset.carLevel >= 1)).enabled);

		string path = cars.First(c => Get<UICarElement>(c).carDataPreset.carDataId == 1);
		CarDataPresetBrinenex car = Get<UICarElement>(path).carDataPreset;
		Click(path, 2);
		// The search costs (100 − chance) × 2 gold, so a car with chance 70 costs 60 and leaves
		// 40.
		int cost = (100 - car.chance) * 2;
		Assert.Equal(cost.ToString(), Text("UI/MapSpecialCar/serchPrice"));
		// Every slot the new barn can draw is held by another barn.
		for (int i = 0; i < 15; i++)
		{
			// Barns are added as needed until positions 0 to 14 are all held. The searched barn
			// must still land on a position no other barn holds.
			if (i == Save.MapBarns.Count) Save.MapBarns.Add(new MapBarnLogic(0));
			Save.MapBarns[i].MapPositionId = i;
		}
		Click("UI/MapSpecialCar/Deliver");
		Assert.Equal(100 - cost, Save.Gold);
		// The searched barn is appended last, holds car 1 first, uses sprite 9 and opens its buy
		// popup.
		MapBarnLogic barn = Save.MapBarns.Last();
		Assert.Equal(1, barn.GetBarnCar(0).carDataId);
		Assert.Equal(9, barn.barnSpriteId);
		Assert.DoesNotContain(Save.MapBarns, b => b != barn && b.MapPositionId == barn.MapPositionId);
		Assert.True(Active("UI/MapBuyPopup"));
		Assert.Equal(car.name, Text("UI/MapBuyPopup/Car0/carNameLabel"));
	}
}
