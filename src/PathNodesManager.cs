using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Path editing (the park's paths mode). The directional arrows stand around the selected path tile,
/// one for each way the path can go on (north, east, south, west in the list's order), shown only
/// where a tile fits; a tap on one lays a tile there and selects it. The arrows show only in paths
/// mode.
/// </summary>
public class PathNodesManager : MonoBehaviour
{
	const string PathId = "path";
	const float TileSize = 3f;
	static readonly Vector2[] directions = { new Vector2(0f, 1f), new Vector2(1f, 0f), new Vector2(0f, -1f), new Vector2(-1f, 0f) };

	public static PathNodesManager Ref;
	public GameObject directionalArrowsRoot;
	public List<GameObject> directionalArrows;
	Decoration selected;

	void Awake()
	{
		Ref = this;
		foreach (GameObject arrow in directionalArrows)
		{
			arrow.GetComponent<GpcBtn>().OnClickCallback = ArrowButton;
		}
	}

	void Update()
	{
		directionalArrowsRoot.SetActive(MainControlScript.parkSceneController.parkState == ParkSceneScript.ParkSceneStates.EditPaths);
	}

	/// <summary>
	/// Selects the newest path tile.
	/// </summary>
	public void StartEditPaths()
	{
		selected = MainControlScript.Instance.decorations.LastOrDefault(d => d.toolData.type == DecorationInfo.DecorationType.Path);
		directionalArrowsRoot.SetActive(true);
		RefreshDirectionalArrows();
	}

	public void OnEscapeKeyUp()
	{
		selected = null;
		directionalArrowsRoot.SetActive(false);
	}

	public void RefreshDirectionalArrows()
	{
		Transform placeables = LayoutScript.Ref.ParentOfAllPlaceableObjects.transform;
		for (int i = 0; i < directionalArrows.Count; i++)
		{
			// A tile that would stand there, checked as the layout checks a placement.
			Decoration tile = new Decoration(PathId, null);
			tile.pos = selected != null ? NextTo(i) : Vector2.zero;
			bool fits = selected != null && LayoutScript.Ref.setCollisions(tile, true, true);
			directionalArrows[i].SetActive(fits);
			directionalArrows[i].transform.position = placeables.TransformPoint(new Vector3(tile.pos.x, 0f, tile.pos.y));
		}
	}

	Vector2 NextTo(int direction)
	{
		return selected.pos + directions[direction] * TileSize;
	}

	void ArrowButton(GpcBtn btn)
	{
		Vector2 p = NextTo(directionalArrows.IndexOf(btn.gameObject));
		Select(LayoutScript.Ref.CreateDecoration(PathId, LayoutScript.Ref.ParentOfAllPlaceableObjects.transform.TransformPoint(new Vector3(p.x, 0f, p.y))));
		MainControlScript.Save();
	}

	// The arrows go on from this tile.
	public void Select(GameObject tile)
	{
		selected = LayoutScript.Ref.getDecoration(tile);
		RefreshDirectionalArrows();
	}
}
