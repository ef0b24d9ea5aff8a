// Stands in for the maker's friend-city server: the friends' cities and the named levels come from the
// settings as save strings; the player's own upload is logged. A visited city is never written back.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using RGPlugins.Utilities;

namespace RGPlugins {
	public static class AsyncServer {
		public class City {
			public string id;
			public string name;
			public string saveData;
		}

		public static List<City> GetFriendCities() {
			List<City> cities = new List<City>();
			foreach (JsonNode n in ServiceSettings.Get("friendCities").AsArray())
				cities.Add(new City { id = (string)n["id"], name = (string)n["name"], saveData = (string)n["saveData"] });
			return cities;
		}

		public static string GetLevelData(string levelName) {
			return (string)ServiceSettings.Get("levels")[levelName];
		}

		public static void UploadSave(string data) {
			RGPluginsLogs.Log("AsyncServer: save uploaded, " + (data == null ? 0 : data.Length) + " characters");
		}
	}
}
