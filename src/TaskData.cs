using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One character task: its data, the character doing it, when it finishes, and whether it is still
/// running (false once finished, until collected).
/// </summary>
public class TaskData
{
	public SerializableSortedStrings prefabParameters;
	public ddCharacter ddChar;
	public ViewableItem data;
	public ViewableItem charData;
	public Decoration attachedToDecoration;
	public bool inProgress;
	public string charID;
	/// <summary>Start ticks + "_" + task id: the second part names the task.</summary>
	public string uniqueId;
	public DateTimeWrapper finishTime;
	public List<SerializableSortedStrings> rewardsGivenUiData;

	public TaskData(ViewableItem data, string charID)
	{
		// Its own copy: collecting may raise its "XP Reward" (the "SpecialRewardTask" multiplier)
		// for this task alone.
		this.data = new ViewableItem(new SerializableSortedStrings(data.Properties.Items.SelectMany(entry => new[] { entry.Key, entry.Value }).ToArray()));
		this.charID = charID;
		charData = GenericEditor.GetItem(charID);
		prefabParameters = this.data.Properties;
	}

	/// <summary>uniqueId|task id|character id|finish time ticks|inProgress</summary>
	public string Serialize()
	{
		return string.Join("|", uniqueId, data.ID, charID, ((DateTime)finishTime).Ticks.ToString(), inProgress.ToString());
	}

	public static TaskData Deserialize(string s)
	{
		string[] f = s.Split('|');
		TaskData task = new TaskData(GenericEditor.GetItem(f[1]), f[2]);
		task.uniqueId = f[0];
		task.finishTime = new DateTimeWrapper(new DateTime(long.Parse(f[3])));
		task.inProgress = bool.Parse(f[4]);
		return task;
	}
}
