/// <summary>
/// An enum with a single member, Purchase, of value 0.
/// </summary>
public enum Sounds { Purchase }
