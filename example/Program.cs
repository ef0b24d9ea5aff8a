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
		// The game's start: the SDK's ad and push managers, once a run, before the first scene.
		AdsManager.Initialize();
		RGPushNotificationManager.Initialize();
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

	// Runs one command; false ends the session.
	public static bool Execute(string line)
	{
		string[] words = line.Split(' ', 2);
		string rest = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "tap": Tap(rest); break;
			case "send": Send(rest); break;
			case "key": Input.SetKeyDown(rest); Frame(); break;
			case "wait": Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
			case "show": Console.WriteLine(UIScreen.Dump() + World()); break;
			case "quit": Frame(); EngineLoop.Quit(); return false;
			default: Console.WriteLine("unknown command: " + words[0]); break;
		}
		return true;
	}

	// A path may end in "#n" for the n-th of the siblings that share its name (from 0).
	static GameObject Find(string path)
	{
		string[] parts = path.Split('#');
		GameObject go = GameObject.Find(parts[0]);
		if (go != null && parts.Length > 1 && go.transform.parent != null)
		{
			Transform parent = go.transform.parent;
			string name = go.name;
			int index = int.Parse(parts[1]);
			go = null;
			for (int i = 0; i < parent.childCount && go == null; i++)
				if (parent.GetChild(i).name == name && index-- == 0)
					go = parent.GetChild(i).gameObject;
		}
		if (go == null)
			Console.WriteLine("not found: " + path);
		return go;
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
			return;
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

	static void Send(string rest)
	{
		string[] words = rest.Split(' ', 3);
		GameObject go = words.Length > 1 ? Find(words[0]) : null;
		if (go == null)
			return;
		if (words.Length > 2 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
			go.SendMessage(words[1], number);
		else if (words.Length > 2)
			go.SendMessage(words[1], words[2]);
		else
			go.SendMessage(words[1]);
		Frame();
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
