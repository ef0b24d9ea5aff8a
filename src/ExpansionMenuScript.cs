using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The menu of a land expansion tile (ParkSceneScript.ExpansionMenu).
/// </summary>
public class ExpansionMenuScript : MenuScript
{
}
