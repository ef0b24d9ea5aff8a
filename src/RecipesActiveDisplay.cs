/*
 * Exposes its Template transform through the static Ref, which Awake sets to the latest instance
 * to wake.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RecipesActiveDisplay : MonoBehaviour
{
	public static RecipesActiveDisplay Ref;
	public Transform Template;
	
	void Awake()
	{
		Ref = this;
	}
}
