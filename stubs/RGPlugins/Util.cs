// Stands in for the SDK's JSON helpers: a value of a parsed object (Json.Deserialize) by key, or a default.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace RGPlugins.Utilities {
	public static class Util {
		public static object GetObjectFromJson(Dictionary<string, object> dict, string key, object defaultValue) {
			object value;
			return dict.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static string GetStringFromJson(Dictionary<string, object> dict, string key, string defaultValue) {
			object value = GetObjectFromJson(dict, key, null);
			return value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : defaultValue;
		}
	}
}
