// The rules under jobs 16-18 and 28: trophy steps and rewards, the daily reward streak by calendar
// day, car and part data through CSV and back, billing answering unpaid; and the Helper formats.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MetaRuleTests : GameTest
{
	/// <summary>
	/// Sets the dirt counter to one below the first step, so the first check must award nothing. It
	/// then sets the counter to the third step's value and expects each later check to raise
	/// trophyAchieved by exactly one and pay that step's reward.
	/// </summary>
	[Fact]
	public void TrophyGivesOneStepPerCheckAndTheAchievementFromStepTwo()
	{
		int dirt = (int)TrophyType.DirtRemoveCount;
		TrophyValues v = GameLogic.GameLogicManager.trophyValues[dirt];
		int gold = Game.Gold;
		Save.trophyList[dirt] = v.step1Value - 1;
		Run("call TrophyManager OnTrophy DirtRemoveCount");
		Assert.Equal(0, Save.trophyAchieved[dirt]);
		Assert.Equal(gold, Game.Gold);

		// A count past every step still climbs one step per check.
		Save.trophyList[dirt] = v.step3Value;
		// The trailing 0 is the reward for a fourth check after all three steps are reached.
		// trophyAchieved stays at Math.Min(4, 3) = 3 and gold does not move.
		int[] rewards = { v.step1Reward, v.step2Reward, v.step3Reward, 0 };
		for (int step = 0; step < rewards.Length; step++)
		{
			gold = Game.Gold;
			Run("call TrophyManager OnTrophy DirtRemoveCount");
			// Step index 0 expects 1, index 1 expects 2, and indexes 2 and 3 both expect 3.
			Assert.Equal(Math.Min(step + 1, 3), Save.trophyAchieved[dirt]);
			Assert.Equal(gold + rewards[step], Game.Gold);
		}
		// The popup's prize label shows the reward of whichever step is passed to SetTrophyType.
		Assert.Equal(v.step1Reward.ToString(), SetPopupStep(1));
		Assert.Equal(v.step2Reward.ToString(), SetPopupStep(2));
		// The achievement log line must name the trophy that was checked and not an unrelated one
		// such as BarnBuyCount.
		Assert.Contains("Game services: achievement DirtRemoveCount", Log.ToString());
		Assert.DoesNotContain("achievement BarnBuyCount", Log.ToString());
	}

	/// <summary>
	/// Hides the trophy popup, sets it to the DirtRemoveCount trophy at the given step, and returns
	/// the prize label text that call filled in.
	/// </summary>
	string SetPopupStep(int step)
	{
		MonoBehaviourSingleton<UIManager>.Instance.trophyElementPopup.gameObject.SetActive(false);
		MonoBehaviourSingleton<UIManager>.Instance.trophyElementPopup.SetTrophyType(TrophyType.DirtRemoveCount, step);
		return Get<UILabel>("UI/TrophyPopup/trophyPrize").text;
	}

	[Fact]
	public void DailyRewardStreakCountsCalendarDays()
	{
		// Hides the popup and sets the saved streak day. It puts the last reward date daysAgo
		// calendar days before today and runs one frame. It returns the resulting streak day and
		// whether the popup opened.
		Func<int, int, (int, bool)> after = (daysAgo, day) =>
		{
			GameObject popup = Commands.Find("UI/DailyRewards");
			popup.SetActive(false);
			Save.DialyRewardDay = day;
			Save.DialyRewardDate = DateTime.Today.AddDays(-daysAgo);
			Run("frames 1");
			return (Save.DialyRewardDay, popup.activeSelf);
		};
		// None during the tutorial.
		Assert.Equal((2, false), after(1, 2));
		SkipTutorial();
		// On the same day nothing changes. One day back advances the streak from 2 to 3, opens the
		// popup and saves today as the reward date.
		Assert.Equal((2, false), after(0, 2));
		Assert.Equal((3, true), after(1, 2));
		Assert.Equal(DateTime.Today, Saved().DialyRewardDate);
		// At day 4, one day back shows the popup but the day stays 4. Two days or thirty days back
		// reset the streak to 0 with the popup shown, and the reset is written to disk.
		Assert.Equal((4, true), after(1, 4));
		Assert.Equal((0, true), after(2, 3));
		Assert.Equal((0, true), after(30, 1));
		Assert.Equal(0, Saved().DialyRewardDay);
	}

	/// <summary>
	/// Deserializes the file at PersistenceData's path and save name, so assertions check what was
	/// persisted and not only the in-memory Save.
	/// </summary>
	static SaveData Saved()
	{
		return (SaveData)EasySerializer.DeserializeObjectFromFile(PersistenceData.GetPath() + PersistenceData.SaveName);
	}

	[Fact]
	public void CarAndPartDataComeBackFromCsv()
	{
		CarsDataListBrinenexSO cars = GameLogic.CarListManager;
		UnitDataManagerBrinenex units = GameLogic.UnitDataManager;
		// Flattens every car and unit preset field the CSV round trip must keep into one string,
		// one line per entry. Sprites are read by name, null-safe, and engine types and sub id
		// counts are joined with ':'. Equal strings before and after the reload mean nothing was
		// lost.
		Func<string> dump = () => string.Join("\n", cars.carList.Select(c => string.Join(",", c.carDataId, c.name, c.carResourceName, c.engineType,
			c.carSprite?.name, c.carMaskSprite?.name, c.carRustSprite?.name, c.carLevel, c.chance, c.carBodyPrice, c.carEnginePartsPrice))
			.Concat(units.unitDataPresetList.Select(u => string.Join(",", u.unitDataPresetId, u.unitName, u.spriteName, u.sprite?.name, u.price,
			u.unitType, string.Join(":", u.engineType), u.toolsRequired, string.Join(":", u.subIdCount)))));
		string before = dump();
		// Copies of both lists let the finally block put the originals back after the test empties
		// and reloads them.
		var carList = cars.carList.ToList();
		var unitList = units.unitDataPresetList.ToList();
		string cwd = Directory.GetCurrentDirectory(), project = EngineHost.ProjectPath;
		// A fresh Guid-named temp folder with Assets/Resources inside receives the written CSV
		// files.
		string dir = Path.Combine(Path.GetTempPath(), "meta-csv-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(dir, "Assets", "Resources"));
		try
		{
			// saveCSV writes under the working directory, the project folder in the editor.
			Directory.SetCurrentDirectory(dir);
			// The new TextAssets carry the names cars and units, which the Resources.Load calls
			// below look up.
			cars.fileCSV = new TextAsset { name = "cars" };
			units.fileCSV = new TextAsset { name = "units" };
			Run("set Resources:CarsDataListBrinenexSO saveToCsv true");
			Run("set Resources:UnitDataManagerBrinenex saveToCsv true");
			// The written files as the editor imports them.
			EngineHost.ProjectPath = dir;
			cars.fileCSV = Resources.Load<TextAsset>("cars");
			units.fileCSV = Resources.Load<TextAsset>("units");
			EngineHost.ProjectPath = project;
			// With 5 cars, the car file must split into 6 pieces on '\n'.
			Assert.Equal(cars.carList.Count + 1, cars.fileCSV.text.Split('\n').Length);
			// Emptying the cars and cutting the units down to their first preset means the loads
			// must rebuild every other entry from the files for dump to match.
			cars.carList.Clear();
			units.unitDataPresetList.RemoveRange(1, units.unitDataPresetList.Count - 1);
			Run("set Resources:CarsDataListBrinenexSO loadFromCsv true");
			Run("set Resources:UnitDataManagerBrinenex loadFromCsv true");
			Assert.Equal(before, dump());
		}
		finally
		{
			// Runs even when an assertion fails: working directory, project path, file fields and
			// lists are restored before the temp folder is deleted.
			Directory.SetCurrentDirectory(cwd);
			EngineHost.ProjectPath = project;
			cars.fileCSV = units.fileCSV = null;
			cars.carList = carList;
			units.unitDataPresetList = unitList;
			Directory.Delete(dir, true);
		}
		// The car data's own success lines go out as errors.
		Log.GetStringBuilder().Replace("Error: SAVE CAR_DATA TO CSV :OK", "").Replace("Error: LOAD CAR_DATA TO CSV :OK", "");
	}

	[Fact]
	public void BillingAnswersUnpaidSoVipComesOnlyFromAnOwnedProduct()
	{
		SkipTutorial();
		int gold = Game.Gold;
		// With no product owned, buying through the VIP popup and restoring must leave VipBundle
		// false in memory and on disk, zero purchases, gold unchanged and the popup still open.
		Run("call UI ShowInAppVipPackPopup IAP_VIPBUNDLE_PROMO_1");
		Run("call UI/VipPackPopup OnBuyClick");
		Run("call IAPurchase RestoreIAP");
		Assert.False(Save.VipBundle || Saved().VipBundle);
		Assert.Equal(0, Saved().InappsCount);
		Assert.Equal(gold, Game.Gold);
		Assert.True(Commands.Find("UI/VipPackPopup").activeSelf);
		try
		{
			// After the promo-2 product is marked as owned, a restore alone turns VIP on in the
			// saved file without granting gold. The product is consumed in finally whether or not
			// the assertions pass.
			UM_InAppPurchaseManager.MarkPurchasedForTest(DeclarationsIAP.IAP_VIPBUNDLE_PROMO_2);
			Run("call IAPurchase RestoreIAP");
			Assert.True(Saved().VipBundle);
			Assert.Equal(gold, Game.Gold);
		}
		finally
		{
			UM_InAppPurchaseManager.Client.Consume(DeclarationsIAP.IAP_VIPBUNDLE_PROMO_2);
		}
	}
}

public class MetaHelperTests
{
	[Fact]
	public void TimesFormatAsMinutesAndHours()
	{
		// ToTime drops the fraction and lets minutes grow past 59: 125.9 gives 2:05 and 3725 gives
		// 62:05.
		Assert.Equal("2:05", Helper.ToTime(125.9f));
		Assert.Equal("62:05", Helper.ToTime(3725f));
		// ToMinutesTime pads seconds to two digits.
		Assert.Equal("0:09", Helper.ToMinutesTime(9));
		Assert.Equal("10:00", Helper.ToMinutesTime(600));
		// ToHoursTime leaves hours out below one hour (3599 gives 59:59) and otherwise pads
		// minutes and seconds (3661 gives 1:01:01). The IncludeZeros form pads all three fields,
		// so 600 gives 00:10:00.
		Assert.Equal("59:59", Helper.ToHoursTime(3599));
		Assert.Equal("1:01:01", Helper.ToHoursTime(3661));
		Assert.Equal("10:00:09", Helper.ToHoursTime(36009));
		Assert.Equal("01:01:01", Helper.ToHoursTimeIncludeZeros(3661));
		Assert.Equal("00:10:00", Helper.ToHoursTimeIncludeZeros(600));
	}

	[Fact]
	public void NumbersMoneyCoinsAndPercents()
	{
		// Thousands are grouped with '.' and the sign goes in front. ToCash places the minus
		// before the $.
		Assert.Equal("999", Helper.ToNumber(999));
		Assert.Equal("1.000", Helper.ToNumber(1000));
		Assert.Equal("123.456", Helper.ToNumber(123456));
		Assert.Equal("1.234.567", Helper.ToNumber(1234567));
		Assert.Equal("-1.234", Helper.ToNumber(-1234));
		Assert.Equal("$1.500", Helper.ToCash(1500));
		Assert.Equal("-$1.500", Helper.ToCash(-1500));
		// ToCoins of 123456 gives 1.234, the value over 100 then grouped. ToCoinsValCeil of 101
		// gives 2.
		Assert.Equal("1.234", Helper.ToCoins(123456));
		Assert.Equal(2, Helper.ToCoinsValCeil(101));
		// ToPercent gives 0 for a 0 denominator, 66 for integer 2/3, 67 for float 2/3, and caps
		// 5/4 at 100 instead of 125.
		Assert.Equal(0, Helper.ToPercent(0, 0));
		Assert.Equal(66, Helper.ToPercent(2, 3));
		Assert.Equal(67, Helper.ToPercent(2f, 3f));
		Assert.Equal(100, Helper.ToPercent(5, 4));
		// RoundMultipleInt(17, 5) gives 15. The NoZero form gives 5 for 3, not 0.
		Assert.Equal(15, Helper.RoundMultipleInt(17, 5));
		Assert.Equal(5, Helper.RoundMultipleIntNoZero(3, 5));
	}
}
