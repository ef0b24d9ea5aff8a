using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The park's grid of placed objects (MainControlScript.decorations), all under
/// ParentOfAllPlaceableObjects. A footprint covers whole cells inside gridWidth by gridHeight; the
/// strip x below riverXForPaths is the river bank, the only place for an item whose "Placement
/// Restriction" is "Water" and no place for others. Objects may not overlap; path tiles lie under
/// the others, which clear the tiles they come to stand on. A purchase being placed
/// (consideringPurchase) joins the saved list when confirmed.
/// </summary>
public class LayoutScript : MonoBehaviour
{
	const string GridGuideName = "Grid Placement Guide(Clone)";

	public static LayoutScript Ref;
	static bool gridGuidesOn;

	public Decoration consideringPurchase;
	public Decoration lastDecorationPurchased;
	public GameObject ParentOfAllPlaceableObjects;
	public GameObject gridGuidePrefab;
	public int gridWidth = 60;
	public int gridHeight = 60;
	public float riverXForPaths = 6f;

	void Awake()
	{
		Ref = this;
	}

	/// <summary>
	/// Places the saved layout; a new game (nothing saved) gets the data's Group_StartingLayout, each
	/// entry's "Item" at "X", "Z", turned "Rotation".
	/// </summary>
	void Start()
	{
		List<Decoration> decorations = MainControlScript.Instance.decorations;
		if (decorations.Count == 0)
		{
			foreach (ViewableItem entry in GenericEditor.GetGroup("Group_StartingLayout"))
			{
				Decoration dec = new Decoration(entry["Item"], NewUniqueId(entry["Item"]));
				dec.pos = new Vector2(entry["X"].Float(), entry["Z"].Float());
				dec.rot = entry["Rotation"].Float();
				decorations.Add(dec);
			}
		}
		foreach (Decoration dec in decorations.ToArray())
		{
			Place(dec);
		}
	}

	public static void TurnOnGridGuides()
	{
		SetGridGuides(true);
	}

	public static void TurnOffGridGuides()
	{
		SetGridGuides(false);
	}

	static void SetGridGuides(bool on)
	{
		gridGuidesOn = on;
		foreach (Transform placed in Ref.ParentOfAllPlaceableObjects.transform)
		{
			Transform guide = placed.FindChild(GridGuideName);
			if (guide != null)
			{
				guide.gameObject.SetActive(on);
			}
		}
	}

	public static void TintGridGuide(GameObject obj, Color c)
	{
		Transform guide = obj.transform.FindChild(GridGuideName);
		if (guide != null)
		{
			guide.GetComponent<UIWidget>().color = c;
		}
	}

	public bool IsPurchase(GameObject obj)
	{
		return consideringPurchase != null && ReferenceEquals(consideringPurchase.sceneObject, obj);
	}

	/// <summary>
	/// Takes the purchase being placed into the saved layout. The price ParkSceneScript set for it
	/// (PurchasePrice, 0 for a redeemed item) is paid once, as it joins.
	/// </summary>
	public void ConfirmDecorationPurchase()
	{
		Decoration dec = consideringPurchase;
		consideringPurchase = null;
		List<Decoration> decorations = MainControlScript.Instance.decorations;
		if (dec == null || decorations.Contains(dec))
		{
			return;
		}
		ParkSceneScript park = MainControlScript.parkSceneController;
		if (park.PurchasePriceType == MainControlScript.CurrencyTypes.EventCurrency)
		{
			MainControlScript.Instance.AdjustCurrency(-park.PurchasePrice, park.PurchasePriceEventCurrencyID, false);
		}
		else
		{
			MainControlScript.Instance.AdjustCurrency(-park.PurchasePrice, park.PurchasePriceType, false);
		}
		decorations.Add(dec);
		lastDecorationPurchased = dec;
		MainControlScript.Save();
	}

	public void CancelDecorationPurchase()
	{
		if (consideringPurchase != null)
		{
			destroyObject(consideringPurchase.sceneObject);
			consideringPurchase = null;
		}
	}

	/// <summary>
	/// Keeps where the object now stands if it fits there, else puts it back where it was.
	/// </summary>
	public void moveObject(GameObject obj)
	{
		Decoration dec = getDecoration(obj);
		if (dec == null)
		{
			return;
		}
		if (checkObjectMove(dec))
		{
			dec.pos = new Vector2(obj.transform.localPosition.x, obj.transform.localPosition.z);
			dec.rot = obj.transform.localEulerAngles.y;
		}
		else
		{
			resetObject(obj, true);
		}
	}

	public Decoration getDecoration(GameObject obj)
	{
		if (IsPurchase(obj))
		{
			return consideringPurchase;
		}
		return MainControlScript.Instance.decorations.FirstOrDefault(d => ReferenceEquals(d.sceneObject, obj));
	}

