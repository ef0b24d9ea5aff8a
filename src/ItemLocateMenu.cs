using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ItemLocateMenu : MenuScript
{
	/// <summary>
	/// Whether the player can reach a place an item drops from: it is unlocked at their level.
	/// </summary>
	public static bool CanPlayerGetToLocation(ViewableItem location)
	{
		return location["Level Unlocked"].Int() <= MainControlScript.Instance.PlayerLevel;
	}
}
