using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The window the async menu's screens open in (visits, the cloud save).
/// </summary>
public class RG_PopUp : MonoBehaviour
{
	public static RG_PopUp Ref;
	public GameObject window;

	// The machine's network, as InternetChecker sees it.
	public static bool IsNetworkAvailable
	{
		get { return InternetChecker.m.hasInternet; }
	}

	void Awake()
	{
		Ref = this;
	}

	public void Activate(RG_AsyncMenu.eMenuScreens screen)
	{
		window.SetActive(true);
		RG_AsyncMenu.Instance.ShowScreen(screen);
	}

	// The window's close button.
	public void Close()
	{
		window.SetActive(false);
	}
}