	public bool checkObjectMove(GameObject obj)
	{
		return checkObjectMove(getDecoration(obj));
	}

	/// <summary>
	/// Whether the object fits on the grid cells nearest where it now stands; if so it is snapped to
	/// them.
	/// </summary>
	public bool checkObjectMove(Decoration dec)
	{
		Transform t = dec.sceneObject.transform;
		float rot = t.localEulerAngles.y;
		Vector4 half = Footprint(dec.toolData, Vector2.zero, rot);
		Vector3 p = t.localPosition;
		p.x = Mathf.Round(p.x - half.z) + half.z;
		p.z = Mathf.Round(p.z - half.w) + half.w;
		p.y = 0f;
		if (!Fits(dec, new Vector2(p.x, p.z), rot, false))
		{
			return false;
		}
		t.localPosition = p;
		return true;
	}

	public void destroyObject(GameObject obj)
	{
		MainControlScript.Instance.decorations.Remove(getDecoration(obj));
		Destroy(obj);
	}

	/// <summary>
	/// Clears the path tiles under the object.
	/// </summary>
	public void cleanUpPaths(Decoration dec)
	{
		if (dec == null || dec.toolData.type == DecorationInfo.DecorationType.Path)
		{
			return;
		}
		foreach (Decoration path in MainControlScript.Instance.decorations.Where(d => d.toolData.type == DecorationInfo.DecorationType.Path).ToArray())
		{
			if (Overlaps(dec, dec.pos, dec.rot, path))
			{
				destroyObject(path.sceneObject);
			}
		}
	}

	/// <summary>
	/// After editing: clears the path tiles that objects have come to stand on.
	/// </summary>
	public void reCalcPaths()
	{
		foreach (Decoration dec in MainControlScript.Instance.decorations.ToArray())
		{
			cleanUpPaths(dec);
		}
	}

	/// <summary>
	/// With testOnly, whether the object fits where its entry stands; else turns its collisions on
	/// or off (off while it is being moved).
	/// </summary>
	public bool setCollisions(Decoration dec, bool on, bool testOnly)
	{
		if (dec == null)
		{
			return false;
		}
		if (testOnly)
		{
			return Fits(dec, dec.pos, dec.rot, false);
		}
		dec.collisions = on;
		return true;
	}

	/// <summary>
	/// Puts the object back where its entry stands, and turned as it was when resetRotation.
	/// </summary>
	public void resetObject(GameObject obj, bool resetRotation)
	{
		Decoration dec = getDecoration(obj);
		if (dec == null)
		{
			return;
		}
		obj.transform.localPosition = new Vector3(dec.pos.x, 0f, dec.pos.y);
		if (resetRotation)
		{
			obj.transform.localEulerAngles = new Vector3(0f, dec.rot, 0f);
		}
	}

