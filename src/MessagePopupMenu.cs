using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A message with a title and the options to answer it. A button sends ChooseOption with its option;
/// closing hands the chosen option (null when closed without one) to onClosed.
/// </summary>
public class MessagePopupMenu : MenuScript
{
	public static MessagePopupMenu Ref;
	public UILabel titleLabel;
	public UILabel messageLabel;
	public UILabel optionsLabel;
	Action<string> onClosed;
	string chosen;

	void Awake()
	{
		Ref = this;
	}

	public void OpenMenu(string title, string message, bool flag = false, object p4 = null, Action<string> onClosed = null, string[] options = null)
	{
		titleLabel.text = title;
		messageLabel.text = message;
		optionsLabel.text = options == null ? "OK" : string.Join(" | ", options);
		this.onClosed = onClosed;
		chosen = null;
		OpenMenu();
	}

	public void ChooseOption(string option)
	{
		chosen = option;
		CloseButton();
	}

	public override void CloseButton()
	{
		base.CloseButton();
		Action<string> callback = onClosed;
		onClosed = null;
		if (callback != null)
		{
			callback(chosen);
		}
	}
}
