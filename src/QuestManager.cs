/*
 * Keeps the player's quest list in MainControlScript.Instance.quests in step with the game. It
 * creates available story quests from each character's tool data, adds recurring quests to a
 * capped pool on a timer, and moves quests through the available, accepted and completed states.
 * Game events reach it through delegates subscribed in the static constructor or in
 * SetupParksceneCallbacks; each handler scans accepted quests for matching objectives and calls
 * RefreshQuests when TryIncrementObjective returns true. RefreshQuests is the central pass: it
 * adds character quests, tops up the recurring pool when nothing active can be done, and rechecks
 * static objectives, which can call RefreshQuests again. Quest data comes from GenericEditor items
 * and from groups named by ID prefixes such as Group_Objectives_, Group_Prereqs_ and
 * Group_TempTasks_.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// All state here is static; the quest list itself lives on MainControlScript.Instance, and this
/// class holds only the recurring-quest schedule, the callbacks and the debug switches.
/// </summary>
public static class QuestManager{
	/// <summary>
	/// Raised from AcceptQuest's deferred step, after any queued level-up menus have drained and
	/// after the starting dialog, if there is one, has closed.
	/// </summary>
	public static Action<Quest> OnAcceptedCallback;
	/// <summary>
	/// Raised by CompleteQuest after the state and completion time are set but before rewards are
	/// given; the static constructor adds QuestCompletedMenu.OnQuestCompleted to it.
	/// </summary>
	public static Action<Quest> OnCompletedCallback;
	public static Action<Quest, ViewableItem> OnObjectiveMet;		//<quest, object completed>

	/// <summary>
	/// Moment the next recurring quest is due. UpdateRecurringQuestPool moves it forward by the
	/// configured frequency, and TryUpdateRecurringQuestPool measures the elapsed time against it.
	/// </summary>
	public static DateTime nextTimeToUpdateRecurringQuestPool;

	[NonSerialized] public static bool debug = false;
	/// <summary>
	/// One-shot switch read by GetAvailableQuest, which clears it as soon as the cheat path uses
	/// it.
	/// </summary>
	[NonSerialized] public static bool ignoreRecurringTypeOnGetAvailableQuest = false;

	/// <summary>
	/// C# runs this once, before the first use of any QuestManager member, so these event
	/// subscriptions exist only after something has touched the class. Park-scene and crafting
	/// events are wired separately in SetupParksceneCallbacks.
	/// </summary>
	static QuestManager(){
		ConcessionScript.OnConstructionFinishedCallback += OnBuildingConstructionFinished;
		ConcessionScript.OnCollectedResources += OnBuildingResourcesCollected;
		MainControlScript.OnPlayerLevelUp += OnPlayerLevelUp;
		OnCompletedCallback += QuestCompletedMenu.OnQuestCompleted;
		Inventory.OnItemQuantityChanged += OnItemQuantityChanged;
		Inventory.OnItemQuantityChanged2 += OnItemQuantityChanged2;
		DecorationScript.OnDecorationPurchaseConfirmed += OnDecorationPurchaseConfirmed;
	}

	/// <summary>
	/// Pass updateRecurringQuestIfNeeded as false when calling from UpdateRecurringQuestPool, so
	/// the two methods do not keep calling each other.
	/// </summary>
	public static void RefreshQuests(bool updateRecurringQuestIfNeeded = true){
		// Without a park scene there are no characters to hand quests to, so nothing is refreshed,
		// not even the static objectives.
		if(MainControlScript.parkSceneController == null)
			return;

		// check if any ddChars should create available quests, after an update new quests might be availble
		// for every dd char that is not locked, with no quest, and not on a task
		foreach(ddCharacter ddChar in MainControlScript.parkSceneController.ddCharacters){
			// Uses the variant that ignores recurring quests, so an open recurring quest does not
			// stop a character from receiving its story quests.
			if(CanCharacterCreateAvailableQuest_IgnoreRecurringQuests(ddChar)){		// if the character can create a quest
				List<ViewableItem> questsFromToolData = null;
				if (ddChar.questToolData != null) {
					// Keeps only non-recurring tool-data quests whose level and prerequisites are
					// met; null entries are dropped before they are indexed.
					questsFromToolData = ddChar.questToolData
						.Where(item => item != null && string.IsNullOrEmpty(item["Recurring Quest Type"]) && PrerequisitesCompleted(item.ID)).ToList();       //  the quest from 'ddChar.questToolData' needs to exist in 'GenericEditor tool quests' and, not be empty
				}

				if(questsFromToolData != null){																			// if this character has a list of quests
					foreach(ViewableItem questData in questsFromToolData){												// for every quest in that list
						// Matches a quest in any state, including completed, so a story quest is
						// never offered twice to the same character through this path.
						Quest entry = MainControlScript.Instance.quests.Where(entry2 => entry2.questID == questData.ID && entry2.characterID == ddChar.data.ID).FirstOrDefault();	// get that quest
						// if the quest could be added and it does not exist already
						if(entry == null){
							Quest q = new Quest(ddChar.data.ID, questData.ID);
							q.SetState(QuestState.available);
							MainControlScript.Instance.quests.Add(q);

							// The new quest is available and non-recurring, so unless it is marked
							// non-blocking it blocks the character at once. In practice each
							// character gains one blocking quest per refresh, plus any
							// non-blocking ones that come before it in the list.
							if(!CanCharacterCreateAvailableQuest_IgnoreRecurringQuests(ddChar))		// if we've met the condition that we can no longer add more quests
								break;
						}
					}
				}
			}

			// Every character's UI is refreshed, including characters that gained nothing, so
			// their quest markers reflect the latest list.
			ddChar.RefreshUI();
		}

		// Both available and accepted quests count as active here.
		List<Quest> accepted = GetQuests(QuestState.available | QuestState.accepted);
		// Despite its name, this flag stays true only when no active quest passes
		// CanPlayerDoQuestObjectives; it becomes false at the first quest the player can do.
		bool anyQuestsPlayerCanComplete = true;
		foreach(Quest q in accepted){
			if(CanPlayerDoQuestObjectives(q.data)){
				anyQuestsPlayerCanComplete = false;
				break;
			}
		}

		// if there are no active quests the player can currently do, update the recurring pool, to mix in quests that can be done
		if(accepted.Count == 0 || anyQuestsPlayerCanComplete){
			if (anyQuestsPlayerCanComplete && debug && accepted.Count != 0)
				Debug.Log(Time.realtimeSinceStartup + "\t[QuestManager.RefreshQuests] The player cannot complete any of the current quests, going to update recurring quest pool");
			if(updateRecurringQuestIfNeeded)
				QuestManager.UpdateRecurringQuestPool(false);		// we pass in 'false' here so we do not go into an infinite loop
		}

		// Runs after the new quests are added so that objectives already satisfied are credited;
		// this can call RefreshQuests again.
		UpdateAllStaticObjectives();

		if(QuestMenu.Ref)
			QuestMenu.Ref.RefreshQuestIconItems();
	}

	/// <summary>
	/// QuestState is used as a bit mask, so available | accepted matches quests in either state.
	/// Quests with null data are skipped, which lets callers and predicates read entry.data without
	/// checking it.
	/// </summary>
	public static List<Quest> GetQuests(QuestState state, Func<Quest, bool> predicate = null){
		return MainControlScript.Instance.quests.Where(entry => (entry.state & state) != 0 && entry.data != null && (predicate != null ? predicate(entry) : true)).ToList();
	}

	/// <summary>
	/// Gathers the temporary tasks tied to every objective of the matching quests, resolving each
	/// group entry through its Pointer field.
	/// </summary>
	public static List<ViewableItem> GetAllQuestsTemporaryTasks(QuestState state, Func<Quest, bool> predicate = null){
		List<Quest> foundQuests = GetQuests(state, predicate);
		List<ViewableItem> foundTempTasks = new List<ViewableItem>();
		foreach(Quest q in foundQuests){
			foreach(ViewableItem objective in q.objectives){
				// Objectives without a Group_TempTasks_ group return null here and add nothing.
				List<ViewableItem> group = GenericEditor.GetGroup("Group_TempTasks_" + objective.ID);
				if(group != null){
					foreach(ViewableItem tempTask in group){
						ViewableItem tempTaskLookup = GenericEditor.GetItem(tempTask["Pointer"]);
						// A task shared by several objectives or quests is listed once; the
						// Contains check compares the resolved items.
						if(!foundTempTasks.Contains(tempTaskLookup))
							foundTempTasks.Add(tempTaskLookup);
					}
				}
			}
		}

		return foundTempTasks;
	}

    /// <summary>
    /// Returns the first accepted quest, in list order, that has an unsubmitted Collect Item
    /// objective covered by the inventory; it returns null when there is none.
    /// </summary>
    public static Quest GetQuestThatHasItemToSubmit() {
        List<Quest> accepted = GetQuests(QuestState.accepted);
        foreach (Quest q in accepted) {
            if (DoesQuestHaveItemReadyToSubmit(q)) {
                return q;
            }
        }

        return null;
    }

    public static bool DoesQuestHaveItemReadyToSubmit(Quest entry) {
        foreach (ViewableItem ci in entry.objectives) {
            if (IsObjectivesItemReadyToSubmit(entry, ci)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only for a Collect Item objective that is not yet in objectivesCompleted, names an
    /// item, and is covered by the current inventory.
    /// </summary>
    public static bool IsObjectivesItemReadyToSubmit(Quest quest, ViewableItem objective) {
        if (quest != null && objective && !quest.objectivesCompleted.Contains(objective.ID) && objective["Objective"] == "Collect Item" && !string.IsNullOrEmpty(objective["Item"])) {
            // Amount is raised to at least 1. For example, an empty or zero Amount needs one item,
            // while an Amount of 5 with 4 in the inventory is not ready.
            if (Inventory.GetItemQuantity(objective["Item"]) >= Mathf.Max(1, (objective["Amount"]).Int())) {
                return true;
            }
        }
        return false;
    }

	public static void TryUpdateRecurringQuestPool(){
		// A negative span means the next update is not due yet, and FloorToInt then yields a count
		// of zero or less, so nothing happens.
		TimeSpan ts = InternetChecker.dateTimeNow - nextTimeToUpdateRecurringQuestPool;
		// Counts how many whole frequency periods have passed since the due time. With a frequency
		// of 30 minutes, 75 minutes past due gives floor(2.5) = 2 updates, and 45 minutes past
		// gives 1.
		int quests = Mathf.FloorToInt((float)ts.TotalMinutes / ToolHelper.generalSettings["New Quest Added Frequency in Minutes"].Float());
		if(quests == 1)								// add 1 quest if it's time
			QuestManager.UpdateRecurringQuestPool(false);
		else if(quests > 0 && !runningTryUpdateRecurringQuestPoolCR)	// if it's been too long and we're not already running
			GameUtil.surrogateMono.StartCoroutine(TryUpdateRecurringQuestPoolCR(quests));
	}

	/// <summary>
	/// Guards against starting a second catch-up coroutine while one is still adding quests.
	/// </summary>
	static bool runningTryUpdateRecurringQuestPoolCR = false;		// due to coroutine framerate loss only run once at a time
	static IEnumerator TryUpdateRecurringQuestPoolCR( int updateCount){
		// The cap bounds catch-up after a long absence. For example, 500 missed periods still add
		// at most 10 quests, each still subject to the pool limits.
		if(updateCount > 10)	// in case the player plays during a period of time when this took a lot of time to do
			updateCount = 10;

		if(debug) Debug.LogError(Time.realtimeSinceStartup + "\t[QuestManager.TryUpdateRecurringQuestPool] update count = "+updateCount);
		
		// Set before the first yield, so a TryUpdateRecurringQuestPool call on the next frame sees
		// the coroutine as running.
		runningTryUpdateRecurringQuestPoolCR = true;
		DateTime startTime = DateTime.Now;
		for(int i = 0; i < updateCount; i++){
			UpdateRecurringQuestPool(false);
			// One update per frame spreads the work over several frames instead of doing it all in
			// a single frame.
			yield return 0;
		}
		if(debug) Debug.LogError(Time.realtimeSinceStartup + "\t[QuestManager.TryUpdateRecurringQuestPool] done took "+(DateTime.Now-startTime));
		runningTryUpdateRecurringQuestPoolCR = false;
	}

	/// <summary>
	/// Picks one recurring quest the player can do, gives it to a random free character as
	/// available, and returns its data; it returns null when nothing is added.
	/// </summary>
	public static ViewableItem UpdateRecurringQuestPool(bool refreshAllQuests = true){
		if (ToolHelper.generalSettings == null)
			return null;
		if(MainControlScript.parkSceneController == null)
			return null;

		if(debug) Debug.Log(Time.realtimeSinceStartup + "\t[QuestManager.UpdateRecurringQuestPool]");

		// The schedule moves forward before any limit check, so every return after this line still
		// delays the next timed update by a full period.
		nextTimeToUpdateRecurringQuestPool = InternetChecker.dateTimeNow.AddMinutes( ToolHelper.generalSettings["New Quest Added Frequency in Minutes"].Float());
		// RefreshQuests is called with false so that it cannot call back into this method.
		if(refreshAllQuests)
			RefreshQuests(false);
		// Only recurring quests that are available or accepted count toward the pool limits.
		List<Quest> activeRecurringQuests = GetQuests(QuestState.available | QuestState.accepted, (entry) => !string.IsNullOrEmpty(entry.data["Recurring Quest Type"]));
		// With Max Quests Active at 3 and three open recurring quests, nothing is added.
		if(activeRecurringQuests.Count >= ToolHelper.generalSettings["Max Quests Active"].Int()){
			if(debug) Debug.Log(Time.realtimeSinceStartup + "\t[QuestManager.UpdateRecurringQuestPool] not going to add any quests, at limit");
			return null;
		}

		// make table of [quest type] = active count
		Dictionary<string, int> questTypesCount = new Dictionary<string, int>(){
			{ "Build Building", 0 },
			{ "Easy Random", 0 },
			{ "Hard Random", 0 }
		};
		{
            // Keys are copied into an array first because writing to the dictionary while
            // enumerating its Keys would throw.
            string[] array = questTypesCount.Keys.ToArray();
            foreach (string questType in array) {
                // Each of the three types is tallied separately so the per-type caps below can be
                // applied.
                questTypesCount[questType] = (from entry in activeRecurringQuests where entry.data["Recurring Quest Type"] == questType select entry).Count();
            }
		}

		// Candidates come from the whole quest group, not from any one character's tool data.
		List<ViewableItem> possibleQuests = GenericEditor.GetGroup("Group_Quests").Where(entry => {
			if(string.IsNullOrEmpty(entry["Recurring Quest Type"]))
				return false;

			// The Recurring Quest Type must be one of the three keys above, because the dictionary
			// indexer throws for any other value. The per-type cap is read from a setting named by
			// appending the type. For example, two open Hard Random quests against a cap of 2
			// exclude every Hard Random candidate.
			if(questTypesCount[entry["Recurring Quest Type"]] >= ToolHelper.generalSettings["Max Quest Type - "+entry["Recurring Quest Type"]].Int())
				return false;

			// A quest that is already open is never offered a second time.
			if(activeRecurringQuests.Any(q => q.questID == entry.ID))
				return false;

			// This also checks level and prerequisites, so only quests the player can currently
			// start remain.
			if(!CanPlayerDoQuestObjectives(entry))
				return false;

			return true;
		}).ToList();
		// ToList never returns null, so in practice this returns when no candidate survives the
		// filter.
		if(possibleQuests == null || possibleQuests.Count == 0){
			if(debug) Debug.Log(Time.realtimeSinceStartup + "\t[QuestManager.UpdateRecurringQuestPool] no quests the player can do");
			return null;
		}

		// multiple characters can get quests, just randomly pick one
		ddCharacter[] availableChars = MainControlScript.parkSceneController.ddCharacters.Where(CanCharacterCreateAvailableQuest).ToArray();
		// This uses the check that counts recurring quests as blocking, so a character holding an
		// open recurring quest is not chosen.
		if(availableChars == null || availableChars.Length == 0){
			if(debug) Debug.Log(Time.realtimeSinceStartup + "\t[QuestManager.UpdateRecurringQuestPool] no characters available");
			return null;
		}
		// The int overload of Random.Range excludes its upper bound, so every index is valid.
		ddCharacter chosenChar = availableChars[UnityEngine.Random.Range(0, availableChars.Length)];

		// now we need to sort the possible quests based on the last time it was completed, least recently completed goes first
		possibleQuests.Sort((ViewableItem x, ViewableItem y) => {
			// Order of preference: quests never completed come first, then those completed longest
			// ago, and remaining ties are broken by a coin flip so that equal candidates rotate.
			if(x == y) return 0;
			// Only completed copies are considered, so an open copy of the same quest has no
			// effect on the order.
			Quest questX = MainControlScript.Instance.quests.FirstOrDefault(entry => entry.questID == x.ID && entry.state == QuestState.completed);
			Quest questY = MainControlScript.Instance.quests.FirstOrDefault(entry => entry.questID == y.ID && entry.state == QuestState.completed);
			if(!questX && questY)
				return -1;
			else if(questX && !questY)
				return 1;
			else if(questX && questY){
				if(questX.timeCompleted < questY.timeCompleted)
					return -1;
				else if(questX.timeCompleted > questY.timeCompleted)
					return 1;
			}
			// Ties, such as two never-completed quests or equal completion times, get a random
			// order on each comparison.
			return (UnityEngine.Random.value < 0.5f ? -1 : 1);
		});

		// The filter above has already ensured the list is not empty, so index 0 is the preferred
		// quest after sorting.
		ViewableItem randomQuest = possibleQuests[ 0];

		if(debug) Debug.Log(string.Format( Time.realtimeSinceStartup + "\t[QuestManager.UpdateRecurringQuestPool] adding random quest for '{0}' '{1}'\nAll possible quests: {2}\n{3}\n", chosenChar.name, randomQuest, possibleQuests.Count, GameUtil.CombineStrings("\n", possibleQuests.Select(entry => {
			return new { entry, quest = MainControlScript.Instance.quests.FirstOrDefault(q => q.questID == entry.ID) };
		}).Select(a => string.Format("{0, -10} {1, 10} {2}", a.entry["Display Name"], "Last completed: ", a.quest ? a.quest.timeCompleted.ToString() : "never")).ToArray())));

		// Older completed entries for this quest ID are removed next, so each recurring quest
		// keeps at most the entry being added, and its completion history starts over from it.
		Quest newQuest = new Quest(chosenChar.data.ID, randomQuest.ID);
		// here we specifically remove any Completed versions of this quest, so the 'deleted' player quests do not clutter up
		MainControlScript.Instance.quests.RemoveAll(entry => entry.questID == newQuest.questID && entry.state == QuestState.completed);
		// The quest starts as available; the player still has to accept it through AcceptQuest.
		newQuest.SetState(QuestState.available);
		MainControlScript.Instance.quests.Add(newQuest);

		chosenChar.RefreshUI();

		return randomQuest;
	}

	/// <summary>
	/// Checks level and prerequisites first, then each objective in Group_Objectives_ for the
	/// quest; the first objective that cannot be done returns false. Objective types not listed
	/// below, such as Consume Recipe or Use Duck Call, always pass.
	/// </summary>
	public static bool CanPlayerDoQuestObjectives(ViewableItem quest){
		if(!PrerequisitesCompleted(quest.ID))
			return false;

		List<ViewableItem> objectives = GenericEditor.GetGroup("Group_Objectives_"+quest.ID);
		foreach(ViewableItem cr in objectives){
			List<ViewableItem> tempTasks = GenericEditor.GetGroup("Group_TempTasks_" + cr.ID);
			// The temporary tasks fetched above are used only by the Complete Task case.
			switch(cr["Objective"]){
			case "Build Building":
				ViewableItem concessionData = GenericEditor.GetItem(cr["Building"]);
				// A missing building item or a building above the player's level makes the quest
				// impossible for now.
				if(concessionData == null || (concessionData["Level Unlocked"]).Int() > MainControlScript.Instance.PlayerLevel){
					return false;
				}
				// A building already at its build limit cannot be built again, so the objective
				// cannot be met.
				SerializableSortedStrings buildLimitData = ParkSceneScript.m.GetBuildLimitData(concessionData);
				if(((buildLimitData["Count"]).Int() >= (buildLimitData["Limit"]).Int())){
					return false;
				}
				break;
			case "Build Decoration":
				ViewableItem decoData = GenericEditor.GetItem(cr["Decoration"]);
				if(decoData == null || (decoData["Level Unlocked"]).Int() > MainControlScript.Instance.PlayerLevel){
					return false;
				}
				break;
			case "Complete Task":
				if(!string.IsNullOrEmpty(cr["Task"])){
					ViewableItem taskData = GenericEditor.GetItem(cr["Task"]);
					// When a task is named, only that task's availability matters. When neither a
					// task nor a character is named, the objective passes.
					if(!TasksMenuScript.CanPlayerDoTask(taskData, false, null, tempTasks)){
						return false;
					}
				} else if(!string.IsNullOrEmpty(cr["Character"])){
					if(Inventory.GetItemQuantity(cr["Character"]) <= 0){			// player doesn't have the character
						return false;
					}
				}
				break;
			case "Collect Item":
				// Collect Item needs at least one drop location for the item that the player can
				// actually reach.
				List<ViewableItem> locations = Rewards.GetLocationsItemCanBeDropped(cr["Item"]);
				if(locations == null || locations.Count <= 0){														// there are no locations this item can be dropped from
					return false;
				}
				if(!locations.Any(location => ItemLocateMenu.CanPlayerGetToLocation(location))){		// player cannot get to any of the locations
					return false;
				}
				break;
			case "Collect From Building":
				ViewableItem data = GenericEditor.GetItem(cr["Building"]);
				if(data == null || (data["Level Unlocked"]).Int() > MainControlScript.Instance.PlayerLevel){
					return false;
				}
				break;
			case "Bag Mini Game Animal":
				ViewableItem duckHuntData = GenericEditor.GetItem(cr["Building"]);
				if(duckHuntData == null || (duckHuntData["Level Unlocked"]).Int() > MainControlScript.Instance.PlayerLevel){
					return false;
				}
				break;
			case "Clear Land Expansion":
                // When no layout is loaded, this objective passes without being checked.
                if (LayoutScript.Ref != null) {
                    ExpansionScript[] expansions = LayoutScript.Ref.ParentOfAllPlaceableObjects.GetComponentsInChildren<ExpansionScript>(true);
                    // A named expansion must touch an already unlocked area; a named expansion
                    // that is not found among the layout's children does not block the quest.
                    if (!string.IsNullOrEmpty(cr["Land Expansion"])) {
                        foreach (ExpansionScript es in expansions) {
                            if (es.data.ID == cr["Land Expansion"]) {
                                if (!es.ConnectedToUnlockedArea()) {
                                    return false;
                                }
                            }
                        }
                    }else if(expansions.Length == 0){		// if we don't have a specific expansion pack, only check if any tiles exist: false if there are no more land expansions left.
						return false;
					}
				}
				break;
			}
		}
		return true;
	}

	// used when we complete a quest, or the game is loaded
	public static void UpdateAllStaticObjectives(){
		// Credits objectives that describe a standing condition, such as an existing building,
		// rather than an event, for every accepted quest.
		List<Quest> accepted = GetQuests(QuestState.accepted);
		bool anyQuestCompleted = false;
		foreach(Quest q in accepted){
			// A true result is treated as a completion that needs a refresh.
			bool anyObjectiveCompleted = q.UpdateAllObjectivesComplete();
			if(anyObjectiveCompleted)
				anyQuestCompleted = true;
		}

		// RefreshQuests calls back into this method, and the loop stops on the first pass where no
		// accepted quest reports a change.
		if(anyQuestCompleted)
			RefreshQuests();
	}

	/// <summary>
	/// Answers whether an objective's standing condition already holds. Event-counted types are
	/// listed and left false, and types not listed are also false.
	/// </summary>
	public static bool IsStaticObjectiveMet(ViewableItem objective){
		bool completed = false;
		switch(objective["Objective"]){
		case "Complete Task":
			break;
		case "Collect From Building":
			break;
		case "Bag Mini Game Animal":
			break;
		case "Build Decoration":
			break;
		case "Collect Item":
			break;
		case "Build Building":
			ViewableItem building = GenericEditor.GetItem(objective["Building"]);
			if(building != null) {
				// Only finished concessions count; buildings still under construction are
				// excluded.
				int existingCount = MainControlScript.Instance.concessionDatas.Count(entry => entry.toolId == building.ID && !entry.underConstruction);
				// For a building limited to one, any single finished copy meets the objective,
				// whatever Amount says.
				if((building["Limit to One"]).Bool()){
					completed = existingCount > 0;
				} else {
					int limit = Mathf.Max(1, (objective["Amount"]).Int());
					SerializableSortedStrings buildLimitData = ParkSceneScript.m.GetBuildLimitData(building);
					// Both the build limit and the Amount must be reached. With Limit 3, Amount 2
					// and two finished copies, the objective is not met because 2 is below 3.
					if(existingCount >= (buildLimitData["Limit"]).Int() && existingCount >= limit)
						completed = true;
				}
			} else {
				Debug.LogError("The specified building for this objective is empty or has been deleted from the tool, cannot complete objective: " + objective);
			}
			break;
		case "Consume Recipe":
			CraftItem craftItem = MainControlScript.Instance.craftItems.FirstOrDefault(entry2 => entry2.ID == objective["Recipe"]);
			// A recipe counts as eaten when its craft item is running a BonusDuration timer.
			if(craftItem != null && craftItem.timerType == "BonusDuration"){
				completed = true;
				Debug.Log("Already ate recipe "+objective["Recipe"]+" for objective "+objective["Display Name"]);
			}
			break;
		case "Unlock Character":
			ViewableItem characterData = GenericEditor.GetItem(objective["Character"]);
			if(characterData != null) {
				completed = Inventory.GetItemQuantity(characterData.ID) > 0;
			} else {
				Debug.LogError("The specified Character for this objective is empty or has been deleted from the tool, cannot complete objective: " + objective);
			}
			break;
		case "Clear Land Expansion":
			if(!string.IsNullOrEmpty(objective["Land Expansion"])){
				// A named expansion counts as cleared once it is in the inventory.
				completed = Inventory.GetItemQuantity(objective["Land Expansion"]) > 0;
			} else {
				if(LayoutScript.Ref != null){
					// Without a named expansion, the objective is met only when no expansion
					// objects remain in the layout; with no layout loaded it stays false.
					ExpansionScript[] expansions = LayoutScript.Ref.ParentOfAllPlaceableObjects.GetComponentsInChildren<ExpansionScript>(true);
					if(expansions.Length == 0)
						completed = true;
				}
			}
			break;
		}
		return completed;
	}

	/// <summary>
	/// A character may receive a new recurring quest only when it is unlocked, idle, and holds no
	/// available or accepted quest other than those marked non-blocking.
	/// </summary>
	static bool CanCharacterCreateAvailableQuest(ddCharacter ddChar){
		if(!ddChar.unlocked)		// is the dd char unlocked
			return false;

		if(ddChar.IsDoingTask())		// is the dd char occupied
			return false;

		// Recurring quests count as blocking here, which keeps each character to one open
		// recurring quest.
		List<Quest> allForChar = GetQuests(QuestState.accepted | QuestState.available, entry => {
			if(entry.characterID == ddChar.data.ID && !(entry.data["Is Non Blocking Non Recurring Quest"]).Bool()){		// is there an existing active quest for this char(except non blocking non-recurring quests)
				return true;
			}
			return false;
		});
		if(allForChar == null || allForChar.Count == 0)
			return true;

		return false;
	}
	// the same as CanCharacterCreateAvailableQuest(), except it ignores the recurring quests
	static bool CanCharacterCreateAvailableQuest_IgnoreRecurringQuests(ddCharacter ddChar){
		// Same rules as CanCharacterCreateAvailableQuest, except that open recurring quests do not
		// block; RefreshQuests uses this version for story quests.
		if(!ddChar.unlocked)		// is the dd char unlocked
			return false;

		if(ddChar.IsDoingTask())		// is the dd char occupied
			return false;

		List<Quest> allForChar = GetQuests(QuestState.accepted | QuestState.available, entry => {
			if(entry.characterID == ddChar.data.ID && string.IsNullOrEmpty(entry.data["Recurring Quest Type"]) && !(entry.data["Is Non Blocking Non Recurring Quest"]).Bool()){		// is there an existing active quest for this char(except recurring quests and non blocking non-recurring quests)
				return true;
			}
			return false;
		});
		if(allForChar == null || allForChar.Count == 0)
			return true;

		return false;
	}

	/// <summary>
	/// Returns one available quest for the character, or null when it has none.
	/// </summary>
	public static Quest GetAvailableQuest(string characterID){
		List<Quest> available = GetQuests(QuestState.available, (entry) => entry.characterID == characterID);
		if(available != null && available.Count > 0) {
			// if cheats is open and the player wants to: select the first quest that may not be recurring
			if(CheatsUI.m && ignoreRecurringTypeOnGetAvailableQuest && CheatsUI.m.selectedCharacterForQuestTesting && characterID == CheatsUI.m.selectedCharacterForQuestTesting.data.ID) {
				Quest q = available.FirstOrDefault();
				// Cleared after a single use, so only the next lookup for the selected cheat
				// character skips the preference for non-recurring quests.
				ignoreRecurringTypeOnGetAvailableQuest = false;
				return q;
			}

			// otherwise, try to select a non-reoccuring quest, as most recurring quests are important
			Quest eq = available.FirstOrDefault(q => string.IsNullOrEmpty(q.data["Recurring Quest Type"]));
			if(eq == null)	// if already null then select the first quest that may be a recurring quest
				eq = available.FirstOrDefault();
			return eq;
		}

		return null;
	}

	/// <summary>
	/// An unknown quest ID is logged and treated as not completable.
	/// </summary>
	public static bool PrerequisitesCompleted(string questID){
		ViewableItem item = GenericEditor.GetItem(questID);
		if(item == null){
			Debug.LogError("There are no quests with ID: "+questID);
			return false;
		}

		// The level gate is checked before any prerequisite is looked up.
		if(MainControlScript.Instance.PlayerLevel < (item["Level Unlocked"]).Int())
			return false;

		List<ViewableItem> prereqGroup = GenericEditor.GetGroup("Group_Prereqs_" + questID);
		if(prereqGroup != null){
			foreach(ViewableItem prereq in prereqGroup){
				// A quest listed as its own prerequisite is skipped, because it could never be
				// completed first. Any other prerequisite must have a completed entry in the quest
				// list.
				if(prereq["Pointer"] == questID){
					continue;
				} else if(!IsQuestCompleted(prereq["Pointer"])) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// The handle must already be in MainControlScript.Instance.quests, because GetQuests and the
	/// static-objective pass read only that list.
	/// </summary>
	public static void AcceptQuest(Quest handle){
		if(debug){
			ViewableItem character = GenericEditor.GetItem(handle.characterID);
			ViewableItem quest = GenericEditor.GetItem(handle.questID);
			List<ViewableItem> objectives = GenericEditor.GetGroup("Group_Objectives_" + handle.questID);
			Debug.Log(string.Format( Time.realtimeSinceStartup + "\t[Quest.AcceptQuest] '{0}'s Quest '{1}' is accepted\nObjectives:\n{2}\n", character != null ? character["Display Name"] : handle.characterID, quest["Display Name"], objectives != null ? GameUtil.CombineStrings("\n", objectives.Select(entry => entry["Display Name"]).ToArray()) : "null"));
		}

		ViewableItem data = GenericEditor.GetItem(handle.questID);
		// Stamping the acceptance time immediately means the quest counts as accepted for
		// everything that runs below, even before any dialog appears.
		handle.state = QuestState.accepted;
		handle.timeAccepted = InternetChecker.dateTimeNow;

		MainControlScript mc = MainControlScript.Instance;
		EventData eventData = null;
		// The event name is attached to the metric only while the quest's event currency is
		// active.
		if(EventManager.m.IsCurrencyActive(data["Event Currency"])){
			eventData = EventManager.m.GetEventFromCurrency(data["Event Currency"]);
		}
		Plugins.m.LogMetricOBMELIA2("Quest_Start", data["Display Name"], null, null, null, null, null, eventData != null ? eventData.data["Display Name"] : null, null, mc.PlayerXP.ToString(), mc.PlayerLevel.ToString(), null);

		// Waits until all queued level-up menus are gone, then plays the starting dialog if there
		// is one; only after that are the callback raised and the quest shown.
		GameUtil.surrogateMono.StartCoroutine( GameUtil.OnWaitForRoutine( GameUtil.surrogateMono.StartCoroutine( WaitForLevelUpMenu()), () => {
			if(!string.IsNullOrEmpty(data["Starting Dialog"])){
				CharacterDialogMenu.QueueDialog(GenericEditor.GetItem(data["Starting Dialog"]), () => {
					if(OnAcceptedCallback != null)
						OnAcceptedCallback(handle);
					QuestMenu.Ref.ViewQuest(handle);
				});
			} else {
				if(OnAcceptedCallback != null)
					OnAcceptedCallback(handle);
				QuestMenu.Ref.ViewQuest(handle);
			}
		}));

		// Runs right away, before the deferred UI step, so an objective that is already satisfied
		// can complete on acceptance.
		UpdateAllStaticObjectives();
		
		// Saves while the dialog and quest view may still be pending.
		MainControlScript.Save();
	}

	/// <summary>
	/// Polls once per frame until the level-up queue is empty; it finishes at once if nothing is
	/// queued.
	/// </summary>
	static IEnumerator WaitForLevelUpMenu(){
		while(LevelUpMenuScript.queuedLevels.Count > 0)
			yield return 0;
	}

	/// <summary>
	/// Marks the quest completed, gives its rewards and shows them, then, after any finishing
	/// dialog, starts an auto-accepted follow-up quest, refreshes the quests and saves.
	/// </summary>
	public static void CompleteQuest(Quest handle){
		if(debug){
			ViewableItem character = GenericEditor.GetItem(handle.characterID);
			ViewableItem quest = GenericEditor.GetItem(handle.questID);
			Debug.Log(string.Format( Time.realtimeSinceStartup + "\t[Quest.CompleteQuest] '{0}'s Quest '{1}' is completed", character["Display Name"], quest["Display Name"]));
		}

		ViewableItem data = GenericEditor.GetItem(handle.questID);
		// The state and time are set before the callback so that listeners and later
		// IsQuestCompleted checks see the quest as finished.
		handle.SetState(QuestState.completed);
		handle.timeCompleted = InternetChecker.dateTimeNow;


		if(OnCompletedCallback != null)
			OnCompletedCallback(handle);

		List<SerializableSortedStrings> rewardsGiven = Rewards.GiveRewards(data);

		// log metrics
		SerializableSortedStrings itemDropped = rewardsGiven.FirstOrDefault(entry => {
			// The first reward that is not hard currency, soft currency or XP is reported as the
			// dropped item in every metric below.
			if(entry["metricType"] == "HardCurrency" || entry["metricType"] == "SoftCurrency" || entry["metricType"] == "XP")
				return false;
			return true;
		});
		// Sends one Quest_Complete metric. The three trailing values are the currency type number,
		// the amount given and the resulting balance, or -1 each when no currency dropped.
		Action<string, string, SerializableSortedStrings, MainControlScript.CurrencyTypes> logMetric = (eventName, parameterName, currencyDropped, currencyType) => {
			EventData eventData = EventManager.m.events.FirstOrDefault(a => a.active);
			MainControlScript mc = MainControlScript.Instance;
			Plugins.m.sendStoreRGA(eventName, string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10}", parameterName, 
				itemDropped != null ? itemDropped["Display Name"] : string.Empty,
				itemDropped != null ? itemDropped["Amount"] : string.Empty,
				string.Empty, string.Empty, string.Empty, eventData != null ? eventData.data["Display Name"] : null, string.Empty,
				mc.PlayerXP.ToString(),
				mc.PlayerLevel.ToString(),
				"Source"
				), 
				currencyDropped != null ? ((int)currencyType).ToString() : "-1", // EventValue1
				currencyDropped != null ? currencyDropped["Amount"] : "-1",	// EventValue2
				currencyDropped != null ? MainControlScript.Instance.GetCurrency(currencyType).ToString() : "-1"	// EventValue3
			);
		};
		// Each currency type is logged in its own event, so a quest paying both hard and soft
		// currency sends two metrics.
		SerializableSortedStrings hardCurrencyDropped = rewardsGiven.FirstOrDefault(entry => {
			if(entry["metricType"] == "HardCurrency")
				return true;
			return false;
		});
		if(hardCurrencyDropped != null)
			logMetric("Quest_Complete", data["Display Name"], hardCurrencyDropped, MainControlScript.CurrencyTypes.HardCurrency);
		SerializableSortedStrings softCurrencyDropped = rewardsGiven.FirstOrDefault(entry => {
			if(entry["metricType"] == "SoftCurrency")
				return true;
			return false;
		});
		if(softCurrencyDropped != null)
			logMetric("Quest_Complete", data["Display Name"], softCurrencyDropped, MainControlScript.CurrencyTypes.SoftCurrency);

		// A quest with no currency reward still sends one metric, with -1 in the currency values.
		if(hardCurrencyDropped == null && softCurrencyDropped == null)
			logMetric("Quest_Complete", data["Display Name"], null, MainControlScript.CurrencyTypes.XP);

		if(MainControlScript.parkSceneController){
			GameObject parent = null;
			// Reward effects start from the quest's character only while it is on screen;
			// otherwise a null parent is used.
			if(handle && handle.ddChar){
				parent = handle.ddChar.gameObject;
				// if the character is not on screen use the default
				if(!MainControlScript.Instance.checkOnScreen(parent.transform.position))
					parent = null;
			}
			SplashDooberScript.QueueSplashDoobers(rewardsGiven, parent);
		}

		// The follow-up quest, refresh and save run only after the finishing dialog closes, or
		// immediately when there is none.
		Action act = () => {
			if(!string.IsNullOrEmpty(data["Quest Auto-Accepted When This Quest Is Completed"])){
				string charID = data["Auto-Accepted Quest Character"];
				if(!string.IsNullOrEmpty(charID)){
					// The follow-up is added to the list before AcceptQuest, which needs it there
					// to credit static objectives.
					Quest newQuest = new Quest(charID, data["Quest Auto-Accepted When This Quest Is Completed"]);
					MainControlScript.Instance.quests.Add(newQuest);
					AcceptQuest(newQuest);
				} else {
					Debug.LogError("missing data for 'Auto-Accepted Quest Character', this needs to be set if 'Quest Auto-Accepted When This Quest Is Completed' is used data: "+data);
				}
			}
			RefreshQuests();
			MainControlScript.Save();
		};

		if(!string.IsNullOrEmpty(data["Finishing Dialog"])){
			CharacterDialogMenu.QueueDialog(GenericEditor.GetItem(data["Finishing Dialog"]), act);
		} else {
			act();
		}
	}

	/// <summary>
	/// True when any entry for the ID is completed, whichever character held it.
	/// </summary>
	public static bool IsQuestCompleted(string questID){
		return MainControlScript.Instance.quests.Any(entry => entry.questID == questID && entry.state == QuestState.completed);
	}

	/// <summary>
	/// Needs both the park scene controller and CraftingMenu.Ref to exist. Each call adds another
	/// subscription, so calling it twice would count every task collection and recipe twice.
	/// </summary>
	public static void SetupParksceneCallbacks(){
		ParkSceneScript pss = MainControlScript.parkSceneController;
		pss.OnTaskCollectedCallback += OnTaskCollectedCallback;
		CraftingMenu.Ref.OnConsumedRecipe += OnConsumedRecipe;
	}

	/// <summary>
	/// Credits Complete Task objectives when a task is collected.
	/// </summary>
	public static void OnTaskCollectedCallback(TaskData task){
		List<Quest> accepted = GetQuests(QuestState.accepted);
		bool questCompleted = false;
		foreach(Quest q in accepted){
			foreach(ViewableItem objective in q.objectives){
				if(objective["Objective"] == "Complete Task"){
					// An objective with no task counts any task; a named task must match. A named
					// character must also match the character that ran the task.
					if(string.IsNullOrEmpty(objective["Task"]) || objective["Task"] == task.data.ID){		// if no task is set, or it is the same task
						if(!string.IsNullOrEmpty(objective["Character"]) && objective["Character"] != task.charID) // if a character is set and doesn't match the task's character, don't increment
							continue;

						if(q.TryIncrementObjective(objective, 1)){
							questCompleted = true;
						}
					}
				}
			}
		}
		
		if(questCompleted)
			RefreshQuests();
		// Saves after every collected task, even when no objective changed.
		MainControlScript.Save();
	}

	/// <summary>
	/// Credits Build Building objectives for the exact building that finished construction; it
	/// saves whether or not anything changed.
	/// </summary>
	public static void OnBuildingConstructionFinished(ConcessionData concessionData){
		List<Quest> accepted = GetQuests(QuestState.accepted);
		bool questCompleted = false;
		foreach(Quest q in accepted){
			foreach(ViewableItem objective in q.objectives){
				if(objective["Objective"] == "Build Building" && objective["Building"] == concessionData.data.ID) {
					if(q.TryIncrementObjective(objective, 1))
						questCompleted = true;
				}
			}
		}

		if(questCompleted)
			RefreshQuests();
		MainControlScript.Save();
	}

	/// <summary>
	/// Credits Collect From Building objectives once per collection, whatever was collected; the UI
	/// data is not read.
	/// </summary>
	public static void OnBuildingResourcesCollected(ConcessionData concessionData, List<SerializableSortedStrings> uiData){
		List<Quest> accepted = GetQuests(QuestState.accepted);
		bool questCompleted = false;
		foreach(Quest q in accepted){
			foreach(ViewableItem objective in q.objectives){
				if(objective["Objective"] == "Collect From Building" && objective["Building"] == concessionData.data.ID){
					if(q.TryIncrementObjective(objective, 1))
						questCompleted = true;
				}
			}
		}

		if(questCompleted)
			RefreshQuests();
		MainControlScript.Save();
	}

	/// <summary>
	/// Leveling up can satisfy level gates and prerequisites, so a full refresh may add quests.
	/// </summary>
	static void OnPlayerLevelUp(){
		RefreshQuests();
	}

	/// <summary>
	/// Credits Bag Mini Game Animal objectives by matching the animal's object name against the
	/// objective's Animal field.
	/// </summary>
	public static void OnAnimalKilled(GameObject animal){
		// Unity appends (Clone) to instantiated object names, so Duck(Clone) becomes Duck before
		// the comparison.
		string animalName = animal.name.Replace("(Clone)", string.Empty);
		List<Quest> accepted = GetQuests(QuestState.accepted);
		bool questCompleted = false;
		foreach(Quest q in accepted){
			foreach(ViewableItem objective in q.objectives){
				if(objective["Objective"] == "Bag Mini Game Animal" && objective["Animal"] == animalName){
					if(q.TryIncrementObjective(objective, 1)){
						if(debug) Debug.Log(string.Format(Time.realtimeSinceStartup + "\t[QuestManager.OnAnimalKilled] Quest {0} count = {1}/{2}", q.name, (q.objectivesAmount[objective.ID]).Int(), (objective["Amount"]).Int()));
						questCompleted = true;
					}
				}
			}
		}

		// Unlike the building and task handlers, this handler saves only when an objective
		// reported progress.
		if(questCompleted){
			RefreshQuests();
			MainControlScript.Save();
		}
	}

	/// <summary>
	/// The &amp;&amp; chain calls TryIncrementObjective only for objectives whose type and recipe
	/// both match.
	/// </summary>
	static void OnConsumedRecipe(CraftItem itemEntry){
		List<Quest> accepted = GetQuests(QuestState.accepted);
		bool questCompleted = false;
		foreach(Quest q in accepted){
			foreach(ViewableItem objective in q.objectives){
				if(objective["Objective"] == "Consume Recipe" && objective["Recipe"] == itemEntry.ID && q.TryIncrementObjective(objective, 1)){
					if(debug) Debug.Log(string.Format(Time.realtimeSinceStartup + "\t[QuestManager.OnConsumedRecipe] Quest {0} count = {1}/{2}", q.name, (q.objectivesAmount[objective.ID]).Int(), (objective["Amount"]).Int()));
					questCompleted = true;
				}
			}
		}

		if(questCompleted){
			RefreshQuests();
			MainControlScript.Save();
		}
	}

	/// <summary>
	/// Credits Use Duck Call objectives whose Duck Call field matches the item used; it saves only
	/// on progress.
	/// </summary>
	public static void OnUsedDuckCall(ViewableItem itemEntry){
		List<Quest> accepted = GetQuests(QuestState.accepted);
		bool questCompleted = false;
		foreach(Quest q in accepted){
			foreach(ViewableItem objective in q.objectives){
				if(objective["Objective"] == "Use Duck Call" && objective["Duck Call"] == itemEntry.ID && q.TryIncrementObjective(objective, 1)){
					if(debug) Debug.Log(string.Format(Time.realtimeSinceStartup + "\t[QuestManager.OnUsedDuckCall] Quest {0} count = {1}/{2}", q.name, (q.objectivesAmount[objective.ID]).Int(), (objective["Amount"]).Int()));
					questCompleted = true;
				}
			}
		}
		
		if(questCompleted){
			RefreshQuests();
			MainControlScript.Save();
		}
	}

	/// <summary>
	/// Credits Unlock Character and Clear Land Expansion objectives when an item is gained.
	/// </summary>
	static void OnItemQuantityChanged(string id, int newAmount){
		// Drops and removals to zero are ignored, since neither objective can progress from losing
		// an item.
		if (newAmount <= 0)
			return;

		List<Quest> accepted = GetQuests(QuestState.accepted);
		bool questCompleted = false;
		foreach(Quest q in accepted){
			foreach(ViewableItem objective in q.objectives){
				bool anyToIncrement = false;
				if(objective["Objective"] == "Unlock Character"){
					if(objective["Character"] == id)
						anyToIncrement = true;
				} else if(objective["Objective"] == "Clear Land Expansion"){
					if(!string.IsNullOrEmpty(objective["Land Expansion"])){
						if(objective["Land Expansion"] == id)
							anyToIncrement = true;
					} else {
						// With no named expansion, gaining any item tagged Expansion counts toward
						// the objective.
						ViewableItem itemEntry = GenericEditor.GetItem(id);
						if(itemEntry["Tag"] == "Expansion")
							anyToIncrement = true;
					}
				}
				// TryIncrementObjective is called only when one of the checks above matched.
				if(anyToIncrement && q.TryIncrementObjective(objective, 1)){
					if(debug) Debug.Log(string.Format(Time.realtimeSinceStartup + "\t[QuestManager.OnItemQuantityChanged] Quest {0} count = {1}/{2}", q.name, (q.objectivesAmount[objective.ID]).Int(), (objective["Amount"]).Int()));
					questCompleted = true;
				}
			}
		}

		if(questCompleted){
			RefreshQuests();
			MainControlScript.Save();
		}
	}

	static void OnItemQuantityChanged2(string id, int newAmount, int oldAmount){
	}

	/// <summary>
	/// Credits Build Decoration objectives on a confirmed purchase; the handler does nothing at all
	/// for items not tagged Decoration.
	/// </summary>
	static void OnDecorationPurchaseConfirmed(DecorationScript deco) {
        ViewableItem itemEntry = deco.data;
        if(itemEntry["Tag"] == "Decoration"){
			List<Quest> accepted = GetQuests(QuestState.accepted);
			bool questCompleted = false;
			foreach(Quest q in accepted){
				foreach(ViewableItem objective in q.objectives){
					if(objective["Objective"] == "Build Decoration" && objective["Decoration"] == itemEntry.ID && q.TryIncrementObjective(objective, 1)){
						questCompleted = true;
					}
				}
			}

			if(questCompleted)
				RefreshQuests();
			// Within the Decoration branch, the save runs whether or not an objective changed.
			MainControlScript.Save();
		}
	}
}
