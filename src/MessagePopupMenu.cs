using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A message with a title and the options it lists; closing calls onClosed (with no option chosen).
/// </summary>
public class MessagePopupMenu : MenuScript
{
	public static MessagePopupMenu Ref;
	public UILabel titleLabel;
	public UILabel messageLabel;
	public UILabel optionsLabel;
	Action<string> onClosed;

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
		OpenMenu();
	}

	public override void CloseButton()
	{
		base.CloseButton();
		Action<string> callback = onClosed;
		onClosed = null;
		if (callback != null)
		{
			callback(null);
		}
	}
}
