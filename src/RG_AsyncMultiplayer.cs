using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The async kit's link to the server: Init sends the player's save there (the cloud save).
/// </summary>
public static class RG_AsyncMultiplayer
{
	public static void Init()
	{
		RG_AsyncMenu.Instance.TrySaveAndUpdate(true);
	}
}
