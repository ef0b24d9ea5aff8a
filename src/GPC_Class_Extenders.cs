using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public static class GPC_Class_Extenders
{
	/// <summary>
	/// "True"/"true" (as bool.ToString writes it) or "1" is true; anything else, missing included,
	/// is false.
	/// </summary>
	public static bool Bool(this string s)
	{
		bool b;
		return s == "1" || (bool.TryParse(s, out b) && b);
	}

	/// <summary>
	/// Sets the component's GameObject active; a missing component is skipped.
	/// </summary>
	public static void SetActive(this Component c, bool active)
	{
		if (c)
		{
			c.gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// Depth-first search of the children (inactive ones too) for the first one with this name.
	/// </summary>
	public static Transform FindRecursive(this Component c, string name)
	{
		foreach (Transform child in c.transform)
		{
			if (child.name == name)
			{
				return child;
			}
			Transform found = child.FindRecursive(name);
			if (found)
			{
				return found;
			}
		}
		return null;
	}

	public static Transform FindRecursive(this GameObject go, string name)
	{
		return go.transform.FindRecursive(name);
	}

	public static Transform FindChild(this GameObject go, string name)
	{
		return go.transform.FindChild(name);
	}

	/// <summary>
	/// Runs the action after delay seconds, on a coroutine of the behaviour (of the surrogate while
	/// the behaviour's object is hidden, as a menu's is once it closes).
	/// </summary>
	public static void InvokeGPC(this MonoBehaviour mb, float delay, Action action)
	{
		(mb.gameObject.activeInHierarchy ? mb : GameUtil.surrogateMono).StartCoroutine(InvokeRoutine(delay, action));
	}

	static IEnumerator InvokeRoutine(float delay, Action action)
	{
		yield return new WaitForSeconds(delay);
		action();
	}

	/// <summary>
	/// After delay seconds, runs the action once every frame for duration seconds.
	/// </summary>
	public static void InvokeRepeatingGPC(this MonoBehaviour mb, float delay, float duration, Action action)
	{
		mb.StartCoroutine(InvokeRepeatingRoutine(delay, duration, action));
	}

	static IEnumerator InvokeRepeatingRoutine(float delay, float duration, Action action)
	{
		yield return new WaitForSeconds(delay);
		for (float end = Time.time + duration; Time.time < end; )
		{
			action();
			yield return null;
		}
	}

	/// <summary>
	/// Parents the transform; keepWorld keeps its world pose, otherwise its local pose is kept.
	/// </summary>
	public static void ParentTo(this Transform t, Transform parent, bool keepWorld = false)
	{
		t.SetParent(parent, keepWorld);
	}

	public static float Distance(this Transform t, Vector3 pos)
	{
		return Vector3.Distance(t.position, pos);
	}

	/// <summary>
	/// "x,y,z"; read back with ToVector3.
	/// </summary>
	public static string Serialize(this Vector3 v)
	{
		return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", v.x, v.y, v.z);
	}

	public static Vector3 ToVector3(this string s)
	{
		string[] parts = s.Split(',');
		return new Vector3(parts[0].Float(), parts[1].Float(), parts[2].Float());
	}

	public static void SetLayerRecursive(this GameObject go, int layer)
	{
		foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// Sets the text of the UILabel on the component's GameObject.
	/// </summary>
	public static void SetText(this Component c, string text)
	{
		c.GetComponent<UILabel>().text = text;
	}

	public static void SetText(this Component c, float value)
	{
		c.SetText(value.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Shows the icon (a resource path such as "Icons/Items/icon-coins") on the UISprite of the
	/// transform, as the sprite named by the path's last part. False when there is no sprite or
	/// no icon.
	/// </summary>
	public static bool SetIconKeepSizePreserveRatio(this Transform t, string iconPath, bool flag = false)
	{
		UISprite sprite = t.GetComponent<UISprite>();
		if (sprite == null || string.IsNullOrEmpty(iconPath))
		{
			return false;
		}
		sprite.spriteName = iconPath.Substring(iconPath.LastIndexOf('/') + 1);
		return true;
	}

	public static void SetIcon(this Transform t, string iconPath, bool flag)
	{
		t.SetIconKeepSizePreserveRatio(iconPath, flag);
	}

	/// <summary>
	/// A copy of the UI object (and its children) as a sibling under the same parent, with the same
	/// name and local pose.
	/// </summary>
	public static Transform CopyNGUI(this Transform t)
	{
		Transform copy = UnityEngine.Object.Instantiate(t.gameObject).transform;
		copy.SetParent(t.parent, false);
		copy.name = t.name;
		return copy;
	}

	public static void SetColorUI(this UIWidget w, Color c)
	{
		w.color = c;
	}

	/// <summary>
	/// Colours every widget under the component; includeInactive reaches inactive ones too.
	/// </summary>
	public static void SetColorUIRecursive(this Component c, Color color, bool includeInactive)
	{
		foreach (UIWidget w in c.GetComponentsInChildren<UIWidget>(includeInactive))
		{
			w.color = color;
		}
	}
}
