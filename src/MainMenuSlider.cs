using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The drop-down of buttons under the main menu button. Each entry is known by its name
/// (elementNames[i] for elements[i]); a hidden entry is switched off and the shown ones are stacked
/// from the top without gaps.
/// </summary>
public class MainMenuSlider : MonoBehaviour
{
	public string[] elementNames;
	public GameObject[] elements;
	public float spacing = 80f;
	HashSet<string> hidden = new HashSet<string>();

	public void HideMainMenuElement(string name, bool hide)
	{
		if (hide)
		{
			hidden.Add(name);
		}
		else
		{
			hidden.Remove(name);
		}
		AdjustScalesAndPositions();
	}

	public void AdjustScalesAndPositions()
	{
		float y = 0f;
		for (int i = 0; i < elements.Length; i++)
		{
			if (hidden.Contains(elementNames[i]))
			{
				elements[i].SetActive(false);
			}
			if (elements[i].activeSelf)
			{
				elements[i].transform.localPosition = new Vector3(0f, y, 0f);
				y -= spacing;
			}
		}
	}
}
