using System;

/// <summary>
/// A DateTime shared by reference, so whoever holds it sees changes (e.g. a timer sped up).
/// </summary>
public class DateTimeWrapper
{
	public DateTime time;

	public DateTimeWrapper()
	{
	}

	public DateTimeWrapper(DateTime time)
	{
		this.time = time;
	}

	public void SubtractMinutes(float minutes)
	{
		time = time.AddMinutes(-minutes);
	}

	public static explicit operator DateTime(DateTimeWrapper w)
	{
		return w.time;
	}
}
