using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A line of text over the park (e.g. "Edit Mode"), shown for a number of seconds; an empty message
/// hides it.
/// </summary>
public class NoticeMenuScript : MonoBehaviour
{
	public UILabel label;
	float hideTime;

	public void SetMessage(string msg, float duration)
	{
		label.text = msg;
		label.gameObject.SetActive(!string.IsNullOrEmpty(msg));
		hideTime = Time.time + duration;
	}

	// "Not enough <currency>", naming the event currency's item for EventCurrency.
	public void SetMessage(MainControlScript.CurrencyTypes t, float duration, string eventCurrencyId)
	{
		string currency = t == MainControlScript.CurrencyTypes.EventCurrency ? GenericEditor.GetItem(eventCurrencyId)["Display Name"] : ToolHelper.GetCurrencyName(0, t);
		SetMessage("Not enough " + currency, duration);
	}

	void Update()
	{
		if (label.gameObject.activeSelf && Time.time >= hideTime)
		{
			label.gameObject.SetActive(false);
		}
	}
}
