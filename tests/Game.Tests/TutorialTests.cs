using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestPark;

// J22: the guided tour of a new game, its lock-down and the feature tours.
public class TutorialTests : IDisposable
{
	const string Steps = "GUI/Tutorial Camera/";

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
		Program.Execute("tap " + path);
		Frames(2);
	}

	static bool Shown(string step)
	{
		Transform t = ParkSceneTutorial.Ref.transform.Find("Tutorial_" + step);
		return t != null && t.gameObject.activeSelf;
	}

	static bool PopupOpens()
	{
		bool opened = false;
		Popup.Open("TimerSpeedUpMenu", popup => opened = true, null);
		Popup.CloseAll("test");
		return opened;
	}

	[Fact]
	public void NewGameTourRunsStepByStepThenRestoresTheParkAndIsNotRepeated()
	{
		Restart(frames: 5);
		Assert.Equal(MainControlScript.CamState.NoControl, Main.camState);
		Assert.False(ConcessionScript.clickable);
		Assert.True(Shown("Initial1"));
		Assert.False(Shown("Initial2"));

		// Jase walks off from the cabin's door, where the three start; Willie and Phil are held.
		Frames(20);
		Tap("Willie");
		Assert.True(CharacterDialogMenu.Ref.isOpen);
		while (CharacterDialogMenu.Ref.isOpen)
			Tap("GUI/Camera/OtherNormalModeButtons/Anchor Center/CharacterDialogMenu/Root/Next Button");
		Assert.True(Shown("Initial2"));
		Assert.Equal("Quest Button", ParkSceneTutorial.Ref.transform.Find("Tutorial_Initial2/Arrow Pointing").GetComponent<FollowTransform>().toFollow.name);
		Tap("GUI/Camera/uiNormalMode/Anchor Bottom Left/Quest Button");
		foreach (string step in "3 4 5 6 7 8 9 10 11 12 13 14a 14 15 16".Split(' '))
			Tap(Steps + "Tutorial_Initial" + step + "/Button");

		// The path steps wait for a tile laid on each of theirs.
		Assert.True(Shown("Paths1"));
		Program.Execute("send Park EditButton");
		Program.Execute("send Park PathsButton");
		for (int i = 1; i <= 6; i++)
		{
			Assert.True(Shown("Paths" + i));
			Tap("GUI/Camera/Path Arrows/Arrow East");
		}
		Program.Execute("send Park PathsButton");
		Program.Execute("send Park EditButton");
		foreach (string step in "17 18 19 20".Split(' '))
			Tap(Steps + "Tutorial_Initial" + step + "/Button");
		Assert.Equal(MainControlScript.CamState.NoControl, Main.camState);
		Tap(Steps + "Tutorial_Initial21/Button");

		Assert.Equal(MainControlScript.CamState.Normal, Main.camState);
		Assert.True(ConcessionScript.clickable);
		Assert.True(Park.btn_Store.gameObject.activeSelf);
		Assert.True(PopupOpens());
		Assert.True(Client.GetBool("Tutorial_initialParkComplete"));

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
		Main.AdjustXP(MainControlScript.XPForNextLevel(1) - Main.PlayerXP);
		// The level-up may draw a random recurring quest that holds Willie or Phil; none here.
		Main.quests.RemoveAll(q => !string.IsNullOrEmpty(q.data["Recurring Quest Type"]));
		QuestManager.RefreshQuests(false);
		Frames(2);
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
		Main.AdjustXP(MainControlScript.XPForNextLevel(2) - Main.PlayerXP);
		Console.SetOut(stdout);
		Assert.Contains("Level_2_Reached;FTUE_1", log.ToString());
		Assert.Contains("Level_3_Reached", log.ToString());
	}
}
