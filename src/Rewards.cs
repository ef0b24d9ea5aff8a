using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// An item's rewards: its fields "XP Reward", "Soft Currency Reward" and "Hard Currency Reward"
/// (each with an optional suffix, e.g. "XP Reward On Construction Complete"), and its drop table,
/// the group "Group_Rewards_<item ID>" whose entries each drop "Amount" of the item "Item" with a
/// "Drop Chance" in percent.
/// </summary>
public static class Rewards
{
	const string dropGroupPrefix = "Group_Rewards_";

	/// <summary>
	/// The reward fields and the currency each grants, in this order.
	/// </summary>
	public static readonly Dictionary<string, MainControlScript.CurrencyTypes> CurrencyFields = new Dictionary<string, MainControlScript.CurrencyTypes> {
		{ "XP Reward", MainControlScript.CurrencyTypes.XP },
		{ "Soft Currency Reward", MainControlScript.CurrencyTypes.SoftCurrency },
		{ "Hard Currency Reward", MainControlScript.CurrencyTypes.HardCurrency }
	};

	/// <summary>
	/// Grants the item's rewards and returns a row per reward given ("metricType", "Display Name",
	/// "Amount", "Icon", "Icon Path"; drops also "ID", "Rarity", "DropChance"). rollDrops rolls
	/// the drop table; save saves afterwards. The last two arguments are not used.
	/// </summary>
	public static List<SerializableSortedStrings> GiveRewards(ViewableItem item, bool rollDrops = true, bool save = true, string suffix = null, object p4 = null, object p5 = null)
	{
		List<SerializableSortedStrings> given = new List<SerializableSortedStrings>();
		foreach (var currency in CurrencyFields)
		{
			GiveCurrency(item[currency.Key + suffix].Int(), currency.Value, given);
		}

		List<ViewableItem> drops = GenericEditor.GetGroup(dropGroupPrefix + item.ID);
		if (rollDrops && drops != null)
		{
			foreach (ViewableItem drop in drops)
			{
				if (UnityEngine.Random.Range(0f, 100f) < drop["Drop Chance"].Float())
				{
					Inventory.IncrementItemQuantity(drop["Item"], drop["Amount"].Int());
					given.Add(DropRow(drop));
				}
			}
		}

		if (save)
		{
			MainControlScript.Save();
		}
		return given;
	}

	/// <summary>
	/// A row per entry of a drop table, with its "DropChance".
	/// </summary>
	public static List<SerializableSortedStrings> GetAllPossibleRewardsData(List<ViewableItem> group)
	{
		return group.Select(DropRow).ToList();
	}

	/// <summary>
	/// The items whose drop table holds this item, or null if none does.
	/// </summary>
	public static List<ViewableItem> GetLocationsItemCanBeDropped(string itemId)
	{
		List<ViewableItem> locations = GenericEditor.Groups
			.Where(group => group.Key.StartsWith(dropGroupPrefix) && group.Value.Any(drop => drop["Item"] == itemId))
			.Select(group => GenericEditor.GetItem(group.Key.Substring(dropGroupPrefix.Length)))
			.ToList();
		return locations.Count > 0 ? locations : null;
	}

	static void GiveCurrency(int amount, MainControlScript.CurrencyTypes type, List<SerializableSortedStrings> given)
	{
		if (amount <= 0)
		{
			return;
		}
		MainControlScript.Instance.AdjustCurrency(amount, type, false);
		ViewableItem currency = GenericEditor.GetItem(type.ToString());
		given.Add(new SerializableSortedStrings(
			"metricType", type.ToString(),
			"Display Name", ToolHelper.GetCurrencyName(amount, type),
			"Amount", amount.ToString(),
			"Icon", currency["Icon"],
			"Icon Path", currency["Icon Path"]));
	}

	static SerializableSortedStrings DropRow(ViewableItem drop)
	{
		ViewableItem item = GenericEditor.GetItem(drop["Item"]);
		return new SerializableSortedStrings(
			"metricType", "Item",
			"ID", item.ID,
			"Display Name", item["Display Name"],
			"Amount", drop["Amount"],
			"Icon", item["Icon"],
			"Icon Path", item["Icon Path"],
			"Rarity", item["Rarity"],
			"DropChance", drop["Drop Chance"]);
	}
}
