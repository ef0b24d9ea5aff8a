/*
 * Checks how characters carry out tasks: a started task gets a behaviour that walks, sits or
 * drives the character, and finishing and collecting hand control back to the walker. Tests end a
 * task at once by back-dating its finish time, and step frames until a condition holds, since
 * walks take a varying number of frames. Each test starts from a new game with the starting cast
 * and a bench.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestPark;

// Characters and their task behaviours, tasks started, finished and collected, in the
// park scene of the start on a new game (Jase's Cabin with Jase, Willie and Phil; a bench).
public class CharacterTests
{
	public CharacterTests()
	{
		NewGame();
		// Past the guided tour, which holds the characters still, and past the three seconds after
		// the loading screen in which task walks are skipped.
		Load(true, 35);
	}

	/// <summary>
	/// Steps at most 300 frames of 0.1 s, 30 s of game time, stopping early once done holds;
	/// checked again after, so false means time ran out.
	/// </summary>
	static bool FramesUntil(Func<bool> done)
	{
		for (int i = 0; i < 300 && !done(); i++)
			EngineLoop.Frame(0.1f);
		return done();
	}

	static ddCharacter[] Characters => UnityEngine.Object.FindObjectsOfType<ddCharacter>();
	/// <summary>
	/// First throws if no character in the scene has that ID.
	/// </summary>
	static ddCharacter Char(string id) => Characters.First(c => c.data.ID == id);
	static TasksMenuScript TaskMenu => UnityEngine.Object.FindObjectOfType<TasksMenuScript>();
	static ddCharacter Jase => Char("char_jase");

	static TaskData StartTask(ddCharacter ch, string taskId)
	{
		TaskMenu.StartTask(ch, GenericEditor.GetItem(taskId));
		// The record is taken as the last in the list, which holds only while StartTask appends
		// it.
		return Main.taskDatas.Last();
	}

	static void Finish(TaskData task)
	{
		// A finish time one second past makes the task due, and the frame lets that be noticed.
		task.finishTime.time = InternetChecker.dateTimeNow.AddSeconds(-1);
		Frames(1);
	}

	[Fact]
	public void CharactersWalkAndAWalkTaskLoopsAtTheBenchUntilCollected()
	{
		Transform home = Jase.myBuilding.characterHomePivot;
		// The three starting characters, two known by generated IDs; at least one is already away
		// from the cabin's home pivot.
		Assert.Equal(new[] { "8793dc5f-ab45-461d-a756-e90ad096ee67", "c37757da-616f-4055-96db-1e157395ba64", "char_jase" }, Characters.Select(c => c.data.ID).OrderBy(id => id));
		Assert.Contains(Characters, c => Vector3.Distance(c.transform.position, home.position) > 0.5f);

		TaskData task = StartTask(Jase, "task-jase-bench");
		Assert.True(Jase.IsDoingTask());
		// The walk ends with Jase parented to a sit spot of the bench and playing the sit loop.
		Assert.True(FramesUntil(() => Jase.transform.parent != null && Jase.model.animation.IsPlaying("SitLoop")));
		Assert.Equal("TaskLocation-Sit", Jase.transform.parent.name);
		Assert.Equal("deco_bench", task.attachedToDecoration.toolId);

		// A finished task keeps him seated with the ready badge until collected.
		Finish(task);
		Frames(10);
		Assert.False(task.inProgress);
		Assert.Equal("TaskLocation-Sit", Jase.transform.parent.name);
		Assert.Equal("task ready", Jase.badge.spriteName);

		// Collecting unparents him and ends the task, after which he walks more than a unit within
		// the frame limit.
		Park.OnTaskCollected(task);
		Frames(2);
		Assert.Null(Jase.transform.parent);
		Assert.False(Jase.IsDoingTask());
		Vector3 at = Jase.transform.position;
		Assert.True(FramesUntil(() => Vector3.Distance(Jase.transform.position, at) > 1f));

		// Finished and collected on the way: the spot taken for him is free again.
		task = StartTask(Jase, "task-jase-bench");
		Finish(task);
		Park.OnTaskCollected(task);
		Frames(2);
		Assert.Null(Jase.transform.parent);
		Assert.Equal(2, task.attachedToDecoration.sceneObject.GetComponentsInChildren<Transform>(true).Count(t => t.name == "TaskLocation-Sit"));
	}

	[Fact]
	public void VehicleTaskRunsFromStopToStopAndHandsBackWhenFinished()
	{
		ParkWalkerScript walker = Jase.npcWalkScript;
		TaskData task = StartTask(Jase, "task-jase-atv");
		// Driving runs at run speed with the vehicle behaviour holding the animation, and it heads
		// on to a stop more than 3 units from the first.
		Assert.True(FramesUntil(() => Jase.model.animation.IsPlaying("Drive") && walker.AstarScript.currentSpeedSmooth > 0f));
		Assert.Equal(walker.runSpeed, walker.AstarScript.speed);
		Assert.False(walker.hasAnimationControl);
		Vector3 firstStop = Jase.transform.position;
		Assert.True(FramesUntil(() => walker.state == ParkWalkerScript.WalkerState.GoToBuilding && Vector3.Distance(Jase.transform.position, firstStop) > 3f));

		Finish(task);
		// Finishing removes the vehicle behaviour and leaves the walker idle away from home, at
		// walk speed with animation back, while the task stays until collected.
		Assert.True(FramesUntil(() => UnityEngine.Object.FindObjectsOfType<CharacterTask_MoveAroundTownOnVehicle>().Length == 0));
		Assert.Equal(ParkWalkerScript.WalkerState.IdleNotHome, walker.state);
		Assert.True(walker.hasAnimationControl);
		Assert.Equal(walker.walkSpeed, walker.AstarScript.speed);
		Assert.True(Jase.IsDoingTask());
	}

	[Fact]
	public void TaskFromTheMenuFinishesAtItsTimeAndItsCollectRewardsAndAdvancesCompleteTask()
	{
		// Jase alone, so no one walks between him and the tap.
		foreach (ddCharacter other in Characters.Where(c => c != Jase))
			other.Destroy();
		// The quest is accepted before the task starts, so collecting it counts toward the first
		// objective.
		Quest quest = new Quest("char_jase", "rq_jase_tasks");
		Main.quests.Add(quest);
		QuestManager.AcceptQuest(quest);
		TaskMenu.OpenMenu(Jase);
		Frames(1);
		// Taps the task's row by its id, as a player would, which starts it as the only task.
		UICamera.Tap(TaskMenu.transform.FindRecursive("task-jase-bench").gameObject);
		Frames(1);
		TaskData task = Main.taskDatas.Single();
		Assert.True(task.inProgress);
		// The task lasts 11 to 12 s from now, and its id is saved at once.
		Assert.InRange(((DateTime)task.finishTime - InternetChecker.dateTimeNow).TotalSeconds, 11, 12);
		Assert.Contains(task.uniqueId, Client.GetString("TaskDatas"));

		Frames(10);
		Assert.True(task.inProgress);
		Finish(task);
		Assert.False(task.inProgress);

		// Waits for the park to come back to the normal state before Jase is tapped.
		Assert.True(FramesUntil(() => Park.parkState == ParkSceneScript.ParkSceneStates.Normal));
		int xp = Main.PlayerXP, soft = Main.GetCurrency(MainControlScript.CurrencyTypes.SoftCurrency);
		// Tapping a character whose task is finished collects it: the record goes, 10 XP and 15
		// bucks are paid and the objective counts one.
		Tap(Jase.gameObject);
		Assert.Empty(Main.taskDatas);
		Assert.Equal(xp + 10, Main.PlayerXP);
		Assert.Equal(soft + 15, Main.GetCurrency(MainControlScript.CurrencyTypes.SoftCurrency));
		Assert.Equal(1, quest.GetAmount(quest.objectives[0]));
	}

	[Fact]
	public void RunningTaskComesBackWithItsCharacterAfterARestart()
	{
		TaskData task = StartTask(Jase, "task-jase-atv");
		Frames(1);
		// Restart reloads from the save: the task returns with the same id, bound again to the
		// character, with one vehicle behaviour running.
		Restart(true, 5);
		TaskData loaded = Main.taskDatas.Single();
		Assert.Equal(task.uniqueId, loaded.uniqueId);
		Assert.Same(Jase, loaded.ddChar);
		Assert.True(loaded.inProgress);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<CharacterTask_MoveAroundTownOnVehicle>());
	}

	[Fact]
	public void WalkTasksTakeFreeSpotsOfTheirDecorationElseTheFullSpot()
	{
		ddCharacter willie = Char("8793dc5f-ab45-461d-a756-e90ad096ee67");
		ddCharacter phil = Char("c37757da-616f-4055-96db-1e157395ba64");
		StartTask(Jase, "task-jase-bench");
		StartTask(willie, "task-willie-bench");
		// A third bench task is built and started directly, once the first two characters hold the
		// bench's free spots.
		TaskData third = new TaskData(GenericEditor.GetItem("task-willie-bench"), phil.data.ID);
		third.ddChar = phil;
		third.inProgress = true;
		third.finishTime = new DateTimeWrapper(InternetChecker.dateTimeNow.AddMinutes(1));
		Main.taskDatas.Add(third);
		TasksMenuScript.StartTaskBehaviour(third);

		Assert.True(FramesUntil(() => Jase.transform.parent && willie.transform.parent && phil.transform.parent));
		Assert.NotSame(Jase.transform.parent, willie.transform.parent);
		// With both free spots taken, the third character goes to the full spot with its model
		// hidden until the task ends.
		Assert.Equal("TaskLocation-AttachPointsFull", phil.transform.parent.name);
		Assert.False(phil.modelActive);

		Finish(third);
		Frames(2);
		Assert.True(phil.modelActive);
		Assert.Null(phil.transform.parent);

		// With no bench among the decorations, a bench task can't be done; the ATV task can,
		// unless the second argument is true, and the truck task can't.
		Main.decorations.RemoveAll(d => d.toolId == "deco_bench");
		Assert.False(TasksMenuScript.CanPlayerDoTask(GenericEditor.GetItem("task-willie-bench"), false, null, null));
		Assert.True(TasksMenuScript.CanPlayerDoTask(GenericEditor.GetItem("task-jase-atv"), false, null, null));
		Assert.False(TasksMenuScript.CanPlayerDoTask(GenericEditor.GetItem("task-jase-atv"), true, null, null));
		Assert.False(TasksMenuScript.CanPlayerDoTask(GenericEditor.GetItem("task-willie-truck"), false, null, null));
	}

	[Fact]
	public void StopsAreTheNearestWalkableNodes()
	{
		AstarAIScript ai = Jase.npcWalkScript.AstarScript;
		// A point snaps to its nearest walkable node: 2.2, 6.9 goes to 3, 6.
		Assert.Equal(new Vector3(3f, 0f, 6f), ai.GetClosestNode(new Vector3(2.2f, 0f, 6.9f)).position);
		Vector3 cabin = Jase.myBuilding.transform.position;
		Vector3 stop = ai.GetClosestNode(cabin).position;
		// The cabin covers 6 by 6 around its centre: the nearest free node is one step off it.
		Assert.True(Mathf.Abs(stop.x - cabin.x) >= 3f || Mathf.Abs(stop.z - cabin.z) >= 3f);
		Assert.True(Vector3.Distance(stop, cabin) < 4.5f);
	}

	[Fact]
	public void SpecialRewardTaskMultipliesTheXPOfThatTaskOnce()
	{
		TaskData task = StartTask(Jase, "task-jase-atv");
		Finish(task);
		// The entry is task id and multiplier: the matching task pays 12 × 3 = 36 XP once and the
		// entry is cleared, while the item's XP Reward stays 12.
		PlayerPrefs.SetString("SpecialRewardTask", "task-jase-atv|3");
		int xp = Main.PlayerXP;
		Park.OnTaskCollected(task);
		Assert.Equal(xp + 36, Main.PlayerXP);
		Assert.Equal(string.Empty, PlayerPrefs.GetString("SpecialRewardTask"));
		Assert.Equal("12", GenericEditor.GetItem("task-jase-atv")["XP Reward"]);

		task = StartTask(Jase, "task-jase-atv");
		Finish(task);
		// An entry for another task is left in place and the collect pays the plain 12.
		PlayerPrefs.SetString("SpecialRewardTask", "task-jase-bench|3");
		xp = Main.PlayerXP;
		Park.OnTaskCollected(task);
		Assert.Equal(xp + 12, Main.PlayerXP);
		Assert.Equal("task-jase-bench|3", PlayerPrefs.GetString("SpecialRewardTask"));
	}

	[Fact]
	public void LockedCharacterIsOwnedOnceUnlockedAndThenLivesAtItsHome()
	{
		ViewableItem johnLuke = GenericEditor.GetItem("char_johnluke");
		Assert.DoesNotContain(Characters, c => c.data == johnLuke);
		// Spawned at the cabin's home pivot, the character stays locked until UnlockCharacter
		// runs.
		ddCharacter spawned = ddCharacter.SpawnCharacter(johnLuke.ID, Jase.myBuilding.characterHomePivot.position, Quaternion.identity);
		Frames(1);
		Assert.False(spawned.unlocked);
		CharacterUnlockMenu.UnlockCharacter(johnLuke);
		Assert.True(spawned.unlocked);

		// After saving and restarting, the unlocked character belongs to Jase's cabin.
		MainControlScript.Save();
		Frames(1);
		Restart(true, 5);
		Assert.Same(Jase.myBuilding, Char(johnLuke.ID).myBuilding);
	}
}
