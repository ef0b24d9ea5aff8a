using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reads of the game's data shared by many scripts: the general settings, currencies
/// (Group_Currencies, one item per CurrencyTypes name) and item prices ("Cost" in "Currency Type",
/// or "Event Currency Cost" in the item's "Event Currency").
/// </summary>
public static class ToolHelper
{
	/// <summary>
	/// The first item of Group_GeneralSettings ("Starting Level", "Starting Building", ...), or null.
	/// </summary>
	public static ViewableItem generalSettings
	{
		get
		{
			List<ViewableItem> group = GenericEditor.GetGroup("Group_GeneralSettings");
			return group != null && group.Count > 0 ? group[0] : null;
		}
	}

	public static string GetCurrencyName(int amount, MainControlScript.CurrencyTypes type)
	{
		return GenericEditor.GetItem(type.ToString())["Display Name"];
	}

	/// <summary>
	/// The item's "Icon Path" folder followed by its "Icon" name.
	/// </summary>
	public static string GetIconPathWithName(this ViewableItem item)
	{
		return GetIconPathWithName(item.Properties);
	}

	public static string GetIconPathWithName(SerializableSortedStrings data)
	{
		return data["Icon Path"] + data["Icon"];
	}

	/// <summary>
	/// Shows the "rarity-<Rarity>" sprite on the transform, hidden for an item without a rarity.
	/// </summary>
	public static void SetRarityIcon(Transform t, SerializableSortedStrings data)
	{
		string rarity = data["Rarity"];
		t.SetActive(!string.IsNullOrEmpty(rarity));
		t.SetIcon("rarity-" + rarity, false);
	}

	public static int GetItemCost(this ViewableItem item, int quantity = 1)
	{
		string cost = item.GetCurrencyType() == MainControlScript.CurrencyTypes.EventCurrency ? item["Event Currency Cost"] : item["Cost"];
		return cost.Int() * quantity;
	}

	/// <summary>
	/// EventCurrency for an item priced in an event currency, else its "Currency Type" (soft by
	/// default).
	/// </summary>
	public static MainControlScript.CurrencyTypes GetCurrencyType(this ViewableItem item)
	{
		if (!string.IsNullOrEmpty(item["Event Currency"]))
		{
			return MainControlScript.CurrencyTypes.EventCurrency;
		}
		if (string.IsNullOrEmpty(item["Currency Type"]))
		{
			return MainControlScript.CurrencyTypes.SoftCurrency;
		}
		return (MainControlScript.CurrencyTypes)Enum.Parse(typeof(MainControlScript.CurrencyTypes), item["Currency Type"], true);
	}

	/// <summary>
	/// The currency's icon name, with its folder ("Icons/Items/icon-coins") when withPath.
	/// </summary>
	public static string GetCurrencyIconNameFromCurrencyType(MainControlScript.CurrencyTypes type, bool withPath = false)
	{
		ViewableItem currency = GenericEditor.GetItem(type.ToString());
		return withPath ? currency.GetIconPathWithName() : currency["Icon"];
	}

	public static string GetCurrencyIconNameFromCurrencyType(string eventCurrencyId)
	{
		return GenericEditor.GetItem(eventCurrencyId)["Icon"];
	}
}
