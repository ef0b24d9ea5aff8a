// Stands in for what the maker's servers would send (remote variables, device facts, ad fill, pending push,
// friend cities): read once, on first use, from services.json beside the program or the file named by
// GAME_SERVICES.
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace RGPlugins {
	internal static class ServiceSettings {
		static JsonNode mRoot;

		public static JsonNode Get(string key) {
			if (mRoot == null) {
				string path = Environment.GetEnvironmentVariable("GAME_SERVICES");
				mRoot = JsonNode.Parse(File.ReadAllText(string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "services.json") : path));
			}
			return mRoot[key];
		}

		// The settings of an ad placement, or the "default" entry.
		public static JsonNode Ad(string placement) {
			return Get("ads")[placement] ?? Get("ads")["default"];
		}

		// Whether the placement fills: as its settings say, and never with the device offline.
		public static bool Fills(string placement) {
			return (bool)Ad(placement)["fill"] && Application.internetReachability != NetworkReachability.NotReachable;
		}

		// A string as it is, any other value as its JSON text.
		public static string Text(JsonNode node) {
			if (node == null)
				return null;
			return node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
		}
	}
}
