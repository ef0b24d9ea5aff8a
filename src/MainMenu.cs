using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The options menu, in its own scene that the park loads on top of itself.
/// </summary>
public class MainMenu : MenuScript
{
	public static MainMenu Ref;
	public MenuScript achievementsMenu;

	void Awake()
	{
		Ref = this;
	}

	public void DisplayInternetConnectionRequired()
	{
		MessagePopupMenu.Ref.OpenMenu("No Connection", "An internet connection is required.");
	}

	public void OpenAchievementsMenu()
	{
		achievementsMenu.OpenMenu();
	}
}
