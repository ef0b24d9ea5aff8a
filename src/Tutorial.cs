using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A tutorial step: a child of the tutorial object, named after its step. It runs once: when done
/// it is saved as complete under its name. prerequisites names what must be saved as complete
/// before it shows (steps, or another saved flag); pressing one of buttonsToPress completes it.
/// </summary>
public class Tutorial : MonoBehaviour
{
	public static bool printDetails;
	public static bool skipTutorials;
	public Action<Tutorial> OnCompleted;
	public string[] prerequisites = new string[0];
	public List<GpcBtn> buttonsToPress = new List<GpcBtn>();

	/// <summary>
	/// The step of that name under root, or null when there is none or it is already complete.
	/// </summary>
	public static Tutorial Get(string name, Transform root)
	{
		Transform step = root.FindChild(name);
		return step != null && !Client.GetBool(name) ? step.GetComponent<Tutorial>() : null;
	}

	public bool PrerequisitesCompleted()
	{
		return prerequisites.All(entry => Client.GetBool(entry));
	}

	// The buttons are hooked once the step shows: its coroutine may set them just after.
	void Start()
	{
		foreach (GpcBtn btn in buttonsToPress)
			btn.OnClickCallback += OnPressed;
	}

	void OnDestroy()
	{
		foreach (GpcBtn btn in buttonsToPress)
			btn.OnClickCallback -= OnPressed;
	}

	void OnPressed(GpcBtn btn)
	{
		CompleteAndDestroy();
	}

	public void CompleteAndDestroy()
	{
		Client.SetBool(name, true);
		MainControlScript.Save();
		if (OnCompleted != null)
			OnCompleted(this);
		Destroy(gameObject);
	}
}
