/*
 * Checks the camera: screenshot mode swapping the HUD and raising limits, pinch zoom held within
 * the range of the current mode, and the close-up that flies the camera to a character and back.
 * Range measures the distance along the view ray to the ground, and Pinch feeds two synthetic
 * touches for one frame, so each zoom check reads the distance after a single pinch. The folder
 * that NewGame returns is kept to find the picture written.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestPark;

// Camera (screenshot) mode, the close-up on a character: the park built by the example's builders.
public class CameraTests
{
	/// <summary>
	/// Field initialisers run before the constructor body, so the new game exists before Load.
	/// </summary>
	readonly string dir = NewGame();

	public CameraTests()
	{
		Load(true, 3);
	}

	[Fact]
	public void CameraModeHidesTheHudRaisesTheLimitsTakesAPictureAndRestores()
	{
		float range = Main.maxCamRange, farClip = Camera.main.farClipPlane;
		Park.SendMessage("OpenScreenShotMode");
		Assert.Equal(ParkSceneScript.ParkSceneStates.Camera, Park.parkState);
		Assert.True(Park.CameraModeButtons.activeInHierarchy);
		Assert.False(Park.NormalModeButtons.activeInHierarchy);
		Assert.False(Park.topBarPanel.gameObject.activeInHierarchy);
		// Camera mode raises the zoom limit to the plugin setting and doubles the far clip plane;
		// exiting restores both.
		Assert.Equal(new[] { (float)Plugins.m.screenshot_max_zoom, farClip * 2 }, new[] { Main.maxCamRange, Camera.main.farClipPlane });

		Park.SendMessage("TakePicture");
		// The buttons hide at once and return after two frames, with exactly one Snapshot file
		// written.
		Assert.False(Park.CameraModeButtons.activeSelf);
		Frames(2);
		Assert.True(Park.CameraModeButtons.activeSelf);
		Assert.Single(Directory.GetFiles(dir, "Snapshot_*.png"));

		Park.SendMessage("ExitScreenShotMode");
		Assert.Equal(ParkSceneScript.ParkSceneStates.Normal, Park.parkState);
		Assert.Equal(new[] { range, farClip }, new[] { Main.maxCamRange, Camera.main.farClipPlane });
		Assert.False(Park.CameraModeButtons.activeSelf);
		Assert.True(Park.topBarPanel.gameObject.activeInHierarchy);
	}

	// The distance from the camera to the ground point at the centre of its view.
	static float Range()
	{
		Transform cam = Main.CameraToDrag.transform;
		// Height over the ground at y 0 divided by the downward part of the view direction: at
		// height 10 looking 30° down, forward.y is -0.5 and the range is 20.
		return -cam.position.y / cam.forward.y;
	}

	// Two touches from `from` pixels apart to `to` apart, for one frame.
	static void Pinch(float from, float to)
	{
		// The touches sit either side of x 500, `to` apart, with deltas that mean they came from
		// `from` apart: from 100 to 10, each moved 45 inward.
		Input.SetTouches(new Touch { position = new Vector2(500 - to / 2, 400), deltaPosition = new Vector2((from - to) / 2, 0) },
			new Touch { position = new Vector2(500 + to / 2, 400), deltaPosition = new Vector2((to - from) / 2, 0) });
		Frames(1);
		// Cleared so the frames after see no touches.
		Input.SetTouches();
	}

	[Fact]
	public void PinchZoomStaysWithinTheLimitOfTheMode()
	{
		// A strong pinch-in clamps at the mode's maximum; spreading the touches from 100 to 200
		// halves the range from there.
		Pinch(100, 10);
		Assert.Equal(Main.maxCamRange, Range(), 3);
		Pinch(100, 200);
		Assert.Equal(Main.maxCamRange / 2, Range(), 3);
		// With no camera control the pinch is ignored.
		Main.SetCamState(MainControlScript.CamState.NoControl);
		Pinch(100, 10);
		Assert.Equal(Main.maxCamRange / 2, Range(), 3);
		Main.SetCamState(MainControlScript.CamState.Normal);

		Park.SendMessage("OpenScreenShotMode");
		Pinch(100, 10);
		Assert.Equal(Plugins.m.screenshot_max_zoom, Range(), 3);
		Park.SendMessage("ExitScreenShotMode");
		// After leaving camera mode, a pinch that changes nothing brings the range back to the
		// normal maximum.
		Pinch(100, 100);
		Assert.Equal(Main.maxCamRange, Range(), 3);
	}

	static TasksMenuScript Tasks { get { return UnityEngine.Object.FindObjectOfType<TasksMenuScript>(); } }

	static ddCharacter Character(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<ddCharacter>().First(entry => entry.data["Display Name"] == name);
	}

	static bool Shown(ddCharacter ch)
	{
		// True only when every renderer under the character, inactive ones included, is enabled.
		return ch.GetComponentsInChildren<Renderer>(true).All(entry => entry.enabled);
	}

	[Fact]
	public void CloseUpMovesTheCameraToTheCharactersSettingAndBack()
	{
		Transform cam = Main.CameraToDrag.transform;
		Vector3 start = cam.position;
		ddCharacter jase = Character("Jase"), willie = Character("Willie");
		// Opening the task menu on a character starts the close-up and takes camera control away.
		Tasks.OpenMenu(jase);
		Assert.Equal(ParkSceneScript.ParkSceneStates.CharacterCloseUp, Park.parkState);
		Assert.Equal(MainControlScript.CamState.NoControl, Main.camState);
		// After four frames the camera is on its way and the others are still drawn; after nine it
		// is at the setting's distance, the top bar is faded and the others are hidden.
		Frames(4);
		Assert.NotEqual(start, cam.position);
		Assert.True(Shown(willie));
		Frames(5);
		Assert.Equal(new Vector3(1f, 2.5f, 4.5f).magnitude, Vector3.Distance(cam.position, jase.transform.position), 3);
		Assert.Equal(0f, Park.topBarPanel.alpha);
		Assert.True(Shown(jase));
		Assert.False(Shown(willie));

		Tasks.CloseButton();
		// Closing flies back to the starting point and restores state and control.
		Frames(10);
		Assert.Equal(start, cam.position);
		Assert.Equal(ParkSceneScript.ParkSceneStates.Normal, Park.parkState);
		Assert.Equal(MainControlScript.CamState.Normal, Main.camState);
		Assert.True(Shown(willie));
	}

	[Fact]
	public void ZoomIsRefusedWhileZoomingAndOtherCharactersGetTheFirstSetting()
	{
		Transform cam = Main.CameraToDrag.transform;
		ddCharacter willie = Character("Willie");
		int finished = 0, refused = 0;
		// The second call arrives while the first zoom runs, so it is refused and its callback
		// never runs; Willie gets the distance of offset 0, 3, 6, not Jase's.
		Park.DoCameraZoomInOnCharacter(willie, Tasks.npcCameraSettings, () => finished++);
		Park.DoCameraZoomInOnCharacter(willie, Tasks.npcCameraSettings, () => refused++);
		Frames(8);
		Assert.Equal(new[] { 1, 0 }, new[] { finished, refused });
		Assert.Equal(new Vector3(0f, 3f, 6f).magnitude, Vector3.Distance(cam.position, willie.transform.position), 3);
	}
}
