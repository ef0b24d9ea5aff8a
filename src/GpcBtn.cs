using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A UI button: a tap (NGUI's OnClick) calls OnClickCallback while the button is clickable. data
/// and data2 carry what the callback needs to know about the button.
/// </summary>
public class GpcBtn : MonoBehaviour
{
	public bool clickable = true;
	public UIImageButton imageBtn;
	public Action<GpcBtn> OnClickCallback;
	public object data;
	public object data2;

	void OnClick()
	{
		if (clickable && OnClickCallback != null)
		{
			OnClickCallback(this);
		}
	}
}
