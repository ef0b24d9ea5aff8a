using System;

/// <summary>
/// One key/value pair of a SerializableSortedStrings.
/// </summary>
[Serializable]
public class SerializableStringEntry
{
	public string Key;
	public string Value;
}
