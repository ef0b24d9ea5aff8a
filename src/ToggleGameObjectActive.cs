/*
 * Shows or hides a target object, defaulting to its own, starting in startActive's state;
 * ToggleActive flips it.
 */
using UnityEngine;

public class ToggleGameObjectActive : MonoBehaviour
{
	public GameObject go;
	public bool startActive = true;

	void Start()
	{
		if (go == null)
			go = gameObject;

		go.SetActive(startActive);
	}
	
	public void ToggleActive()
	{
		if (go == null)
			go = gameObject;

		go.SetActive(!go.activeSelf);
	}
}
