using UnityEngine;
using System;
using System.Collections;
using System.Linq;

// The steps SetupTutorials starts, each run by Step as Tutorial_Initial1 and 2 run theirs. After the
// quest button the initial sequence ends the beaver dam's part, has the player buy BuildingId2,
// place it where the highlight shows, confirm it and decline another, and speed its construction up
// with the timerSpeedUpId item, then open paths mode and lay a tile on each path step's marker; its
// other steps are cards with a button. Each feature tour starts when the condition its name and the
// constants name holds.
public partial class ParkSceneTutorial : MonoBehaviour {

    IEnumerator Tutorial_Initial3() {
        // The card that ends the intro: the dam goes, and the first character may wander again
        // once the tour lets the characters move.
        return Step("Tutorial_Initial3", "3", completed: tut => {
            DestroyBeaverDamProp();
            ddCharacter1.npcWalkScript.enabled = true;
        });
    }

    IEnumerator Tutorial_Initial4() {
        return Step("Tutorial_Initial4", "4", target: () => park.btn_Store.transform, done: tut => StoreMenuScript.Ref.isOpen);
    }

    IEnumerator Tutorial_Initial5() {
        return Step("Tutorial_Initial5", "5", target: () => StoreMenuScript.Ref.transform.FindRecursive(BuildingId2).FindRecursive("ButtonBuy"),
            done: tut => LayoutScript.Ref.consideringPurchase != null && LayoutScript.Ref.consideringPurchase.toolId == BuildingId2);
    }

    IEnumerator Tutorial_Initial6() {
        // A touch on the highlight moves the purchase there; meanwhile its cancel button looks
        // disabled.
        GameObject highlight = null;
        return Step("Tutorial_Initial6", "6",
            show: () => {
                highlight = Instantiate(placeBuildingHighlightPrefab) as GameObject;
                highlight.transform.parent = LayoutScript.Ref.ParentOfAllPlaceableObjects.transform;
                highlight.transform.localPosition = new Vector3(32, 0, 26);
                park.OverrideCancelButtonColor = OverrideCancelEditButtonColor;
            },
            target: () => highlight.transform,
            done: tut => LayoutScript.Ref.consideringPurchase != null && Vector3.Distance(LayoutScript.Ref.consideringPurchase.sceneObject.transform.position, highlight.transform.position) < 1f,
            completed: tut => Destroy(highlight));
    }

    IEnumerator Tutorial_Initial7() {
        return Step("Tutorial_Initial7", "7", target: () => park.btnEdit_Confirm.transform,
            done: tut => mainControl.concessionDatas.Any(entry => entry.toolId == BuildingId2 && entry.underConstruction),
            completed: tut => park.OverrideCancelButtonColor = null);
    }

    IEnumerator Tutorial_Initial8() {
        // The confirmation offers another one to place; the tour asks for no more.
        return Step("Tutorial_Initial8", "8", target: () => park.btnEdit_Cancel.transform,
            done: tut => park.parkState == ParkSceneScript.ParkSceneStates.Normal);
    }

    IEnumerator Tutorial_Initial9() {
        // Only while this step shows can the buildings be tapped.
        return Step("Tutorial_Initial9", "9",
            show: () => ConcessionScript.clickable = true,
            target: () => mainControl.concessionDatas.First(entry => entry.toolId == BuildingId2).sceneObject.transform,
            done: tut => park.BUgMenu.isOpen,
            completed: tut => ConcessionScript.clickable = false);
    }

    IEnumerator Tutorial_Initial10() {
        // The speed-up popup may open, with the tour's item on its first row.
        return Step("Tutorial_Initial10", "10",
            show: () => {
                canPopupsOpen = true;
                TimerSpeedUpMenu.Ref.firstItemId = timerSpeedUpId;
            },
            target: () => park.BUgMenu.transform.FindRecursive("ButtonSpeedUp"),
            done: tut => TimerSpeedUpMenu.Ref.isOpen);
    }

    IEnumerator Tutorial_Initial11() {
        // Buttons of the first row, the tour's item.
        return Step("Tutorial_Initial11", "11", target: () => TimerSpeedUpMenu.Ref.GetComponentsInChildren<GpcBtn>().First(entry => entry.name == "PurchaseButton").transform,
            done: tut => Inventory.GetItemQuantity(timerSpeedUpId) > 0);
    }

    IEnumerator Tutorial_Initial12() {
        return Step("Tutorial_Initial12", "12", target: () => TimerSpeedUpMenu.Ref.GetComponentsInChildren<GpcBtn>().First(entry => entry.name == "UseSpeedUp").transform,
            done: tut => TimerSpeedUpMenu.Ref.lastSpeedUpUsed != null && TimerSpeedUpMenu.Ref.lastSpeedUpUsed.ID == timerSpeedUpId,
            completed: tut => {
                canPopupsOpen = false;
                TimerSpeedUpMenu.Ref.firstItemId = null;
                park.BUgMenu.CloseButton();
            });
    }

