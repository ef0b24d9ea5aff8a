using System;
using System.Collections.Generic;

/// <summary>
/// A string-to-string map kept as a list sorted by key (ordinal), so it serializes as a plain list
/// and looks keys up by binary search. A missing key reads as null.
/// </summary>
[Serializable]
public class SerializableSortedStrings
{
	public List<SerializableStringEntry> Items { get; set; }

	/// <summary>
	/// Pricing override logic of the item; an item that has it shows only while "OnSale".
	/// </summary>
	public Func<string, string> overrideGetValue;

	public SerializableSortedStrings()
	{
		Items = new List<SerializableStringEntry>();
	}

	/// <summary>
	/// Alternating keys and values: ("Destination", "1,0,2", "Amount", "3").
	/// </summary>
	public SerializableSortedStrings(params string[] keyValuePairs) : this()
	{
		Add(keyValuePairs);
	}

	public string this[string key]
	{
		get
		{
			int index = IndexOf(key);
			return index >= 0 ? Items[index].Value : null;
		}
		set
		{
			Add(key, value);
		}
	}

	public bool Exists(string key)
	{
		return IndexOf(key) >= 0;
	}

	/// <summary>
	/// Adds the pair in its sorted place, or overwrites the value of an existing key.
	/// </summary>
	public void Add(string key, string value)
	{
		int index = IndexOf(key);
		if (index >= 0)
		{
			Items[index].Value = value;
		}
		else
		{
			Items.Insert(~index, new SerializableStringEntry { Key = key, Value = value });
		}
	}

	public void Add(string[] keyValuePairs)
	{
		for (int i = 0; i + 1 < keyValuePairs.Length; i += 2)
		{
			Add(keyValuePairs[i], keyValuePairs[i + 1]);
		}
	}

	public bool Remove(string key)
	{
		int index = IndexOf(key);
		if (index < 0)
		{
			return false;
		}
		Items.RemoveAt(index);
		return true;
	}

	public void Clear()
	{
		Items.Clear();
	}

	/// <summary>
	/// Appends without keeping the order; call Sort once the batch is added, before any lookup.
	/// </summary>
	public void AddFastSequential(string key, string value)
	{
		Items.Add(new SerializableStringEntry { Key = key, Value = value });
	}

	public void Sort()
	{
		Items.Sort((a, b) => string.CompareOrdinal(a.Key, b.Key));
	}

	/// <summary>
	/// Index of the key, or the bitwise complement of the index where it would be inserted.
	/// </summary>
	int IndexOf(string key)
	{
		int low = 0;
		int high = Items.Count - 1;
		while (low <= high)
		{
			int mid = (low + high) / 2;
			int compare = string.CompareOrdinal(Items[mid].Key, key);
			if (compare == 0)
			{
				return mid;
			}
			if (compare < 0)
			{
				low = mid + 1;
			}
			else
			{
				high = mid - 1;
			}
		}
		return ~low;
	}
}
