using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Saved state of one craftable item (a recipe, a vehicle, ...), one per item ID. While onTimer
/// runs the item is being crafted; once finishTime passes it goes into the inventory, where its
/// building offers it for collection.
/// </summary>
public class CraftItem
{
	public string ID;
	public bool onTimer;
	public DateTimeWrapper finishTime;
	public string timerType;
	
	public void OnTimerFinished()
	{
		onTimer = false;
		// The inventory change lets the building refresh its indicator and offer the item.
		Inventory.IncrementItemQuantity(ID, 1);
	}
	
	public string Serialize()
	{
		return string.Join("|", ID, onTimer, finishTime.time.Ticks, timerType);
	}
	
	public static CraftItem Deserialize(string s)
	{
		string[] parts = s.Split('|');
		CraftItem craftItem = new CraftItem();
		craftItem.ID = parts[0];
		craftItem.onTimer = bool.Parse(parts[1]);
		craftItem.finishTime = new DateTimeWrapper(new DateTime(long.Parse(parts[2])));
		craftItem.timerType = parts[3];
		return craftItem;
	}
}
