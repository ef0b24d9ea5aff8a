/*
 * Fills the menu's title and reward labels for a finished quest and opens it, all through the
 * static Ref set in Awake.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// Shown when a quest is completed: the quest and the rewards it gives.
public class QuestCompletedMenu : MenuScript
{
	public static QuestCompletedMenu Ref;

	public UILabel titleLabel;
	public UILabel rewardsLabel;

	void Awake()
	{
		Ref = this;
	}

	public static void OnQuestCompleted(Quest q)
	{
		List<string> rewards = new List<string>();
		// Lists every currency field with a positive amount, then each possible drop from
		// Group_Rewards_ plus questID as its Amount and Display Name, all joined with ", ". A
		// missing group adds nothing.
		foreach(var currency in Rewards.CurrencyFields){
			int amount = q.data[currency.Key].Int();
			if(amount > 0)
				rewards.Add(amount + " " + ToolHelper.GetCurrencyName(amount, currency.Value));
		}
		List<ViewableItem> drops = GenericEditor.GetGroup("Group_Rewards_" + q.questID);
		if(drops != null)
			rewards.AddRange(Rewards.GetAllPossibleRewardsData(drops).Select(entry => entry["Amount"] + " " + entry["Display Name"]));

		Ref.titleLabel.text = q.name;
		Ref.rewardsLabel.text = string.Join(", ", rewards);
		Ref.OpenMenu();
	}
}
