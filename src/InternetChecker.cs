using System;
using System.Net.NetworkInformation;

/// <summary>
/// The game's clock and connectivity. The network counts as off when the machine has none, or
/// when GAME_OFFLINE=1 stands in for a device without one.
/// </summary>
public class InternetChecker
{
	public static InternetChecker m = new InternetChecker();

	public static DateTime dateTimeNow
	{
		get { return DateTime.Now; }
	}

	public bool hasInternet
	{
		get { return Environment.GetEnvironmentVariable("GAME_OFFLINE") != "1" && NetworkInterface.GetIsNetworkAvailable(); }
	}
}
