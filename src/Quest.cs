using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

// A quest given by a character: its state and how far each of its objectives has come.
public class Quest
{
	public string questID;
	public string characterID;
	public QuestState state;
	public ViewableItem data;
	public List<ViewableItem> objectives;
	public List<string> objectivesCompleted = new List<string>();
	public SerializableSortedStrings objectivesAmount = new SerializableSortedStrings();
	public DateTime timeCompleted;
	public DateTime timeAccepted;

	public string name { get { return data != null ? data["Display Name"] : questID; } }

	// The character is found in the park each time, as it is respawned with the scene.
	public ddCharacter ddChar {
		get {
			if(MainControlScript.parkSceneController == null)
				return null;
			return MainControlScript.parkSceneController.ddCharacters.FirstOrDefault(entry => entry.data != null && entry.data.ID == characterID);
		}
	}

	public Quest(string characterID, string questID)
	{
		this.characterID = characterID;
		this.questID = questID;
		data = GenericEditor.GetItem(questID);
		objectives = GenericEditor.GetGroup("Group_Objectives_" + questID) ?? new List<ViewableItem>();
	}

	public void SetState(QuestState s)
	{
		state = s;
	}

	// The objective's count so far.
	public int GetAmount(ViewableItem objective)
	{
		return objectivesAmount[objective.ID].Int();
	}

	// The count that meets the objective: its "Amount", at least 1.
	public static int AmountNeeded(ViewableItem objective)
	{
		return Mathf.Max(1, objective["Amount"].Int());
	}

	// Counts toward the objective's AmountNeeded. True when the objective is met by this,
	// and the quest is completed when it was the last one.
	public bool TryIncrementObjective(ViewableItem objective, int amount)
	{
		if(objectivesCompleted.Contains(objective.ID))
			return false;

		int count = GetAmount(objective) + amount;
		objectivesAmount[objective.ID] = count.ToString();
		if(count < AmountNeeded(objective))
			return false;

		MarkObjectiveMet(objective);
		return true;
	}

	// Marks the objectives already met by the state of the park. True only when one newly changed.
	public bool UpdateAllObjectivesComplete()
	{
		bool changed = false;
		foreach(ViewableItem objective in objectives){
			if(state == QuestState.accepted && !objectivesCompleted.Contains(objective.ID) && QuestManager.IsStaticObjectiveMet(objective)){
				objectivesAmount[objective.ID] = AmountNeeded(objective).ToString();
				MarkObjectiveMet(objective);
				changed = true;
			}
		}
		return changed;
	}

	void MarkObjectiveMet(ViewableItem objective)
	{
		objectivesCompleted.Add(objective.ID);
		if(QuestManager.OnObjectiveMet != null)
			QuestManager.OnObjectiveMet(this, objective);
		if(objectives.All(entry => objectivesCompleted.Contains(entry.ID)))
			QuestManager.CompleteQuest(this);
	}

	class Record
	{
		public string questID;
		public string characterID;
		public QuestState state;
		public List<string> objectivesCompleted;
		public Dictionary<string, int> objectivesAmount;
		public DateTime timeCompleted;
		public DateTime timeAccepted;
	}

	static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { IncludeFields = true };

	public string Serialize()
	{
		Record r = new Record {
			questID = questID,
			characterID = characterID,
			state = state,
			objectivesCompleted = objectivesCompleted,
			objectivesAmount = objectives.Where(entry => GetAmount(entry) > 0).ToDictionary(entry => entry.ID, GetAmount),
			timeCompleted = timeCompleted,
			timeAccepted = timeAccepted
		};
		return JsonSerializer.Serialize(r, jsonOptions);
	}

	public static Quest Deserialize(string s)
	{
		Record r = JsonSerializer.Deserialize<Record>(s, jsonOptions);
		Quest q = new Quest(r.characterID, r.questID);
		q.state = r.state;
		q.objectivesCompleted = r.objectivesCompleted;
		foreach(KeyValuePair<string, int> pair in r.objectivesAmount)
			q.objectivesAmount[pair.Key] = pair.Value.ToString();
		q.timeCompleted = r.timeCompleted;
		q.timeAccepted = r.timeAccepted;
		return q;
	}

	public static implicit operator bool(Quest q) { return (object)q != null; }
}
