// The start: does the engine's part that Unity would do — loads the park scene, runs the player
// loop in real time and feeds it the taps, keys and waits typed on standard input, one a line.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
	const float FrameSeconds = 1f / 30f;
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static double lastFrame;

	public static int Main()
	{
		ParkScene.Register();
		// The game's start: the SDK's ad and push managers and its ad object (kept across loads),
		// once a run, before the first scene.
		AdsManager.Initialize();
		RGPushNotificationManager.Initialize();
		new GameObject("RGMainMenuAdSDK").AddComponent<RGMainMenuAdSDK>();
		Application.LoadLevel("Park");
		Run(0.5f);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			if (!Execute(line))
				break;
		}
		return 0;
	}

	// Runs one command; false ends the session. A tap or a button's message comes a frame after
	// the screen the user saw, as on a device.
	public static bool Execute(string line)
	{
		string[] words = line.Split(' ', 2);
		string rest = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "tap": Frame(); Tap(rest); break;
			case "send": Frame(); Send(rest); break;
			case "key": Input.SetKeyDown(rest); Frame(); break;
			case "wait": Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
			case "show": Console.WriteLine(UIScreen.Dump() + World()); break;
			case "quit": Frame(); EngineLoop.Quit(); return false;
			default: Console.WriteLine("unknown command: " + words[0]); break;
		}
		return true;
	}

	// Any part of a path may end in "#n" for the n-th of the siblings that share its name (from 0).
	static GameObject Find(string path)
	{
		Transform t = null;
		foreach (string part in path.Split('/'))
		{
			string[] name = part.Split('#');
			t = t == null ? GameObject.Find(name[0])?.transform : t.Find(name[0]);
			if (t == null)
				return null;
			if (name.Length > 1 && t.parent != null)
			{
				Transform parent = t.parent;
				int index = int.Parse(name[1]);
				t = null;
				for (int i = 0; i < parent.childCount && t == null; i++)
					if (parent.GetChild(i).name == name[0] && index-- == 0)
						t = parent.GetChild(i);
			}
		}
		return t?.gameObject;
	}

	// The world's part of the screen: each object a tap can hit there, by path.
	static string World()
	{
		string text = "";
		foreach (Collider c in UnityEngine.Object.FindObjectsOfType<Collider>())
			if (c.enabled && c.GetComponentInParent<UIPanel>() == null)
			{
				string path = c.name;
				for (Transform t = c.transform.parent; t != null; t = t.parent)
					path = t.name + "/" + path;
				text += "world: " + path + "\n";
			}
		return text;
	}

	// A tap on a UI object goes through NGUI's camera; a tap on the world through the pointer.
	static void Tap(string path)
	{
		GameObject go = Find(path);
		if (go == null)
		{
			Console.WriteLine("not found: " + path);
			return;
		}
		if (go.GetComponentInParent<UIPanel>() != null || go.GetComponent<UIWidget>() != null)
		{
			UICamera.Tap(go);
			Frame();
			return;
		}
		Vector3 screen = Camera.main.WorldToScreenPoint(go.collider != null ? go.collider.bounds.center : go.transform.position);
		Input.SetMouse(screen, true);
		Frame();
		Input.SetMouse(screen, false);
		Frame();
	}

	// The path is the longest run of words that names an object; the method and its argument follow.
	static void Send(string rest)
	{
		string[] words = rest.Split(' ');
		for (int n = words.Length - 1; n > 0; n--)
		{
			GameObject go = Find(string.Join(" ", words, 0, n));
			if (go == null)
				continue;
			string arg = string.Join(" ", words, n + 1, words.Length - n - 1);
			if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
				go.SendMessage(words[n], number);
			else if (arg.Length > 0)
				go.SendMessage(words[n], arg);
			else
				go.SendMessage(words[n]);
			Frame();
			return;
		}
		Console.WriteLine("not found: " + rest);
	}

	// Runs the loop in real time for the given seconds.
	static void Run(float seconds)
	{
		double end = clock.Elapsed.TotalSeconds + seconds;
		do
		{
			Frame();
			double left = end - clock.Elapsed.TotalSeconds;
			if (left > 0)
				Thread.Sleep(TimeSpan.FromSeconds(Math.Min(left, FrameSeconds)));
		}
		while (clock.Elapsed.TotalSeconds < end);
	}

	static void Frame()
	{
		double now = clock.Elapsed.TotalSeconds;
		EngineLoop.Frame((float)Math.Max(now - lastFrame, 0.001));
		lastFrame = now;
	}
}
