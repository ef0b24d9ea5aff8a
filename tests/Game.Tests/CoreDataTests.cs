/*
 * Checks the save store and reward granting without running the park. Client keeps string pairs
 * that save to one data string, which can load into another Client or back into the live one.
 * Rewards.GiveRewards pays an item's reward fields and returns one row per reward paid. Each test
 * starts from a new game.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CoreDataTests
{
	public CoreDataTests()
	{
		TestPark.NewGame();
	}

	[Fact]
	public void SaveStringRoundTripsThePairs()
	{
		Client.SetString("Name", "Park");
		Client.SetInt("Coins", 42);
		// The data string holds every pair, so a fresh Client loaded from it has the same count
		// and the build's SaveVersion.
		string data = Client.Ref.SaveAndGetData();

		Client copy = new Client();
		copy.Load("Save_Copy", data);

		Assert.Equal("Park", copy["Name"]);
		Assert.Equal("42", copy["Coins"]);
		Assert.Equal(Client.BuildVersion, copy["SaveVersion"]);
		Assert.Equal(Client.Ref.Items.Count, copy.Items.Count);
	}

	[Fact]
	public void LoadAndSaveWithAnEmptyStringKeepsTheSave()
	{
		Client.SetString("Name", "Park");
		string data = Client.Ref.SaveAndGetData();
		Client.SetString("Name", "Changed");

		// An empty string leaves the live values untouched; real data replaces them and is written
		// to the Save slot, which a new SAVE on that slot reads.
		Client.Ref.LoadAndSave("Save", "");
		Assert.Equal("Changed", Client.GetString("Name"));

		Client.Ref.LoadAndSave("Save", data);
		Assert.Equal("Park", Client.GetString("Name"));
		Assert.Equal("Park", new SAVE("Save").GetString("Name"));
	}

	[Fact]
	public void GetWithDefaultStoresTheDefault()
	{
		// A get with a default stores it when the key is missing; once stored, a later default is
		// ignored, so 3 stays and 7 goes unused.
		Assert.False(Client.HasKey("Options_Music"));
		Assert.True(Client.GetBool("Options_Music", true));
		Assert.True(Client.HasKey("Options_Music"));
		Assert.True(Client.GetBool("Options_Music"));
		Assert.Equal(3, Client.GetInt("Visits", 3));
		Assert.Equal(3, Client.GetInt("Visits", 7));
	}

	[Fact]
	public void GiveRewardsGrantsTheItemsRewardsAndListsThem()
	{
		// A MainControlScript on a new object holds the balances the rewards add to.
		MainControlScript main = new GameObject("Main").AddComponent<MainControlScript>();
		ViewableItem quest = GenericEditor.GetItem("quest_welcome");
		ViewableItem drop = GenericEditor.GetGroup("Group_Rewards_quest_welcome")[0];
		int xp = main.PlayerXP;
		int soft = main.GetCurrency(MainControlScript.CurrencyTypes.SoftCurrency);

		List<SerializableSortedStrings> rows = Rewards.GiveRewards(quest);

		Assert.Equal(xp + quest["XP Reward"].Int(), main.PlayerXP);
		Assert.Equal(soft + quest["Soft Currency Reward"].Int(), main.GetCurrency(MainControlScript.CurrencyTypes.SoftCurrency));
		Assert.Equal(drop["Amount"].Int(), Inventory.GetItemQuantity(drop["Item"]));
		// Rows come in XP, soft currency, item order; the currency row carries the bucks icon and
		// the item row the item's display name.
		Assert.Equal(new[] { "XP", "SoftCurrency", "Item" }, rows.Select(row => row["metricType"]));
		Assert.Equal(quest["Soft Currency Reward"], rows[1]["Amount"]);
		Assert.Equal("icon-bucks", rows[1]["Icon"]);
		Assert.Equal(GenericEditor.GetItem(drop["Item"])["Display Name"], rows[2]["Display Name"]);

		// With a suffix only the suffixed fields count, and no drops are rolled.
		ViewableItem building = GenericEditor.GetItem("bld_icecream");
		xp = main.PlayerXP;
		rows = Rewards.GiveRewards(building, false, false, " On Construction Complete");
		Assert.Equal(xp + building["XP Reward On Construction Complete"].Int(), main.PlayerXP);
		Assert.Equal(new[] { "XP", "SoftCurrency" }, rows.Select(row => row["metricType"]));
	}
}
