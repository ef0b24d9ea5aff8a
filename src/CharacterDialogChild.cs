using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// The portrait of the character speaking on one side of the dialog.
public class CharacterDialogChild : MonoBehaviour
{
	public ViewableItem data;

	public void Show(ViewableItem character)
	{
		data = character;
		GetComponentInChildren<UILabel>(true).text = character["Display Name"];
	}
}
