// Stands in for the maker's push plugin: the payloads the settings list under "pendingPush" are handed to
// onRewardNotificationOpened once each; delivered ids are kept in PlayerPrefs across restarts.
using System;
using System.Text.Json.Nodes;
using RGPlugins.Utilities;
using UnityEngine;

namespace RGPlugins.PushNotification {
	public static class RGPushNotification {
		public static Action<PushNotificationData> onRewardNotificationOpened;

		public static void GetPendingPushData() {
			foreach (JsonNode n in ServiceSettings.Get("pendingPush").AsArray()) {
				string key = "RGPushNotification_Delivered_" + (string)n["id"];
				if (onRewardNotificationOpened == null || PlayerPrefs.GetInt(key, 0) == 1)
					continue;
				PlayerPrefs.SetInt(key, 1);
				PlayerPrefs.Save();
				RGPluginsLogs.Log("Push: delivering " + (string)n["id"]);
				onRewardNotificationOpened(new PushNotificationData(ServiceSettings.Text(n["data"])));
			}
		}
	}
}
