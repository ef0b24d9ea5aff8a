using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The pricing tool's sale stickers on store rows.
/// </summary>
public static class RGPricingToolImplementation
{
	/// <summary>
	/// Under stickersRoot only the sticker the item's "Sticker" names shows (none for an item
	/// without one).
	/// </summary>
	public static void ApplyUiStickers(SerializableSortedStrings item, Transform stickersRoot)
	{
		foreach (Transform sticker in stickersRoot)
		{
			sticker.gameObject.SetActive(sticker.name == item["Sticker"]);
		}
	}
}
