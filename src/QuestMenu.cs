using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// The quest log: a row for each quest shown and one for each of its objectives with its count.
// An available quest has an Accept; a "Collect Item" objective whose items are in the inventory
// has a Submit.
public class QuestMenu : MenuScript
{
	public static QuestMenu Ref;

	Transform rowTemplate;
	UIGrid grid;
	List<Transform> rows = new List<Transform>();
	List<Quest> shown = new List<Quest>();

	void Awake()
	{
		Ref = this;
		rowTemplate = transform.FindRecursive("Row Template");
		rowTemplate.SetActive(false);
		grid = rowTemplate.parent.GetComponent<UIGrid>();
	}

	// The quest button: the player's quests, those the characters offer first.
	public override void OpenMenu()
	{
		shown = QuestManager.GetQuests(QuestState.available | QuestState.accepted);
		ShowRows();
		base.OpenMenu();
		AdsManager.ShowInterstitialsAd(AdsManager.QUEST_BUTTON_PLACEMENT, result => { });
	}

	public void ViewQuest(Quest q)
	{
		shown = new List<Quest>() { q };
		ShowRows();
		base.OpenMenu();
	}

	public void RefreshQuestIconItems()
	{
		if(isOpen)
			ShowRows();
	}

	void ShowRows()
	{
		foreach(Transform row in rows)
			Destroy(row.gameObject);
		rows.Clear();

		rowTemplate.SetActive(true);
		foreach(Quest q in shown){
			ViewableItem character = GenericEditor.GetItem(q.characterID);
			Transform row = AddRow(q.questID, q.name + (character != null ? " - " + character["Display Name"] : string.Empty));
			if(q.state == QuestState.available){
				GpcBtn accept = row.FindRecursive("Accept Button").GetComponent<GpcBtn>();
				accept.SetActive(true);
				accept.OnClickCallback = btn => Accept(q);
			}

			foreach(ViewableItem objective in q.objectives){
				int needed = Quest.AmountNeeded(objective);
				row = AddRow(objective.ID, objective["Display Name"] + " " + Mathf.Min(q.GetAmount(objective), needed) + "/" + needed);
				if(q.state == QuestState.accepted && QuestManager.IsObjectivesItemReadyToSubmit(q, objective)){
					GpcBtn submit = row.FindRecursive("Submit Button").GetComponent<GpcBtn>();
					submit.SetActive(true);
					submit.OnClickCallback = btn => Submit(q, objective);
				}
			}
		}
		rowTemplate.SetActive(false);
		grid.repositionNow = true;
	}

	Transform AddRow(string name, string text)
	{
		Transform row = rowTemplate.CopyNGUI();
		row.name = name;
		row.FindRecursive("Label").SetText(text);
		row.FindRecursive("Accept Button").SetActive(false);
		row.FindRecursive("Submit Button").SetActive(false);
		rows.Add(row);
		return row;
	}

	void Accept(Quest q)
	{
		CloseButton();
		QuestManager.AcceptQuest(q);
		QuestManager.RefreshQuests();
	}

	// Hands the objective's items in and advances it.
	void Submit(Quest q, ViewableItem objective)
	{
		int amount = Quest.AmountNeeded(objective);
		Inventory.IncrementItemQuantity(objective["Item"], -amount);
		if(q.TryIncrementObjective(objective, amount))
			QuestManager.RefreshQuests();
		MainControlScript.Save();
		ShowRows();
	}
}
