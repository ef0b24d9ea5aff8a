using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One object placed in the park's layout (a building, a decoration or a path tile): the data item
/// it is made from, its footprint, and where it stands on the grid (pos is its centre, x and z,
/// under LayoutScript.ParentOfAllPlaceableObjects; rot its turn in degrees).
/// </summary>
public class Decoration
{
	public GameObject sceneObject;
	public string toolId;
	public string uniqueId;
	public DecorationInfo toolData;
	public ViewableItem data;
	public Vector2 pos;
	public float rot;
	public bool hackFixDoNotUnsetCollisionsOnDestroy;
	// Off while the object is being moved in edit mode, so it does not block itself.
	internal bool collisions = true;

	public Decoration() { }

	/// <summary>
	/// An object of the data's item toolId: its footprint "Width" by "Height" and its "Type" (a
	/// DecorationInfo.DecorationType: Concession for a building, Decoration, Path).
	/// </summary>
	public Decoration(string toolId, string uniqueId)
	{
		this.toolId = toolId;
		this.uniqueId = uniqueId;
		data = GenericEditor.GetItem(toolId);
		toolData = new DecorationInfo(toolId, data["Width"].Int(), data["Height"].Int(), false, null,
			(DecorationInfo.DecorationType)Enum.Parse(typeof(DecorationInfo.DecorationType), data["Type"]));
	}

	/// <summary>toolId|uniqueId|x|z|rot</summary>
	public string Serialize()
	{
		return string.Join("|", toolId, uniqueId, pos.x.ToString(CultureInfo.InvariantCulture), pos.y.ToString(CultureInfo.InvariantCulture), rot.ToString(CultureInfo.InvariantCulture));
	}

	public static Decoration Deserialize(string s)
	{
		string[] f = s.Split('|');
		Decoration dec = new Decoration(f[0], f[1]);
		dec.pos = new Vector2(f[2].Float(), f[3].Float());
		dec.rot = f[4].Float();
		return dec;
	}
}