    IEnumerator Tutorial_Initial13() { return Step("Tutorial_Initial13", "13"); }
    IEnumerator Tutorial_Initial14a() { return Step("Tutorial_Initial14a", "14a"); }
    IEnumerator Tutorial_Initial14() { return Step("Tutorial_Initial14", "14"); }

    IEnumerator Tutorial_Initial15() {
        return Step("Tutorial_Initial15", "15", target: () => park.btn_Edit.transform,
            done: tut => park.parkState == ParkSceneScript.ParkSceneStates.Edit);
    }

    IEnumerator Tutorial_Initial16() {
        return Step("Tutorial_Initial16", "16", target: () => park.btnEdit_EditPaths.transform,
            done: tut => park.parkState == ParkSceneScript.ParkSceneStates.EditPaths);
    }

    IEnumerator Tutorial_Paths1() { return Step("Tutorial_Paths1", path: 0, dialog: PathPlacementStartingDialogID); }
    IEnumerator Tutorial_Paths2() { return Step("Tutorial_Paths2", path: 1); }
    IEnumerator Tutorial_Paths3() { return Step("Tutorial_Paths3", path: 2); }
    IEnumerator Tutorial_Paths4() { return Step("Tutorial_Paths4", path: 3); }
    IEnumerator Tutorial_Paths5() { return Step("Tutorial_Paths5", path: 4); }
    IEnumerator Tutorial_Paths6() { return Step("Tutorial_Paths6", path: 5); }

    IEnumerator Tutorial_Initial17() {
        // The tiles are laid: the park leaves paths mode, as the back key leaves it.
        return Step("Tutorial_Initial17", "17", dialog: PathPlacementFinishingDialogID,
            show: () => {
                PathNodesManager.Ref.OnEscapeKeyUp();
                park.SetState(ParkSceneScript.ParkSceneStates.Normal);
            });
    }

    IEnumerator Tutorial_Initial18() { return Step("Tutorial_Initial18", "18"); }
    IEnumerator Tutorial_Initial19() { return Step("Tutorial_Initial19", "19"); }
    IEnumerator Tutorial_Initial20() { return Step("Tutorial_Initial20", "20"); }
    IEnumerator Tutorial_Initial21() { return Step("Tutorial_Initial21", "21"); }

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
    /// and for ready, then shows: show runs, its dialog plays (a skip is logged under the step's
    /// name), and the arrow and dimmer point at target (shown, when it is part of the UI), else at
    /// its first button, else at itself. A path step (path: its number from 0) puts a marker on its
    /// tile and points at it. A press of its buttons, or done holding, completes it; completed runs
    /// then.
    /// </summary>
    IEnumerator Step(string name, string init = null, Func<bool> ready = null, Func<Tutorial, bool> done = null, string dialog = null,
            Func<Transform> target = null, Action show = null, Action<Tutorial> completed = null, int path = -1) {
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
        if (show != null)
            show();
        if (path >= 0) {
            // The step waits for a tile where its marker stands; the marker goes with the step.
            pathPlacementLocations[path] = tut.transform.position;
            pathPlacementIndicators[path] = (Instantiate(pathPlacementInidcatorPrefab, pathPlacementLocations[path] + pathPlacementNodeOffset, Quaternion.identity) as GameObject).transform;
            target = () => pathPlacementIndicators[path];
            done = PathOnTile;
            completed = tutt => Destroy(pathPlacementIndicators[path].gameObject);
        }
        tut.OnCompleted = completed;
        if (dialog != null) {
            dialogSkipMetricSubEvent = name.Substring("Tutorial_".Length) + "_Dialog_Skipped";
            CharacterDialogMenu.QueueDialog(GenericEditor.GetItem(dialog), null, OnSkippedDialog);
        }

        Transform point = target != null ? target() : tut.buttonsToPress.Count > 0 ? tut.buttonsToPress[0].transform : tut.transform;
        if (point.GetComponentInParent<UIPanel>() != null) {
            point.SetActive(true);
            Follow(tut.FindRecursive("Arrow Pointing"), point, new Vector3(0, 100, -1000.0f));
            Follow(tut.FindRecursive("Dimmer"), point, new Vector3(0, 0, -900.0f));
        }
        else {
            SetupArrowAndDimmerOver3dObj(tut, point);
        }

        while (tut && (done == null || !done(tut)))
            yield return 0;

        if (tut)
            tut.CompleteAndDestroy();
    }

    void Follow(Transform obj, Transform target, Vector3 offset) {
        var follow = obj.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = target;
        follow.offsetSpace = Space.Self;
        follow.offset = offset;
    }

    // A path tile stands on the step's tile.
    bool PathOnTile(Tutorial tile) {
        return mainControl.decorations.Any(entry => entry.toolData.type == DecorationInfo.DecorationType.Path && entry.sceneObject && Vector3.Distance(entry.sceneObject.transform.position, tile.transform.position) < 1f);
    }

    bool QuestAccepted(string questID) {
        return QuestManager.GetQuests(QuestState.accepted, entry => entry.questID == questID).Count > 0;
    }
}
