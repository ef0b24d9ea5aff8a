/*
 * Runs the timer speed-up menu and the crafting flow inside a started park. Helpers buy and place
 * buildings from the store, find speed-up rows by their Name label and make timers a given number
 * of minutes from now. The tests check how item, video and complete-now speed-ups shift
 * DateTimeWrapper timers, how inventory and hard currency change, and which menus open. The menu
 * moves the same wrapper the test or building holds, so the change is read back through that
 * object.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestPark;

// Speed-ups (items, video, complete now) and crafting, in the park scene of the start.
public class SpeedUpTests
{
	const string QuickSpeedUp = "666c5f44-2b4a-4162-84c1-76e94960fa60"; // 0.25 minutes, 2 coins
	const string BerryPie = "e17ae4eb-38d6-4cc1-a1d9-515c77b3741f";
	const MainControlScript.CurrencyTypes Hard = MainControlScript.CurrencyTypes.HardCurrency;

	public SpeedUpTests()
	{
		NewGame();
		// Past the guided tour, which holds popups back; frames of 0.05 s.
		Load(true, 5, 0.05f);
	}

	/// <summary>
	/// Wraps a time the given minutes after InternetChecker.dateTimeNow, the clock that prices and
	/// assertions compare against.
	/// </summary>
	static DateTimeWrapper In(double minutes) => new DateTimeWrapper(InternetChecker.dateTimeNow.AddMinutes(minutes));

	// A building bought in the store and placed: under construction.
	static GameObject Place(string id)
	{
		// The building is read from Park.CurrentEditObject right after the buy tap, while it is
		// still the object being placed.
		StoreMenuScript.Ref.OpenMenu();
		TapUi(StoreMenuScript.Ref.transform.FindRecursive(id), "ButtonBuy");
		GameObject building = Park.CurrentEditObject;
		Park.EditButton();
		Frames(1);
		return building;
	}

	// The speed-up menu's row of the item.
	static Transform Row(string name)
	{
		// Only active rows count, and First throws when none has the name.
		return TimerSpeedUpMenu.Ref.ItemTemplate.transform.parent.Cast<Transform>().First(row => row.gameObject.activeSelf && row.FindRecursive("Name").GetComponent<UILabel>().text == name);
	}

	static string Desc(string name) => Row(name).FindRecursive("Desc").GetComponent<UILabel>().text;

	[Fact]
	public void SpeedUpItemFromABuildingUnderConstructionMovesItsTimer()
	{
		Inventory.SetItemQuantity(QuickSpeedUp, 1);
		GameObject stand = Place("bld_icecream");
		Tap(stand);
		Frames(2);
		BuildingUpgradingMenuScript menu = Park.BUgMenu;
		Assert.True(menu.isOpen);
		Assert.Equal("1", menu.transform.FindRecursive("Cost").GetComponent<UILabel>().text);

		TapUi(menu.transform, "ButtonSpeedUp");
		// Each row shows the owned count, and the use button is hidden on a row the player owns
		// none of.
		Assert.Contains("You Own: 1", Desc("Quick Speed Up"));
		Assert.Contains("You Own: 0", Desc("Big Speed Up"));
		Assert.False(Row("Big Speed Up").FindRecursive("UseSpeedUp").gameObject.activeSelf);
		DateTimeWrapper timer = Main.concessionDatas.First(c => c.uniqueId == stand.name).constructionFinishTime;
		DateTime before = timer.time;

		// Using the item spends it, moves the stand's construction finish 0.25 minutes earlier and
		// closes the menu.
		TapUi(Row("Quick Speed Up"), "UseSpeedUp");

		Assert.Equal(0, Inventory.GetItemQuantity(QuickSpeedUp));
		Assert.Equal(TimeSpan.FromMinutes(0.25), before - timer.time);
		Assert.False(TimerSpeedUpMenu.Ref.isOpen);
	}

	[Fact]
	public void OneItemMovesEveryTimerItIsUsedOn()
	{
		Inventory.SetItemQuantity(QuickSpeedUp, 2);
		DateTimeWrapper a = In(5), b = In(10);
		DateTime aBefore = a.time, bBefore = b.time;
		float used = 0;
		// The callback receives the minutes taken off; one item from a stack of two moves both
		// timers by 0.25 minutes.
		TimerSpeedUpMenu.Ref.OpenMenu(new[] { a, b }, minutes => used = minutes);
		Frames(2);

		TapUi(Row("Quick Speed Up"), "UseSpeedUp");

		Assert.Equal(1, Inventory.GetItemQuantity(QuickSpeedUp));
		Assert.Equal(TimeSpan.FromMinutes(0.25), aBefore - a.time);
		Assert.Equal(TimeSpan.FromMinutes(0.25), bBefore - b.time);
		Assert.Equal(0.25f, used);
	}

	[Fact]
	public void BuyingThroughTheConfirmationAddsTheItem()
	{
		TimerSpeedUpMenu.Ref.OpenMenu(In(5), null);
		Frames(2);
		int coins = Main.GetCurrency(Hard);
		// Buying hides the speed-up menu behind the confirmation; confirming charges 2 hard
		// currency, adds the item and brings the menu back with its count updated.
		TapUi(Row("Quick Speed Up"), "PurchaseButton");
		Assert.True(PurchaseConfirmMenu.Ref.isOpen);
		Assert.False(TimerSpeedUpMenu.Ref.gameObject.activeSelf);

		PurchaseConfirmMenu.Ref.gameObject.SendMessage("ConfirmButton");
		Frames(2);

		Assert.Equal(1, Inventory.GetItemQuantity(QuickSpeedUp));
		Assert.Equal(coins - 2, Main.GetCurrency(Hard));
		Assert.True(TimerSpeedUpMenu.Ref.gameObject.activeSelf);
		Assert.Contains("You Own: 1", Desc("Quick Speed Up"));
	}

	[Fact]
	public void SkipTimerVideoCutsTheTimeLeftByItsPercentage()
	{
		RGMainMenuAdSDK.PreloadVideoAd();
		// Half a minute above 10 puts the expected remaining time at 5.5 minutes, and the lower
		// bound allows for clock time passing during the frames.
		DateTimeWrapper timer = In(10.5);
		TimerSpeedUpMenu.Ref.OpenMenu(timer, null);
		Frames(2);
		TapUi(Row("Skip Timer"), "PurchaseButton");
		// 10 whole minutes left at 50 percent: 5 minutes off.
		Assert.InRange(((DateTime)timer - InternetChecker.dateTimeNow).TotalMinutes, 5.4, 5.5);
	}

	[Fact]
	public void CompleteNowPriceFollowsTheRanges()
	{
		// Each case builds a finish time that many minutes from now and prices it in one currency;
		// one minute in hard currency falls in the same range as 0.52 and 1.98 and costs 3.
		Func<double, MainControlScript.CurrencyTypes, int> price = (minutes, type) => TimerSpeedUpMenu.CalculateDynamicSpeedUpPrice(InternetChecker.dateTimeNow.AddMinutes(minutes), type);
		Assert.Equal(1, price(0.2, Hard));
		Assert.Equal(3, price(0.52, Hard)); // lower bound in
		Assert.Equal(3, price(1.98, Hard));
		Assert.Equal(8, price(2.02, Hard)); // upper bound out
		Assert.Equal(8, price(100000, Hard)); // 0: no upper limit
		Assert.Equal(40, price(10, MainControlScript.CurrencyTypes.SoftCurrency)); // no match: the last
		Assert.Equal(0, price(-1, Hard)); // finished
		Assert.Equal(0, price(10, MainControlScript.CurrencyTypes.XP)); // no table
	}

	[Fact]
	public void CompleteNowChargesThePriceAndFinishesTheTimer()
	{
		// With the spend-confirm option on, opening the menu only shows the price, 3 for one
		// minute left; the charge waits for ConfirmDynamicPurchase, after which the timer is due
		// and the menu closed.
		Client.SetBool("Options_HardCurrencySpendConfirm", true);
		int coins = Main.GetCurrency(Hard);
		DateTimeWrapper timer = In(1);
		TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices(timer, null);
		Frames(2);
		Assert.Equal("3", TimerSpeedUpMenu.Ref.transform.FindRecursive("Cost").GetComponent<UILabel>().text);

		TimerSpeedUpMenu.Ref.gameObject.SendMessage("ConfirmDynamicPurchase");

		Assert.Equal(coins - 3, Main.GetCurrency(Hard));
		Assert.True((DateTime)timer <= InternetChecker.dateTimeNow);
		Assert.False(TimerSpeedUpMenu.Ref.isOpen);
	}

	[Fact]
	public void RefusedChargeLeavesTheTimerAndShowsTheNoticeAndStore()
	{
		// Hard currency is brought to zero by adjusting by minus the current amount. With five
		// minutes left the price is 8, so the charge is refused, the timer is unchanged, and the
		// notice and store open.
		Main.AdjustCurrency(-Main.GetCurrency(Hard), Hard, false);
		DateTimeWrapper timer = In(5);
		DateTime before = timer.time;
		TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices(timer, null);
		Frames(2);

		Assert.Equal(before, timer.time);
		Assert.Contains("NoticeMenu/Label: Not enough Coins", UIScreen.Dump());
		Assert.True(Park.StoreMenu.isOpen);
	}

	[Fact]
	public void RecipeCraftedInTheKitchenIsConsumedForItsRewardsAndObjective()
	{
		// The quests are set up as the story leaves them: the kitchen quest done and quest_cook
		// accepted.
		Quest kitchenQuest = new Quest("char_jase", ParkSceneTutorial.KitchenTutQuestTrigger);
		kitchenQuest.SetState(QuestState.completed);
		Quest cook = new Quest("char_jase", "quest_cook");
		cook.SetState(QuestState.accepted);
		Main.quests.AddRange(new[] { kitchenQuest, cook });
		GameObject kitchen = Place("bld_kitchen");
		// The construction timer is set to now, so the kitchen counts as finished; the crafting
		// menu is checked open after the second of the two taps.
		Main.concessionDatas.First(c => c.uniqueId == kitchen.name).constructionFinishTime.time = InternetChecker.dateTimeNow;
		Frames(1);
		Tap(kitchen);

		Tap(kitchen);
		Assert.True(CraftingMenu.Ref.isOpen);
		TapUi(CraftingMenu.Ref.transform.FindRecursive("Berry Pie"), "CraftButton");
		CraftItem pie = Main.craftItems.Single(c => c.ID == BerryPie);
		Assert.True(pie.onTimer);
		// Crafting puts the pie on a timer of about three seconds without adding it to the
		// inventory yet.
		Assert.InRange(((DateTime)pie.finishTime - InternetChecker.dateTimeNow).TotalSeconds, 2.5, 3);
		Frames(1);
		Assert.Equal(0, Inventory.GetItemQuantity(BerryPie));

		// Taking 0.05 minutes (three seconds) off the finish time makes it due. The 25 frames of
		// 0.05 s then finish the craft, add the pie and show an icon on the kitchen.
		pie.finishTime.SubtractMinutes(0.05f);
		Frames(25);
		Assert.False(pie.onTimer);
		Assert.Equal(1, Inventory.GetItemQuantity(BerryPie));
		Assert.Contains(kitchen.name + "/Indicators/Building Indicators(Clone)/ui/dynamic icon", UIScreen.Dump());

		int soft = Main.GetCurrency(MainControlScript.CurrencyTypes.SoftCurrency);
		// Tapping the kitchen consumes the pie for 20 soft currency and quest_cook's objective,
		// which completes the quest.
		Tap(kitchen);
		Assert.Equal(0, Inventory.GetItemQuantity(BerryPie));
		Assert.Equal(soft + 20, Main.GetCurrency(MainControlScript.CurrencyTypes.SoftCurrency));
		Assert.Equal(QuestState.completed, cook.state);
	}
}
