/*
 * Runs the park scene's scripted first-play tutorial and starts the later tutorials. Awake
 * registers the component as Ref, hooks the popup gate and the level-up event, and starts
 * SetupTutorials. SetupTutorials waits for the park to load and launches every initial-sequence
 * coroutine in the same frame; these share the doingInitTut step flags, the frozen characters and
 * the canPopupsOpen gate. If step 21's Tutorial exists, a continuation waits on that coroutine and
 * then restores input, camera, characters, menus and UI, and saves the completion flag. The land
 * expansion, kitchen, mini game and other tutorials are started whenever the cheat skip has not
 * ended SetupTutorials early.
 */
using SolmeRen;
using P31RestKit;
using RGPlugins;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class ParkSceneTutorial : MonoBehaviour {

    /// <summary>
    /// Matched against each park character's data ID in SetupTutorials to pick ddCharacter1 and
    /// ddCharacter2, the characters frozen during the tour and released after it.
    /// </summary>
    const string CharacterId1 = "8793dc5f-ab45-461d-a756-e90ad096ee67";
    const string CharacterId2 = "c37757da-616f-4055-96db-1e157395ba64";
    const string timerSpeedUpId = "666c5f44-2b4a-4162-84c1-76e94960fa60";

    public const string BuildingId1 = "a32107b5-e194-4f5a-8935-1ada7e3a4647";
    public const string BuildingId2 = "d2bf52e7-a581-4618-a9b7-6d07f78c0af5";

    // Path Placement Selection;
    const string PathPlacementStartingDialogID = "241173f4-4333-49b6-8fe4-268f72bbef20";
    const string PathPlacementFinishingDialogID = "77460896-b3cd-40bb-861d-9c35233f8aea";

    // Kitchen Tutorial;
    const string KitchenTutRecipeToCraftID = "e17ae4eb-38d6-4cc1-a1d9-515c77b3741f";
    public const string KitchenTutQuestTrigger = "e3afbbe2-7920-4d5d-ab18-fb30b55b62f3"; // This item trigered the quest

    // Character Locate Tutorial
    const string CharacterLocateTutQuestTrigger = "db649da6-f379-4f18-8719-b29fba730e67"; // This item triggers the quest

    // Land Expansion;
    const string LandExpansionQuestID = "2e5248a4-4514-48f4-9ce4-d8dca9581e17";

    /// <summary>
    /// Assigned only after both guards in Awake pass, so an instance that deactivates itself never
    /// becomes Ref.
    /// </summary>
    public static ParkSceneTutorial Ref;

    public GameObject placeBuildingHighlightPrefab;
    public GameObject beaverDamExplosionPrefab;
    public GameObject pathPlacementInidcatorPrefab;
    
    /// <summary>
    /// Roots faded as a group by EnableAllUi and also looked up by name ("TopBar", "uiNormalMode",
    /// "uiEditMode", "uiCommon"); the lookups use the result directly, so each of those names must
    /// be present.
    /// </summary>
    public GameObject[] allUi;
    /// <summary>
    /// Step flags keyed "1" to "21", with values stored as bool strings; SetupTutorials fills every
    /// key with false and each step that finds its Tutorial adds its own key as true.
    /// </summary>
    SerializableSortedStrings doingInitTut = new SerializableSortedStrings();

    /// <summary>
    /// Loaded from Client in Awake and set true by the continuation that runs after step 21.
    /// </summary>
    internal bool Tutorial_initialParkComplete = false;

    /// <summary>
    /// Sized for six entries, the same count as the Tutorial_Paths coroutines that SetupTutorials
    /// starts.
    /// </summary>
    Transform[] pathPlacementIndicators = new Transform[6];
    Vector3[] pathPlacementLocations = new Vector3[6];
    // A path step's marker floats this far over its tile's node.
    Vector3 pathPlacementNodeOffset = Vector3.up * 0.5f;

    MainControlScript mainControl;
    ParkSceneScript park;
    Camera cam;
    UICamera uiCamScript;

    /// <summary>
    /// The only value CanPopupOpen returns; it is false while the tour freezes the scene and true
    /// otherwise.
    /// </summary>
    bool canPopupsOpen = false;

    GameObject beaverDamProp;

    ddCharacter ddCharacter1;
    ddCharacter ddCharacter2;

    /// <summary>
    /// Read by OnSkippedDialog, which logs nothing when the sub event is empty; the first param
    /// falls back to "FTUE_1".
    /// </summary>
    string dialogSkipMetricSubEvent;
    string dialogSkipMetricParam_1;

    private UIDraggablePanel taskMenuDragPanel;
    /// <summary>
    /// Latch that makes SetupCharacterAndBeaverDamForIntro act once, even though steps 1 and 2 both
    /// call it.
    /// </summary>
    private bool setupBeaverDamAndCharacter = false;

    void Awake() {
        // Without the main control instance the scene cannot be driven, so the object deactivates
        // before it registers anything.
        if (MainControlScript.Instance == null) {
            gameObject.SetActive(false);
            return;
        }

        // An async menu that is loaded for some other scene also disables the tutorial.
        if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene) {
            gameObject.SetActive(false);
            return;
        }
        Ref = this;
        mainControl = MainControlScript.Instance;
        park = MainControlScript.parkSceneController;
        cam = this.camera;
        uiCamScript = this.GetComponent<UICamera>();

        ConcessionScript.clickable = true;
        ddCharacter.clickable = true;
        
        // Children are active only briefly, because SetupTutorials, started below, deactivates
        // them again before its first yield.
        this.transform.SetChildrenActive(true);
        // Registered here and removed in OnDestroy; from then on every popup asks CanPopupOpen
        // first.
        Popup.CanOpenPopupCallback += CanPopupOpen;
        canPopupsOpen = true;
        MainControlScript.OnPlayerLevelUp += OnPlayerLevelUp;

        // StartCoroutine runs SetupTutorials at once up to its first yield, so a cheat skip has
        // already written the completion flag before the read below.
        this.StartCoroutine(SetupTutorials());

        // Because of that ordering, a cheat-skipped run also reads true here, and its path tiles
        // are removed as well.
        Tutorial_initialParkComplete = Client.GetBool("Tutorial_initialParkComplete");
        // Quick delete Path Placement tiles if did the Tutorial_Initial1
        if (Tutorial_initialParkComplete) {
            // Find Path Placement tiles;
            Transform selectedTransform = this.transform.FindChild("Tutorial_Paths1");
            // Names are probed as Tutorial_Paths1, Tutorial_Paths2 and so on; with six present,
            // FindChild("Tutorial_Paths7") returns null and the loop stops, and a gap in the
            // numbering leaves later tiles in place.
            int counter = 1;
            while (selectedTransform != null) {
                // Finally deleting the unneeded object;
                Destroy(selectedTransform.gameObject);
                // Increase the counter for the next object;
                counter += 1;
                // Destroy takes effect at the end of the frame, and the next lookup uses a
                // different name, so it never finds the object just scheduled for removal.
                selectedTransform = this.transform.FindChild("Tutorial_Paths" + counter);
            }
        }
    }

    /// <summary>
    /// The two events are static and would keep calling this destroyed instance; removing a handler
    /// that was never added, as when Awake returned early, does nothing.
    /// </summary>
    void OnDestroy()
    {
        Popup.CanOpenPopupCallback -= CanPopupOpen;
        MainControlScript.OnPlayerLevelUp -= OnPlayerLevelUp;
    }

    IEnumerator SetupTutorials() {
        
        if (Tutorial.printDetails) {
            Debug.Log(string.Format("{0}\t[ParkSceneTutorial.SetupTutorials] Begin", Time.realtimeSinceStartup));
        }

        // Each tutorial child stays hidden until its own step calls SetActive on it.
        this.transform.SetChildrenActive(false);

        if (CheatsUI.m) {
            // Ends the coroutine outright, so neither the initial sequence nor any of the later
            // tutorials start.
            if (Tutorial.skipTutorials || CheatsUI.m.skipTownTutorials) {
                Client.SetBool("Tutorial_initialParkComplete", true);
                yield break;
            }
        }

        // The initial sequence runs only when the saved flag is false, and a separate cheat
        // setting can turn it off as well.
        bool doInitialSequence = !Client.GetBool("Tutorial_initialParkComplete", false);
        if (CheatsUI.m && CheatsUI.m.settings.skipInitialTutorialSequence) {
            doInitialSequence = false;
        }

        // Note: this seems a bit off.  we want to set this at a point that the park doesn't need to use?  but what's the scene status?
        while (!park.loadedPark) {
            // Waits one frame per pass; the steps below need the park's characters and buttons.
            yield return 0;
        }

        if (Tutorial.printDetails) {
            Debug.Log(string.Format("{0}\t[ParkSceneTutorial.SetupTutorials] park.loadedPark == true", Time.realtimeSinceStartup));
        }

        // Initial sequence tutorials activity status;
        for (int i = 1; i <= 21; i++)
            doingInitTut.Add(i.ToString(), false.ToString());

        if (doInitialSequence) {
            // All steps start in the same frame and run in parallel, pacing themselves through
            // prerequisites, menu callbacks and the doingInitTut flags rather than through this
            // start order.
            this.StartCoroutine(Tutorial_Initial1()); 
            this.StartCoroutine(Tutorial_Initial2()); 
            this.StartCoroutine(Tutorial_Initial3()); 
            this.StartCoroutine(Tutorial_Initial4()); 
            this.StartCoroutine(Tutorial_Initial5()); 
            this.StartCoroutine(Tutorial_Initial6()); 
            this.StartCoroutine(Tutorial_Initial7()); 
            this.StartCoroutine(Tutorial_Initial8()); 
            this.StartCoroutine(Tutorial_Initial9()); 
            this.StartCoroutine(Tutorial_Initial10());
            this.StartCoroutine(Tutorial_Initial11());
            this.StartCoroutine(Tutorial_Initial12());
            this.StartCoroutine(Tutorial_Initial13());
            this.StartCoroutine(Tutorial_Initial14a());
            this.StartCoroutine(Tutorial_Initial14());
            this.StartCoroutine(Tutorial_Initial15());
            this.StartCoroutine(Tutorial_Initial16());
            this.StartCoroutine(Tutorial_Paths1());
            this.StartCoroutine(Tutorial_Paths2());
            this.StartCoroutine(Tutorial_Paths3());
            this.StartCoroutine(Tutorial_Paths4());
            this.StartCoroutine(Tutorial_Paths5());
            this.StartCoroutine(Tutorial_Paths6());
            this.StartCoroutine(Tutorial_Initial17());
            this.StartCoroutine(Tutorial_Initial18());
            this.StartCoroutine(Tutorial_Initial19());
            this.StartCoroutine(Tutorial_Initial20());
            // Both the end-of-tour restore and the freeze block below depend on step 21's
            // Tutorial; without it neither runs and the completion flag is never set on this path.
            var tut21 = Tutorial.Get("Tutorial_Initial21", this.transform);
            if (tut21) {
                // The lambda passed to GameUtil.OnWaitForRoutine with the running step-21
                // coroutine holds the restore work for the end of the tour.
                this.StartCoroutine(
                    GameUtil.OnWaitForRoutine(this.StartCoroutine(Tutorial_Initial21()), () => {

                        Tutorial_initialParkComplete = true;
                        // Persisted so the next Awake skips the sequence and removes the path
                        // tiles.
                        Client.SetBool("Tutorial_initialParkComplete", true);
                        mainControl.GameInput.enabled = true;
                        PathNodesManager.Ref.enabled = true;
                        PathNodesManager.Ref.directionalArrowsRoot.SetActive(true);
                        foreach (var arrow in PathNodesManager.Ref.directionalArrows)
                            arrow.SetActive(true);

                        mainControl.SetCamState(MainControlScript.CamState.Normal);
                        // Movement turned off by the freeze block is turned back on; character 2
                        // is optional, so it is checked.
                        ddCharacter1.npcWalkScript.AstarScript.movementEnabled = true;
                        if (ddCharacter2)
                            ddCharacter2.npcWalkScript.AstarScript.movementEnabled = true;
                        ConcessionScript.clickable = true;
                        ddCharacter.clickable = true;
                        ddCharacter1.thisClickable = true;
                        if (ddCharacter2)
                            ddCharacter2.thisClickable = true;
                        canPopupsOpen = true;

                        // These flags undo what step 1 and the freeze block set, so menus activate
                        // their roots again when opened.
                        CraftingMenu.Ref.doNotActivateMenuRootOnOpen = false;
                        QuestCompletedMenu.Ref.doNotActivateMenuRootOnOpen = false;
                        QuestMenu.Ref.doNotActivateMenuRootOnOpen = false;
                        // Step 1 took the quest-completed popup off for the tour (not when it
                        // resumed after step 1), so it is put back once.
                        QuestManager.OnCompletedCallback -= QuestCompletedMenu.OnQuestCompleted;
                        QuestManager.OnCompletedCallback += QuestCompletedMenu.OnQuestCompleted;

                        // Enable Top Bar;
                        var topBar = allUi.FirstOrDefault(entry => entry.name == "TopBar");
                        topBar.SetActive(true);
                        topBar.transform.SetChildrenActive(true);
                        foreach (var btn in topBar.GetComponentsInChildren<GpcBtn>(true)) {
                            btn.clickable = true;
                            btn.enabled = true;
                            btn.SetActive(true);
                        }

                        // Enable Normal Buttons;
                        var normalMode = allUi.FirstOrDefault(entry => entry.name == "uiNormalMode");
                        var normalChildren = normalMode.GetComponentsInChildren<Transform>(true);
                        // Every descendant, inactive ones included, is switched on except those
                        // named "indicator" or "exclamation", which keep their current state.
                        foreach (var n in normalChildren) {
                            if (n.name != "indicator" && n.name != "exclamation") {
                                n.SetActive(true);
                            }
                        }

                        // Enable EditMode Buttons;
                        var editMode = allUi.FirstOrDefault(entry => entry.name == "uiEditMode");
                        editMode.transform.SetChildrenActive(true);
                        park.btnEditPaths_Cancel.SetActive(true);
                        park.btnEditPaths_Confirm.SetActive(true);
                        park.btnEditPaths_Delete.SetActive(true);

                        park.btn_Store.SetActive(true);
                        park.btn_Edit.SetActive(true);
                        park.btn_Inbox.SetActive(true);
                        park.btn_inventory.SetActive(true);
                        park.btn_Map.SetActive(true);
                        park.btn_Video.SetActive(true);
                        park.btn_inventory.SetActive(true);

                        // Offerwall
                        park.btn_OfferWall.SetActive(true);
                        park.btn_MainMenu.SetActive(true);
                        // The entry is shown first and then hidden again if any condition fails,
                        // so its final state depends only on the current conditions; for example,
                        // a capable device with no video ad available ends with the button hidden.
                        park.MainMenuSlider.HideMainMenuElement("Video Reward", false);
                        // The button is hidden when ads cannot show on the device, when no video
                        // ad is available, or when the enable_video_reward_dropdown setting read
                        // through Plugins.m is 0.
                        if (!AdsManager.IsDeviceCapableToShowAds() || !RGMainMenuAdSDK.isVideoAdAvail || Plugins.m.enable_video_reward_dropdown == 0)
                        {
                            park.btn_Video.SetActive(false);
                            park.MainMenuSlider.HideMainMenuElement("Video Reward", true);
                        }

                        park.MainMenuSlider.HideMainMenuElement("Offerwall", false);
                        if (!AdsManager.IsDeviceCapableToShowAds() || Plugins.m.enable_offerwall_dropdown == 0)
                        {
                            // The offerwall is hidden only when that slider path exists under
                            // NormalModeButtons; otherwise it stays shown.
                            if (park.NormalModeButtons.transform.FindChild("Anchor Top Right/Main Menu Slider/Offerwall Button") != null)
                            {
                                park.MainMenuSlider.HideMainMenuElement("Offerwall", true);
                                park.btn_OfferWall.SetActive(false);
                            }
                        }

                        park.btn_inventory.clickable = true;

                        // Set A visibility, according to starter pack anim unlock level
                        if (park.StarterPackAnimButton != null)
                        {
                            // Already holding the item checked here hides the starter pack button,
                            // and none of the level checks run.
                            if (Inventory.GetItemQuantity(Plugins.m.JohnLukeId) > 0)
                            {
                                park.StarterPackAnimButton.SetActive(false);
                            }
                            else
                            {
                                int startAnimUnlockLv = PluginsManager.GetVariableValue<int>("starter_pack_anim_unlock_level");

                                int starter_pack_currency = PluginsManager.GetVariableValue<int>("starter_pack_currency");

                                // With a currency of 0 the button is hidden; with a currency of 5,
                                // an unlock level of 4 and a player at level 3, the next check
                                // hides it; at level 4 it keeps its current state, because nothing
                                // here ever shows it.
                                if (starter_pack_currency <= 0)
                                {
                                    park.StarterPackAnimButton.SetActive(false);
                                }
                                    // Check if player reached to unlock level;
                                if (park.StarterPackAnimButton.activeSelf && MainControlScript.Instance.PlayerLevel < startAnimUnlockLv)
                                {
                                    park.StarterPackAnimButton.SetActive(false);
                                }
                            }
                        }

                        // Called after the arrows were reactivated above.
                        PathNodesManager.Ref.RefreshDirectionalArrows();

                        //加速//
                        TaskInProgressMenu.Ref.FindRecursive("ButtonSpeedUp").SetActive(true);
                        TaskInProgressMenu.Ref.FindRecursive("ButtonCompleteNow").SetActive(true);

                        // Fades in every allUi root, without an exception.
                        EnableAllUi(true);
                        mainControl.GameInput.backButtonEnabled = true;

                        RecipesActiveDisplay.Ref.Template.SetActive(false);
                        
                        // Saves the game state after the completion flag and UI have been
                        // restored.
                        MainControlScript.Save();

                    }));
                // The freeze runs only if at least one step marked itself; because each started
                // step ran to its first yield, any step whose Tutorial exists has already added
                // its flag by this check.
                if (doingInitTut.Items.Any(entry => entry.Value.Bool())) {
                    mainControl.SetCamState(MainControlScript.CamState.NoControl);
                    // The camera loses player control and is placed at a fixed tour position.
                    mainControl.CameraToDrag.transform.localPosition = new Vector3(464.3f, 23.2f, 506.9f);

                    // ddCharacter1 is used directly, so character 1 must be in park.ddCharacters;
                    // character 2 is checked before use.
                    var character = park.ddCharacters.FirstOrDefault((entry) => entry.data.ID == CharacterId1);
                    ddCharacter1 = character;
                    ddCharacter1.npcWalkScript.AstarScript.movementEnabled = false;
                    character = park.ddCharacters.FirstOrDefault((entry) => entry.data.ID == CharacterId2);
                    ddCharacter2 = character;
                    if (ddCharacter2)
                        ddCharacter2.npcWalkScript.AstarScript.movementEnabled = false;

                    mainControl.GameInput.backButtonEnabled = false;
                    // From here CanPopupOpen returns false, so popups are refused until the
                    // continuation sets the flag back.
                    canPopupsOpen = false;
                    ConcessionScript.clickable = false;
                    QuestCompletedMenu.Ref.doNotActivateMenuRootOnOpen = true;

                    EnableAllUi(false);
                    park.btn_Edit.SetActive(false);
                    park.btn_Inbox.SetActive(false);
                    park.btn_Map.SetActive(false);
                    park.btn_Store.SetActive(false);

                    park.btn_Inbox.SetActive(false);
                    park.btn_Inbox.SetActive(false);
                    TaskInProgressMenu.Ref.FindRecursive("ButtonSpeedUp").SetActive(false);
                    TaskInProgressMenu.Ref.FindRecursive("ButtonCompleteNow").SetActive(false);

                    // Like DisableTopBar, except the TopBar root and its children are not
                    // deactivated.
                    GameObject topBar = allUi.FirstOrDefault((entry) => entry.name == "TopBar");
                    foreach (var btn in topBar.GetComponentsInChildren<GpcBtn>(true)) {
                        btn.clickable = false;
                        btn.enabled = false;
                        btn.SetActive(false);
                    }
                }
            }
        }
        else {
            // Reached when the sequence was already done or the cheat setting turned it off;
            // either way the flag is saved as true.
            Client.SetBool("Tutorial_initialParkComplete", true);
        }

        // These start whether or not the initial sequence ran.
        this.StartCoroutine(Tutorial_LandExpansion0()); 
        this.StartCoroutine(Tutorial_LandExpansion1()); 
        this.StartCoroutine(Tutorial_LandExpansion2());
        this.StartCoroutine(Tutorial_Kitchen1());
        this.StartCoroutine(Tutorial_Kitchen2());
        this.StartCoroutine(Tutorial_Kitchen3());
        this.StartCoroutine(Tutorial_Kitchen4());
        this.StartCoroutine(Tutorial_Kitchen5());
        this.StartCoroutine(Tutorial_Kitchen6());
        this.StartCoroutine(Tutorial_Kitchen7());
        this.StartCoroutine(Tutorial_MiniGame1());
        this.StartCoroutine(Tutorial_MiniGame2());
        this.StartCoroutine(Tutorial_DepotRewards1());
        this.StartCoroutine(Tutorial_DepotRewards2());
        this.StartCoroutine(Tutorial_CharacterLocateMenu1());
        this.StartCoroutine(Tutorial_CharacterLocateMenu2());
        this.StartCoroutine(Tutorial_CharacterLocateMenu3());
        this.StartCoroutine(Tutorial_QuestIcon1());
        this.StartCoroutine(Tutorial_SubmitItem1());
        this.StartCoroutine(Tutorial_SubmitItem2());
        this.StartCoroutine(Tutorial_SubmitItem3());
        this.StartCoroutine(Tutorial_FTUE_4());

        if (Tutorial.printDetails) {
            Debug.Log(string.Format("{0}\t[ParkSceneTutorial.SetupTutorials] DONE", Time.realtimeSinceStartup));
        }

        // One frame later the second log confirms that SetupTutorials outlived a frame.
        yield return 0;
        if (Tutorial.printDetails) {
            Debug.Log(string.Format("{0}\t[ParkSceneTutorial.SetupTutorials] DONE2", Time.realtimeSinceStartup));
        }
    }

    /// <summary>
    /// Each non-null root except exception is passed to FadePanelsRecursive with state and 0f; with
    /// the default null exception every root is included.
    /// </summary>
    void EnableAllUi(bool state, GameObject exception = null)
    {
        foreach (var obj in allUi)
        {
            if (obj != null)
            {
                if (exception == null || obj != exception)
                {
                    obj.FadePanelsRecursive(state, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Adds FollowTransform components that project trans from the world camera onto this UI
    /// camera, with the arrow 2 units above it and the dimmer 1.5 units above; each call adds new
    /// components.
    /// </summary>
    void SetupArrowAndDimmerOver3dObj(Tutorial tut,Transform trans) {
        var arrow = tut.FindRecursive("Arrow Pointing");
        var follow = arrow.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = trans;
        follow.cam2D = cam;
        follow.cam3D = mainControl.CameraToDrag;
        follow.offsetSpace = Space.World;
        follow.offset = Vector3.up * 2.0f;
        var dimmer = tut.FindRecursive("Dimmer");
        follow = dimmer.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = trans;
        follow.cam2D = cam;
        follow.cam3D = mainControl.CameraToDrag;
        follow.offsetSpace = Space.World;
        follow.offset = Vector3.up * 1.5f;
    }

    /// <summary>
    /// menuName is ignored, so a single flag gates every popup.
    /// </summary>
    public bool CanPopupOpen(string menuName) {
        return canPopupsOpen;
    }

    Color OverrideCancelEditButtonColor() {
        return GameUtil.ColorDisabled;
    }

    /// <summary>
    /// Reads the level when the event fires, so only reaching levels 2 and 3 is logged.
    /// </summary>
    void OnPlayerLevelUp()
    {
        if (mainControl.PlayerLevel == 2)
        {
            Plugins.m.LogMetricGPC("FTUE", new string[] { "Level_2_Reached", "FTUE_1" });
        }
        else if (mainControl.PlayerLevel == 3)
        {
            Plugins.m.LogMetricGPC("FTUE", new string[] { "Level_3_Reached" });
        }
    }

    void OnSkippedDialog(CharacterDialogMenuData dialog) {
        if (string.IsNullOrEmpty(dialogSkipMetricSubEvent)) {
            Debug.LogError("dialogSkipMetricSubEvent is null or empty, cannot log dialog skipped event");
            return;
        }

        ViewableItem character = null;
        // The speaker is taken from the side the current bubble points to; any other direction, or
        // an empty side, leaves character null and the name "Unknown".
        switch (dialog.currentEntry["Text Bubble Direction"]) {
            case "Left":
                if (CharacterDialogMenu.Ref.leftChar != null && CharacterDialogMenu.Ref.leftChar.activeChild != null) {
                    character = CharacterDialogMenu.Ref.leftChar.activeChild.data;
                }
                break;
            case "Right":
                if (CharacterDialogMenu.Ref.rightChar != null && CharacterDialogMenu.Ref.rightChar.activeChild != null) {
                    character = CharacterDialogMenu.Ref.rightChar.activeChild.data;
                }
                break;
        }

        string character_name = "Unknown";
        if (character != null) {
            character_name = character["Display Name"];
        }

        int messageCount = 0;
        // Counts entries with non-empty text up to and including the current one; with entryIdx 3
        // and texts "a", "", "b", "c" the count is 3, giving "msg_3".
        for (int i = 0; i < dialog.entryIdx + 1; i++) {
            if (!string.IsNullOrEmpty(dialog.dialogEntries[i]["Text"])) {
                messageCount += 1;
            }
        }
        string last_message = "msg_" + messageCount;

        // The default is written back to the field, so later skips in this instance keep "FTUE_1"
        // as well.
        if (string.IsNullOrEmpty(dialogSkipMetricParam_1)) {
            dialogSkipMetricParam_1 = "FTUE_1";
        }

        string[] metricParams = { dialogSkipMetricSubEvent, dialogSkipMetricParam_1 };
        Plugins.m.LogMetricGPC("FTUE", metricParams);
    }

    #region Tutorial_Initial 01

    /// <summary>
    /// Must run after SetupTutorials sets ddCharacter1, which the steps ensure by yielding a frame
    /// before calling this method.
    /// </summary>
    void SetupCharacterAndBeaverDamForIntro() {

        // Do this check only once;
        if (this.setupBeaverDamAndCharacter)
            return;
        this.setupBeaverDamAndCharacter = true;

        var character = ddCharacter1;
        // Only the walk script is disabled here; A* movement was already stopped in
        // SetupTutorials.
        character.npcWalkScript.enabled = false;

        beaverDamProp = Res.Load("beaver-dam-busters", "Buildings/");
        if (beaverDamProp) {
            var components = beaverDamProp.GetComponents<Component>();
            foreach (var item in components) {
                // Every component except the Transform is destroyed, leaving the loaded building
                // as a bare visual prop; Destroy completes at the end of the frame.
                if (item is Transform) continue;

                Destroy(item);
            }
            // Parented under the placeable-object root and placed at a fixed local position.
            beaverDamProp.transform.parent = LayoutScript.Ref.ParentOfAllPlaceableObjects.transform;
            beaverDamProp.transform.localPosition = new Vector3(44, 0, 72);
        }

        DisableTopBar();
    }

    void DestroyBeaverDamProp() {
        // Also returns when the prop has already been destroyed, because a destroyed Unity object
        // tests as false.
        if (!beaverDamProp) return;

        if (beaverDamExplosionPrefab != null) {
            // The effect is spawned at the prop's position before the prop is destroyed, so the
            // position can still be read.
            GameObject fxRef = Instantiate(beaverDamExplosionPrefab, beaverDamProp.transform.position, Quaternion.identity) as GameObject;
        }

        Destroy(beaverDamProp);
    }

    void DisableTopBar() {
        GameObject topBar = allUi.FirstOrDefault((entry) => entry.name == "TopBar");
        topBar.SetActive(false);
        topBar.transform.SetChildrenActive(false);
        // Passing true also reaches inactive buttons, so none stays clickable after the root is
        // turned off.
        foreach (var btn in topBar.GetComponentsInChildren<GpcBtn>(true)) {
            btn.clickable = false;
            btn.enabled = false;
            btn.SetActive(false);
        }
    }

    /// <summary>
    /// Step 1 marks itself, waits a frame so the characters are assigned, hides the top bar and
    /// quest popups, and points the arrow at character 1; clicking that character completes the
    /// step, and the dialog that follows is tracked for the metrics.
    /// </summary>
    IEnumerator Tutorial_Initial1() {
        #region Initialization

        var tut = Tutorial.Get("Tutorial_Initial1", this.transform);
        if (!tut) yield break;

        // Added synchronously before the first yield, so SetupTutorials sees this flag when it
        // decides whether to freeze the scene.
        doingInitTut.Add("1", true.ToString()); // Mark current tutorial step;

        yield return 0;

        SetupCharacterAndBeaverDamForIntro();

        QuestMenu.Ref.doNotActivateMenuRootOnOpen = true;
        // Removes the quest-completed popup handler for the tour; the continuation after step 21
        // adds it back.
        QuestManager.OnCompletedCallback -= QuestCompletedMenu.OnQuestCompleted;

        CraftingMenu.Ref.doNotActivateMenuRootOnOpen = true;

        tut.SetActive(true);

        var character = ddCharacter1;
        SetupArrowAndDimmerOver3dObj(tut, character.transform);

        DisableTopBar();

        Action<ddCharacter> OnClickedCharacter = (ddChar) => {
            tut.CompleteAndDestroy();
        };
        character.OnClickReleasedCallback += OnClickedCharacter;
        // Assigning OnCompleted, rather than adding to it, replaces any previous handler; on
        // completion the click handler is unhooked so later clicks do nothing here.
        tut.OnCompleted = tutt => {
            character.OnClickReleasedCallback -= OnClickedCharacter;
        };

        #endregion

        // Waits for CharacterDialogMenu to open, whatever opens it, and hides its skip button
        // while that dialog is showing.
        yield return this.StartCoroutine(MenuScript.WaitForMenuOpenCallback(CharacterDialogMenu.Ref));

        var skipBtn = CharacterDialogMenu.Ref.FindRecursive("SkipDialogButton");
        skipBtn.SetActive(false);
        Plugins.m.LogMetricGPC("FTUE", new string[] { 
            "Willie_Start_Conv", 
            "FTUE_1" 
        });

        // After the dialog closes the skip button returns and the end metric is logged.
        yield return this.StartCoroutine(MenuScript.WaitForMenuCloseCallback(CharacterDialogMenu.Ref));

        skipBtn.SetActive(true);
        Plugins.m.LogMetricGPC("FTUE", new string[] { 
            "Willie_Conv_End", 
            "FTUE_1" 
        });
    }

    /// <summary>
    /// Step 2 waits for its prerequisites, fades in uiCommon, and points the arrow and dimmer at
    /// the Quest Button after hiding the other normal-mode anchors.
    /// </summary>
    IEnumerator Tutorial_Initial2() {
        #region Initialization

        var tut = Tutorial.Get("Tutorial_Initial2", this.transform);
        if (!tut) yield break;

        doingInitTut.Add("2", true.ToString()); // Mark current tutorial step;

        yield return 0;

        SetupCharacterAndBeaverDamForIntro();

        // Checked once per frame until the Tutorial reports its prerequisites complete.
        while (!tut.PrerequisitesCompleted()) {
            yield return 0;
        }

        var uiCommon = allUi.FirstOrDefault((entry) => entry.name == "uiCommon");
        uiCommon.FadePanelsRecursive(true, 0f);

        // Waits for the quest menu only when step 1 marked itself; otherwise it goes straight on.
        if (doingInitTut["1"].Bool()) {
            yield return this.StartCoroutine(MenuScript.WaitForMenuOpenCallback(QuestMenu.Ref));
        }

        // Called on either path, so the quest menu ends closed before this step's highlight
        // appears.
        QuestMenu.Ref.CloseButton();

        tut.SetActive(true);

        var uiNormalMode = allUi.FirstOrDefault((entry) => entry.name == "uiNormalMode");
        var questBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<GpcBtn>();

        uiNormalMode.FadePanelsRecursive(true, 1f);
        var botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
        // Both bottom anchors and the top-right anchor are hidden, which leaves the Quest Button
        // as the only normal-mode control turned back on here.
        botRight.SetChildrenActive(false);
        var botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
        botLeft.SetChildrenActive(false);
        questBtn.SetActive(true);
        uiNormalMode.FindRecursive("Anchor Top Right").SetActive(false);

        // The quest button is the only press this step lists.
        tut.buttonsToPress = new List<GpcBtn>() { questBtn };

        var arrow = tut.FindRecursive("Arrow Pointing");
        var follow = arrow.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = questBtn.transform;
        // Unlike SetupArrowAndDimmerOver3dObj, these follow a UI transform with offsets in its
        // local space and set no cameras.
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(0, 100, -1000.0f);
        var dimmer = tut.FindRecursive("Dimmer");
        follow = dimmer.gameObject.AddComponent<FollowTransform>();
        follow.toFollow = questBtn.transform;
        follow.offsetSpace = Space.Self;
        follow.offset = new Vector3(0, 0, -900.0f);

        #endregion
    }
    #endregion

}
