using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A locked land tile beside the park (under LayoutScript.ParentOfAllPlaceableObjects), its data the
/// land expansion item.
/// </summary>
public class ExpansionScript : MonoBehaviour
{
	public ViewableItem data;

	/// <summary>
	/// Whether the tile ("Width" by "Height" around where it stands) borders the park's grid.
	/// </summary>
	public bool ConnectedToUnlockedArea()
	{
		LayoutScript layout = LayoutScript.Ref;
		Vector3 p = transform.localPosition;
		float halfW = data["Width"].Float() / 2f;
		float halfH = data["Height"].Float() / 2f;
		return p.x - halfW <= layout.gridWidth && p.x + halfW >= 0f && p.z - halfH <= layout.gridHeight && p.z + halfH >= 0f;
	}
}
