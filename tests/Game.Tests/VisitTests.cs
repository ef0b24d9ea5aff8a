/*
 * Checks visits to friends' cities. A visit switches the park into Visit state and allows
 * collection from up to three buildings. It then shows the wait before more can be collected, and
 * returning home pays the gathered soft currency. The collected amount and the wait are saved per
 * friend in client settings, so they survive restarts and new managers.
 */
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;
using Xunit;
using static TestPark;

// Visiting a city from the friends menu, and the collection rules of FriendManager and
// FriendCollectionManager.
public class VisitTests
{
	// Past the guided tour, which holds the buildings' taps back.
	public VisitTests()
	{
		NewGame();
		Load(true, 5);
	}

	static void Visit(string city)
	{
		// Opens the friends menu, taps the city by name and runs five frames for the visit to
		// load.
		Park.OpenFriendsMenu();
		Program.Execute("tap RG_AsyncMenu/Window/SelectMapScreen/Cities/" + city);
		Frames(5);
	}

	[Theory]
	[InlineData("friend_ana")]
	[InlineData("Willie")]
	public void VisitCollectsUpToTheLimitAndBringsTheRewardHome(string city)
	{
		int soft = Main.PlayerSoftCurrency;
		Visit(city);
		Assert.Equal(ParkSceneScript.ParkSceneStates.Visit, Park.parkState);
		Assert.Equal("0/3", Park.CollectionAmount.text);
		// Three collections reach the limit: the counter hides and a wait under a minute shows. A
		// further tap on another building leaves the reward at 30.
		for (int i = 1; i <= 3; i++)
		{
			Program.Execute("tap Layout/Placeables/bld_icecream_" + i);
			Frames(1);
		}
		Assert.False(Park.CollectionAmountText.activeSelf);
		Assert.StartsWith("00h:00m:5", Park.CollectionTime.text);
		Program.Execute("tap Layout/Placeables/a32107b5-e194-4f5a-8935-1ada7e3a4647_1");
		Assert.Equal(30, FriendCollectionManager.AmountToReward);

		// Returning home pays the gathered 30, which a restart keeps; the same city then shows its
		// wait and refuses collection.
		Park.SendMessage("VisitOwnScene");
		Frames(5);
		Assert.Equal(ParkSceneScript.ParkSceneStates.Normal, Park.parkState);
		Assert.Equal(soft + 30, Main.PlayerSoftCurrency);

		Restart(true, 5);
		Assert.Equal(soft + 30, Main.PlayerSoftCurrency);
		Visit(city);
		Assert.True(Park.CollectionTimeText.activeSelf);
		Assert.False(Plugins.currentFriendManager.CanCollect());
	}

	[Fact]
	public void LimitAndWaitHoldAcrossManagersAndReloads()
	{
		// Two collections given out are still counted by a manager fetched after a restart.
		FriendManager manager = FriendCollectionManager.GetFriendManager("friend_x");
		manager.Collect();
		manager.Collect();
		FriendCollectionManager.GiveRewards();
		Restart(true, 5);
		manager = FriendCollectionManager.GetFriendManager("friend_x");
		Assert.Equal(2, manager.AmountCollected());

		// The wait is saved under one locale and read under another.
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			// The third collection hits the limit. Giving rewards then clears the saved count,
			// while the wait still holds under another culture and after a restart.
			manager.Collect();
			Assert.False(manager.CanCollect());
			FriendCollectionManager.GiveRewards();
			Assert.Equal(0, Client.GetInt("FriendManager_friend_x_CollectAmount"));
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Assert.False(new FriendManager("friend_x").CanCollect());
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
		Restart(true, 5);
		Assert.False(FriendCollectionManager.GetFriendManager("friend_x").CanCollect());

		// With a reward interval of 0.001, the wait after friend_y's three collections has passed
		// within 100 ms of sleep.
		Plugins.m.friends_city_reward_interval = 0.001f;
		manager = FriendCollectionManager.GetFriendManager("friend_y");
		manager.Collect();
		manager.Collect();
		manager.Collect();
		FriendCollectionManager.GiveRewards();
		Thread.Sleep(100);
		Assert.True(new FriendManager("friend_y").CanCollect());
	}

	[Fact]
	public void ASecondGiveRewardsGrantsNothing()
	{
		int soft = Main.PlayerSoftCurrency;
		FriendCollectionManager.GetFriendManager("friend_x");
		// The reward is paid once: the second call adds nothing, leaving a gain of 10.
		FriendCollectionManager.AmountToReward = 10;
		FriendCollectionManager.GiveRewards();
		FriendCollectionManager.GiveRewards();
		Assert.Equal(soft + 10, Main.PlayerSoftCurrency);
	}

	[Fact]
	public void TimeLabelCountsHoursPastADay()
	{
		// Hours are counted in total, so one day and two hours reads 26h, and fractions of a
		// second are dropped, so 59.9 s reads 59s.
		Assert.Equal("26h:05m:03s", FriendCollectionManager.GetFormattedTime(new TimeSpan(1, 2, 5, 3)));
		Assert.Equal("00h:00m:59s", FriendCollectionManager.GetFormattedTime(TimeSpan.FromSeconds(59.9)));
	}
}
