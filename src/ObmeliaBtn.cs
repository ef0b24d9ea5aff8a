using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A UI button: a tap (NGUI's OnClick) calls OnClickCallback.
/// </summary>
public class ObmeliaBtn : MonoBehaviour
{
	public Action<ObmeliaBtn> OnClickCallback;

	void OnClick()
	{
		if (OnClickCallback != null)
		{
			OnClickCallback(this);
		}
	}
}
