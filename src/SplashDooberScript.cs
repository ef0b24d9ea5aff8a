using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A reward "doober": the icon and amount of something just granted, shown for a moment over where
/// it came from. QueueSplashDoobers makes one from the park's template for each reward row, one
/// above the other.
/// </summary>
public class SplashDooberScript : MonoBehaviour
{
	public float lifetime = 3f;

	public static void QueueSplashDoobers(List<SerializableSortedStrings> rewards, GameObject source, object p3 = null)
	{
		SplashDooberScript template = MainControlScript.parkSceneController.splashDooberTemplate;
		Vector3 screen = source != null ? Camera.main.WorldToScreenPoint(source.transform.position) : new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		for (int i = 0; i < rewards.Count; i++)
		{
			SplashDooberScript doober = Instantiate(template);
			doober.transform.parent = template.transform.parent;
			doober.transform.localPosition = new Vector3(screen.x - Screen.width / 2f, screen.y - Screen.height / 2f + i * 40f, 0f);
			doober.GetComponentInChildren<UISprite>(true).spriteName = rewards[i]["Icon"];
			doober.GetComponentInChildren<UILabel>(true).text = "+" + rewards[i]["Amount"] + " " + rewards[i]["Display Name"];
			doober.gameObject.SetActive(true);
			Destroy(doober.gameObject, doober.lifetime);
		}
	}
}
