// Stand-in for the Unity engine (UnityEngine): the static services: Debug (to standard output), PlayerPrefs (a JSON
// file under persistentDataPath), Application (paths, the network, scene loading, a blank PNG for CaptureScreenshot), Resources
// (text assets from the Resources folder beside the program, blank placeholders for art), Input (set by the host each
// frame), Screen, SystemInfo, Random, the inspector attributes and enums, and the empty UnityEngine.UI namespace.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild => false;
		public static void Log(object message) => Write("", message);
		public static void Log(object message, Object context) => Write("", message);
		public static void LogWarning(object message) => Write("[warning] ", message);
		public static void LogError(object message) => Write("[error] ", message);
		public static void LogError(object message, Object context) => Write("[error] ", message);
		public static void LogException(Exception exception)
		{
			var at = exception.StackTrace?.Split('\n')[0].Trim();
			Write("[error] ", exception.GetType().FullName + ": " + exception.Message + (at == null ? "" : " (" + at + ")"));
		}
		static void Write(string prefix, object message) => Console.WriteLine(prefix + (message ?? "Null"));
	}

	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
		}
		static Store store;
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
		static Store S => store ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();

		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
		public static int GetInt(string key, int defaultValue) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetString(string key, string value) { Remove(key); S.strings[key] = value; Save(); }
		public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Save(); }
		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(S));
		static void Remove(string key) { S.strings.Remove(key); S.ints.Remove(key); }
		internal static void Reset() => store = null;
	}

	public static class Application
	{
		// $GAME_DATA_DIR or ./save, as a full path; the folder is made.
		public static string persistentDataPath
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				var path = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "./save" : dir);
				Directory.CreateDirectory(path);
				return path;
			}
		}
		// The device's network: none with GAME_OFFLINE=1, there with GAME_OFFLINE=0, else the machine's.
		public static NetworkReachability internetReachability
		{
			get
			{
				var offline = Environment.GetEnvironmentVariable("GAME_OFFLINE");
				bool reachable = offline != "1" && (offline == "0" || System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable());
				return reachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
			}
		}
		public static bool isPlaying => true;
		public static bool isEditor => false;

		// Runs the builder the host registered with EngineLoop.RegisterScene; LoadLevel first destroys the scene
		// objects not kept by DontDestroyOnLoad.
		public static void LoadLevel(string name) => EngineLoop.Load(name, false);
		// Done at once.
		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			EngineLoop.Load(name, true);
			return new AsyncOperation();
		}

		// A white PNG of the screen's size times superSize.
		public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 0);
		public static void CaptureScreenshot(string filename, int superSize)
		{
			var dir = Path.GetDirectoryName(Path.GetFullPath(filename));
			if (!Directory.Exists(dir)) { Debug.LogWarning("Could not save screenshot " + filename + ": folder " + dir + " does not exist"); return; }
			int scale = Math.Max(1, superSize), w = Screen.width * scale, h = Screen.height * scale;
			var pixels = new MemoryStream();
			using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + w * 3];
				Array.Fill(row, (byte)255);
				row[0] = 0;
				for (int y = 0; y < h; y++) z.Write(row);
			}
			using var f = File.Create(filename);
			f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new byte[13];
			BigEndian(header, 0, (uint)w);
			BigEndian(header, 4, (uint)h);
			header[8] = 8;
			header[9] = 2;
			Chunk(f, "IHDR", header);
			Chunk(f, "IDAT", pixels.ToArray());
			Chunk(f, "IEND", new byte[0]);
		}
		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[12 + data.Length];
			BigEndian(b, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			BigEndian(b, 8 + data.Length, ~crc);
			s.Write(b);
		}
		static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// Text from <program folder>/Resources/<path>.json|.txt|.bytes; for anything else a blank asset named after the
		// path, the same one for each load. A prefab is an asset: Instantiate it to get a scene object.
		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(TextAsset)) return (T)Cached("text:" + path, () => Text(path));
			var blankName = path.Substring(path.LastIndexOf('/') + 1);
			if (typeof(T) == typeof(GameObject)) return (T)Cached("prefab:" + path, () => new GameObject(blankName, true));
			return (T)Cached(typeof(T).FullName + ":" + path, () => {
				var o = (Object)Activator.CreateInstance(typeof(T));
				o.name = blankName;
				return o;
			});
		}
		static Object Cached(string key, Func<Object> make)
		{
			if (!assets.TryGetValue(key, out var o)) assets[key] = o = make();
			return o;
		}
		static TextAsset Text(string path)
		{
			foreach (var ext in new[] { ".json", ".txt", ".bytes" })
			{
				var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
			}
			return null;
		}
		internal static void Reset() => assets.Clear();
	}

	// Set by the host before each EngineLoop.Frame; the one-frame states (key and button down/up) clear after it.
	public static class Input
	{
		static readonly HashSet<string> down = new HashSet<string>();
		static bool mouseHeld, mouseDown, mouseUp;
		static Touch[] touchList = new Touch[0];

		public static void SetKeyDown(string name) => down.Add(name);
		public static void SetMouse(Vector3 screenPosition, bool buttonDown)
		{
			mousePosition = screenPosition;
			if (buttonDown && !mouseHeld) mouseDown = true;
			if (!buttonDown && mouseHeld) mouseUp = true;
			mouseHeld = buttonDown;
		}
		public static void SetTouches(params Touch[] touches) => touchList = touches;

		public static Vector3 mousePosition { get; private set; }
		public static bool GetKeyDown(string name) => down.Contains(name);
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
		public static int touchCount => touchList.Length;
		public static Touch GetTouch(int index) => touchList[index];

		internal static void EndFrame() { down.Clear(); mouseDown = mouseUp = false; }
		internal static void Reset()
		{
			EndFrame();
			mouseHeld = false;
			mousePosition = Vector3.zero;
			touchList = new Touch[0];
		}
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
	}

	// The host may set the size.
	public static class Screen
	{
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
	}

	public static class SystemInfo
	{
		// The machine's memory in MB.
		public static int systemMemorySize
		{
			get
			{
				try
				{
					foreach (var line in File.ReadLines("/proc/meminfo"))
						if (line.StartsWith("MemTotal:")) return (int)(long.Parse(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]) / 1024);
				}
				catch (IOException) { }
				catch (UnauthorizedAccessException) { }
				return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
			}
		}
	}

	public static class Random
	{
		static readonly System.Random rng = new System.Random();
		public static float value => (float)rng.NextDouble();
		public static float Range(float min, float max) => min + value * (max - min);
		public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min;
		public static Vector2 insideUnitCircle
		{
			get { while (true) { var v = new Vector2(value * 2 - 1, value * 2 - 1); if (v.sqrMagnitude <= 1) return v; } }
		}
	}

	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
	public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

	public enum Space { World = 0, Self = 1 }
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }
}

// Empty, so that `using UnityEngine.UI;` compiles (the game's UI is NGUI).
namespace UnityEngine.UI
{
	public static class UnityUINamespaceMarker { }
}
