// The rules the trade jobs rest on: the sale paths, barn generation, expiry and refill, bids and
// the weighted spin.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TradeRuleTests : TradeTest
{
	[Theory]
	[InlineData("Ad", false, 110, 0)]
	[InlineData("Premium", false, 125, 20)]
	[InlineData("Free", true, 100, 0)]
	public void AdPremiumAndVipSalesAreInstantWithTheirBonus(string way, bool vip, int percent, int gold)
	{
		// Each data row gives the sale way, the VIP flag, the percent of the price paid and the
		// gold spent. The money check is price × percent / 100 in integers, so 10000 at Premium
		// gives 12500 for 20 gold. With VIP, Free pays at once, and every way clears the car from
		// parking and the save.
		SkipTutorial();
		Save.VipBundle = vip;
		int price = Game.parkingRepairOrderList[0].GetSellPrice();
		OpenSale();
		Click("UI/SellCar/" + way + "/Button");
		Assert.Empty(Game.parkingRepairOrderList);
		Assert.Empty(Save.repairOrders);
		Assert.Equal(50000 + price * percent / 100, Save.Money);
		Assert.Equal(100 - gold, Save.Gold);
	}

	[Fact]
	public void BarnsDrawThreeDistinctCarsOfTheirLevelWithWholePercentChances()
	{
		SkipTutorial();
		HashSet<int> drawn = new HashSet<int>();
		// Tries levels −1 to 4, twenty barns each. The level is clamped into 0..3, and only a
		// negative level gives bidCount −1.
		for (int level = -1; level <= 4; level++)
		{
			int clamped = Mathf.Clamp(level, 0, 3);
			for (int n = 0; n < 20; n++)
			{
				MapBarnLogic barn = new MapBarnLogic(level);
				Assert.Equal(clamped, barn.BarnLevel);
				Assert.Equal(level < 0 ? -1 : 0, barn.bidCount);
				Assert.Equal(3, barn.BarnCarCount());
				List<CarDataPresetBrinenex> cars = Enumerable.Range(0, 3).Select(barn.GetBarnCar).ToList();
				Assert.All(cars, c => Assert.Equal(clamped, c.carLevel));
				Assert.Equal(3, cars.Select(c => c.carDataId).Distinct().Count());
				float sum = cars.Sum(c => c.chance);
				// Each chance is the car's share of the three chances, truncated to a whole
				// percent, so the sum can fall up to 3 short. Equal chances give 33 each, summing
				// to 99.
				Assert.Equal(cars.Select(c => (int)(c.chance / sum * 100f)), barn.BarnCarChance);
				Assert.InRange(barn.BarnCarChance.Sum(), 97, 100);
				// The price is the lowest of each car's body price plus its engine parts price
				// times PartsDamage (truncated), capped at 100000.
				Assert.Equal(cars.Select(c => c.carBodyPrice + (int)(c.carEnginePartsPrice * barn.PartsDamage)).Append(100000).Min(), barn.BarnPrice);
				drawn.UnionWith(cars.Select(c => c.carDataId));
				// Sprite ids pair by level: level 0 uses 1 or 2 and level 3 uses 7 or 8. The stay
				// comes from BarnStayTime for the clamped level.
				Assert.InRange(barn.barnSpriteId, clamped * 2 + 1, clamped * 2 + 2);
				Assert.InRange(barn.MapPositionId, 0, 15);
				TimeSpan stay = TimeSpan.FromHours(GameLogic.GameLogicManager.BarnStayTime[clamped]);
				Assert.InRange(barn.EndTime - DateTime.Now, stay - TimeSpan.FromMinutes(1), stay);
			}
		}
		// Every car of every level, the last of its level too, turns up in some barn.
		Assert.Equal(GameLogic.CarListManager.carList.Select(c => c.carDataId).OrderBy(id => id), drawn.OrderBy(id => id));
		// A searched car comes first in a barn of its own level, with the special barn sprite.
		MapBarnLogic special = new MapBarnLogic(3, 19);
		Assert.Equal(19, special.GetBarnCar(0).carDataId);
		Assert.Equal(3, special.BarnCarCount());
		Assert.Equal(9, special.barnSpriteId);
		// A level-0 barn asked for car 19 leaves it out, because that car is not of level 0.
		Assert.DoesNotContain(19, Enumerable.Range(0, 3).Select(i => new MapBarnLogic(0, 19).GetBarnCar(i).carDataId));
	}

	[Fact]
	public void ExpiredBarnsAreReplacedAtFreeSpotsWithLevelsByTools()
	{
		SkipTutorial();
		UnityEngine.Random.InitState(3);
		Save.ToolsLevel = 3;
		Save.LastBarnBuy = DateTime.Now;
		List<MapBarnLogic> old = Save.MapBarns.ToList();
		// The first four barns expire. The fifth survives and moves to the front.
		old.Take(4).ToList().ForEach(b => b.EndTime = DateTime.Now.AddSeconds(-1));
		Open("OnMap");
		// Four replacements below tools level - 1, then a barn at the tools level since no other
		// reaches tools level - 1.
		Assert.Same(old[4], Save.MapBarns[0]);
		List<MapBarnLogic> fresh = Save.MapBarns.Skip(1).ToList();
		Assert.Equal(5, fresh.Count);
		Assert.All(fresh.Take(4), b => Assert.InRange(b.BarnLevel, 0, 1));
		Assert.Equal(3, fresh[4].BarnLevel);
		// Six barns sit at six distinct positions, and each button sits at the spawner of its
		// barn's position.
		Assert.Equal(6, Save.MapBarns.Select(b => b.MapPositionId).Distinct().Count());
		List<string> buttons = Rows("UI/Map", "Barn(Clone)");
		GameObject[] spawners = Get<MapUI>("UI/Map").barnSpawners;
		for (int i = 0; i < buttons.Count; i++)
		{
			Assert.Equal(spawners[Save.MapBarns[i].MapPositionId].transform.position, Commands.Find(buttons[i]).transform.position);
		}

		// A barn above tools level - 1 offers the tools instead of the sale.
		Click(buttons[5]);
		Assert.True(Active("UI/MapBuyPopup/BuyTools"));
		Assert.False(Active("UI/MapBuyPopup/Buy"));
	}

	[Fact]
	public void ANewBarnComesEachNewBarnTimeAndTheTimersCountToTheNext()
	{
		SkipTutorial();
		Save.MapBarns.RemoveRange(0, 3);
		// With the last purchase 90 minutes ago, the map stays at three barns and the timer shows
		// 00:29:xx. The next barn is therefore due two hours after LastBarnBuy.
		Save.LastBarnBuy = DateTime.Now.AddMinutes(-90);
		Open("OnMap");
		Assert.Equal(3, Save.MapBarns.Count);
		Assert.StartsWith("00:29:", Text("UI/Map/RefreshTimer"));
		Click("UI/Map/MapRefresh", 2);
		Assert.StartsWith("00:29:", Text("UI/FindNewBarnPopup/nextBarnLabel"));
		Run("call UI/FindNewBarnPopup OnClose");

		// VIP fills the map at once.
		Save.VipBundle = true;
		Open("OnMap");
		Assert.Equal(GameLogic.GameLogicManager.MaxBarns, Save.MapBarns.Count);
	}

	[Fact]
	public void BidsCostMoreEachTimeAndMoveFourPointsToTheCarUpToNinety()
	{
		SkipTutorial();
		MapBarnLogic barn = Save.MapBarns[0];
		// Each bid on car 0 moves four points to it, two from each other car, until it reaches 90.
		// Bids cost 2, 4 and 6 gold (100 → 98 → 94 → 88), and a fourth bid at 90 changes nothing
		// and costs nothing.
		barn.BarnCarChance = new List<int> { 78, 11, 11 };
		Open("OnMap");
		Click("UI/Map/Barn(Clone)#0");
		int[][] steps = { new[] { 82, 9, 9 }, new[] { 86, 7, 7 }, new[] { 90, 5, 5 }, new[] { 90, 5, 5 } };
		int[] gold = { 98, 94, 88, 88 };
		for (int i = 0; i < steps.Length; i++)
		{
			Run("call UI/MapBuyPopup/Car0/Bid OnClick");
			Assert.Equal(steps[i], barn.BarnCarChance);
			Assert.Equal(gold[i], Save.Gold);
		}
		// With one other car above the 5 % floor, it gives all four points.
		Run("call UI/MapBuyPopup/Car1/Bid OnClick");
		Assert.Equal(new[] { 86, 9, 5 }, barn.BarnCarChance);
		// Bid prices keep rising across the barn's cars: this bid costs 8 (88 → 80), and the next
		// is shown at 10.
		Assert.Equal(80, Save.Gold);
		Assert.Equal("9%", Text("UI/MapBuyPopup/Car1/winChanceLabel"));
		Assert.Equal("10", Text("UI/MapBuyPopup/Car1/bidPriceLabel"));

		// Short of gold, the store opens and the odds stay.
		Game.Gold = 9;
		Run("call UI/MapBuyPopup/Car2/Bid OnClick");
		Assert.True(Active("UI/InAppsPopup"));
		Assert.Equal(new[] { 86, 9, 5 }, barn.BarnCarChance);
		Assert.Equal(9, Save.Gold);
	}

	[Fact]
	public void TheSpinLandsOnEachCarByItsChance()
	{
		SkipTutorial();
		UnityEngine.Random.InitState(1);
		// Car 1 at 0 % must never win. With seed 1, car 0 at 60 % must win 6 to 18 of 20 spins.
		// Spin n costs 10 × n gold, 2100 in total.
		Save.MapBarns[0].BarnCarChance = new List<int> { 60, 0, 40 };
		Game.Gold = 10000;
		Open("OnMap");
		Click("UI/Map/Barn(Clone)#0");
		int[] wins = new int[3];
		Click("UI/MapBuyPopup/Buy", 220);
		for (int spin = 0; spin < 20; spin++)
		{
			wins[Enumerable.Range(0, 3).Single(i => Active("UI/MapBuyPopup/Car" + i + "/Glow"))]++;
			Click("UI/MapBuyPopup/Spin", 220);
		}
		Assert.Equal(0, wins[1]);
		Assert.InRange(wins[0], 6, 18);
		Assert.Equal(10000 - Enumerable.Range(1, 20).Sum(i => i * 10), Save.Gold);
	}
}
