/*
 * Checks the ad, push-notification and starter-pack reward paths from start to finish. Each test
 * loads a park through TestPark and triggers one of these: an ad result, a push payload, a
 * level-up or a purchase. It then asserts on currencies in memory, on values read back from the
 * save and on text the game wrote to the console. The constructor starts a new game, snapshots the
 * level-up listeners and the test-device switch, and redirects Console into a buffer; Dispose
 * undoes all three. Tests that edit remote variables change the live settings object and write
 * every entry back in a finally block.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using RGAdWaterfall;
using RGPlugins;
using RGPlugins.PushNotification;
using UnityEngine;
using Xunit;
using static TestPark;

// Ads, push rewards, the starter pack: the park built by the example's builders.
public class AdsTests : IDisposable
{
	/// <summary>
	/// Collects everything written to Console during a test; the assertions search it for toast,
	/// ads and log lines.
	/// </summary>
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;
	/// <summary>
	/// Read after NewGame, so Dispose restores exactly the listener set that a fresh game has.
	/// </summary>
	readonly Action levelUpListeners;
	/// <summary>
	/// The switch's value before any test runs; one test turns it on, and Dispose puts this value
	/// back.
	/// </summary>
	readonly bool testDevice = PluginsManager.isTestDeviceOn;

	public AdsTests()
	{
		NewGame();
		levelUpListeners = MainControlScript.OnPlayerLevelUp;
		// Redirected last, so console output from NewGame stays out of the buffer the tests
		// search.
		Console.SetOut(output);
	}

	// Back to the settings' values. Initialize subscribes to level-ups on every call; the tests'
	// calls leave none behind.
	public void Dispose()
	{
		Console.SetOut(console);
		PluginsManager.isTestDeviceOn = testDevice;
		// Runs before the listener field is restored, so the subscription this call adds is
		// dropped along with those the test's own calls added.
		AdsManager.Initialize();
		MainControlScript.OnPlayerLevelUp = levelUpListeners;
	}

	// The remote variables are the stand-in's settings; a test changes one through them.
	static JsonNode Variables
	{
		// Looks up the type by name in the PluginsManager assembly and calls its static Get with
		// "remoteVariables". The node it returns is edited in place, so a test that changes it
		// must restore it.
		get { return (JsonNode)typeof(PluginsManager).Assembly.GetType("RGPlugins.ServiceSettings").GetMethod("Get").Invoke(null, new object[] { "remoteVariables" }); }
	}

	static int SavedInt(string key)
	{
		// Reads the value as stored in the save rather than in memory; int.Parse throws if the
		// stored text is not a whole number.
		return int.Parse(new SAVE("Save").GetString(key));
	}

	[Fact]
	public void VideoRewardAndOfferwallGrantTheirCurrencyAndSave()
	{
		AdsManager.Initialize();
		new GameObject("RGMainMenuAdSDK").AddComponent<RGMainMenuAdSDK>();
		Load(true, 3);
		int soft = Main.PlayerSoftCurrency, hard = Main.PlayerHardCurrency;

		UnityEngine.Object.FindObjectOfType<RGMainMenuAdSDK>().ShowVideoReward();
		Park.ShowOfferWall();
		// The video reward is expected to add 2 soft currency, matching the toast's 2 Bucks, and
		// the offer wall to add 3 hard currency, both found in the save after one frame.
		Frames(1);
		Assert.Equal(soft + 2, SavedInt("PlayerSoftCurrency"));
		Assert.Equal(hard + 3, SavedInt("PlayerHardCurrency"));
		Assert.Contains("[toast] Congratulations !!\nYou get 2 Bucks as Reward", output.ToString());

		// With GAME_OFFLINE set to "1", the reward is refused: the connection popup opens and soft
		// currency stays at soft + 2.
		Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
		UnityEngine.Object.FindObjectOfType<RGMainMenuAdSDK>().ShowVideoReward();
		Assert.True(MessagePopupMenu.Ref.isOpen);
		Assert.Equal("An internet connection is required.", MessagePopupMenu.Ref.messageLabel.text);
		Assert.Equal(soft + 2, Main.PlayerSoftCurrency);
	}

	[Fact]
	public void LevelUpPastTheAdsLevelShowsTheAdAndGrantsItsReward()
	{
		AdsManager.Initialize();
		Load(true, 3);
		// The threshold equals the current level, so the level reached by the added XP is past it;
		// the interstitial shown on level-up grants 5 soft currency.
		AdsManager.levelToShowAds = Main.PlayerLevel;
		int soft = Main.PlayerSoftCurrency;
		Main.AdjustXP(MainControlScript.XPForNextLevel(Main.PlayerLevel));
		Assert.Contains("[ads] Interstitial level_up: shown, reward 5 SoftCurrency", output.ToString());
		Assert.Equal(soft + 5, Main.PlayerSoftCurrency);
	}

	[Fact]
	public void InterstitialsNeedMemoryTheApiLevelSwitchAndThePlayerLevel()
	{
		Load(true, 3);
		// With the switch off, capability follows memory alone: true only when systemMemorySize is
		// above 1200. With the switch on, the check passes regardless of memory.
		Assert.Equal(SystemInfo.systemMemorySize > 1200, AdsManager.IsDeviceCapableToShowAds());
		PluginsManager.isTestDeviceOn = true;
		Assert.True(AdsManager.IsDeviceCapableToShowAds());

		int shown = 0;
		AdsManager.levelToShowAds = Main.PlayerLevel;
		AdsManager.enableAdsForAndroidOS6 = false;
		// The OS6 switch is off, so the callback must not run; once the switch is on, the same
		// call runs it once.
		AdsManager.ShowInterstitialsAd(AdsManager.GENERAL_STORE_PLACEMENT, result => shown++);
		Assert.Equal(0, shown);
		AdsManager.enableAdsForAndroidOS6 = true;
		AdsManager.ShowInterstitialsAd(AdsManager.GENERAL_STORE_PLACEMENT, result => shown++);
		Assert.Equal(1, shown);
		// One level above the player's level blocks the ad again, so the count stays at 1.
		AdsManager.levelToShowAds = Main.PlayerLevel + 1;
		AdsManager.ShowInterstitialsAd(AdsManager.GENERAL_STORE_PLACEMENT, result => shown++);
		Assert.Equal(1, shown);
	}

	[Fact]
	public void OnlyNoTurnsOsAdsOffAndOnlyYesTurnsCinemaOn()
	{
		JsonNode vars = Variables;
		// A deep copy is taken so that the finally block can write back each entry, including
		// fyber_video_reward, which the test removes.
		JsonNode saved = vars.DeepClone();
		try
		{
			vars["ads_for_android_os_level_6"] = "No";
			vars["ads_for_ios_os_level_9"] = "";
			vars["cinema_fyber_video_enable"] = "maybe";
			vars["level_to_show_upsight_ads"] = 0;
			vars.AsObject().Remove("fyber_video_reward");
			AdsManager.Initialize();
			// Trace: "No" gives false for Android and "" gives true for iOS; "maybe" leaves cinema
			// off; level 0 falls back to 5; the missing reward falls back to "softcurrency,1".
			// Next, "YES" turns cinema on, so the case is ignored, and "nope" leaves Android ads
			// on.
			Assert.Equal(new object[] { false, true, false, 5, "softcurrency,1" },
				new object[] { AdsManager.enableAdsForAndroidOS6, AdsManager.enableAdsForIOS9, AdsManager.cinemaAdsEnabled, AdsManager.levelToShowAds, AdsManager.fyberVideoReward });

			vars["cinema_fyber_video_enable"] = "YES";
			vars["ads_for_android_os_level_6"] = "nope";
			AdsManager.Initialize();
			Assert.True(AdsManager.cinemaAdsEnabled);
			Assert.True(AdsManager.enableAdsForAndroidOS6);
		}
		finally
		{
			foreach (var entry in saved.AsObject())
				vars[entry.Key] = entry.Value.DeepClone();
		}
	}

	[Fact]
	public void BadRewardStringsAndUnknownCurrenciesGrantNothing()
	{
		Load(true, 3);
		int soft = Main.PlayerSoftCurrency, hard = Main.PlayerHardCurrency;
		// The result itself names 7 SoftCurrency, yet the grant follows fyberVideoReward: "lots"
		// is not a number and "hardcurrency" has no amount, so neither string grants anything.
		RGAdMediationResult video = new RGAdMediationResult(true, AdsManager.MAIN_MENU_VIDEO_REWARD, RGAdSDK.None, RGAdType.VideoReward, "SoftCurrency", 7);
		foreach (string reward in new[] { "softcurrency,lots", "hardcurrency" })
		{
			AdsManager.fyberVideoReward = reward;
			RGMainMenuAdSDK.onExtAdSuccessEvent(video);
		}
		Assert.Equal(new[] { soft, hard }, new[] { Main.PlayerSoftCurrency, Main.PlayerHardCurrency });
		Assert.DoesNotContain("[toast]", output.ToString());

		RGMainMenuAdSDK.onExtAdSuccessEvent(new RGAdMediationResult(true, AdsManager.SPEED_UP_TASK, RGAdSDK.None, RGAdType.VideoReward, "Gems", 3));
		RGMainMenuAdSDK.onExtAdSuccessEvent(new RGAdMediationResult(true, AdsManager.SPEED_UP_TASK, RGAdSDK.None, RGAdType.VideoReward, null, 3));
		// The currency name is lower-cased in the log; neither "Gems" nor a null currency changes
		// soft or hard currency.
		Assert.Contains("Currency :gems Not Supported", output.ToString());
		Assert.Equal(new[] { soft, hard }, new[] { Main.PlayerSoftCurrency, Main.PlayerHardCurrency });
		RGMainMenuAdSDK.onExtAdSuccessEvent(new RGAdMediationResult(true, AdsManager.SPEED_UP_TASK, RGAdSDK.None, RGAdType.VideoReward, "HardCurrency", 2.9f));
		// 2.9 grants 2, so the amount is cut to a whole number rather than rounded.
		Assert.Equal(hard + 2, Main.PlayerHardCurrency);
	}

	[Fact]
	public void PendingPushRewardIsGrantedOnceTheParkIsLoaded()
	{
		RGPushNotificationManager.Initialize();
		Assert.True(RGPushNotificationManager.IsLocalNotiEnabled);
		Load(true, 3);
		int soft = Main.PlayerSoftCurrency, xp = Main.PlayerXP;
		// The pending reward is expected in the save after these frames: 5 soft currency and 10
		// XP, as the toast says.
		Frames(5, 0.5f);
		Assert.Equal(soft + 5, SavedInt("PlayerSoftCurrency"));
		Assert.Equal(xp + 10, SavedInt("PlayerXP"));
		Assert.Contains("[toast] Congratulations!!\nYou have rewarded 5 Bucks, 10 XP \n", output.ToString());
		Assert.Contains("Developer data is null or Empty", output.ToString());

		// A second Initialize and another frame add nothing, so the push reward is granted only
		// once.
		RGPushNotificationManager.Initialize();
		Frames(1);
		Assert.Equal(soft + 5, Main.PlayerSoftCurrency);
	}

	[Fact]
	public void PushItemsWithoutANameOrOfAnUnknownKindGrantNothing()
	{
		Load(true, 3);
		int soft = Main.PlayerSoftCurrency;
		// The first item has an empty name and the second an empty type; neither grants anything,
		// and no toast is shown.
		RGPushNotificationManager.OnRewardNotificationOpened(new PushNotificationData(
			"{\"REWARD\":[{\"item\":\"\",\"type\":\"softcurrency\",\"qty\":\"4\"},{\"item\":\"gems\",\"type\":\"\",\"qty\":\"1\"}]}"));
		Frames(1);
		Assert.Equal(soft, Main.PlayerSoftCurrency);
		Assert.DoesNotContain("[toast]", output.ToString());
	}

	[Fact]
	public void StarterPackShowsAtItsLevelAndOnlyAnApprovedPurchaseGrantsIt()
	{
		Load(true, 3);
		Assert.False(Park.StarterPackAnimButton.activeSelf);
		// Adds the amount that takes PlayerXP to exactly XPForNextLevel(unlock level − 1), the
		// point at which the button is expected to appear.
		Main.AdjustXP(MainControlScript.XPForNextLevel(PluginsManager.GetVariableValue<int>("starter_pack_anim_unlock_level") - 1) - Main.PlayerXP);
		Assert.True(Park.StarterPackAnimButton.activeSelf);
		MainControlScript.Save();
		Frames(1);
		// After saving, a frame and a restart, the button is still shown, so its state is kept in
		// the save.
		Restart(true, 3);
		Assert.True(Park.StarterPackAnimButton.activeSelf);
		int hard = Main.PlayerHardCurrency;

		// Without an approved purchase, nothing is granted and the notice label reports the
		// failure.
		Park.SendMessage("OpenStarterPack");
		Assert.Equal(hard, Main.PlayerHardCurrency);
		Assert.Equal(0, Inventory.GetItemQuantity(Plugins.m.JohnLukeId));
		Assert.StartsWith("Purchase failed", Park.NoticeMenu.label.text);

		// Once the pack's product id is approved, the same message grants 50 hard currency and one
		// character item. It also spawns exactly one ddCharacter with that ID and hides the
		// button.
		IAPManager.ApproveNextPurchaseForTest("com.seldetro.duckdynasty.starterpack01a");
		Park.SendMessage("OpenStarterPack");
		Frames(1);
		Assert.Equal(hard + 50, SavedInt("PlayerHardCurrency"));
		Assert.Equal(1, Inventory.GetItemQuantity(Plugins.m.JohnLukeId));
		Assert.Single(UnityEngine.Object.FindObjectsOfType<ddCharacter>(), entry => entry.data.ID == Plugins.m.JohnLukeId);
		Assert.False(Park.StarterPackAnimButton.activeSelf);
	}
}
