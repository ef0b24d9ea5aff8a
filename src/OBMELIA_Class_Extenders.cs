using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public static class OBMELIA_Class_Extenders
{
	/// <summary>
	/// A data or save value as an int; missing or unreadable text is 0, "2.5" is 2.
	/// </summary>
	public static int Int(this string s)
	{
		int i;
		if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
		{
			return i;
		}
		return (int)s.Float();
	}

	/// <summary>
	/// A data or save value as a float; missing or unreadable text is 0.
	/// </summary>
	public static float Float(this string s)
	{
		float f;
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
	}

	/// <summary>
	/// "min,max" as {min, max}; a missing bound is 0.
	/// </summary>
	public static float[] FloatRange(this string s)
	{
		string[] parts = (s ?? string.Empty).Split(',');
		return new float[] { parts[0].Float(), parts.Length > 1 ? parts[1].Float() : 0f };
	}

	/// <summary>
	/// Runs the action after delay seconds, on a coroutine of the behaviour.
	/// </summary>
	public static void InvokeOBMELIA(this MonoBehaviour mb, float delay, Action action)
	{
		mb.InvokeGPC(delay, action);
	}
}
