using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The menu a tap on a hunting building opens: the mini game of its type (Group_MiniGames).
/// </summary>
public class LoadMiniGameMenu : MenuScript
{
	public static LoadMiniGameMenu Ref;
	UILabel TitleText;

	void Awake()
	{
		Ref = this;
		TitleText = transform.FindRecursive("TitleText").label();
	}

	public void OpenMenu(ViewableItem game)
	{
		TitleText.text = game["Display Name"];
		OpenMenu();
	}
}
