using UnityEngine;
using System;

/// <summary>
/// One animation a character plays (ParkWalkerScript.PlayAnimCR): the clip's name on the
/// character's model, whether it repeats until stopped, and the prop that goes with it.
/// </summary>
[Serializable]
public class ddAnimData
{
	public string clip;
	public bool loop;
	public GameObject MainProp;
	public Vector3 MainPropPosition;
}
