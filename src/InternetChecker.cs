using System;
using UnityEngine;

/// <summary>
/// The game's clock and connectivity: the device's network as the engine reports it.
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
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}
}
