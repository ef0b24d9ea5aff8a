// Stands in for the maker's SDK logger: Debug.Log* with a "[RGPlugins] " prefix.
using System;
using UnityEngine;

namespace RGPlugins.Utilities {
	public static class RGPluginsLogs {
		public static void Log(string msg) {
			Debug.Log("[RGPlugins] " + msg);
		}

		public static void LogError(string msg) {
			Debug.LogError("[RGPlugins] " + msg);
		}

		public static void LogException(Exception e) {
			Debug.LogError("[RGPlugins] " + e);
		}
	}
}
