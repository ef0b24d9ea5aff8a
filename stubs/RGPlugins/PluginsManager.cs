// Stands in for the maker's plugin manager: remote variables come from the settings (ServiceSettings),
// analytics events are logged, and its persistent behaviour runs the SDK's coroutines.
using System;
using System.Globalization;
using UnityEngine;

namespace RGPlugins {
	public class PluginsManager : MonoBehaviour {
		public static bool isTestDeviceOn = (bool)ServiceSettings.Get("testDevice");

		static PluginsManager mInstance;

		public static PluginsManager _instance {
			get {
				if (mInstance == null) {
					GameObject go = new GameObject("PluginsManager");
					DontDestroyOnLoad(go);
					mInstance = go.AddComponent<PluginsManager>();
				}
				return mInstance;
			}
		}

		public static string GetVariableValue(string key) {
			return ServiceSettings.Text(ServiceSettings.Get("remoteVariables")[key]);
		}

		// An unknown key or a value that does not convert gives default(T).
		public static T GetVariableValue<T>(string key) {
			string value = GetVariableValue(key);
			if (value == null)
				return default(T);
			try {
				return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
			} catch (Exception e) when (e is FormatException || e is OverflowException) {
				return default(T);
			}
		}

		public static void SendAnalyticsEvent(string eventName, string p1, string p2, string p3, string p4) {
			Debug.Log("[analytics] " + eventName + " | " + p1 + " | " + p2 + " | " + p3 + " | " + p4);
		}
	}
}
