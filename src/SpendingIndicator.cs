using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// What a placed purchase cost ("-50 Bucks" beside the currency's icon), shown for a moment.
/// </summary>
public class SpendingIndicator : MonoBehaviour
{
	public float duration = 3f;
	float hideTime;

	public void ShowIndicator(string icon, string text)
	{
		GetComponentInChildren<UISprite>(true).spriteName = icon;
		GetComponentInChildren<UILabel>(true).text = text;
		gameObject.SetActive(true);
		hideTime = Time.time + duration;
	}

	void Update()
	{
		if (Time.time >= hideTime)
		{
			gameObject.SetActive(false);
		}
	}
}
