using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour
{
	public static bool printDetails;
	public static bool skipTutorials;
	public static Tutorial Get(string name, Transform root) { throw new NotImplementedException("J22"); }
	public Action<Tutorial> OnCompleted;
	public List<GpcBtn> buttonsToPress;
	public void CompleteAndDestroy() { throw new NotImplementedException("J22"); }
	public bool PrerequisitesCompleted() { throw new NotImplementedException("J22"); }
}
