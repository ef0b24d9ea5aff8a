using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The menu a tap on the Rewards Depot opens.
/// </summary>
public class DepotBuildingMenu : MenuScript
{
	public static DepotBuildingMenu Ref;

	void Awake()
	{
		Ref = this;
	}
}
