/*
 * Plays the new-game guided tour and the later feature tours as scripted input. Taps and messages
 * go through Program.Execute by scene path, with two frames after each. A step counts as shown
 * when its Tutorial_ child of ParkSceneTutorial is active. Restart with no arguments gives the
 * fresh-game tour, while Restart(true, 5) starts past it. Popup permission, camera control,
 * building clicks and saved client flags show whether the lock-down is on. Tutorial.skipTutorials
 * is static and reset in Dispose, so one test's setting never reaches the next.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestPark;

// The guided tour of a new game, its lock-down and the feature tours.
public class TutorialTests : IDisposable
{
	/// <summary>
	/// Steps holds the tour's step objects; Dialog and Grid are built on Center.
	/// </summary>
	const string Steps = "GUI/Tutorial Camera/";
	const string Center = "GUI/Camera/OtherNormalModeButtons/Anchor Center/";
	const string Dialog = Center + "CharacterDialogMenu/Root/";
	const string Grid = Center + "TimerSpeedUpMenu/Root/uiSpeedUpItems/Scroll/Grid/";

	public TutorialTests()
	{
		NewGame();
	}

	public void Dispose()
	{
		Tutorial.skipTutorials = false;
	}

	static void Tap(string path)
	{
		Run("tap " + path);
	}

	static void Run(params string[] commands)
	{
		foreach (string command in commands)
		{
			Program.Execute(command);
			Frames(2);
		}
	}

	/// <summary>
	/// A step that was never created reads the same as a hidden one.
	/// </summary>
	static bool Shown(string step)
	{
		Transform t = ParkSceneTutorial.Ref.transform.Find("Tutorial_" + step);
		return t != null && t.gameObject.activeSelf;
	}

	/// <summary>
	/// Opens the speed-up popup with a callback that only sets a flag, then closes every popup; the
	/// flag tells whether popups are let through at this moment.
	/// </summary>
	static bool PopupOpens()
	{
		bool opened = false;
		Popup.Open("TimerSpeedUpMenu", popup => opened = true, null);
		Popup.CloseAll("test");
		return opened;
	}

	// The taps of the tour as a player types them: the steps' buttons, the HUD's messages, the
	// menus' buttons, the highlight and the path markers on the ground.
	[Fact]
	public void NewGameTourRunsStepByStepThenRestoresTheParkAndIsNotRepeated()
	{
		// A fresh game starts locked: no camera control, buildings not clickable and only the
		// first step shown.
		Restart(frames: 5);
		Assert.Equal(MainControlScript.CamState.NoControl, Main.camState);
		Assert.False(ConcessionScript.clickable);
		Assert.True(Shown("Initial1"));
		Assert.False(Shown("Initial2"));
		Assert.NotNull(GameObject.Find("beaver-dam-busters(Clone)"));

		// Jase walks off from the cabin's door, where the three start; Willie and Phil are held.
		Frames(20);
		// Running Willie's dialog to its end brings up Initial2, whose arrow follows the Quest
		// Button.
		Tap("Willie");
		Assert.True(CharacterDialogMenu.Ref.isOpen);
		while (CharacterDialogMenu.Ref.isOpen)
			Tap(Dialog + "Next Button");
		Assert.True(Shown("Initial2"));
		Assert.Equal("Quest Button", ParkSceneTutorial.Ref.transform.Find("Tutorial_Initial2/Arrow Pointing").GetComponent<FollowTransform>().toFollow.name);
		Tap("GUI/Camera/uiNormalMode/Anchor Bottom Left/Quest Button");
		Tap(Steps + "Tutorial_Initial3/Button");
		// After Initial3 the beaver-dam-busters clone is gone and Willie's walk script is enabled.
		Assert.Null(GameObject.Find("beaver-dam-busters(Clone)"));
		Assert.True(GameObject.Find("Willie").GetComponent<ddCharacter>().npcWalkScript.enabled);

		// The second building: bought from the store the tour shows, placed on the highlight, its
		// construction sped up with the item bought on the speed-up popup's first row.
		Assert.True(Park.btn_Store.gameObject.activeSelf);
		Run("send " + Center + "StoreMenu OpenMenu", "tap " + Center + "StoreMenu/Root/ItemsTab/" + ParkSceneTutorial.BuildingId2 + "/ButtonBuy",
			"tap Layout/Placeables/Place Building Highlight(Clone)", "send Park ConfirmEditButton", "send Park CancelEditButton",
			"tap Layout/Placeables/" + ParkSceneTutorial.BuildingId2 + "_1", "tap " + Center + "BuildingUpgradingMenu/Root/ButtonSpeedUp");
		// The shop stands at (32, 0, 26) after the tap on the highlight and the confirm.
		ConcessionData shop = Main.concessionDatas.Single(c => c.toolId == ParkSceneTutorial.BuildingId2);
		Assert.Equal(new Vector3(32f, 0f, 26f), shop.sceneObject.transform.localPosition);
		DateTime finish = (DateTime)shop.constructionFinishTime;
		// The item bought on row 1 and then used moves the finish 0.25 minutes earlier. The
		// lock-down still keeps buildings unclickable and popups refused.
		Run("tap " + Grid + "ItemTemplate#1/PurchaseButton", "send " + Center + "PurchaseConfirmMenu ConfirmButton", "tap " + Grid + "ItemTemplate#1/UseSpeedUp");
		Assert.Equal(finish.AddMinutes(-0.25), (DateTime)shop.constructionFinishTime);
		Assert.False(ConcessionScript.clickable);
		Assert.False(PopupOpens());
		foreach (string step in "13 14a 14".Split(' '))
			Tap(Steps + "Tutorial_Initial" + step + "/Button");

		// Paths mode through the buttons the steps show; a skipped dialog is logged; a tile on each
		// path step's marker.
		Run("send Park EditButton", "send Park PathsButton");
		Assert.Equal(ParkSceneScript.ParkSceneStates.EditPaths, Park.parkState);
		// Console output is captured around the skip tap to find the FTUE metric line written for
		// it.
		StringWriter log = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(log);
		Tap(Dialog + "SkipDialogButton");
		Console.SetOut(stdout);
		Assert.Contains("FTUE | Paths1_Dialog_Skipped;FTUE_1", log.ToString());
		// Each of the six path steps shows its marker, and a tap on it moves to the next. After
		// the sixth no marker remains and the park is back in Normal state.
		for (int i = 1; i <= 6; i++)
		{
			Assert.True(Shown("Paths" + i));
			Tap("Path Placement Indicator(Clone)");
		}
		Assert.Null(GameObject.Find("Path Placement Indicator(Clone)"));
		Assert.Equal(ParkSceneScript.ParkSceneStates.Normal, Park.parkState);
		Tap(Dialog + "Next Button");
		foreach (string step in "17 18 19 20".Split(' '))
			Tap(Steps + "Tutorial_Initial" + step + "/Button");
		// Camera control stays off through step 20 and returns only with step 21. That step also
		// unlocks clicks, the store and popups, and saves the completion flag.
		Assert.Equal(MainControlScript.CamState.NoControl, Main.camState);
		Tap(Steps + "Tutorial_Initial21/Button");

		Assert.Equal(MainControlScript.CamState.Normal, Main.camState);
		Assert.True(ConcessionScript.clickable);
		Assert.True(Park.btn_Store.gameObject.activeSelf);
		Assert.True(PopupOpens());
		Assert.True(Client.GetBool("Tutorial_initialParkComplete"));

		// A restart with the flag saved skips the tour: the camera is free, Paths1 no longer
		// exists and Initial1 is hidden.
		Restart(frames: 5);
		Assert.Equal(MainControlScript.CamState.Normal, Main.camState);
		Assert.Null(ParkSceneTutorial.Ref.transform.Find("Tutorial_Paths1"));
		Assert.False(Shown("Initial1"));
	}

	[Fact]
	public void PopupsAreRefusedDuringTheLockDown()
	{
		Restart(frames: 5);
		Assert.False(PopupOpens());
	}

	[Fact]
	public void SkipFlagMarksTheTourDoneAndStartsNoStep()
	{
		// With skipTutorials set before a restart, the tour is marked complete and no tutorial is
		// active, inactive children included in the search.
		Tutorial.skipTutorials = true;
		Restart(frames: 5);
		Assert.Equal(MainControlScript.CamState.Normal, Main.camState);
		Assert.True(Client.GetBool("Tutorial_initialParkComplete"));
		Assert.DoesNotContain(ParkSceneTutorial.Ref.GetComponentsInChildren<Tutorial>(true), tut => tut.gameObject.activeSelf);
	}

	[Fact]
	public void AfterTheTourAFeatureTourWaitsForItsConditionAndEachStepForTheOneBefore()
	{
		Restart(true, 5);
		Assert.True(ConcessionScript.clickable);
		Assert.True(PopupOpens());
		Assert.False(Shown("Kitchen1"));

		// A completed kitchen quest is the condition: Kitchen1 shows two frames later, and
		// Kitchen2 only after Kitchen1's button.
		Quest kitchen = new Quest("char_jase", ParkSceneTutorial.KitchenTutQuestTrigger);
		kitchen.SetState(QuestState.completed);
		Main.quests.Add(kitchen);
		Frames(2);
		Assert.True(Shown("Kitchen1"));
		Assert.False(Shown("Kitchen2"));
		Tap(Steps + "Tutorial_Kitchen1/Button");
		Assert.True(Shown("Kitchen2"));
	}

	[Fact]
	public void LandExpansionAndCharacterLocateToursStartWhenTheirQuestsAreAccepted()
	{
		Restart(true, 5);
		QuestManager.GetAvailableQuest("8793dc5f-ab45-461d-a756-e90ad096ee67").SetState(QuestState.completed);
		// XP is raised by exactly the gap to XPForNextLevel(1); with 3 XP and a threshold of 10,
		// the adjustment is 7.
		Main.AdjustXP(MainControlScript.XPForNextLevel(1) - Main.PlayerXP);
		// The level-up may draw a random recurring quest that holds Willie or Phil; none here.
		Main.quests.RemoveAll(q => !string.IsNullOrEmpty(q.data["Recurring Quest Type"]));
		QuestManager.RefreshQuests(false);
		Frames(2);
		// Neither tour starts while the quests are only available; each waits for its own
		// acceptance.
		Assert.False(Shown("LandExpansion0"));
		Assert.False(Shown("CharacterLocateMenu1"));

		// Willie, done with the welcome, and Phil offer them at level 2.
		QuestManager.AcceptQuest(QuestManager.GetAvailableQuest("8793dc5f-ab45-461d-a756-e90ad096ee67"));
		Frames(2);
		Assert.True(Shown("LandExpansion0"));
		Assert.False(Shown("CharacterLocateMenu1"));
		QuestManager.AcceptQuest(QuestManager.GetAvailableQuest("c37757da-616f-4055-96db-1e157395ba64"));
		Frames(2);
		Assert.True(Shown("CharacterLocateMenu1"));
	}

	[Fact]
	public void LevelsTwoAndThreeLogTheirFtueMetrics()
	{
		Restart(true, 5);
		StringWriter log = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(log);
		// One XP adjustment up to XPForNextLevel(2) passes level 2 and reaches level 3, and both
		// metric lines are written while the console is captured.
		Main.AdjustXP(MainControlScript.XPForNextLevel(2) - Main.PlayerXP);
		Console.SetOut(stdout);
		Assert.Contains("Level_2_Reached;FTUE_1", log.ToString());
		Assert.Contains("Level_3_Reached", log.ToString());
	}
}