	/// <summary>
	/// Puts a new object of the item at the first spot where its footprint fits clear of everything,
	/// paths too (on the river bank for a "Water" item), as the purchase being considered; null when
	/// there is no room.
	/// </summary>
	public GameObject PurchaseDecoration(string toolId)
	{
		Decoration dec = new Decoration(toolId, NewUniqueId(toolId));
		bool water = IsWaterItem(dec.toolData);
		float endX = water ? riverXForPaths : gridWidth;
		for (int z = 0; z + dec.toolData.height <= gridHeight; z++)
		{
			for (int x = water ? 0 : Mathf.CeilToInt(riverXForPaths); x + dec.toolData.width <= endX; x++)
			{
				dec.pos = new Vector2(x + dec.toolData.width / 2f, z + dec.toolData.height / 2f);
				if (Fits(dec, dec.pos, 0f, true))
				{
					consideringPurchase = dec;
					return Place(dec);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Whether the world point is on the park's ground; found (when given) gets the objects of source
	/// that cover it.
	/// </summary>
	public bool getDecorationsAtPos(Vector3 pos, List<Decoration> source, List<Decoration> found)
	{
		Vector3 p = ParentOfAllPlaceableObjects.transform.InverseTransformPoint(pos);
		if (found != null)
		{
			found.AddRange(source.Where(d => {
				Vector4 r = Footprint(d.toolData, d.pos, d.rot);
				return p.x >= r.x && p.x < r.z && p.z >= r.y && p.z < r.w;
			}));
		}
		return p.x >= 0f && p.x <= gridWidth && p.z >= 0f && p.z <= gridHeight;
	}

	/// <summary>
	/// A new object of the item at the world point, added to the layout as it stands.
	/// </summary>
	public GameObject CreateDecoration(string toolId, Vector3 pos)
	{
		Vector3 p = ParentOfAllPlaceableObjects.transform.InverseTransformPoint(pos);
		Decoration dec = new Decoration(toolId, NewUniqueId(toolId));
		dec.pos = new Vector2(p.x, p.z);
		MainControlScript.Instance.decorations.Add(dec);
		return Place(dec);
	}

	/// <summary>
	/// Makes the object of a layout entry: the item's prefab ("Buildings/" + id) at its spot, named
	/// after its uniqueId, with a collider over its footprint for taps and its grid guide. A building
	/// gets its ConcessionScript, set up from the entry (its Init follows in Start), a decoration its
	/// DecorationScript; both are tapped through a ClickControllerScript, path tiles are not.
	/// </summary>
	GameObject Place(Decoration dec)
	{
		GameObject obj = Res.Load(dec.toolId, "Buildings/");
		obj.name = dec.uniqueId;
		obj.transform.parent = ParentOfAllPlaceableObjects.transform;
		dec.sceneObject = obj;
		resetObject(obj, true);

		BoxCollider box = obj.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, 1f, 0f);
		box.size = new Vector3(dec.toolData.width, 2f, dec.toolData.height);

		GameObject guide = (GameObject)Instantiate(gridGuidePrefab);
		guide.transform.parent = obj.transform;
		guide.transform.localPosition = Vector3.zero;
		guide.transform.localScale = new Vector3(dec.toolData.width, 1f, dec.toolData.height);
		guide.SetActive(gridGuidesOn);

		if (dec.toolData.type != DecorationInfo.DecorationType.Path)
		{
			obj.AddComponent<ClickControllerScript>().tertiaryCollider = new List<Collider>();
		}
		if (dec.toolData.type != DecorationInfo.DecorationType.Concession)
		{
			obj.AddComponent<DecorationScript>().data = dec.data;
			return obj;
		}

		// The characters come out in front of the building.
		Transform home = new GameObject("Character Home").transform;
		home.parent = obj.transform;
		home.localPosition = new Vector3(0f, 0f, -dec.toolData.height / 2f - 1f);
		obj.AddComponent<ddBuilding>().characterHomePivot = home;

		ConcessionScript cs = obj.AddComponent<ConcessionScript>();
		cs.width = dec.toolData.width;
		cs.height = dec.toolData.height;
		cs.indicatorRoot = new GameObject("Indicators").transform;
		cs.indicatorRoot.parent = obj.transform;
		cs.indicatorRoot.localPosition = new Vector3(0f, 3f, 0f);
		cs.LayoutSetup(dec);
		return obj;
	}

	string NewUniqueId(string toolId)
	{
		int n = 1;
		while (MainControlScript.Instance.decorations.Exists(d => d.uniqueId == toolId + "_" + n))
		{
			n++;
		}
		return toolId + "_" + n;
	}

	static bool IsWaterItem(DecorationInfo info)
	{
		return GenericEditor.GetItem(info.id)["Placement Restriction"] == "Water";
	}

	/// <summary>
	/// The footprint at pos turned rot, as (min x, min z, max x, max z).
	/// </summary>
	static Vector4 Footprint(DecorationInfo info, Vector2 pos, float rot)
	{
		bool turned = Mathf.RoundToInt(rot / 90f) % 2 != 0;
		float halfW = (turned ? info.height : info.width) / 2f;
		float halfH = (turned ? info.width : info.height) / 2f;
		return new Vector4(pos.x - halfW, pos.y - halfH, pos.x + halfW, pos.y + halfH);
	}

	static bool Overlaps(Decoration dec, Vector2 pos, float rot, Decoration other)
	{
		Vector4 r = Footprint(dec.toolData, pos, rot);
		Vector4 o = Footprint(other.toolData, other.pos, other.rot);
		return r.x < o.z && o.x < r.z && r.y < o.w && o.y < r.w;
	}

	/// <summary>
	/// Whether the object fits at pos turned rot: inside the grid on its side of the river and clear
	/// of the other objects (of path tiles too when pathsBlock, as they always do for a path tile).
	/// </summary>
	bool Fits(Decoration dec, Vector2 pos, float rot, bool pathsBlock)
	{
		Vector4 r = Footprint(dec.toolData, pos, rot);
		bool water = IsWaterItem(dec.toolData);
		if (r.x < (water ? 0f : riverXForPaths) || r.z > (water ? riverXForPaths : gridWidth) || r.y < 0f || r.w > gridHeight)
		{
			return false;
		}
		pathsBlock |= dec.toolData.type == DecorationInfo.DecorationType.Path;
		foreach (Decoration other in MainControlScript.Instance.decorations)
		{
			if (other != dec && other.collisions && (pathsBlock || other.toolData.type != DecorationInfo.DecorationType.Path) && Overlaps(dec, pos, rot, other))
			{
				return false;
			}
		}
		return true;
	}
}
