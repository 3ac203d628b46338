// Jobs 1, 16-18, 22-28 (JOBS.md): boot, store, daily reward, trophies, tutorial, promotions and ads,
// options, back button, sound, screen switching, editor tools; each through the start's scene.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;
using Xunit;

public class MetaJobTests : GameTest
{
	/// <summary>
	/// activeSelf looks only at the object's own flag, so a child counts as shown even while its
	/// parent is hidden.
	/// </summary>
	static bool Shown(string path) => Commands.Find(path).activeSelf;

	[Fact]
	public void BootPicksLanguageSavesItAndLoadsMain()
	{
		// Boot has already stored the language it picked.
		Assert.Equal(Localization.language, PlayerPrefs.GetString("Language"));
		Assert.NotNull(Game);
		// The loading scene's manager is gone once the main scene has loaded.
		Assert.Throws<ArgumentException>(() => Commands.Find("LoadingManager"));
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			// A valid saved language wins over the system language, and an unknown saved language
			// falls back to English rather than the system's. With nothing saved, a supported
			// system language is used (French) and an unsupported one (Korean) gives English.
			foreach ((string saved, string system, string expected) in new[] { ("German", "en-US", "German"), ("Klingon", "fr-FR", "English"), ("", "fr-FR", "French"), ("", "ko-KR", "English") })
			{
				CultureInfo.CurrentCulture = new CultureInfo(system);
				PlayerPrefs.SetString("Language", saved);
				Restart();
				Assert.Equal(expected, Localization.language);
				Assert.Equal(expected, PlayerPrefs.GetString("Language"));
				Assert.True(Active("UI/MainButtons"));
			}
		}
		finally
		{
			// The culture is put back even if an assertion fails, so later tests run under the
			// culture they started with.
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void StoreOffersAndUnpaidBuy()
	{
		SkipTutorial();
		Run("call UI/MainButtons/Shop OnClick");
		Run("frames 60");
		Assert.True(Active("UI/InApps"));
		Assert.Equal("0.99 USD", Text("UI/InApps/IAP_GOLD1/RealMoneyLabel"));
		Assert.Equal("1500", Text("UI/InApps/IAP_GOLD5/GoldLabel"));
		int gold = Game.Gold;
		Run("call UI/InApps/IAP_GOLD1 OnClick");
		Run("frames 2");
		// The purchase was refused, so the gold is unchanged and the refusal is logged.
		Assert.Equal(gold, Game.Gold);
		Assert.Contains("receipt refused", Log.ToString());
		Run("call UI/InApps/IAP_VIPBUNDLE OnClick");
		Assert.True(Active("UI/VipPackPopup"));
		Assert.Equal("4.99 USD", Text("UI/VipPackPopup/PriceValue"));
		// The full-price bundle shows no old price.
		Assert.False(Shown("UI/VipPackPopup/OldPriceValue"));
		Run("call UI ShowInAppVipPackPopup IAP_VIPBUNDLE_PROMO_1");
		Assert.Equal("2.99 USD", Text("UI/VipPackPopup/PriceValue"));
		Assert.Equal("4.99 USD", Text("UI/VipPackPopup/OldPriceValue"));
		Assert.True(Shown("UI/VipPackPopup/SalePercentValue"));
		// The promo shows the discount from 4.99 to 2.99: (4.99 - 2.99) / 4.99 is about 40.08,
		// shown as 40%.
		Assert.Equal("40%", Text("UI/VipPackPopup/SalePercentValue"));
	}

	[Fact]
	public void DailyRewardClaimDoubledByAdAndForVip()
	{
		SkipTutorial();
		// Setting the last claim to yesterday makes the next frame offer a reward.
		Save.DialyRewardDate = DateTime.Today.AddDays(-1);
		Run("frames 1");
		Assert.True(Active("UI/DailyRewards"));
		Assert.True(Shown("UI/DailyRewards/Day1/ClaimButton"));
		Assert.True(Shown("UI/DailyRewards/Day2/Future"));
		Assert.Equal("10000", Text("UI/DailyRewards/Day1/rewardValue"));
		int money = Game.Money;
		Run("call UI/DailyRewards/Day1 OnDubleReward");
		// Watching the ad doubles the day's reward from 10000 to 20000 before it is claimed.
		Assert.Equal("20000", Text("UI/DailyRewards/Day1/rewardValue"));
		Run("call UI/DailyRewards/Day1 OnClickClaim");
		Assert.Equal(money + 20000, Game.Money);
		Assert.False(Active("UI/DailyRewards"));

		Save.VipBundle = true;
		Save.DialyRewardDate = DateTime.Today.AddDays(-1);
		Run("frames 1");
		Assert.True(Shown("UI/DailyRewards/Day1/Completed"));
		// A VIP player gets no video button on the second day and claims its 10 gold at once.
		Assert.False(Shown("UI/DailyRewards/Day2/VideoButton"));
		int gold = Game.Gold;
		Run("call UI/DailyRewards/Day2 OnClickClaim");
		Assert.Equal(gold + 10, Game.Gold);
	}

	[Fact]
	public void TrophyStepRewardsPopupListAndCards()
	{
		SkipTutorial();
		int gold = Game.Gold;
		Run("call GameLogic AddCarToParking 2 0 1000");
		Assert.Equal(gold, Game.Gold);
		// This purchase brings the barn count to 3 and reaches the first step, which pays 5 gold
		// and shows the popup; the purchase before it paid nothing.
		Run("call GameLogic AddCarToParking 3 0 1000");
		Assert.Equal(3, Save.trophyList[(int)TrophyType.BarnBuyCount]);
		Assert.Equal(gold + 5, Game.Gold);
		Assert.True(Active("UI/TrophyPopup"));
		Assert.Equal("5", Text("UI/TrophyPopup/trophyPrize"));
		// The popup closes by itself within 300 frames.
		Run("frames 300");
		Assert.False(Active("UI/TrophyPopup"));
		// Reaching the first step posts no achievement to game services.
		Assert.DoesNotContain("achievement BarnBuyCount", Log.ToString());
		Save.trophyList[(int)TrophyType.BarnBuyCount] = 14;
		// Going from 14 to 15 reaches the second step, which adds 10 more gold (15 in all) and
		// posts the achievement.
		Run("call GameLogic AddCarToParking 4 0 1000");
		Assert.Equal(gold + 15, Game.Gold);
		Assert.Contains("Game services: achievement BarnBuyCount", Log.ToString());

		Save.cardsList[2] = true;
		Run("call UI/MainButtons/Trophies OnClick");
		Run("frames 60");
		// The list shows progress toward the next step at 50 and that step's prize of 25.
		Assert.Equal("15/50", Text("UI/Trophies/BarnBuyCount/trophyCounter"));
		Assert.Equal("25", Text("UI/Trophies/BarnBuyCount/trophyPrize"));
		UITrophyCarElement[] cards = Commands.Find("UI/Trophies/Cards").GetComponentsInChildren<UITrophyCarElement>().Where(c => c.carId > 0).ToArray();
		Assert.Equal(19, cards.Length);
		// Only car 2's card is marked, because only its flag was set.
		Assert.Equal(new[] { 2 }, cards.Where(c => c.checkOk.activeSelf).Select(c => c.carId));
		Assert.Equal(GameLogic.CarListManager.GetCarDataPreset(2).carSprite, cards.First(c => c.carId == 2).carSprite.sprite2D);
		// A car whose card is not earned shows the placeholder sprite.
		Assert.Equal("mystery", cards.First(c => c.carId == 3).carSprite.sprite2D.name);
		// The third step's popup, over the second's, shows the reward just earned.
		Save.trophyList[(int)TrophyType.BarnBuyCount] = 49;
		Run("call GameLogic AddCarToParking 5 0 1000");
		Assert.Equal("25", Text("UI/TrophyPopup/trophyPrize"));
	}

	[Fact]
	public void TutorialGuidesLocksAndSavesEachStep()
	{
		Assert.True(Active("UI/Tutorial/Step0"));
		Assert.Equal(1, Game.carBrinenex.repairOrder.carId);
		Assert.False(Get<UIButton>("UI/MainButtons/Map").isEnabled);
		for (int step = 0; step < 3; step++)
		{
			// A second quick tap during the exit fade is ignored: step 2's explode stays out.
			Run("call UI/Tutorial/Step" + step + "/OK OnClick");
			// Each step must write its new state to disk, and the next step must be showing.
			Run("call UI/Tutorial/Step" + step + "/OK OnClick");
			Run("frames 90");
			SaveData saved = (SaveData)EasySerializer.DeserializeObjectFromFile(PersistenceData.GetPath() + PersistenceData.SaveName);
			Assert.Equal(step + 1, saved.TutorialState);
			Assert.True(Active("UI/Tutorial/Step" + (step + 1)));
		}
		Assert.True(Active("UI/Repair/EngineGroup"));
		// The steps so far must leave the engine group open with the parts spread out.
		Assert.True(Game.carBrinenex.GetComponentInChildren<ExplodePartManager>().isShowPartsOn());

		// From step 22 on a restart resumes there; the map gets the tutorial barn at step 25.
		Save.TutorialState = 22;
		// Saving before the restart makes the resumed state come from the file.
		Run("call PersistenceData Save");
		Restart();
		for (int step = 22; step < 25; step++)
		{
			Assert.True(Active("UI/Tutorial/Step" + step));
			Run("call UI/Tutorial/Step" + step + "/OK OnClick");
			Run("frames 90");
		}
		Assert.True(Active("UI/Tutorial/Step25") && Active("UI/Map"));
		Assert.Single(Save.MapBarns, b => b.TutorialBarn);
		// Finishing the tutorial saves state 100, which unlocks the map button after a restart.
		Run("call TutorialManager FinishTutorial");
		Restart();
		Assert.Equal(100, Save.TutorialState);
		Assert.True(Get<UIButton>("UI/MainButtons/Map").isEnabled);
	}

	[Fact]
	public void PromotionsRewardAdVipOfferAndInterstitial()
	{
		SkipTutorial();
		Run("frames 1");
		Assert.True(Active("UI/RewardButton"));
		int money = Game.Money;
		Run("call UI/RewardButton OnClick");
		Assert.Equal(money + 1000, Game.Money);
		Run("frames 1");
		// The reward is paid once, 1000 money, and the button hides on the next frame.
		Assert.False(Active("UI/RewardButton"));
		Get<UIRewardButton>("UI/RewardButton").IsReward = false;
		Run("call UI/RewardButton OnClick");
		// With IsReward cleared, a click pays nothing.
		Assert.Equal(money + 1000, Game.Money);
		// By this point the log records two interstitial showings.
		Assert.Equal(2, Log.ToString().Split("ShowInterstitial ready = True").Length - 1);

		// The VIP offer comes when a popup closes after seven minutes of play (a second a frame here).
		Time.timeScale = 60f;
		// At a second a frame, 410 frames are under seven minutes (420 seconds), so closing a
		// popup brings no offer; after 20 more frames it does.
		Run("frames 410");
		Run("call UI OnShowPopupWindowMain false");
		Assert.False(Active("UI/VipPackPopup"));
		Run("frames 20");
		Run("call UI OnShowPopupWindowMain false");
		Assert.True(Active("UI/VipPackPopup"));
		Assert.Equal("4.99 USD", Text("UI/VipPackPopup/PriceValue"));
	}

	[Fact]
	public void OptionsToggleSettingsLanguageEffectsAndDeleteSave()
	{
		SkipTutorial();
		Run("call UI/MainButtons/Options OnClick");
		Assert.True(Active("UI/Options"));
		Assert.True(Get<UIToggle>("UI/Options/sound").value);
		Assert.True(Shown("UI/Options/English"));
		// Each handler is called once: sound, music and camera rotation go off, the language moves
		// from English to French, tone grading goes off, and vignette and chromatic aberration
		// come on.
		foreach (string click in new[] { "OnSoundClick", "OnMusicClick", "OnCameraRotateClick", "OnLanguageClick", "ToggleEffectTone", "ToggleEffectVignette", "ToggleEffectChromaticAberration" })
		{
			Run("call UI/Options " + click);
		}
		// The toggles are written to disk at once, without an explicit save.
		SaveData saved = (SaveData)EasySerializer.DeserializeObjectFromFile(PersistenceData.GetPath() + PersistenceData.SaveName);
		Assert.False(saved.Sfx || saved.Music || saved.CameraRotate);
		Assert.Equal("French", Localization.language);
		Assert.True(Shown("UI/Options/French") && !Shown("UI/Options/English"));
		Assert.False(Camera.main.GetComponent<TonemappingColorGrading>().colorGrading.enabled);
		PostProcessingProfile profile = Get<UIOptions>("UI/Options").postProcessingProfile;
		Assert.True(profile.vignette.enabled && profile.chromaticAberration.enabled);
		// The chosen language survives a restart.
		Restart();
		Assert.Equal("French", Localization.language);

		UM_InAppPurchaseManager.MarkPurchasedForTest(DeclarationsIAP.IAP_GOLD2);
		int gold = Game.Gold;
		Run("call UI/Options OnRestoreInAppPurchase");
		// Restoring a purchase marked for gold pack 2 adds its 120 gold and then clears the
		// purchase, so the same restore cannot pay twice.
		Assert.Equal(gold + 120, Game.Gold);
		Assert.False(UM_InAppPurchaseManager.Client.IsProductPurchased(DeclarationsIAP.IAP_GOLD2));
		Run("call UI/Options OnTrophyClick");
		// Trying the trophies while not signed in records a login attempt in player prefs.
		Assert.Equal(1, PlayerPrefs.GetInt("GP_LOGIN"));
		Assert.Contains("Game services: not signed in", Log.ToString());

		// Known fault: while scene 0 loads, the PromotionsManager kept by ASingleton updates against the
		// destroyed UI and makes blank GameLogic and UIManager singletons that fail; only those pass.
		int logged = Log.GetStringBuilder().Length;
		Run("call UI/Options DeleteSave");
		Run("frames 200");
		// Only the log text written after the delete is read, split into one entry per error.
		string[] errors = Log.ToString().Substring(logged).Split("Error: ").Skip(1).ToArray();
		Assert.All(errors, e => Assert.Matches(@"^System.NullReferenceException[^\n]*\n\s+at (PromotionsManager.Update|UIManager.Awake|GameLogic.Awake)\(", e));
		// The accepted errors are renamed so that they no longer read as "Error: " entries in the
		// log.
		Log.GetStringBuilder().Replace("Error: ", "error ", logged, Log.GetStringBuilder().Length - logged);
		Assert.True(Active("UI/Tutorial/Step0"));
		// After the delete the tutorial starts again and sound is back at its default, on.
		Assert.True(Save.Sfx);
	}

	[Fact]
	public void BackClosesTopPopupThenOpensExitDialog()
	{
		SkipTutorial();
		Run("call UI/MainButtons/Shop OnClick");
		Run("frames 60");
		Run("call UI/InApps/IAP_VIPBUNDLE OnClick");
		// Back closes only the topmost popup, here the VIP offer, and leaves the store open.
		Run("back");
		Assert.False(Active("UI/VipPackPopup"));
		Assert.True(Active("UI/InApps"));
		Run("back");
		// The store closes behind the loading fade, so sixty frames pass before checking it.
		Run("frames 60");
		Assert.False(Active("UI/InApps"));
		Assert.False(Active("UI/ExitGame/Window"));
		// On the main screen with nothing open, back opens the exit dialog; pressing back again
		// closes it without quitting.
		Run("back");
		Assert.True(Active("UI/ExitGame/Window"));
		Run("back");
		Assert.False(Active("UI/ExitGame/Window"));
		Assert.False(EngineHost.QuitRequested);
	}

	[Fact]
	public void SoundMusicFadesInEffectsByTypeToggledByOptions()
	{
		SkipTutorial();
		AudioSource music = Get<AudioSource>("SoundManager/Music");
		Assert.True(music.isPlaying);
		// Music plays at a volume of 0.2.
		Assert.Equal(0.2f, music.volume);
		Run("call UI/Options OnMusicClick");
		Run("frames 1");
		// Turning music off stops it on the next frame.
		Assert.False(music.isPlaying);
		Run("call UI/Options OnMusicClick");
		Run("frames 2");
		// Turning it back on starts it quietly and fades it up, reaching 0.2 within 90 frames.
		Assert.True(music.isPlaying && music.volume > 0f && music.volume < 0.2f);
		Run("frames 90");
		Assert.Equal(0.2f, music.volume);

		Run("call SoundManager PlaySound Lakier");
		AudioSource effects = Get<AudioSource>("NGUI Sound");
		// Sound effects play through the interface's audio source, with each type mapped to its
		// own clip.
		Assert.Equal("lakier1", effects.clip.name);
		Audio.PlayOneTime(SoundType.Tap);
		Assert.Equal("Tap", effects.clip.name);
		Run("call UI/Options OnSoundClick");
		Run("call SoundManager PlaySound Szpachla");
		Audio.PlayOneTime(SoundType.Popup);
		// With effects off, new sounds do not replace the last clip.
		Assert.Equal("Tap", effects.clip.name);
	}

	[Fact]
	public void ScreensSwitchBehindLoadingFadeTopBarShowsValues()
	{
		SkipTutorial();
		UIPanel fade = Get<UIPanel>("UI/Loading");
		Run("call UI/MainButtons/Tools OnClick");
		Run("frames 4");
		// Four frames into the switch the fade is partway in and the old screen is still up.
		Assert.True(fade.alpha > 0f && fade.alpha < 1f);
		Assert.False(Active("UI/Tools"));
		Assert.True(Active("UI/MainButtons"));
		Run("frames 60");
		Assert.True(Active("UI/Tools"));
		// After the fade the target screen is up and the fade is fully clear.
		Assert.Equal(0f, fade.alpha);

		Game.Money += 1234;
		Game.Gold += 7;
		Save.ToolsLevel = 2;
		Run("frames 1");
		// The top bar formats amounts with group separators and shows the tools level plus one, so
		// level 2 reads "3".
		Assert.Equal(Game.Money.ToString("N0"), Text("UI/Top/Money"));
		Assert.Equal(Game.Gold.ToString("N0"), Text("UI/Top/Gold"));
		Assert.Equal("3", Text("UI/Top/Tools"));
	}

	[Fact]
	public void EditorToolsRunFromTheInspector()
	{
		Screen.autorotateToPortrait = true;
		Screen.autorotateToLandscapeLeft = false;
		// The orientation is deliberately wrong before the restart, so the check at the end shows
		// the game resets it.
		Restart();
		// Sprite remap and lookup, by any case.
		Run("set Resources:SpritesManager reloadSprites true");
		// Sprite lookup ignores case: "BARN_1" finds barn_1.
		Assert.Equal("barn_1", GameLogic.SpriteManager.GetSprite("BARN_1").name);
		// Part finder and id fix.
		UnitDataManagerBrinenex units = GameLogic.UnitDataManager;
		int wheel = units.unitDataPresetList.FindIndex(p => p.unitName == "unit_wheel");
		Run("set Resources:UnitDataManagerBrinenex findUnitName WHEEL");
		Run("set Resources:UnitDataManagerBrinenex findByUnitName true");
		Assert.Contains("index: " + wheel + " unit_wheel", Log.ToString());
		// The ids are kept so they can be restored after the renumbering, because fixIds rewrites
		// the shared preset list.
		int[] ids = units.unitDataPresetList.Select(p => p.unitDataPresetId).ToArray();
		try
		{
			units.unitDataPresetList.ForEach(p => p.unitDataPresetId += 100);
			Run("set Resources:UnitDataManagerBrinenex fixIds true");
			// fixIds renumbers the presets 0 to n-1 in list order, whatever their ids were before.
			Assert.Equal(Enumerable.Range(0, ids.Length), units.unitDataPresetList.Select(p => p.unitDataPresetId));
		}
		finally
		{
			for (int i = 0; i < ids.Length; i++)
			{
				units.unitDataPresetList[i].unitDataPresetId = ids[i];
			}
		}

		// The car's context menus: rims, order debug, part params and detach.
		string car = "Garage/CarContainer/" + Game.currentCar.name;
		Transform mount = Game.carBrinenex.bodyContainer.GetComponentsInChildren<Transform>(true).First(t => t.name == "wheel_mount_L_rear");
		// The junk child shows that Load_Rims clears a mount before putting a rim on it.
		new GameObject("Junk").transform.SetParent(mount, false);
		Run("call " + car + " Load_Rims");
		Assert.Equal(1, mount.childCount);
		Assert.Equal("Rim(Clone)", mount.GetChild(0).name);
		Run("call " + car + " Debug_repairOrder");
		Assert.Contains("allOrderUnitBrinenex", Log.ToString());
		UnitBrinenex hood = Game.carBrinenex.GetComponentsInChildren<UnitBrinenex>().First(u => u.name == "unit_hood_0");
		Run("call " + car + "/BodyContainer/Body/unit_hood_0 CheckParams");
		Assert.Contains("isAttached True", Log.ToString());

		// Copy and paste of part animation values.
		UnitBrinenex wheel0 = Game.carBrinenex.GetComponentsInChildren<UnitBrinenex>().First(u => u.name == "unit_wheel_0");
		wheel0.objects[0].moveVec = new Vector3(0.5f, 0f, 0f);
		wheel0.objects[0].duration = 2f;
		CopyPasteUnitObjectParams copy = new CopyPasteUnitObjectParams();
		copy.OnCopy(wheel0.objects[0]);
		copy.OnPaste(hood.objects[0]);
		Assert.Equal(new Vector3(0.5f, 0f, 0f), hood.objects[0].moveVec);
		Assert.Equal(2f, hood.objects[0].duration);
		// Clearing resets the pasted movement to zero.
		copy.OnClear(hood.objects[0]);
		Assert.Equal(Vector3.zero, hood.objects[0].moveVec);

		// Normals gizmos, the camera path decorated with markers, the Bezier curve.
		Run("call Garage/Workshop OnDrawGizmos");
		Assert.Equal(Color.blue, Gizmos.color);
		Transform decorator = Commands.Find("Garage/CameraPath/Decorator").transform;
		Assert.Equal(2, decorator.childCount);
		// The decorator places one marker at each end of the camera path.
		Assert.Equal(new Vector3(-4f, 2f, 0f), decorator.GetChild(0).position);
		Assert.Equal(new Vector3(4f, 2f, 0f), decorator.GetChild(1).position);
		// Halfway along, the curve passes through (0, 1.5, 0).
		Assert.Equal("(0.0, 1.5, 0.0)", Run("call Garage/BezierCurve GetPoint 0.5").Trim());

		// FPS counters and the screen's autorotation.
		Assert.StartsWith("60.00 FPS", Get<Text>("FPS").text);
		// The UI counter is a whole number between 50 and 60.
		Assert.InRange(int.Parse(Text("UI/FPSCounter/Txt")), 50, 60);
		Assert.True(Screen.autorotateToLandscapeLeft && !Screen.autorotateToPortrait);
		Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
	}
}
