using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The live events the data lists (Group_Events: each names its "Event Currency" and whether it is
/// "Active"); none without that group.
/// </summary>
public class EventManager
{
	public static EventManager m = new EventManager();

	public List<EventData> events = new List<EventData>();

	EventManager()
	{
		List<ViewableItem> group = GenericEditor.GetGroup("Group_Events");
		if (group != null)
		{
			events = group.Select(entry => new EventData { data = entry, active = entry["Active"].Bool() }).ToList();
		}
	}

	public EventData GetEventFromCurrency(string currencyId)
	{
		return events.FirstOrDefault(e => e.data["Event Currency"] == currencyId);
	}

	public bool IsCurrencyActive(string currencyId)
	{
		EventData e = GetEventFromCurrency(currencyId);
		return e != null && e.active;
	}
}
