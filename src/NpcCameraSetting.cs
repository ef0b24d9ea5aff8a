/*
 * Serializable camera values per character name; the zoom-out code matches name and reads
 * transitionTime.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class NpcCameraSetting
{
	public string name;
	public Vector3 position;
	public Vector3 lookAtPoint;
	public float transitionTime;
}
