using UnityEngine;
using System;
using System.Collections;
using System.Linq;

// The steps SetupTutorials starts, each run by Step as Tutorial_Initial1 and 2 run theirs. The
// initial sequence asks for its steps' buttons, and on Paths1-6 for a path tile laid on each
// step's tile; each feature tour starts when the condition its name and the constants name holds.
public partial class ParkSceneTutorial : MonoBehaviour
{
	IEnumerator Tutorial_Initial3() { return Step("Tutorial_Initial3", "3"); }
	IEnumerator Tutorial_Initial4() { return Step("Tutorial_Initial4", "4"); }
	IEnumerator Tutorial_Initial5() { return Step("Tutorial_Initial5", "5"); }
	IEnumerator Tutorial_Initial6() { return Step("Tutorial_Initial6", "6"); }
	IEnumerator Tutorial_Initial7() { return Step("Tutorial_Initial7", "7"); }
	IEnumerator Tutorial_Initial8() { return Step("Tutorial_Initial8", "8"); }
	IEnumerator Tutorial_Initial9() { return Step("Tutorial_Initial9", "9"); }
	IEnumerator Tutorial_Initial10() { return Step("Tutorial_Initial10", "10"); }
	IEnumerator Tutorial_Initial11() { return Step("Tutorial_Initial11", "11"); }
	IEnumerator Tutorial_Initial12() { return Step("Tutorial_Initial12", "12"); }
	IEnumerator Tutorial_Initial13() { return Step("Tutorial_Initial13", "13"); }
	IEnumerator Tutorial_Initial14a() { return Step("Tutorial_Initial14a", "14a"); }
	IEnumerator Tutorial_Initial14() { return Step("Tutorial_Initial14", "14"); }
	IEnumerator Tutorial_Initial15() { return Step("Tutorial_Initial15", "15"); }
	IEnumerator Tutorial_Initial16() { return Step("Tutorial_Initial16", "16"); }
	IEnumerator Tutorial_Initial17() { return Step("Tutorial_Initial17", "17", dialog: PathPlacementFinishingDialogID); }
	IEnumerator Tutorial_Initial18() { return Step("Tutorial_Initial18", "18"); }
	IEnumerator Tutorial_Initial19() { return Step("Tutorial_Initial19", "19"); }
	IEnumerator Tutorial_Initial20() { return Step("Tutorial_Initial20", "20"); }
	IEnumerator Tutorial_Initial21() { return Step("Tutorial_Initial21", "21"); }
	IEnumerator Tutorial_Paths1() { return Step("Tutorial_Paths1", done: PathOnTile, dialog: PathPlacementStartingDialogID); }
	IEnumerator Tutorial_Paths2() { return Step("Tutorial_Paths2", done: PathOnTile); }
	IEnumerator Tutorial_Paths3() { return Step("Tutorial_Paths3", done: PathOnTile); }
	IEnumerator Tutorial_Paths4() { return Step("Tutorial_Paths4", done: PathOnTile); }
	IEnumerator Tutorial_Paths5() { return Step("Tutorial_Paths5", done: PathOnTile); }
	IEnumerator Tutorial_Paths6() { return Step("Tutorial_Paths6", done: PathOnTile); }
	IEnumerator Tutorial_LandExpansion0() { return Step("Tutorial_LandExpansion0", ready: () => QuestAccepted(LandExpansionQuestID)); }
	IEnumerator Tutorial_LandExpansion1() { return Step("Tutorial_LandExpansion1"); }
	IEnumerator Tutorial_LandExpansion2() { return Step("Tutorial_LandExpansion2"); }
	IEnumerator Tutorial_Kitchen1() { return Step("Tutorial_Kitchen1", ready: () => QuestManager.IsQuestCompleted(KitchenTutQuestTrigger)); }
	IEnumerator Tutorial_Kitchen2() { return Step("Tutorial_Kitchen2"); }
	IEnumerator Tutorial_Kitchen3() { return Step("Tutorial_Kitchen3"); }
	IEnumerator Tutorial_Kitchen4() { return Step("Tutorial_Kitchen4"); }
	IEnumerator Tutorial_Kitchen5() { return Step("Tutorial_Kitchen5"); }
	IEnumerator Tutorial_Kitchen6() { return Step("Tutorial_Kitchen6"); }
	IEnumerator Tutorial_Kitchen7() { return Step("Tutorial_Kitchen7", done: tut => mainControl.craftItems.Any(entry => entry.ID == KitchenTutRecipeToCraftID)); }
	IEnumerator Tutorial_MiniGame1() { return Step("Tutorial_MiniGame1", ready: () => LoadMiniGameMenu.Ref.isOpen); }
	IEnumerator Tutorial_MiniGame2() { return Step("Tutorial_MiniGame2"); }
	IEnumerator Tutorial_DepotRewards1() { return Step("Tutorial_DepotRewards1", ready: () => DepotBuildingMenu.Ref.isOpen); }
	IEnumerator Tutorial_DepotRewards2() { return Step("Tutorial_DepotRewards2"); }
	IEnumerator Tutorial_CharacterLocateMenu1() { return Step("Tutorial_CharacterLocateMenu1", ready: () => QuestAccepted(CharacterLocateTutQuestTrigger)); }
	IEnumerator Tutorial_CharacterLocateMenu2() { return Step("Tutorial_CharacterLocateMenu2"); }
	IEnumerator Tutorial_CharacterLocateMenu3() { return Step("Tutorial_CharacterLocateMenu3"); }
	IEnumerator Tutorial_QuestIcon1() { return Step("Tutorial_QuestIcon1"); }
	IEnumerator Tutorial_SubmitItem1() { return Step("Tutorial_SubmitItem1", ready: () => QuestManager.GetQuestThatHasItemToSubmit() != null); }
	IEnumerator Tutorial_SubmitItem2() { return Step("Tutorial_SubmitItem2"); }
	IEnumerator Tutorial_SubmitItem3() { return Step("Tutorial_SubmitItem3"); }
	IEnumerator Tutorial_FTUE_4() { return Step("Tutorial_FTUE_4"); }

