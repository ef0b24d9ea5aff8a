using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Item counts kept in the save (Client): owned ("Inventory_<id>"), in storage
/// ("InventoryStored_<id>") and redeemable, i.e. paid for but not yet placed
/// ("InventoryRedeemable_<id>"); a count not in the save is 0. Changes of the owned count are
/// announced.
/// </summary>
public static class Inventory
{
	/// <summary>
	/// (id, new owned count).
	/// </summary>
	public static Action<string, int> OnItemQuantityChanged;
	/// <summary>
	/// (id, new owned count, old owned count).
	/// </summary>
	public static Action<string, int, int> OnItemQuantityChanged2;

	public static int GetItemQuantity(string id)
	{
		return Client.GetInt("Inventory_" + id);
	}

	public static int GetItemStoredQuantity(string id)
	{
		return Client.GetInt("InventoryStored_" + id);
	}

	public static int GetItemRedeemableQuantity(string id)
	{
		return Client.GetInt("InventoryRedeemable_" + id);
	}

	public static void SetItemQuantity(string id, int q)
	{
		int old = GetItemQuantity(id);
		Client.SetInt("Inventory_" + id, q);
		if (OnItemQuantityChanged != null)
		{
			OnItemQuantityChanged(id, q);
		}
		if (OnItemQuantityChanged2 != null)
		{
			OnItemQuantityChanged2(id, q, old);
		}
	}

	public static void SetItemRedeemableQuantity(string id, int q)
	{
		Client.SetInt("InventoryRedeemable_" + id, q);
	}

	public static void IncrementItemQuantity(string id, int delta)
	{
		SetItemQuantity(id, GetItemQuantity(id) + delta);
	}

	public static void IncrementItemRedeemableQuantity(string id, int delta)
	{
		SetItemRedeemableQuantity(id, GetItemRedeemableQuantity(id) + delta);
	}

	public static void IncrementItemStoredQuantity(string id, int delta)
	{
		Client.SetInt("InventoryStored_" + id, GetItemStoredQuantity(id) + delta);
	}
}
