using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Makes scene objects from the prefabs under Resources: a new copy of the prefab named name in the
/// folder path (e.g. "Buildings/"), or null when there is none.
/// </summary>
public static class Res
{
	public static GameObject Load(string name)
	{
		return Load(name, string.Empty);
	}

	public static GameObject Load(string name, string path)
	{
		GameObject prefab = Resources.Load<GameObject>(path + name);
		return prefab != null ? (GameObject)UnityEngine.Object.Instantiate(prefab) : null;
	}
}