	/// <summary>
	/// One step: its Tutorial object or stop; an initial one (init: its number) is marked in
	/// doingInitTut before the first yield and sets up the intro. It waits for its prerequisites
	/// and for ready, shows (with its dialog) with the arrow and dimmer over its first button, or
	/// over itself on the ground, and is completed by a press of its buttons or once done holds.
	/// </summary>
	IEnumerator Step(string name, string init = null, Func<bool> ready = null, Func<Tutorial, bool> done = null, string dialog = null)
	{
		var tut = Tutorial.Get(name, this.transform);
		if (!tut) yield break;

		if (init != null)
			doingInitTut.Add(init, true.ToString());

		yield return 0;

		if (init != null)
			SetupCharacterAndBeaverDamForIntro();

		while (!tut.PrerequisitesCompleted() || (ready != null && !ready()))
			yield return 0;

		tut.SetActive(true);
		if (dialog != null)
			CharacterDialogMenu.QueueDialog(GenericEditor.GetItem(dialog), null);

		if (tut.buttonsToPress.Count > 0) {
			Transform btn = tut.buttonsToPress[0].transform;
			Follow(tut.FindRecursive("Arrow Pointing"), btn, new Vector3(0, 100, -1000.0f));
			Follow(tut.FindRecursive("Dimmer"), btn, new Vector3(0, 0, -900.0f));
		}
		else {
			SetupArrowAndDimmerOver3dObj(tut, tut.transform);
		}

		while (tut && (done == null || !done(tut)))
			yield return 0;

		if (tut)
			tut.CompleteAndDestroy();
	}

	void Follow(Transform obj, Transform target, Vector3 offset)
	{
		var follow = obj.gameObject.AddComponent<FollowTransform>();
		follow.toFollow = target;
		follow.offsetSpace = Space.Self;
		follow.offset = offset;
	}

	// A path tile stands on the step's tile.
	bool PathOnTile(Tutorial tile)
	{
		return mainControl.decorations.Any(entry => entry.toolData.type == DecorationInfo.DecorationType.Path && entry.sceneObject && Vector3.Distance(entry.sceneObject.transform.position, tile.transform.position) < 1f);
	}

	bool QuestAccepted(string questID)
	{
		return QuestManager.GetQuests(QuestState.accepted, entry => entry.questID == questID).Count > 0;
	}
}
