using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An item as the store sells it: its price, and unlocked, 0 while it may be bought, else the level
/// that lets the player buy it (-1 when no level does).
/// </summary>
public class StoreItemData
{
	public ViewableItem data;
	public MainControlScript.CurrencyTypes costCurrencyType;
	public int cost;
	public string ToolId;
	public int unlocked;
	public string IAPID;
}
