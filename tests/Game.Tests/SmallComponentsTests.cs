/*
 * Exercises small MonoBehaviours one at a time. Each test creates GameObjects, adds a component,
 * sets its fields and advances with EngineLoop.Frame. It then checks transforms, active flags,
 * written files or registrations. The constructor resets the loop so objects from one test never
 * run in the next.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The small components, run through the engine stand-in's loop.
public class SmallComponentsTests
{
	public SmallComponentsTests() { EngineLoop.Reset(); }

	[Fact]
	public void ClampPositionPutsItsObjectBack()
	{
		// Local mode resets localPosition. World mode, under a parent at (1, 0, 0), resets the
		// world position instead, which leaves its local position at (-1, 0, 0).
		ClampPosition local = new GameObject("local").AddComponent<ClampPosition>();
		ClampPosition world = new GameObject("world").AddComponent<ClampPosition>();
		world.space = Space.World;
		world.transform.parent = new GameObject("parent").transform;
		world.transform.parent.position = new Vector3(1, 0, 0);
		// One frame runs before the positions are moved; the second frame puts both back to zero.
		EngineLoop.Frame(0.1f);
		local.transform.localPosition = new Vector3(5, 0, 0);
		world.transform.position = new Vector3(0, 7, 0);
		EngineLoop.Frame(0.1f);
		Assert.Equal(Vector3.zero, local.transform.localPosition);
		Assert.Equal(Vector3.zero, world.transform.position);
	}

	[Fact]
	public void ToggleGameObjectActiveSetsTargetOrItself()
	{
		GameObject target = new GameObject("target");
		ToggleGameObjectActive withTarget = new GameObject("a").AddComponent<ToggleGameObjectActive>();
		// With go set, startActive false hides the target and leaves the component's own object
		// active; without go, the component hides itself.
		withTarget.go = target;
		withTarget.startActive = false;
		ToggleGameObjectActive self = new GameObject("b").AddComponent<ToggleGameObjectActive>();
		self.startActive = false;
		EngineLoop.Frame(0.1f);
		Assert.False(target.activeSelf);
		Assert.True(withTarget.gameObject.activeSelf);
		Assert.False(self.gameObject.activeSelf);
		// ToggleActive flips the hidden target back on.
		withTarget.ToggleActive();
		Assert.True(target.activeSelf);

		// An object that starts inactive has not run Start: the toggle still acts on itself.
		ToggleGameObjectActive hidden = new GameObject("c").AddComponent<ToggleGameObjectActive>();
		hidden.gameObject.SetActive(false);
		hidden.ToggleActive();
		Assert.True(hidden.gameObject.activeSelf);
	}

	[Fact]
	public void ScreenshotKeyWritesNumberedCaptures()
	{
		// The working directory is swapped for a fresh temp folder and restored in finally, even
		// if an assertion fails.
		string old = Directory.GetCurrentDirectory();
		string dir = Directory.CreateTempSubdirectory().FullName;
		try
		{
			Directory.SetCurrentDirectory(dir);
			new GameObject("cam").AddComponent<ScreenshotCapture>();
			EngineLoop.Frame(0.1f);
			// Without the Screenshots folder a key press writes nothing under the temp folder.
			// Once it exists, captures are numbered from 1, so two presses give Capture1 and
			// Capture2 and no Capture0.
			Input.SetKeyDown("s");
			EngineLoop.Frame(0.1f);
			Assert.Empty(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
			Directory.CreateDirectory("C:/Screenshots");
			Input.SetKeyDown("s");
			EngineLoop.Frame(0.1f);
			Input.SetKeyDown("s");
			EngineLoop.Frame(0.1f);
			Assert.True(File.Exists("C:/Screenshots/Capture1.png"));
			Assert.True(File.Exists("C:/Screenshots/Capture2.png"));
			Assert.False(File.Exists("C:/Screenshots/Capture0.png"));
		}
		finally
		{
			Directory.SetCurrentDirectory(old);
		}
	}

	[Fact]
	public void ClickControllerFindsItsCameraAndRegisters()
	{
		// clickControls is static, so it is cleared first to check registration from this test
		// alone.
		ClickControllerScript.clickControls.Clear();
		Camera main = new GameObject("Main").AddComponent<Camera>();
		main.gameObject.tag = "MainCamera";
		Camera no = new GameObject("NO").AddComponent<Camera>();
		Camera ui = new GameObject("UI").AddComponent<Camera>();
		// The controller under the camera named NO takes the main camera instead of its parent;
		// the one under UI takes its parent camera.
		ClickControllerScript underNo = new GameObject("underNo").AddComponent<ClickControllerScript>();
		underNo.transform.parent = no.transform;
		ClickControllerScript underUi = new GameObject("underUi").AddComponent<ClickControllerScript>();
		underUi.transform.parent = ui.transform;
		EngineLoop.Frame(0.1f);
		Assert.Same(main, underNo.cam);
		Assert.Same(ui, underUi.cam);
		// The controller adds a trigger BoxCollider at least 0.025 deep, registers itself in
		// clickControls and starts Idle.
		BoxCollider box = underUi.collide as BoxCollider;
		Assert.True(box.isTrigger);
		Assert.True(box.size.z >= 0.025f);
		Assert.Contains(underUi, ClickControllerScript.clickControls);
		Assert.Equal(ClickControllerScript.ClickStates.Idle, underUi.state);

		// No camera tagged as main: any camera that renders the layer.
		EngineLoop.Reset();
		Camera only = new GameObject("Only").AddComponent<Camera>();
		ClickControllerScript loose = new GameObject("loose").AddComponent<ClickControllerScript>();
		EngineLoop.Frame(0.1f);
		Assert.Same(only, loose.cam);
	}

	[Fact]
	public void DecorationInfoGetFindsTheFirstMatch()
	{
		// Get returns the first entry with the name even when a later one shares it with another
		// type; no match or an empty list gives null.
		DecorationInfo first = new DecorationInfo("a", 1, 1, false, null, DecorationInfo.DecorationType.Decoration);
		List<DecorationInfo> list = new List<DecorationInfo> { first, new DecorationInfo("a", 2, 2, false, null, DecorationInfo.DecorationType.Path) };
		Assert.Same(first, DecorationInfo.Get(list, "a"));
		Assert.Null(DecorationInfo.Get(list, "b"));
		Assert.Null(DecorationInfo.Get(new List<DecorationInfo>(), "a"));
	}
}
