using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// The game's data (Resources/GameData.json): groups of items, each item a set of string fields
/// with its "ID". Loaded once, on first use.
/// </summary>
public static class GenericEditor
{
	static Dictionary<string, List<ViewableItem>> groups;
	static Dictionary<string, ViewableItem> items;

	/// <summary>
	/// Every group by name.
	/// </summary>
	internal static Dictionary<string, List<ViewableItem>> Groups
	{
		get
		{
			if (groups == null)
			{
				Load();
			}
			return groups;
		}
	}

	/// <summary>
	/// The group's items, or null when the data has no such group.
	/// </summary>
	public static List<ViewableItem> GetGroup(string groupName)
	{
		List<ViewableItem> group;
		return Groups.TryGetValue(groupName, out group) ? group : null;
	}

	/// <summary>
	/// The item with this ID in any group, or null.
	/// </summary>
	public static ViewableItem GetItem(string id)
	{
		if (groups == null)
		{
			Load();
		}
		ViewableItem item;
		return id != null && items.TryGetValue(id, out item) ? item : null;
	}

	static void Load()
	{
		string json = Resources.Load<TextAsset>("GameData").text;
		groups = new Dictionary<string, List<ViewableItem>>();
		items = new Dictionary<string, ViewableItem>();
		foreach (KeyValuePair<string, List<Dictionary<string, string>>> group in JsonSerializer.Deserialize<Dictionary<string, List<Dictionary<string, string>>>>(json))
		{
			List<ViewableItem> list = new List<ViewableItem>();
			foreach (Dictionary<string, string> fields in group.Value)
			{
				SerializableSortedStrings properties = new SerializableSortedStrings();
				foreach (KeyValuePair<string, string> field in fields)
				{
					properties.AddFastSequential(field.Key, field.Value);
				}
				properties.Sort();
				ViewableItem item = new ViewableItem(properties);
				list.Add(item);
				items[item.ID] = item;
			}
			groups.Add(group.Key, list);
		}
	}
}
