using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class GameUtil
{
	/// <summary>
	/// The behaviour that lives on a persistent object and runs coroutines for code that has none.
	/// </summary>
	class SurrogateMono : MonoBehaviour
	{
	}

	static MonoBehaviour surrogate;

	public static MonoBehaviour surrogateMono
	{
		get
		{
			if (surrogate == null)
			{
				GameObject go = new GameObject("_SurrogateMono");
				UnityEngine.Object.DontDestroyOnLoad(go);
				surrogate = go.AddComponent<SurrogateMono>();
			}
			return surrogate;
		}
	}

	/// <summary>
	/// The grey tint of disabled buttons.
	/// </summary>
	public static Color ColorDisabled
	{
		get { return new Color(0.5f, 0.5f, 0.5f, 1f); }
	}

	public static TimeSpan TimeSpanFromMinutes(float minutes)
	{
		return TimeSpan.FromMinutes(minutes);
	}

	/// <summary>
	/// The two largest units: "1h 02m", "3m 05s", "12s".
	/// </summary>
	public static string FormatTimeSpan(TimeSpan ts)
	{
		if (ts.TotalHours >= 1)
		{
			return string.Format("{0}h {1:00}m", (int)ts.TotalHours, ts.Minutes);
		}
		if (ts.TotalMinutes >= 1)
		{
			return string.Format("{0}m {1:00}s", ts.Minutes, ts.Seconds);
		}
		return string.Format("{0}s", ts.Seconds);
	}

	public static string FormatTimeSpan(float minutes)
	{
		return FormatTimeSpan(TimeSpanFromMinutes(minutes));
	}

	/// <summary>
	/// The renderer under the object with the largest bounds, or null if it has none.
	/// </summary>
	public static Renderer FindRendererWithLargestMesh(GameObject go)
	{
		Renderer largest = null;
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true))
		{
			if (largest == null || r.bounds.size.sqrMagnitude > largest.bounds.size.sqrMagnitude)
			{
				largest = r;
			}
		}
		return largest;
	}

	public static void SetChildrenActive(this Transform t, bool active)
	{
		foreach (Transform child in t)
		{
			child.gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// Waits for the coroutine to finish, then calls onDone.
	/// </summary>
	public static IEnumerator OnWaitForRoutine(Coroutine routine, Action onDone)
	{
		yield return routine;
		onDone();
	}

	/// <summary>
	/// Fades the panel's alpha to 1 (in) or 0 (out) over duration seconds.
	/// </summary>
	public static void FadePanel(UIPanel panel, bool fadeIn, float duration)
	{
		TweenAlpha.Begin(panel.gameObject, duration, fadeIn ? 1f : 0f);
	}

	public static void FadePanelsRecursive(UIPanel panel, bool fadeIn, float duration)
	{
		panel.gameObject.FadePanelsRecursive(fadeIn, duration);
	}

	/// <summary>
	/// Fades every panel under the object, inactive ones included.
	/// </summary>
	public static void FadePanelsRecursive(this GameObject go, bool fadeIn, float duration)
	{
		foreach (UIPanel panel in go.GetComponentsInChildren<UIPanel>(true))
		{
			FadePanel(panel, fadeIn, duration);
		}
	}

	/// <summary>
	/// Smoothstep: slow at 0 and 1, fastest at 0.5.
	/// </summary>
	public static float easeInOut(float t)
	{
		return t * t * (3f - 2f * t);
	}

	public static Vector3 RoundToNearestInterval(Vector3 v, float interval)
	{
		return new Vector3(RoundToNearestInterval(v.x, interval), RoundToNearestInterval(v.y, interval), RoundToNearestInterval(v.z, interval));
	}

	public static float RoundToNearestInterval(float v, float interval)
	{
		return Mathf.Round(v / interval) * interval;
	}

	public static string CombineStrings(string separator, params string[] parts)
	{
		return string.Join(separator, parts);
	}
}
