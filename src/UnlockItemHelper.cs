using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// What an item needs before it can be had: one row per entry of its Group_UnlockRequirements_<id>
/// ("Item", "Amount"), with "Available" (owned) and "Total" (needed); null when it needs nothing.
/// </summary>
public static class UnlockItemHelper
{
	public static List<SerializableSortedStrings> GetUnlockData(string id)
	{
		List<ViewableItem> group = GenericEditor.GetGroup("Group_UnlockRequirements_" + id);
		if (group == null)
		{
			return null;
		}
		return group.Select(entry => new SerializableSortedStrings("Item", entry["Item"], "Available", Inventory.GetItemQuantity(entry["Item"]).ToString(), "Total", entry["Amount"])).ToList();
	}
}
