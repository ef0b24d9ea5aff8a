using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Short messages over the GUI, shown for two seconds by the notice on the same object.
/// </summary>
public class PopupToast : MonoBehaviour
{
	public static PopupToast Ref;

	void Awake()
	{
		Ref = this;
	}

	public void ShowGuiMessageBackBtnDisabled()
	{
		GetComponent<NoticeMenuScript>().SetMessage("The back button is disabled during a visit", 2f);
	}
}
