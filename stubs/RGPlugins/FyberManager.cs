// Stands in for the Fyber ad plugin's manager. No ad network: a preload answers the availability (fill) the
// settings give for the placement; custom targeting parameters are kept and logged.
using System;
using System.Collections.Generic;
using RGPlugins;
using UnityEngine;

public class FyberManager : MonoBehaviour {
	static FyberManager mInstance;

	Dictionary<string, string> mParameters = new Dictionary<string, string>();

	public static FyberManager Instance {
		get {
			if (mInstance == null) {
				GameObject go = new GameObject("FyberManager");
				DontDestroyOnLoad(go);
				mInstance = go.AddComponent<FyberManager>();
			}
			return mInstance;
		}
	}

	public static void SetFyberToastNotification(bool val) {
		Debug.Log("[fyber] toast notification " + (val ? "on" : "off"));
	}

	// Sends the kept parameters again.
	public static void RegisterCustomParameterForGame() {
		foreach (KeyValuePair<string, string> p in Instance.mParameters)
			Debug.Log("[fyber] custom parameter " + p.Key + " = " + p.Value);
	}

	public void RegisterCustomParameter(string key, string value) {
		mParameters[key] = value;
		Debug.Log("[fyber] custom parameter " + key + " = " + value);
	}

	public void PreloadVideoReward(string placement, Action<bool> onPreloaded) {
		bool available = ServiceSettings.Fills(placement);
		Debug.Log("[fyber] preload " + placement + ": " + (available ? "available" : "not available"));
		onPreloaded(available);
	}

	public void PreloadVideos() {
		Debug.Log("[fyber] preload videos");
	}
}
