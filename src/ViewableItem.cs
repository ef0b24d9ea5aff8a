using System;

/// <summary>
/// One item of the game's data: its fields read by name, a missing field reading as null.
/// </summary>
public class ViewableItem
{
	public SerializableSortedStrings Properties { get; private set; }

	public ViewableItem(SerializableSortedStrings properties)
	{
		Properties = properties;
	}

	public string ID
	{
		get { return Properties["ID"]; }
	}

	public string this[string key]
	{
		get { return Properties[key]; }
		set { Properties[key] = value; }
	}

	public override string ToString()
	{
		return ID + " (" + this["Display Name"] + ")";
	}

	public static implicit operator bool(ViewableItem item)
	{
		return (object)item != null;
	}
}
