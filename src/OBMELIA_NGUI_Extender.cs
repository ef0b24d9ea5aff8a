/*
 * Extension that lets a Transform fetch its UILabel, or null when it has none.
 */
using UnityEngine;

public static class OBMELIA_NGUI_Extender
{
	public static UILabel label(this Transform t)
	{
		return t.GetComponent<UILabel>();
	}
}
