/*
 * Drives the park scene through its buttons and simulated taps to check the building flow: a store
 * purchase enters edit mode with the item already placed, confirming starts construction, and
 * later taps complete, collect or open a menu. The helpers build on each other: Buy opens the
 * store and taps the item's button, Place also confirms, and Built also back-dates construction
 * and taps to finish it. Each test starts from a fresh new game, so balances and counts are read
 * before an action and compared after it. Scene, loop and input come from the TestPark statics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestPark;

// Buying and placing, construction, collecting, building menus, edit mode,
// paths mode, in the park scene of the start on a new game.
public class BuildingTests
{
	/// <summary>
	/// Runs before every test, since xUnit makes a new instance for each fact, so no test sees
	/// another's purchases or balance.
	/// </summary>
	public BuildingTests()
	{
		NewGame();
		// Past the guided tour, which keeps the buildings from being tapped; frames of 0.05 s.
		Load(true, 5, 0.05f);
	}

	/// <summary>
	/// Read again at each use rather than cached, so a test can take it before an action and
	/// compare after.
	/// </summary>
	static int Soft => Main.GetCurrency(MainControlScript.CurrencyTypes.SoftCurrency);

	// The store's Buy button of the item; the object being placed, if any.
	static GameObject Buy(string id)
	{
		// One frame after opening, then the item's row is found by its id anywhere under the store
		// and its ButtonBuy child tapped.
		StoreMenuScript.Ref.OpenMenu();
		Frames(1);
		TapUi(StoreMenuScript.Ref.transform.FindRecursive(id), "ButtonBuy");
		// Null when the store refused the purchase (too few bucks, no room, cap reached), as the
		// tests below check.
		return Park.CurrentEditObject;
	}

	static GameObject Place(string id)
	{
		GameObject obj = Buy(id);
		// Confirms the spot edit mode chose; this starts construction, while the price was already
		// taken by Buy.
		Park.EditButton();
		Frames(1);
		return obj;
	}

	static ConcessionData Record(GameObject building)
	{
		// The record is matched by uniqueId to the object's name, such as bld_icecream_1; First
		// throws if the building has no record.
		return Main.concessionDatas.First(c => c.uniqueId == building.name);
	}

	static GameObject Built(string id)
	{
		GameObject building = Place(id);
		// A finish time one second past makes construction count as done at the next frame, so the
		// tap completes the building instead of opening its construction menu.
		Record(building).constructionFinishTime.time = InternetChecker.dateTimeNow.AddSeconds(-1);
		Frames(1);
		Tap(building);
		return building;
	}

	/// <summary>
	/// A text dump of the visible UI as path: value lines, which the tests search with Contains.
	/// </summary>
	static string Screen() => UIScreen.Dump();

	[Fact]
	public void BuyingABuildingPlacesItAndConfirmingStartsItsConstruction()
	{
		int soft = Soft;
		GameObject stand = Buy("bld_icecream");
		// Buying leaves the park in edit mode with the new object marked as an unconfirmed
		// purchase.
		Assert.Equal(ParkSceneScript.ParkSceneStates.Edit, Park.parkState);
		Assert.True(LayoutScript.Ref.IsPurchase(stand));

		Park.EditButton();
		Frames(1);

		// The stand costs 50; after confirming, its indicator shows the construction time left on
		// a progress bar.
		Assert.Equal(soft - 50, Soft);
		Assert.True(Record(stand).underConstruction);
		Assert.Contains("bld_icecream_1/Indicators/Building Indicators(Clone)/ui/progress bar/Time: 2s", Screen());

		// What is left of the balance is too little for the statue, so nothing is placed and the
		// notice and the store's currency tab appear.
		Buy("deco_statue");
		Assert.Null(Park.CurrentEditObject);
		Assert.Contains("NoticeMenu/Label: Not enough Bucks", Screen());
		Assert.Contains("StoreMenu/Root/CurrencyTab/TitleText: Get more Bucks", Screen());
	}

	[Fact]
	public void PurchasesGoWhereTheyFitAndAFullParkGivesTheNoRoomPopup()
	{
		// Land from x 6 to 16, z 0 to 10: room for four 5 by 5 kitchens.
		LayoutScript.Ref.gridWidth = 16;
		LayoutScript.Ref.gridHeight = 10;
		// Each Place confirms its kitchen, so every later buy searches for free ground with the
		// earlier kitchens counted.
		var spots = Enumerable.Range(0, 4).Select(i => Place("bld_kitchen").transform.localPosition).ToList();
		Assert.Equal(4, spots.Distinct().Count());
		// Only two x centres fit: 5-wide kitchens on land from 6 to 16 sit at 6 + 2.5 = 8.5 and 11
		// + 2.5 = 13.5.
		Assert.All(spots, p => Assert.Contains(p.x, new[] { 8.5f, 13.5f }));

		// A fifth kitchen finds no spot, so Buy returns null, the no-room popup shows and the
		// count stays four.
		Assert.Null(Buy("bld_kitchen"));
		Assert.Contains("There's no room to place this", Screen());
		Assert.Equal(4, Main.decorations.Count(d => d.toolId == "bld_kitchen"));
	}

	[Fact]
	public void CancellingAPurchaseRefundsItAndARedeemedOneGetsItsRedeemableBack()
	{
		int soft = Soft;
		Buy("bld_kitchen");
		// The price is taken at the buy, before any confirm; cancelling returns all 80 and removes
		// the item from inventory and its concession record.
		Assert.Equal(soft - 80, Soft);
		Park.CancelEditButton();
		Frames(1);
		Assert.Equal(soft, Soft);
		Assert.Equal(0, Inventory.GetItemQuantity("bld_kitchen"));
		Assert.DoesNotContain(Main.concessionDatas, c => c.toolId == "bld_kitchen");

		// With one redeemable in stock the buy uses it instead of bucks, and cancelling puts the
		// redeemable back while the balance never moves.
		Inventory.SetItemRedeemableQuantity("bld_kitchen", 1);
		Buy("bld_kitchen");
		Assert.Equal(soft, Soft);
		Assert.Equal(0, Inventory.GetItemRedeemableQuantity("bld_kitchen"));
		Park.CancelEditButton();
		Frames(1);
		Assert.Equal(soft, Soft);
		Assert.Equal(1, Inventory.GetItemRedeemableQuantity("bld_kitchen"));
	}

	[Fact]
	public void TheBuildCapLocksTheItemUntilTheLevelThatRaisesIt()
	{
		// Two stands reach the cap at the starting level; the third is refused and the store's
		// price label names the level that raises the cap.
		Place("bld_icecream");
		Place("bld_icecream");
		Assert.Null(Buy("bld_icecream"));
		Assert.Equal(2, Main.decorations.Count(d => d.toolId == "bld_icecream"));
		StoreMenuScript.Ref.OpenMenu();
		Frames(1);
		Assert.Contains("ItemsTab/bld_icecream/Price: Level 3", Screen());
	}

	[Fact]
	public void TappingAFinishedConstructionBuildsIt()
	{
		GameObject stand = Place("bld_icecream");
		// Once past its finish time, the next frame swaps the stand's progress bar for the check
		// indicator.
		Record(stand).constructionFinishTime.time = InternetChecker.dateTimeNow.AddSeconds(-1);
		Frames(1);
		Assert.Contains("bld_icecream_1/Indicators/Building Indicators(Clone)/ui/check: check", Screen());
		int soft = Soft;

		// The tap completes construction: underConstruction is cleared, the item enters inventory
		// and 5 bucks are paid.
		Tap(stand);

		Assert.False(Record(stand).underConstruction);
		Assert.Equal(1, Inventory.GetItemQuantity("bld_icecream"));
		Assert.Equal(soft + 5, Soft);
	}

	[Fact]
	public void CollectingGivesTheRewardsOnlyOnceTheGenerationTimeHasPassed()
	{
		GameObject stand = Built("bld_icecream");
		int soft = Soft;
		// With a drop table of two entries, the menu shows a row for each.
		var groups = (Dictionary<string, List<ViewableItem>>)typeof(GenericEditor).GetProperty("Groups", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		groups["Group_Rewards_bld_icecream"] = new List<ViewableItem> {
			new ViewableItem(new SerializableSortedStrings("ID", "drop_a", "Item", "item_berries", "Amount", "1", "Drop Chance", "50")),
			new ViewableItem(new SerializableSortedStrings("ID", "drop_b", "Item", "item_berries", "Amount", "2", "Drop Chance", "5")) };
		// The finally removes the entry even if the tap throws, since the static table would
		// otherwise carry into later tests.
		try
		{
			Tap(stand);
		}
		finally
		{
			groups.Remove("Group_Rewards_bld_icecream");
		}
		// Collection is not due yet, so the tap only opens the stand's menu and pays nothing.
		Assert.Equal(soft, Soft);
		Assert.True(Park.ConcessionMenu.isOpen);
		Assert.Contains("ConcessionMenu/Root/TitleText: Ice Cream Stand", Screen());
		Assert.Contains("DropChances/Grid/Wild Berries/Chance:  50%", Screen());
		Assert.Contains("DropChances/Grid/Wild Berries/Chance: ,   5%", Screen());
		Park.ConcessionMenu.CloseButton();

		// With nextCollectTime one second past, the tap collects 10 bucks with a splash and opens
		// no menu.
		stand.GetComponent<ConcessionScript>().nextCollectTime.time = InternetChecker.dateTimeNow.AddSeconds(-1);
		Frames(1);
		Tap(stand);

		Assert.Equal(soft + 10, Soft);
		Assert.Contains("SplashDoober(Clone)/Amount: +10 Bucks", Screen());
		Assert.False(Park.ConcessionMenu.isOpen);
	}

	[Fact]
	public void TappingABuildingOpensTheMenuItsTypeNames()
	{
		// An unfinished kitchen opens BUgMenu when tapped.
		GameObject kitchen = Place("bld_kitchen");
		Tap(kitchen);
		Assert.True(Park.BUgMenu.isOpen);
		Park.BUgMenu.CloseButton();
		Record(kitchen).constructionFinishTime.time = InternetChecker.dateTimeNow.AddSeconds(-1);
		Frames(1);
		// The first tap completes construction; the second gets a message popup about a quest to
		// complete.
		Tap(kitchen);
		Tap(kitchen);
		Assert.Contains("Complete quest", MessagePopupMenu.Ref.messageLabel.text);
		MessagePopupMenu.Ref.CloseButton();

		// A duck blind, once built, opens the mini-game loader under its own title.
		Tap(Built("bld_duckblind"));
		Assert.True(LoadMiniGameMenu.Ref.isOpen);
		Assert.Contains("LoadMiniGameMenu/Root/TitleText: Duck Hunt", Screen());
	}

	[Fact]
	public void EditMovesWhatFitsUndoesWhatOverlapsAndSellsForThePrice()
	{
		GameObject stand = Place("bld_icecream");
		GameObject kitchen = Place("bld_kitchen");
		Vector3 start = stand.transform.localPosition;
		Park.EditButton();
		Park.SelectEditObject(stand);
		// Moved onto the kitchen, the stand overlaps it, so confirming puts it back where it was
		// and leaves edit mode.
		stand.transform.position = kitchen.transform.position;
		Park.ConfirmEditButton();
		Assert.Equal(ParkSceneScript.ParkSceneStates.Normal, Park.parkState);
		Assert.Equal(start, stand.transform.localPosition);

		Park.EditButton();
		Park.SelectEditObject(stand);
		// A free spot off the grid lines is snapped on confirm: 40.3, 40.2 becomes 40, 40.
		stand.transform.localPosition = new Vector3(40.3f, 0f, 40.2f);
		Park.ConfirmEditButton();
		Assert.Equal(new Vector3(40f, 0f, 40f), stand.transform.localPosition);

		Park.EditButton();
		Park.SelectEditObject(stand);
		int soft = Soft;
		// Selling pays back the 50 paid and removes the decoration, the record and the object;
		// Unity's overloaded == makes a destroyed object equal null.
		Park.SellButton();
		TapUi(Park.SellMenu.transform, "ButtonSell");
		Assert.Equal(soft + 50, Soft);
		Assert.DoesNotContain(Main.decorations, d => d.toolId == "bld_icecream");
		Assert.DoesNotContain(Main.concessionDatas, c => c.toolId == "bld_icecream");
		Assert.True(stand == null);
	}

	[Fact]
	public void ARotationThatOverlapsIsUndone()
	{
		// The starting bench turns to 90 and back to 0 before a second bench is put down.
		GameObject bench = GameObject.Find("deco_bench_1");
		Transform placeables = LayoutScript.Ref.ParentOfAllPlaceableObjects.transform;
		Park.EditButton();
		Park.SelectEditObject(bench);
		Park.RotateButton();
		Assert.Equal(90f, bench.transform.localEulerAngles.y, 2);
		Park.RotateButton();

		// The new bench stands where the turned first bench would overlap it, so the third turn is
		// undone: angle and position stay as before.
		LayoutScript.Ref.CreateDecoration("deco_bench", placeables.TransformPoint(new Vector3(28f, 0f, 24f)));
		Vector3 before = bench.transform.localPosition;
		Park.RotateButton();
		Assert.Equal(0f, bench.transform.localEulerAngles.y, 2);
		Assert.Equal(before, bench.transform.localPosition);
	}

	[Fact]
	public void PathsModeLaysTilesWhereTheArrowsShowAndObjectsClearTheTilesTheyCover()
	{
		// Counted again on each call, since tiles are added and removed through the test.
		Func<int> paths = () => Main.decorations.Count(d => d.toolId == "path");
		int count = paths();
		Park.EditButton();
		Park.PathsButton();
		Assert.Equal(ParkSceneScript.ParkSceneStates.EditPaths, Park.parkState);
		Assert.Contains("Path Arrows/Arrow East", Screen());
		// Tapping the east arrow lays one tile.
		TapUi(PathNodesManager.Ref.directionalArrowsRoot.transform, "Arrow East");
		Assert.Equal(count + 1, paths());
		// A touch on a tile takes it away, saved; the arrow lays one again.
		Tap(GameObject.Find("path_5"));
		Assert.Equal(count, paths());
		Assert.DoesNotContain("path_5", Client.GetString("Decorations"));
		TapUi(PathNodesManager.Ref.directionalArrowsRoot.transform, "Arrow East");
		Assert.Equal(count + 1, paths());

		// Pressing Paths again leaves paths mode and hides the arrows while the park stays in edit
		// mode, so the bench can still be selected.
		Park.PathsButton();
		Frames(1);
		Assert.DoesNotContain("Path Arrows", Screen());
		GameObject bench = GameObject.Find("deco_bench_1");
		Park.SelectEditObject(bench);
		// Moved onto the tiles, the bench clears the one it covers, path_2, when the edit is
		// confirmed, bringing the count back to where it began.
		bench.transform.localPosition = new Vector3(18f, 0f, 15f);
		Park.EditButton();
		Frames(1);
		Assert.Equal(count, paths());
		Assert.Null(GameObject.Find("path_2"));
	}
}
