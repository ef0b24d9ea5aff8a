using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The storage of bought objects not placed in the park.
/// </summary>
public class InventoryStorageMenu : MenuScript
{
	public static InventoryStorageMenu Ref;

	void Awake()
	{
		Ref = this;
	}
}
