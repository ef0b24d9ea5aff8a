using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

/// <summary>
/// Lists a character's tasks ("Group_Tasks" items whose "Character" is it); a tap on one the player
/// can do starts it.
/// </summary>
public class TasksMenuScript : MenuScript
{
	UILabel TitleText;
	Transform itemTemplate;
	List<Transform> items = new List<Transform>();
	internal ddCharacter character;
	// The camera's close-up of each character, matched on its "Display Name"; the first is the fallback.
	public NpcCameraSetting[] npcCameraSettings;

	void Awake()
	{
		TitleText = transform.FindRecursive("TitleText").label();
		itemTemplate = transform.FindRecursive("Task Template");
		itemTemplate.SetActive(false);
	}

	/// <summary>
	/// The task's level is reached, its character is owned (and free, if asked), and its
	/// "Destination" decoration, if it names one, is in the park. The last two arguments are not
	/// used: the data has no temporary tasks.
	/// </summary>
	public static bool CanPlayerDoTask(ViewableItem task, bool characterMustBeFree, object p3, List<ViewableItem> tempTasks)
	{
		if (task == null || task["Level Unlocked"].Int() > MainControlScript.Instance.PlayerLevel)
			return false;
		if (Inventory.GetItemQuantity(task["Character"]) <= 0)
			return false;
		if (characterMustBeFree && MainControlScript.Instance.taskDatas.Any(entry => entry.charID == task["Character"]))
			return false;
		string destination = task["Destination"];
		return string.IsNullOrEmpty(destination) || MainControlScript.Instance.decorations.Any(entry => entry.toolId == destination);
	}

	public void OpenMenu(ddCharacter ch)
	{
		character = ch;
		TitleText.text = ch.data["Display Name"];
		MainControlScript.parkSceneController.DoCameraZoomInOnCharacter(ch, npcCameraSettings, null);
		OpenMenu();
		RefreshItems();
	}

	public override void CloseButton()
	{
		bool wasOpen = isOpen;
		base.CloseButton();
		if (wasOpen)
		{
			StartCoroutine(ZoomOut(character));
		}
	}

	// Out of the close-up, once the camera has finished zooming in.
	IEnumerator ZoomOut(ddCharacter ch)
	{
		ParkSceneScript park = MainControlScript.parkSceneController;
		while (park.zoomingCamera)
		{
			yield return null;
		}
		park.DoCameraZoomOutFromCharacter(ch, npcCameraSettings, null);
	}

	public void RefreshItems()
	{
		foreach (Transform item in items)
			Destroy(item.gameObject);
		items.Clear();

		foreach (ViewableItem task in GenericEditor.GetGroup("Group_Tasks").Where(entry => entry["Character"] == character.data.ID))
		{
			itemTemplate.SetActive(true);
			Transform row = itemTemplate.CopyNGUI();
			itemTemplate.SetActive(false);
			row.name = task.ID;
			row.FindRecursive("Name").SetText(task["Display Name"]);
			row.FindRecursive("Time").SetText(GameUtil.FormatTimeSpan(task["Minutes to Complete"].Float()));
			row.FindRecursive("XP").SetText((float)task["XP Reward"].Int());
			GpcBtn btn = row.GetComponent<GpcBtn>();
			btn.clickable = CanPlayerDoTask(task, true, null, null);
			btn.data = task;
			btn.OnClickCallback = b => StartTask(character, (ViewableItem)b.data);
			items.Add(row);
		}
		itemTemplate.parent.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// The task runs "Minutes to Complete" from now; it is saved and its behaviour starts.
	/// </summary>
	public void StartTask(ddCharacter ch, ViewableItem taskItem)
	{
		TaskData task = new TaskData(taskItem, ch.data.ID);
		task.ddChar = ch;
		task.uniqueId = InternetChecker.dateTimeNow.Ticks + "_" + taskItem.ID;
		task.finishTime = new DateTimeWrapper(InternetChecker.dateTimeNow.AddMinutes(taskItem["Minutes to Complete"].Float()));
		task.inProgress = true;
		MainControlScript.Instance.taskDatas.Add(task);
		StartTaskBehaviour(task);
		ch.RefreshUI();
		MainControlScript.Save();
		CloseButton();
	}

	/// <summary>
	/// Does what the task's prefab would: a new object with the behaviour its "Task Behaviour"
	/// names, whose inspector fields take the task's values (field loopData from "Loop Data";
	/// ddAnimData as "clip" or "clip loop", arrays comma-separated; unset ones empty, as Unity
	/// serializes them), then Setup(task).
	/// </summary>
	public static void StartTaskBehaviour(TaskData task)
	{
		GameObject go = new GameObject(task.data["Task Behaviour"] + " " + task.ddChar.name);
		Component behaviour = go.AddComponent(Type.GetType(task.data["Task Behaviour"]));
		foreach (FieldInfo f in behaviour.GetType().GetFields())
		{
			string key = Regex.Replace(f.Name, "(?<=[a-z])([A-Z])", " $1");
			string value = task.data[char.ToUpper(key[0]) + key.Substring(1)];
			string[] parts = string.IsNullOrEmpty(value) ? new string[0] : value.Split(',');
			if (f.FieldType == typeof(ddAnimData))
				f.SetValue(behaviour, AnimData(value));
			else if (f.FieldType == typeof(ddAnimData[]))
				f.SetValue(behaviour, parts.Select(AnimData).ToArray());
			else if (string.IsNullOrEmpty(value))
				continue;
			else if (f.FieldType == typeof(float[]))
				f.SetValue(behaviour, parts.Select(entry => entry.Float()).ToArray());
			else if (f.FieldType == typeof(bool))
				f.SetValue(behaviour, value.Bool());
			else if (f.FieldType == typeof(float))
				f.SetValue(behaviour, value.Float());
			else if (f.FieldType == typeof(string))
				f.SetValue(behaviour, value);
			else if (f.FieldType.IsEnum)
				f.SetValue(behaviour, Enum.Parse(f.FieldType, value));
		}
		go.SendMessage("Setup", task);
	}

	static ddAnimData AnimData(string value)
	{
		string[] words = (value ?? string.Empty).Trim().Split(' ');
		return new ddAnimData { clip = words[0], loop = words.Length > 1 && words[1] == "loop" };
	}
}
