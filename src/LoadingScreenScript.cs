using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The loading screen; m is set while it shows. It hides on its first frame, or, with delayHide
/// (the park sets it), once the park has loaded.
/// </summary>
public class LoadingScreenScript : MonoBehaviour
{
	public static LoadingScreenScript m;
	public static float timeAtLoadingScreenHidden;
	public static bool delayHide;

	void Awake()
	{
		m = this;
	}

	void Update()
	{
		if (delayHide && !(ParkSceneScript.m && ParkSceneScript.m.loadedPark))
		{
			return;
		}
		timeAtLoadingScreenHidden = Time.realtimeSinceStartup;
		m = null;
		gameObject.SetActive(false);
		AdsManager.ShowInterstitialsAd(AdsManager.GAME_LAUNCH_PLACEMENT, result => { });
	}
}
