using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The stack of open popups. A popup is the scene object of its name: Open hands it to onOpened,
/// and Close hands the top one to its onClosed, which reads the Answer its buttons set. Every
/// CanOpenPopupCallback must agree (return true) before a popup opens.
/// </summary>
public static class Popup
{
	public static Func<string, bool> CanOpenPopupCallback;
	public static string Answer;
	// Each open popup and its onClosed.
	static List<KeyValuePair<Transform, Action<Transform>>> open = new List<KeyValuePair<Transform, Action<Transform>>>();

	public static void Open(string name, Action<Transform> onOpened, Action<Transform> onClosed)
	{
		if (CanOpenPopupCallback != null && CanOpenPopupCallback.GetInvocationList().Any(gate => !((Func<string, bool>)gate)(name)))
		{
			return;
		}
		GameObject popup = GameObject.Find(name);
		if (popup == null)
		{
			Debug.LogError("No popup named " + name);
			return;
		}
		open.Add(new KeyValuePair<Transform, Action<Transform>>(popup.transform, onClosed));
		if (onOpened != null)
		{
			onOpened(popup.transform);
		}
	}

	public static void Close()
	{
		if (open.Count == 0)
		{
			return;
		}
		KeyValuePair<Transform, Action<Transform>> top = open[open.Count - 1];
		open.RemoveAt(open.Count - 1);
		if (top.Value != null)
		{
			top.Value(top.Key);
		}
	}

	public static void CloseAll(string reason)
	{
		while (open.Count > 0)
		{
			Answer = reason;
			Close();
		}
	}
}
