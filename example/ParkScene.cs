// The scenes the game loads by name, as the Unity editor would hold them: each builder creates the
// scene's objects and components and fills their inspector fields, one method per area. No game
// logic here.
using UnityEngine;

public static class ParkScene
{
	public static void Register()
	{
		EngineLoop.RegisterScene("Park", BuildPark);
		EngineLoop.RegisterScene("MainMenu", BuildMainMenu);
	}

	static void BuildPark()
	{
		MainControlScript mainControl = BuildGame();
		ParkSceneScript park = new GameObject("Park").AddComponent<ParkSceneScript>();
		GameObject gui = BuildGui(park);
		BuildHud(park, gui);
		BuildEditModes(park, gui);
		BuildMenus(park, gui);
		BuildTutorial(park, gui);
		BuildWorld(park, mainControl);
		BuildLayout(park, gui);
	}

	// The game's state and glue, and the camera that looks at the park.
	static MainControlScript BuildGame()
	{
		GameObject game = new GameObject("Game");
		MainControlScript mainControl = game.AddComponent<MainControlScript>();
		game.AddComponent<Plugins>();
		BuildAsyncMenu();
		mainControl.GameInput = game.AddComponent<GameInputClass>();

		// The tour sets the camera's local position to (464.3, 23.2, 506.9): from there the rig
		// shows the characters by the cabin.
		GameObject rig = new GameObject("Camera Rig");
		rig.transform.position = new Vector3(-473.3f, 0f, -543.1f);
		GameObject cam = Child(rig, "Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 40f, -40f);
		cam.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
		mainControl.CameraToDrag = cam.AddComponent<Camera>();
		cam.AddComponent<ScreenshotCapture>();
		Child(cam, "Screenshot Camera").AddComponent<TakeSnapShot>();
		mainControl.maxCamRange = 60f;
		mainControl.DoNPCzoom = true;

		GameObject dragPlane = new GameObject("CameraDragPlane");
		dragPlane.AddComponent<BoxCollider>().size = new Vector3(1000f, 0.01f, 1000f);
		dragPlane.AddComponent<ClampPosition>().space = Space.World;
		mainControl.CameraDragPlane = dragPlane;
		return mainControl;
	}

	// The visits' menu and its window, kept across the park's reloads: the select-map screen lists
	// the cities, a copy of the hidden template for each.
	static void BuildAsyncMenu()
	{
		GameObject root = new GameObject("RG_AsyncMenu");
		root.AddComponent<UIPanel>();
		RG_AsyncMenu menu = root.AddComponent<RG_AsyncMenu>();
		RG_PopUp popup = root.AddComponent<RG_PopUp>();
		popup.window = Child(root, "Window");
		popup.window.SetActive(false);
		menu.selectMapScreen = Child(popup.window, "SelectMapScreen");
		GameObject cities = Child(menu.selectMapScreen, "Cities");
		cities.AddComponent<UIGrid>().arrangement = UIGrid.Arrangement.Vertical;
		menu.cityTemplate = Add<GpcBtn>(cities, "City Template");
		Add<UILabel>(menu.cityTemplate.gameObject, "Label");
		menu.cityTemplate.SetActive(false);
	}

	// The UI root and its camera (NGUI's), which the HUD and the menus hang from.
	static GameObject BuildGui(ParkSceneScript park)
	{
		GameObject root = new GameObject("GUI");
		GameObject cam = Child(root, "Camera");
		park.guiCam = cam.AddComponent<Camera>();
		park.guiCam.orthographic = true;
		cam.AddComponent<UICamera>();
		cam.AddComponent<UIPanel>();
		return cam;
	}

	// The top bar (level, XP, currencies) and the buttons of the Normal, Visit and Camera modes.
	static void BuildHud(ParkSceneScript park, GameObject gui)
	{
		// Under the buttons that every mode but Camera keeps, so a picture is taken without it.
		park.OtherNormalModeButtons = Child(gui, "OtherNormalModeButtons");
		GameObject topBar = Child(park.OtherNormalModeButtons, "TopBar");
		park.topBarPanel = topBar.AddComponent<UIPanel>();
		park.LevelText = Add<UILabel>(topBar, "LevelText");
		park.XPBar = Add<UIFilledSprite>(topBar, "XPBar");
		park.XPBar.spriteName = "xp_bar";
		park.XPAmount = Add<UILabel>(topBar, "XPAmount");
		park.SoftCurrencyText = Add<UILabel>(topBar, "SoftCurrencyText");
		park.HardCurrencyText = Add<UILabel>(topBar, "HardCurrencyText");
		park.IconPanel = Add<UIPanel>(gui, "IconPanel");

		park.NormalModeButtons = Child(gui, "uiNormalMode");
		GameObject topRight = Child(park.NormalModeButtons, "Anchor Top Right");
		park.btn_MainMenu = Button(topRight, "MainMenuButton");
		park.MainMenuButton = park.btn_MainMenu.gameObject;
		park.MainMenuActiveButton = Button(topRight, "MainMenuActiveButton").gameObject;
		park.MainMenuActiveButton.SetActive(false);
		BuildMainMenuSlider(park, topRight);
		GameObject bottomRight = Child(park.NormalModeButtons, "Anchor Bottom Right");
		park.btn_Store = Button(bottomRight, "Store Button");
		park.btn_Edit = Button(bottomRight, "Edit Button");
		park.btn_inventory = Button(bottomRight, "Inventory Button");
		park.btn_Map = Button(bottomRight, "Map Button");
		park.VisitButton = Button(bottomRight, "VisitButton").gameObject;
		GameObject bottomLeft = Child(park.NormalModeButtons, "Anchor Bottom Left");
		Button(bottomLeft, "Quest Button");
		park.btn_Inbox = Button(bottomLeft, "Inbox Button");
		park.StarterPackAnimButton = Button(bottomLeft, "StarterPackAnimButton").gameObject;
		park.StarterPackAnimButton.SetActive(false);
		park.ItemsNotInVisitMode = new GameObject[] { park.btn_Store.gameObject, park.btn_Edit.gameObject, park.btn_inventory.gameObject };
		park.ItemsNotInCameraMode = new GameObject[0];

		park.VisitModeButtons = Child(gui, "uiVisitMode");
		park.IconPanelForVisitMode = Child(park.VisitModeButtons, "IconPanelForVisitMode");
		park.CollectionAmountText = Child(park.IconPanelForVisitMode, "CollectionAmountText");
		park.CollectionAmount = Add<UILabel>(park.CollectionAmountText, "CollectionAmount");
		park.CollectionTimeText = Child(park.IconPanelForVisitMode, "CollectionTimeText");
		park.CollectionTime = Add<UILabel>(park.CollectionTimeText, "CollectionTime");
		park.VisitModeButtons.SetActive(false);
		park.CameraModeButtons = Child(gui, "uiCameraMode");
		Button(park.CameraModeButtons, "Take Picture Button");

		// The perfect indicator grows from nothing as it shows; its tween's end goes to the park.
		UISprite perfect = Add<UISprite>(gui, "PerfectIndicator");
		perfect.spriteName = "perfect";
		park.PerfectIndicatorTween = perfect.gameObject.AddComponent<TweenScale>();
		park.PerfectIndicatorTween.from = Vector3.zero;
		park.PerfectIndicatorTween.eventReceiver = park.gameObject;
		park.PerfectIndicatorTween.callWhenFinished = "OnPerfectAnimFinished";
	}

	// The slider under the main menu button: its entries top to bottom, each under the name the park
	// hides it by.
	static void BuildMainMenuSlider(ParkSceneScript park, GameObject topRight)
	{
		GameObject slider = Child(topRight, "Main Menu Slider");
		park.MainMenuSlider = slider.AddComponent<MainMenuSlider>();
		TweenPosition tween = slider.AddComponent<TweenPosition>();
		tween.to = new Vector3(0f, 600f, 0f);
		tween.duration = 0.3f;
		tween.enabled = false;
		slider.transform.localPosition = tween.to;
		park.AccountInfo = Button(slider, "AccountInfo").gameObject;
		park.AccountInfo.SetActive(false);
		park.btn_OfferWall = Button(slider, "Offerwall Button");
		park.btn_Video = Button(slider, "VideoReward Button");
		GameObject options = Button(slider, "Options Button").gameObject;
		park.AchievementsButton = Button(slider, "Achievements Button").gameObject;
		GameObject camera = Button(slider, "Camera Button").gameObject;
		park.MainMenuSlider.elementNames = new string[] { "AccountInfo", "Offerwall", "Video Reward", "Options", "Achievements", "Camera" };
		park.MainMenuSlider.elements = new GameObject[] { park.AccountInfo, park.btn_OfferWall.gameObject, park.btn_Video.gameObject, options, park.AchievementsButton, camera };
	}

	// Edit mode (moving, selling, a purchase being placed) and path editing.
	static void BuildEditModes(ParkSceneScript park, GameObject gui)
	{
		park.EditModeButtons = Child(gui, "uiEditMode");
		GameObject normal = Child(park.EditModeButtons, "uiEditModeNormal");
		GameObject purchase = Child(park.EditModeButtons, "uiEditModePurchase");
		park.btnEdit_Sell = Button(normal, "btnEdit_Sell");
		park.labelEdit_Sell = Add<UILabel>(normal, "labelEdit_Sell");
		park.btnEdit_Rotate = Button(normal, "btnEdit_Rotate");
		park.labelEdit_Rotate = Add<UILabel>(normal, "labelEdit_Rotate");
		park.btnEdit_EditPaths = Button(normal, "btnEdit_EditPaths");
		park.labelEdit_EditPaths = Add<UILabel>(normal, "labelEdit_EditPaths");
		park.btnEdit_Storage = Button(normal, "btnEdit_Storage");
		park.labelEdit_Storage = Add<UILabel>(normal, "labelEdit_Storage");
		park.textureEdit_Storage = Add<UISprite>(park.btnEdit_Storage.gameObject, "textureEdit_Storage");
		park.btnEdit_Cancel = Button(purchase, "btnEdit_Cancel");
		park.labelEdit_Cancel = Add<UILabel>(purchase, "labelEdit_Cancel");
		park.btnEdit_Confirm = Button(purchase, "btnEdit_Confirm");
		park.labelEdit_Confirm = Add<UILabel>(purchase, "labelEdit_Confirm");
		foreach (UILabel label in park.EditModeButtons.GetComponentsInChildren<UILabel>(true))
			label.text = label.name.Substring("labelEdit_".Length);
		park.editLabelColor = Color.white;

		park.PathsModeButtons = Child(park.EditModeButtons, "uiPathsMode");
		park.btnEditPaths_Confirm = Button(park.PathsModeButtons, "btnEditPaths_Confirm");
		park.btnEditPaths_Cancel = Button(park.PathsModeButtons, "btnEditPaths_Cancel");
		park.btnEditPaths_Delete = Button(park.PathsModeButtons, "btnEditPaths_Delete");
	}

	// The menus and notices, centred on the screen.
	static void BuildMenus(ParkSceneScript park, GameObject gui)
	{
		GameObject center = Child(park.OtherNormalModeButtons, "Anchor Center");
		Child(center, "PurchaseConfirm");
		park.NoticeMenu = Notice(center, "NoticeMenu");
		park.BottomNoticeMenu = Notice(center, "BottomNoticeMenu");
		Notice(center, "PopupToast").gameObject.AddComponent<PopupToast>();

		MessagePopupMenu message = Menu<MessagePopupMenu>(center, "MessagePopupMenu");
		message.titleLabel = Add<UILabel>(message.menuRoot, "Title");
		message.messageLabel = Add<UILabel>(message.menuRoot, "Message");
		message.optionsLabel = Add<UILabel>(message.menuRoot, "Options");
		LevelUpMenuScript levelUp = Menu<LevelUpMenuScript>(center, "LevelUpMenu");
		levelUp.levelLabel = Add<UILabel>(levelUp.menuRoot, "Level");

		park.StoreMenu = Menu<StoreMenuScript>(center, "StoreMenu");
		park.SellMenu = Menu<SellMenuScript>(center, "SellMenu");
		park.ConcessionMenu = Menu<ConcessionMenuScript>(center, "ConcessionMenu");
		park.BUgMenu = Menu<BuildingUpgradingMenuScript>(center, "BuildingUpgradingMenu");
		park.ExpansionMenu = Menu<ExpansionMenuScript>(center, "ExpansionMenu");
		Menu<InventoryStorageMenu>(center, "InventoryStorageMenu");
		BuildTaskMenus(center);
		Menu<CharacterUnlockMenu>(center, "CharacterUnlockMenu");
		BuildQuestMenus(center);
		BuildTimerMenus(gui, center);

		GameObject loading = Child(gui, "Loading Screen");
		loading.AddComponent<LoadingScreenScript>();
		Add<UILabel>(loading, "Label").text = "Loading...";
	}

	// A character's tasks (a row template, itself the button: name, time, XP) and its running task
	// (timer, speed-up, complete-now); the bench's spots where characters sit for a task.
	static void BuildTaskMenus(GameObject center)
	{
		TasksMenuScript tasks = Menu<TasksMenuScript>(center, "TasksMenu");
		tasks.npcCameraSettings = CloseUps();
		Add<UILabel>(tasks.menuRoot, "TitleText");
		GameObject row = Add<GpcBtn>(Add<UIGrid>(tasks.menuRoot, "Grid").gameObject, "Task Template").gameObject;
		foreach (string label in new[] { "Name", "Time", "XP" })
			Add<UILabel>(row, label);

		TaskInProgressMenu running = Menu<TaskInProgressMenu>(center, "TaskInProgressMenu");
		Add<UILabel>(running.menuRoot, "TitleText");
		running.TimerBar = TimerBar(running.menuRoot, "TimerBar");
		Add<GpcBtn>(running.menuRoot, "ButtonSpeedUp").gameObject.AddComponent<UILabel>().text = "Speed Up";
		Add<UILabel>(Add<GpcBtn>(running.menuRoot, "ButtonCompleteNow").gameObject, "Cost");

		GameObject bench = Resources.Load<GameObject>("Buildings/deco_bench");
		if (bench.transform.childCount == 0)
			for (int i = 0; i < 2; i++)
				Child(bench, "TaskLocation-Sit").transform.localPosition = new Vector3(i - 0.5f, 0f, -0.8f);
	}

	// The quest log (a row template: text, Accept, Submit), the quest-completed popup and the dialog.
	static void BuildQuestMenus(GameObject center)
	{
		QuestMenu quests = Menu<QuestMenu>(center, "QuestMenu");
		GameObject rows = Child(quests.menuRoot, "Rows");
		rows.AddComponent<UIGrid>().arrangement = UIGrid.Arrangement.Vertical;
		GameObject row = Child(rows, "Row Template");
		Add<UILabel>(row, "Label");
		Add<GpcBtn>(row, "Accept Button").gameObject.AddComponent<UILabel>().text = "Accept";
		Add<GpcBtn>(row, "Submit Button").gameObject.AddComponent<UILabel>().text = "Submit";

		QuestCompletedMenu completed = Menu<QuestCompletedMenu>(center, "QuestCompletedMenu");
		completed.titleLabel = Add<UILabel>(completed.menuRoot, "Title");
		completed.rewardsLabel = Add<UILabel>(completed.menuRoot, "Rewards");

		CharacterDialogMenu dialog = Menu<CharacterDialogMenu>(center, "CharacterDialogMenu");
		dialog.leftChar = Add<CharacterDialogCharacter>(dialog.menuRoot, "Left");
		dialog.rightChar = Add<CharacterDialogCharacter>(dialog.menuRoot, "Right");
		foreach (CharacterDialogCharacter side in new[] { dialog.leftChar, dialog.rightChar })
			Add<UILabel>(Add<CharacterDialogChild>(side.gameObject, "Portrait").gameObject, "Name");
		dialog.textLabel = Add<UILabel>(dialog.menuRoot, "Text");
		Add<GpcBtn>(dialog.menuRoot, "Next Button");
		Add<GpcBtn>(dialog.menuRoot, "SkipDialogButton");
	}

	// The speed-up popup (a row per speed-up item, or the complete-now price; its buttons send
	// CloseButton / ConfirmDynamicPurchase), the purchase confirmation (ConfirmButton /
	// CloseButton), the crafting menu (a row per item, named after it) and the active recipes.
	static void BuildTimerMenus(GameObject gui, GameObject center)
	{
		TimerSpeedUpMenu speedUp = Menu<TimerSpeedUpMenu>(center, "TimerSpeedUpMenu");
		GameObject items = Child(speedUp.menuRoot, "uiSpeedUpItems");
		speedUp.ScrollParent = Add<UIDraggablePanel>(items, "Scroll");
		speedUp.ItemTemplate = Child(Add<UIGrid>(speedUp.ScrollParent.gameObject, "Grid").gameObject, "ItemTemplate");
		Child(speedUp.ItemTemplate, "Sales Icons");
		Add<UILabel>(speedUp.ItemTemplate, "Name");
		Add<UISprite>(speedUp.ItemTemplate, "Icon");
		Add<UILabel>(speedUp.ItemTemplate, "Desc");
		Add<UILabel>(speedUp.ItemTemplate, "UseSpeedUpDisabled").text = "Out of stock";
		Add<GpcBtn>(speedUp.ItemTemplate, "UseSpeedUp").gameObject.AddComponent<UILabel>().text = "Use";
		GameObject buy = Add<GpcBtn>(speedUp.ItemTemplate, "PurchaseButton").gameObject;
		buy.AddComponent<UIImageButton>();
		buy.AddComponent<BoxCollider>();
		Add<UISprite>(buy, "ButtonImage");
		Add<UILabel>(buy, "Label").text = "Buy";
		Add<UISprite>(Child(buy, "Currency"), "CurrencyIcon");
		Add<UILabel>(buy, "PriceText");
		speedUp.ItemTemplate.SetActive(false);
		GameObject price = Child(speedUp.menuRoot, "uiDynamicPrice");
		Add<UISprite>(price, "CurrencyIcon");
		Add<UILabel>(price, "Cost");

		PurchaseConfirmMenu confirm = Menu<PurchaseConfirmMenu>(center, "PurchaseConfirmMenu");
		Add<UILabel>(confirm.menuRoot, "Name");
		Add<UILabel>(confirm.menuRoot, "Quantity");
		Add<UISprite>(confirm.menuRoot, "CurrencyIcon");
		Add<UILabel>(confirm.menuRoot, "Cost");
		Add<UILabel>(confirm.menuRoot, "ConfirmButton").text = "Buy";

		CraftingMenu crafting = Menu<CraftingMenu>(center, "CraftingMenu");
		Add<UILabel>(crafting.menuRoot, "TitleText");
		GameObject craftRow = Child(Add<UIGrid>(crafting.menuRoot, "Grid").gameObject, "Craft Item Template");
		Add<UILabel>(craftRow, "Name");
		Add<UILabel>(craftRow, "Time");
		Add<GpcBtn>(craftRow, "CraftButton").gameObject.AddComponent<UILabel>().text = "Craft";

		RecipesActiveDisplay recipes = Child(gui, "RecipesActiveDisplay").AddComponent<RecipesActiveDisplay>();
		recipes.Template = Child(recipes.gameObject, "Template").transform;
	}

	// The tutorial's own UI camera, whose children are the tutorial steps, and the hidden templates
	// of what the tour puts in the park: the highlight where a building goes, the markers of the path
	// steps' tiles (both tappable on the ground), the beaver dam's explosion.
	static void BuildTutorial(ParkSceneScript park, GameObject gui)
	{
		GameObject cam = Child(gui.transform.parent.gameObject, "Tutorial Camera");
		cam.AddComponent<Camera>().orthographic = true;
		cam.AddComponent<UICamera>();
		BuildTutorialSteps(cam);
		ParkSceneTutorial tutorial = cam.AddComponent<ParkSceneTutorial>();
		tutorial.allUi = new GameObject[] { park.topBarPanel.gameObject, park.NormalModeButtons, park.EditModeButtons, Child(gui, "uiCommon") };
		GameObject prefabs = new GameObject("Tutorial Prefabs");
		prefabs.SetActive(false);
		tutorial.placeBuildingHighlightPrefab = Child(prefabs, "Place Building Highlight");
		tutorial.placeBuildingHighlightPrefab.AddComponent<BoxCollider>().size = new Vector3(4f, 0.1f, 4f);
		tutorial.pathPlacementInidcatorPrefab = Child(prefabs, "Path Placement Indicator");
		tutorial.pathPlacementInidcatorPrefab.AddComponent<BoxCollider>().size = new Vector3(1f, 0.1f, 1f);
		tutorial.beaverDamExplosionPrefab = Child(prefabs, "Beaver Dam Explosion");
	}

	// The developer switches (all off, awake before the tutorial reads them) and the tutorial's
	// steps, each shown after the one before it: its arrow and dimmer, and a card's button. The steps
	// that ask for something else have none: a tap on the character, the HUD's or a menu's buttons,
	// the building's placement, the path tiles; Kitchen7 waits for its recipe. The path steps are
	// tiles on the ground that continue the starting path (x 15-24, z 15 of the 60 by 60 grid centred
	// on the origin) eastwards. The feature tours follow the initial sequence.
	static void BuildTutorialSteps(GameObject tutorial)
	{
		new GameObject("CheatsUI").AddComponent<CheatsUI>();
		string previous = null;
		int tile = 0;
		foreach (string step in ("Initial1 Initial2 Initial3 Initial4 Initial5 Initial6 Initial7 Initial8 Initial9 Initial10 Initial11 Initial12 Initial13 Initial14a Initial14 Initial15 Initial16 "
			+ "Paths1 Paths2 Paths3 Paths4 Paths5 Paths6 Initial17 Initial18 Initial19 Initial20 Initial21 | LandExpansion0 LandExpansion1 LandExpansion2 | Kitchen1 Kitchen2 Kitchen3 Kitchen4 Kitchen5 Kitchen6 Kitchen7 "
			+ "| MiniGame1 MiniGame2 | DepotRewards1 DepotRewards2 | CharacterLocateMenu1 CharacterLocateMenu2 CharacterLocateMenu3 | QuestIcon1 FTUE_4 | SubmitItem1 SubmitItem2 SubmitItem3").Split(' '))
		{
			if (step == "|")
			{
				previous = "Tutorial_initialParkComplete";
				continue;
			}
			Tutorial tut = Add<Tutorial>(tutorial, "Tutorial_" + step);
			tut.prerequisites = previous == null ? new string[0] : new[] { previous };
			previous = tut.name;
			Add<UISprite>(tut.gameObject, "Arrow Pointing").spriteName = "arrow";
			Add<UISprite>(tut.gameObject, "Dimmer").spriteName = "dimmer";
			if (step.StartsWith("Paths"))
				tut.transform.position = new Vector3(-3f + 3f * tile++, 0f, -15f);
			else if (!" Initial1 Initial2 Initial4 Initial5 Initial6 Initial7 Initial8 Initial9 Initial10 Initial11 Initial12 Initial15 Initial16 Kitchen7 ".Contains(" " + step + " "))
			{
				GpcBtn button = Add<GpcBtn>(tut.gameObject, "Button");
				button.gameObject.AddComponent<UILabel>().text = "OK";
				tut.buttonsToPress.Add(button);
			}
		}
	}

	// What the park shows besides the UI: sounds, effects and the templates the park copies.
	static void BuildWorld(ParkSceneScript park, MainControlScript mainControl)
	{
		park.Music = new GameObject("Music").AddComponent<AudioSource>();
		park.SFX = new GameObject("SFX").AddComponent<AudioSource>();
		park.BGs = new AudioClip[0];
		park.Fireworks = new GameObject("Fireworks");
		Add<UISprite>(park.Fireworks, "Sparks").spriteName = "fireworks";
		ToggleGameObjectActive fireworksToggle = new GameObject("Fireworks Toggle").AddComponent<ToggleGameObjectActive>();
		fireworksToggle.go = park.Fireworks;
		fireworksToggle.startActive = false;
		park.CollectFX = new GameObject("CollectFX");
		park.bounceIconTemplate = new GameObject("BounceIcon").AddComponent<BounceIconScript>();
		park.splashDooberTemplate = new GameObject("SplashDoober").AddComponent<SplashDooberScript>();
		park.splashDooberPerfectTemplate = new GameObject("SplashDooberPerfect").AddComponent<SplashDooberScript>();
	}

	// The camera's close-ups on the characters (by "Display Name"; the first one for any other), in
	// the character's space: where the camera stands, the point it looks at, the seconds it takes.
	static NpcCameraSetting[] CloseUps()
	{
		return new NpcCameraSetting[] {
			new NpcCameraSetting { name = "Default", position = new Vector3(0f, 3f, 6f), lookAtPoint = new Vector3(0f, 1.5f, 0f), transitionTime = 0.6f },
			new NpcCameraSetting { name = "Jase", position = new Vector3(1f, 2.5f, 4.5f), lookAtPoint = new Vector3(0f, 1.2f, 0f), transitionTime = 0.8f },
		};
	}

	// The options menu, loaded on top of the park, and the achievements it opens.
	static void BuildMainMenu()
	{
		GameObject gui = new GameObject("MainMenu GUI");
		gui.AddComponent<UIPanel>();
		MainMenu mainMenu = Menu<MainMenu>(gui, "MainMenu");
		Add<UILabel>(mainMenu.menuRoot, "Title").text = "Options";
		mainMenu.achievementsMenu = Menu<MenuScript>(gui, "Achievements");
		Add<UILabel>(mainMenu.achievementsMenu.menuRoot, "Title").text = "Achievements";
	}

	// A menu: the object with its script, and the hidden root that OpenMenu shows.
	static T Menu<T>(GameObject parent, string name) where T : MenuScript
	{
		T menu = Add<T>(parent, name);
		menu.menuRoot = Child(menu.gameObject, "Root");
		menu.menuRoot.SetActive(false);
		return menu;
	}

	// A button as NGUI draws it: its sprite, swapped by the image button as it is pressed.
	static GpcBtn Button(GameObject parent, string name)
	{
		GpcBtn button = Add<GpcBtn>(parent, name);
		UIImageButton image = button.gameObject.AddComponent<UIImageButton>();
		image.target = button.gameObject.AddComponent<UISprite>();
		image.normalSprite = image.target.spriteName = name;
		button.imageBtn = image;
		return button;
	}

	static NoticeMenuScript Notice(GameObject parent, string name)
	{
		NoticeMenuScript notice = Add<NoticeMenuScript>(parent, name);
		notice.label = Add<UILabel>(notice.gameObject, "Label");
		notice.label.gameObject.SetActive(false);
		return notice;
	}

	static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// The layout and what its buildings use: the placed objects' parent (the grid's middle under the
	// camera), the hidden templates they copy (grid guide, indicators with the construction timer,
	// construction effects), the reward doobers, the spending indicator, the path arrows, and the
	// insides of the building, store and sell menus.
	static void BuildLayout(ParkSceneScript park, GameObject gui)
	{
		LayoutScript layout = new GameObject("Layout").AddComponent<LayoutScript>();
		layout.ParentOfAllPlaceableObjects = Child(layout.gameObject, "Placeables");
		layout.ParentOfAllPlaceableObjects.transform.position = new Vector3(-layout.gridWidth / 2f, 0f, -layout.gridHeight / 2f);
		GameObject prefabs = Child(layout.gameObject, "Prefabs");
		prefabs.SetActive(false);
		layout.gridGuidePrefab = Add<UISprite>(prefabs, "Grid Placement Guide").gameObject;
		layout.gridGuidePrefab.GetComponent<UISprite>().spriteName = "grid";
		park.prefabBuildingIndicators = Child(prefabs, "Building Indicators");
		park.prefabBuildingIndicators.AddComponent<Animation>();
		GameObject ui = Child(park.prefabBuildingIndicators, "ui");
		Child(ui, "_Collision").AddComponent<BoxCollider>();
		foreach (string indicator in new[] { "dollar", "joystick", "check", "box timer", "video", "dynamic icon" })
			Add<UISprite>(ui, indicator).spriteName = indicator;
		TimerBar(ui, "progress bar");
		park.constructionPrefabs.Add(Child(prefabs, "Construction Site"));
		park.constructionPrefabs.Add(Child(prefabs, "Construction Dust"));

		Add<UISprite>(park.splashDooberTemplate.gameObject, "Icon");
		Add<UILabel>(park.splashDooberTemplate.gameObject, "Amount");
		GameObject center = park.OtherNormalModeButtons.transform.Find("Anchor Center").gameObject;
		GameObject purchaseConfirm = center.transform.Find("PurchaseConfirm").gameObject;
		purchaseConfirm.AddComponent<SpendingIndicator>();
		Add<UISprite>(purchaseConfirm, "CurrencyIcon");
		Add<UILabel>(purchaseConfirm, "Amount");

		PathNodesManager paths = new GameObject("PathNodesManager").AddComponent<PathNodesManager>();
		paths.directionalArrowsRoot = Child(gui, "Path Arrows");
		paths.directionalArrows = new System.Collections.Generic.List<GameObject>();
		foreach (string arrow in new[] { "Arrow North", "Arrow East", "Arrow South", "Arrow West" })
			paths.directionalArrows.Add(Button(paths.directionalArrowsRoot, arrow).gameObject);
		paths.directionalArrowsRoot.SetActive(false);

		GameObject concession = park.ConcessionMenu.menuRoot;
		Add<UILabel>(concession, "TitleText");
		park.ConcessionMenu.TimerBar = TimerBar(concession, "TimerBar");
		GameObject drops = Child(concession, "DropChances");
		GameObject drop = Child(Add<UIGrid>(drops, "Grid").gameObject, "Item Drop Template");
		Add<UISprite>(drop, "Icon");
		Add<UILabel>(drop, "Chance");
		Add<UISprite>(drop, "RarityCircle");
		Add<UILabel>(drops, "Label Chance").text = "Chance:";
		Add<UILabel>(Child(concession, "Currency"), "Amount");
		Add<UILabel>(Child(concession, "XP"), "Amount");
		Add<ObmeliaBtn>(concession, "ButtonSpeedUp").gameObject.AddComponent<UILabel>().text = "Speed Up";
		Add<UILabel>(Add<ObmeliaBtn>(concession, "ButtonCompleteNow").gameObject, "Cost");

		GameObject upgrading = park.BUgMenu.menuRoot;
		Add<UILabel>(upgrading, "TitleText");
		park.BUgMenu.TimerBar = TimerBar(upgrading, "TimerBar");
		Add<GpcBtn>(upgrading, "ButtonSpeedUp").gameObject.AddComponent<UILabel>().text = "Speed Up";
		Add<UILabel>(Add<GpcBtn>(upgrading, "ButtonCompleteNow").gameObject, "Cost");

		GameObject miniGame = Menu<LoadMiniGameMenu>(center, "LoadMiniGameMenu").menuRoot;
		Add<UILabel>(miniGame, "TitleText");
		GameObject depot = Menu<DepotBuildingMenu>(center, "DepotBuildingMenu").menuRoot;
		Add<UILabel>(depot, "TitleText").text = "Rewards Depot";

		GameObject store = park.StoreMenu.menuRoot;
		StoreRow(Child(store, "ItemsTab"), "Store Item Template");
		GameObject currencyTab = Child(store, "CurrencyTab");
		Add<UILabel>(currencyTab, "TitleText");
		StoreRow(currencyTab, "Currency Pack Template");

		Add<UILabel>(park.SellMenu.menuRoot, "MessageText");
		Add<GpcBtn>(park.SellMenu.menuRoot, "ButtonSell").gameObject.AddComponent<UILabel>().text = "Sell";
		park.MenuRootsToCheck.AddRange(new[] { store, park.SellMenu.menuRoot, concession, upgrading, miniGame, depot });
	}

	// A timer bar: the bar filling up and the time left.
	static TimerBarScript TimerBar(GameObject parent, string name)
	{
		TimerBarScript bar = Add<TimerBarScript>(parent, name);
		Add<UIFilledSprite>(bar.gameObject, "Bar").spriteName = "timer bar";
		Add<UILabel>(bar.gameObject, "Time");
		return bar;
	}

	// A store row template: name, price, and its buy button.
	static void StoreRow(GameObject parent, string name)
	{
		GameObject row = Child(parent, name);
		Add<UILabel>(row, "Name");
		Add<UILabel>(row, "Price");
		Add<GpcBtn>(row, "ButtonBuy").gameObject.AddComponent<UILabel>().text = "Buy";
	}
}
