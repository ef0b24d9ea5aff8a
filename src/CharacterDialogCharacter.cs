using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// One side (left or right) of the dialog menu; shows the speaking character's portrait, if any.
public class CharacterDialogCharacter : MonoBehaviour
{
	public CharacterDialogChild activeChild;

	public void Show(ViewableItem character)
	{
		activeChild = character != null ? GetComponentInChildren<CharacterDialogChild>(true) : null;
		gameObject.SetActive(activeChild != null);
		if(activeChild != null)
			activeChild.Show(character);
	}
}
