using System;
using System.IO;
using UnityEngine;

// The setup the tests share: a new game in its own data folder, the park scene of the start
// loaded and run through the engine loop, taps on its UI and on its world objects.
public static class TestPark
{
	static float step = 0.1f;

	public static MainControlScript Main => MainControlScript.Instance;
	public static ParkSceneScript Park => MainControlScript.parkSceneController;

	// A new game: its own data folder (returned) and an empty engine, on a device with a network
	// (a test of the offline device sets GAME_OFFLINE=1 itself).
	public static string NewGame()
	{
		string dir = Path.Combine(Path.GetTempPath(), "GameTests_" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		Environment.SetEnvironmentVariable("GAME_OFFLINE", "0");
		EngineLoop.Reset();
		return dir;
	}

	// Builds the park scene (its objects wake), then runs `frames` frames of `step` seconds, the
	// time a frame of Frames, Tap and TapUi takes until the next load. tourDone: a save whose
	// guided tour was finished before; the tour locks the UI and holds the camera, the characters,
	// the buildings' taps, the quest menus and popups.
	public static void Load(bool tourDone = false, int frames = 0, float step = 0.1f)
	{
		TestPark.step = step;
		if (tourDone)
			Client.SetBool("Tutorial_initialParkComplete", true);
		// Handlers of the scenes destroyed by Reset are not left behind; the quest-completed
		// popup's, which a tour left unfinished by an earlier test takes off, is there once.
		GameInputClass.OnGetEscapeKeyUp = null;
		LevelUpMenuScript.queuedLevels.Clear();
		QuestManager.OnCompletedCallback -= QuestCompletedMenu.OnQuestCompleted;
		QuestManager.OnCompletedCallback += QuestCompletedMenu.OnQuestCompleted;
		ParkScene.Register();
		Application.LoadLevel("Park");
		Frames(frames);
	}

	// The game started again on the same save.
	public static void Restart(bool tourDone = false, int frames = 0)
	{
		EngineLoop.Reset();
		Load(tourDone, frames);
	}

	public static void Frames(int n) => Frames(n, step);

	public static void Frames(int n, float dt)
	{
		for (int i = 0; i < n; i++)
			EngineLoop.Frame(dt);
	}

	public static void TapUi(Transform root, string name)
	{
		UICamera.Tap(root.FindRecursive(name).gameObject);
		Frames(2);
	}

	// A tap on a world object through the pointer, as the start does it.
	public static void Tap(GameObject go)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(go.collider.bounds.center);
		Input.SetMouse(screen, true);
		Frames(1);
		Input.SetMouse(screen, false);
		Frames(1);
	}
}
