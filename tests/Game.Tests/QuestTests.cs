/*
 * Drives the quest system through its event hooks and menus, then checks quest states, objective
 * counts, rewards and dialogs. Each test starts from a new game and feeds in construction,
 * collection, task and crafting events or menu taps. The helpers add quests straight to
 * Main.quests, tap named paths under a menu's Root and advance frames. Most checks therefore read
 * static game state right after a call. The welcome quest's reward carries into the kitchen quest,
 * so the story test's steps must run in order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestPark;

// Quests offered by the characters, accepted, advanced by the game's events and completed.
public class QuestTests
{
	const string KitchenQuest = ParkSceneTutorial.KitchenTutQuestTrigger;
	const string BerryPie = "e17ae4eb-38d6-4cc1-a1d9-515c77b3741f";
	const string Willie = "8793dc5f-ab45-461d-a756-e90ad096ee67";

	public QuestTests()
	{
		NewGame();
		// The recurring pool is not due while a test runs, unless the test makes it so.
		QuestManager.nextTimeToUpdateRecurringQuestPool = DateTime.Now.AddHours(1);
		// The quests are taken past the guided tour, which holds the quest menus back.
		Load(true, 4);
	}

	/// <summary>
	/// Returns null when no quest in Main.quests has the ID, which the blocking test relies on to
	/// show that a quest was never added.
	/// </summary>
	static Quest Find(string questID)
	{
		return Main.quests.FirstOrDefault(q => q.questID == questID);
	}

	/// <summary>
	/// The new quest is put in Main.quests before AcceptQuest runs, so Find sees it afterwards.
	/// </summary>
	static Quest Accept(string characterID, string questID)
	{
		Quest q = new Quest(characterID, questID);
		Main.quests.Add(q);
		QuestManager.AcceptQuest(q);
		return q;
	}

	/// <summary>
	/// Reads the progress stored for one objective, converted with Int(), so tests compare it with
	/// plain counts.
	/// </summary>
	static int Count(Quest q, string objectiveID)
	{
		return q.objectivesAmount[objectiveID].Int();
	}

	/// <summary>
	/// Looks up the path under the menu's "Root" child, taps it through UICamera and runs one frame
	/// so the tap's effects reach the next assertion.
	/// </summary>
	static void Tap(MenuScript menu, string path)
	{
		UICamera.Tap(menu.transform.FindRecursive("Root").Find(path).gameObject);
		Frames(1);
	}

	// The dialog starts once any level-up menu queued before it has been shown.
	static void TapThroughDialog()
	{
		// The assertion fails at once if no dialog opened; the loop then taps Next until the
		// dialog closes, ending on whatever its last line leads to.
		Frames(2);
		Assert.True(CharacterDialogMenu.Ref.isOpen);
		while (CharacterDialogMenu.Ref.isOpen)
			Tap(CharacterDialogMenu.Ref, "Next Button");
	}

	static ConcessionData Building(string id)
	{
		// A bare ConcessionData holding only the item data and tool ID is enough for the
		// construction and collection callbacks to match objectives by building type.
		return new ConcessionData { data = GenericEditor.GetItem(id), toolId = id };
	}

	static void CollectTask(string characterID)
	{
		// LINQ First throws if no entry in Group_Tasks belongs to the character.
		ViewableItem task = GenericEditor.GetGroup("Group_Tasks").First(entry => entry["Character"] == characterID);
		Park.OnTaskCollected(new TaskData(task, characterID));
	}

	[Fact]
	public void StoryQuestIsAcceptedAdvancedCompletedAndFollowedUp()
	{
		// Willie's first available quest is the welcome one, and his character carries the "quest
		// available" badge before anything is accepted.
		Quest welcome = QuestManager.GetAvailableQuest(Willie);
		Assert.Equal("quest_welcome", welcome.questID);
		Assert.Equal("quest available", UnityEngine.Object.FindObjectsOfType<ddCharacter>().First(c => c.data.ID == Willie).badge.spriteName);

		// The quest button lists it with an Accept; accepting plays the starting dialog, then shows it.
		QuestMenu.Ref.OpenMenu();
		Tap(QuestMenu.Ref, "Rows/quest_welcome/Accept Button");
		Assert.Equal(QuestState.accepted, welcome.state);
		Frames(1);
		Assert.StartsWith("Welcome to the park!", CharacterDialogMenu.Ref.textLabel.text);
		Assert.Equal("Willie", CharacterDialogMenu.Ref.leftChar.activeChild.data["Display Name"]);
		TapThroughDialog();
		Assert.True(QuestMenu.Ref.isOpen);
		Assert.Equal("Build an Ice Cream Stand 0/1", QuestMenu.Ref.transform.FindRecursive("obj_welcome_build").FindRecursive("Label").GetComponent<UILabel>().text);

		// The welcome quest completes only once both objectives count, building the stand and
		// collecting from it; its reward is 50 soft currency and 2 berries, listed with 10 XP.
		int soft = Main.PlayerSoftCurrency;
		ConcessionScript.OnConstructionFinishedCallback(Building("bld_icecream"));
		ConcessionScript.OnCollectedResources(Building("bld_icecream"), null);
		Assert.Equal(QuestState.completed, welcome.state);
		Assert.Equal(soft + 50, Main.PlayerSoftCurrency);
		Assert.Equal(2, Inventory.GetItemQuantity("item_berries"));
		Assert.True(QuestCompletedMenu.Ref.isOpen);
		Assert.Equal("10 XP, 50 Bucks, 2 Wild Berries", QuestCompletedMenu.Ref.rewardsLabel.text);

		// The finishing dialog, then the follow-up is accepted and plays its own starting dialog.
		Frames(2);
		Assert.Equal("Well done! Jase has a job for you next.", CharacterDialogMenu.Ref.textLabel.text);
		// After the first Next the speaker changes to Jase on the right, with no one on the left.
		Tap(CharacterDialogMenu.Ref, "Next Button");
		Assert.Equal("Jase", CharacterDialogMenu.Ref.rightChar.activeChild.data["Display Name"]);
		Assert.Null(CharacterDialogMenu.Ref.leftChar.activeChild);
		Tap(CharacterDialogMenu.Ref, "Next Button");
		// The second Next accepts the follow-up the dialog named, so the kitchen quest is already
		// accepted when found.
		Quest kitchen = Find(KitchenQuest);
		Assert.Equal(QuestState.accepted, kitchen.state);
		Assert.StartsWith("A kitchen needs", CharacterDialogMenu.Ref.textLabel.text);
		TapThroughDialog();

		// A kitchen finishes an objective, the berries are handed in from the quest menu, and Jase's
		// task, collected, the last one: the follow-up is offered at once.
		ConcessionScript.OnConstructionFinishedCallback(Building("bld_kitchen"));
		QuestMenu.Ref.ViewQuest(kitchen);
		Tap(QuestMenu.Ref, "Rows/obj_kitchen_berries/Submit Button");
		// Both berries from the welcome reward are handed in, leaving none.
		Assert.Equal(0, Inventory.GetItemQuantity("item_berries"));
		ddCharacter jase = UnityEngine.Object.FindObjectsOfType<ddCharacter>().First(c => c.data.ID == "char_jase");
		// Starting Jase's task and running two frames leaves exactly one entry in Main.taskDatas,
		// which Single requires.
		UnityEngine.Object.FindObjectOfType<TasksMenuScript>().StartTask(jase, GenericEditor.GetItem("task-jase-atv"));
		Frames(2);
		Park.OnTaskCollected(Main.taskDatas.Single());
		Assert.Equal(QuestState.completed, kitchen.state);
		// Completing the kitchen quest makes quest_cook Jase's available quest at once.
		Assert.Equal("quest_cook", QuestManager.GetAvailableQuest("char_jase").questID);
	}

	[Fact]
	public void StoryQuestsWaitForTheirPrerequisitesAndLevel()
	{
		// quest_cook waits on the kitchen quest being completed; quest_depot waits on quest_cook
		// and also on the player's level, met here at 3.
		Assert.False(QuestManager.PrerequisitesCompleted("quest_cook"));
		Main.quests.Add(new Quest("char_jase", KitchenQuest) { state = QuestState.completed });
		Assert.True(QuestManager.PrerequisitesCompleted("quest_cook"));

		Main.quests.Add(new Quest("char_jase", "quest_cook") { state = QuestState.completed });
		Assert.False(QuestManager.PrerequisitesCompleted("quest_depot"));
		Main.PlayerLevel = 3;
		Assert.True(QuestManager.PrerequisitesCompleted("quest_depot"));
	}

	[Fact]
	public void CharacterHoldingABlockingQuestGetsNoOther()
	{
		// Jase holds quest_depot as accepted, so even with quest_cook's prerequisite done
		// RefreshQuests adds nothing for him; completing quest_depot releases it.
		Accept("char_jase", "quest_depot");
		Main.quests.Add(new Quest("char_jase", KitchenQuest) { state = QuestState.completed });
		QuestManager.RefreshQuests();
		Assert.Null(Find("quest_cook"));

		Find("quest_depot").SetState(QuestState.completed);
		QuestManager.RefreshQuests();
		Assert.Equal(QuestState.available, Find("quest_cook").state);
	}

	[Fact]
	public void RecurringPoolAddsAfterTheFrequencyWithinTheTypeCaps()
	{
		Main.quests.Clear();
		// Setting the next update 1.5 intervals in the past makes the pool due; with a 10-minute
		// frequency it lands 15 minutes back. Two frames later exactly one quest has been added
		// and the next update is in the future.
		float minutes = ToolHelper.generalSettings["New Quest Added Frequency in Minutes"].Float();
		QuestManager.nextTimeToUpdateRecurringQuestPool = DateTime.Now.AddMinutes(-1.5f * minutes);
		Frames(2);
		Assert.Single(Main.quests);
		Assert.True(QuestManager.nextTimeToUpdateRecurringQuestPool > DateTime.Now);

		// Five forced updates still leave three quests, one of each recurring type, so here each
		// type is capped at one.
		for (int i = 0; i < 5; i++)
			QuestManager.UpdateRecurringQuestPool(false);
		List<string> types = Main.quests.Select(q => q.data["Recurring Quest Type"]).ToList();
		Assert.Equal(new[] { "Build Building", "Easy Random", "Hard Random" }, types.OrderBy(t => t));
	}

	[Fact]
	public void EventsAdvanceOnlyTheObjectivesTheyMatch()
	{
		Quest welcome = Accept(Willie, "quest_welcome");
		// Collecting from a building other than the ice cream stand leaves obj_welcome_collect at
		// 0; each objective counts only its own building, task character or recipe.
		ConcessionScript.OnCollectedResources(Building("a32107b5-e194-4f5a-8935-1ada7e3a4647"), null);
		Assert.Equal(0, Count(welcome, "obj_welcome_collect"));
		ConcessionScript.OnCollectedResources(Building("bld_icecream"), null);
		Assert.Equal(1, Count(welcome, "obj_welcome_collect"));

		Quest kitchen = Accept("char_jase", KitchenQuest);
		ConcessionScript.OnConstructionFinishedCallback(Building("bld_icecream"));
		Assert.Equal(0, Count(kitchen, "obj_kitchen_build"));
		ConcessionScript.OnConstructionFinishedCallback(Building("bld_kitchen"));
		Assert.Equal(1, Count(kitchen, "obj_kitchen_build"));
		CollectTask(Willie);
		Assert.Equal(0, Count(kitchen, "obj_kitchen_task"));
		CollectTask("char_jase");
		Assert.Equal(1, Count(kitchen, "obj_kitchen_task"));

		// Fish stew leaves quest_cook accepted; the berry pie completes it.
		Quest cook = Accept("char_jase", "quest_cook");
		ConcessionScript source = UnityEngine.Object.FindObjectOfType<ConcessionScript>();
		CraftingMenu.Ref.ConsumeCraftItemRewards(GenericEditor.GetItem("rcp_fish_stew"), source);
		Assert.Equal(QuestState.accepted, cook.state);
		CraftingMenu.Ref.ConsumeCraftItemRewards(GenericEditor.GetItem(BerryPie), source);
		Assert.Equal(QuestState.completed, cook.state);
	}

	[Fact]
	public void ObjectivesAlreadyMetCountOnAccept()
	{
		// A kitchen that exists before acceptance counts at once, marking obj_kitchen_build
		// completed with a count of 1.
		ConcessionData.newConcessionData("kitchen_1", "bld_kitchen", null);
		Quest kitchen = Accept("char_jase", KitchenQuest);
		Assert.Equal(new[] { "obj_kitchen_build" }, kitchen.objectivesCompleted);
		Assert.Equal(1, Count(kitchen, "obj_kitchen_build"));
	}
}
