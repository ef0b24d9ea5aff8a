using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of the game's menus. The menu's own object stays active; OpenMenu and CloseButton show and
/// hide its menuRoot. While it is open the back key closes it, unless closeOnGetEscapeKeyUp is off.
/// </summary>
public class MenuScript : MonoBehaviour
{
	public GameObject menuRoot;
	public bool isOpen;
	public bool closing;
	public bool closeOnGetEscapeKeyUp = true;
	// What closeOnGetEscapeKeyUp goes back to after a menu on top of this one closes.
	public bool closeOnGetEscapeKeyUpDefault = true;
	// Opens without showing menuRoot (a tutorial shows it itself).
	public bool doNotActivateMenuRootOnOpen;

	protected virtual void Start()
	{
		closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
		GameInputClass.OnGetEscapeKeyUp += OnGetEscapeKeyUp;
	}

	protected virtual void OnDestroy()
	{
		GameInputClass.OnGetEscapeKeyUp -= OnGetEscapeKeyUp;
	}

	// The back key's close plays out over a moment; until then the menu still counts as open, so
	// the park's own back-key handler (0.05 s later) sees a popup open and leaves its mode alone.
	void OnGetEscapeKeyUp()
	{
		if (isOpen && closeOnGetEscapeKeyUp)
		{
			closing = true;
			this.InvokeGPC(0.25f, CloseButton);
		}
	}

	public virtual void OpenMenu()
	{
		if (!doNotActivateMenuRootOnOpen)
		{
			menuRoot.SetActive(true);
		}
		isOpen = true;
	}

	public virtual void CloseButton()
	{
		closing = true;
		menuRoot.SetActive(false);
		isOpen = false;
		closing = false;
	}

	public static IEnumerator WaitForMenuOpenCallback(MenuScript menu)
	{
		while (!menu.isOpen)
		{
			yield return null;
		}
	}

	public static IEnumerator WaitForMenuCloseCallback(MenuScript menu)
	{
		while (menu.isOpen)
		{
			yield return null;
		}
	}
}
