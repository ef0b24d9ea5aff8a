using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A decoration prefab's extra step when its placement is confirmed: the effect given in placeFx
/// plays where it stands. The data's decorations carry none.
/// </summary>
public class DecorationPlacement : MonoBehaviour
{
	public GameObject placeFx;

	public void PlaceObject()
	{
		Destroy(Instantiate(placeFx, transform.position, Quaternion.identity), 5f);
	}
}
