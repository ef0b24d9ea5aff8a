/*
 * Runs the park scene's HUD and its mode switching. Awake gives up and deactivates the object when
 * no main controller exists; otherwise it registers this instance as the static m and as the
 * controller's park scene, pulls remote variables into Plugins with fallbacks for unset ones, and
 * hooks the escape key. Start finds the edit-mode panels, loads the main menu scene additively,
 * enters Normal, sets loadedPark a frame later and refreshes quests one frame after that. SetState
 * first tears down the old state, then builds the new one. The Update methods cache HUD text and
 * write it to labels only while the matching bRefresh flag is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

using RGPlugins;

using RGAdWaterfall;
using ProjectCommon.Managers;


public partial class ParkSceneScript : MonoBehaviour

{    public Vector3 accountInfoPos = new Vector3(-6.0f, -258.0f, -3f);
	 /// <summary>
	 /// Local position given to VisitButton each time UpdateLevel or SetState shows it.
	 /// </summary>
	 public Vector3 VisitButtonPos = new Vector3(-300.0f, 70.0f, -3.0f);
	 public int PlayCountForEachBG = 3;
	
	public System.Action<GameObject> OnEditConfirmed;
	public bool freeRotate;
	public Camera guiCam;
	public AudioClip sfxStartConstruction;
	public AudioClip sfxQuestCompleted;
public GameObject AccountInfo;
public GameObject VisitButton;

public  GameObject[] ItemsNotInVisitMode;
public  GameObject IconPanelForVisitMode;
public  UILabel CollectionTime;
public  UILabel CollectionAmount;
public  UILabel CityName;
public  UITexture CityImage;
public  GameObject CollectionAmountText;
public  GameObject CollectionTimeText;
public  GameObject[] ItemsNotInCameraMode;
public  GameObject AchievementsButton ;
public  GameObject StarterPackAnimButton;
public  MainMenuSlider MainMenuSlider;
/// <summary>
/// Read by UpdateLevel and SetState: when true, AccountInfo is re-shown and repositioned, and
/// entering Edit opens the main menu slider.
/// </summary>
private bool slider;
public GameObject CharacterContollerPrefab;
public GameObject prefabBuildingIndicators;
public StoreMenuScript StoreMenu;
public NoticeMenuScript NoticeMenu;
public NoticeMenuScript BottomNoticeMenu;
public BuildingUpgradingMenuScript BUgMenu;
public ConcessionMenuScript ConcessionMenu;
internal TasksMenuScript TaskMenu;
internal CharacterUnlockMenu CharUnlockMenu;
public BounceIconScript bounceIconTemplate;
public ExpansionMenuScript ExpansionMenu;
public SplashDooberScript splashDooberTemplate;
public SplashDooberScript splashDooberPerfectTemplate;

public SellMenuScript SellMenu;

	public     GameObject NormalModeButtons;
	public     GameObject EditModeButtons;
	public     GameObject VisitModeButtons;
	public     GameObject CameraModeButtons;
	public     GameObject PathsModeButtons;

	public    GpcBtn btnEdit_Sell;
	public   GpcBtn btnEdit_Rotate;
	public   GpcBtn btnEdit_Cancel;
	public   GpcBtn btnEdit_Confirm;
public   GpcBtn btnEdit_EditPaths;
	public   GpcBtn btnEdit_Storage;

	public   UILabel labelEdit_Sell;
	public   UILabel labelEdit_Rotate;
	public   UILabel labelEdit_Cancel;
	public   UILabel labelEdit_Confirm;
public   UILabel labelEdit_EditPaths;
	public   UILabel labelEdit_Storage;

	public GpcBtn btn_inventory;
	public GpcBtn btn_Inbox;
	public GpcBtn btn_Store;
	public GpcBtn btn_Video;
	public GpcBtn btn_Edit;
	public GpcBtn btn_Map;
	public GpcBtn btn_OfferWall;
	public GpcBtn btn_MainMenu;
	public GpcBtn btnEditPaths_Confirm;
	public GpcBtn btnEditPaths_Cancel;
	public GpcBtn btnEditPaths_Delete;

	public UISprite textureEdit_Storage;
public Color editLabelColor;

public GameObject OtherNormalModeButtons;
public GameObject TLNormalModeButtons;

public UIPanel topBarPanel;
public UIPanel IconPanel;

public     UILabel LevelText;
public     UILabel SoftCurrencyText;
public     UILabel HardCurrencyText;
public     UIFilledSprite XPBar;
public     UILabel XPAmount;

public GameObject MainMenuLowButton;
public GameObject MainMenuButton;
	
public AudioClip[] BGs;
	
private int currentPlayCount;
private AudioClip currentClip;
	
	
	
private TakeSnapShot mSnapshot;

public AudioSource Music;
public AudioSource SFX;
private float MusicVol;

public GameObject Fireworks;
public GameObject CollectFX;


internal MainControlScript mainControl;
internal MainMenu mainMenu;
internal GameObject allMenus_AnchorCenter;
	
public List<GameObject> MenuRootsToCheck = new List<GameObject>();
internal List<ddCharacter> ddCharacters = new List<ddCharacter>();
internal List<ParkWalkerScript> npcParkWalkers = new List<ParkWalkerScript>();

[HideInInspector]
public GameObject CurrentEditObject;


[HideInInspector]
public int PurchasePrice;
[HideInInspector]
public MainControlScript.CurrencyTypes PurchasePriceType = MainControlScript.CurrencyTypes.SoftCurrency;
internal string  PurchasePriceEventCurrencyID;
	   private GameObject fences;
internal Decoration currentEditDecoration;
private Decoration dummyDecorationToCheckForRedHighlight;
private Vector3 lastUpdateRedHighlightPos;
private bool lastUpdateRedHighlightResult;
/// <summary>
/// This field and defaultFarClip are captured on entering Camera state and written back on leaving
/// it, so they hold meaningful values only after a Camera entry.
/// </summary>
private float defaultCameraZoomRange;
private float defaultFarClip;
public ParkSceneStates parkState;
/// <summary>
/// Set in Awake to the instance that woke last; left unchanged when Awake returns early because no
/// main controller exists.
/// </summary>
public static ParkSceneScript m;
/// <summary>
/// Becomes true one frame into Start; HackAutoCompleteQuests polls it before acting.
/// </summary>
public bool loadedPark {get; private set;}
private Transform uiEditModeNormal;
private Transform uiEditModePurchase;
public System.Action<TaskData> OnTaskFinished;
public System.Action<TaskData> OnTaskCollectedCallback;


public List<GameObject> constructionPrefabs = new List<GameObject>();

private float newXPFill;

/// <summary>
/// When one of these flags is false, the matching Update method still stores the newest text or
/// fill in the new* fields but leaves the visible label alone, so a shown value can be held and the
/// cached one applied later.
/// </summary>
public bool bRefreshXP = true;
public bool bRefreshHC = true;
public bool bRefreshSC = true;
private string newXPStr = string.Empty;
private string newLevelStr = string.Empty;
private string newHCStr = string.Empty;
private string newSCStr = string.Empty;

private GameObject PurchaseConfirm;
public TweenScale PerfectIndicatorTween;
private bool showAd;

public bool preventFadeIn = false;
private Vector3 preEditObjPos;

public GameObject MainMenuActiveButton;

internal bool zoomingCamera = false;
private Vector3 oldCamPos;
private Vector3 oldCamLook;
private Quaternion oldCamRot;
private float transitionTime;
private float zoomFudge = 1.55f;

public System.Func<Color> OverrideCancelButtonColor;
private UITweener starterTween;
private Transform characterTransformReplacement;
private float prevTime;
/// <summary>
/// Armed together with prevTime when UpdateLevel first reveals the starter pack button; the
/// interval and count below are its companions.
/// </summary>
private bool bTweenRepeate;
private float TweenRepeateIntervalSec = 60f;
private int TweenRepeateCount = 1;
//-------------------------------------------------
// MonoBehaviour functions

void Awake()
{

	// Without a main controller nothing else in Awake runs, so none of the registration, config
	// reading or escape hook happens for this object.
	if (MainControlScript.Instance == null) {
		gameObject.SetActive(false);
		return;
	}
	
	m = this;
loadedPark = false;
LoadingScreenScript.delayHide = true;
MainControlScript.parkSceneController = this;
this.mainControl = MainControlScript.Instance;

// Only the template is hidden here; the same is done for both splash templates below.
this.bounceIconTemplate.gameObject.SetActive(false);


if (this.mainControl.LandExpansionCamera) {
	this.mainControl.LandExpansionCamera.SetActive(false);
}



// Escape presses are routed through OnGetEscapeKeyUp, which acts according to the current
// parkState.
GameInputClass.OnGetEscapeKeyUp += this.OnGetEscapeKeyUp;

this.TaskMenu = GameObject.FindObjectOfType<TasksMenuScript>();
this.CharUnlockMenu = GameObject.FindObjectOfType<CharacterUnlockMenu>();
this.allMenus_AnchorCenter = this.OtherNormalModeButtons.FindChild("Anchor Center").gameObject;
splashDooberTemplate.SetActive(false);
splashDooberPerfectTemplate.SetActive(false);

MusicVol = Client.GetFloat("Options_MusicVol");	
// Passing -1 makes SetMusicVol use the MusicVol option just read.
SetMusicVol(-1);

// Remote values are read first and corrected afterwards, so the checks below must stay after these
// reads.
Plugins.m.auto_user_data_sync_freq = PluginsManager.GetVariableValue<int>("auto_user_data_sync_freq");
Plugins.m.manual_user_data_sync_freq = PluginsManager.GetVariableValue<int>("manual_user_data_sync_freq");
Plugins.m.sync_duration_sec = PluginsManager.GetVariableValue<int>("sync_duration_sec");
Plugins.m.save_unlock_level = PluginsManager.GetVariableValue<int>("save_unlock_level");
Plugins.m.name_mavis_level = PluginsManager.GetVariableValue<string>("name_mavis_level");
Plugins.m.name_drac_level = PluginsManager.GetVariableValue<string>("name_drac_level");
Plugins.m.image_mavis_url = PluginsManager.GetVariableValue<string>("image_mavis_url");
Plugins.m.image_drac_url = PluginsManager.GetVariableValue<string>("image_drac_url");
Plugins.show_game_service_outside = PluginsManager.GetVariableValue<int>("show_game_service_outside");
Plugins.m.screenshot_trigger_time = PluginsManager.GetVariableValue<int>("screenshot_trigger_time");
Plugins.m.screenshot_share_msg = PluginsManager.GetVariableValue<string>("screenshot_share_msg");
Plugins.m.screenshot_share_title = PluginsManager.GetVariableValue<string>("screenshot_share_title");
Plugins.m.screenshot_max_zoom = PluginsManager.GetVariableValue<int>("screenshot_max_zoom");

Plugins.m.friends_city_reward_amount = PluginsManager.GetVariableValue<int>("friends_city_reward_amount");
Plugins.m.friends_city_reward_type = PluginsManager.GetVariableValue<int>("friends_city_reward_type");
Plugins.m.friends_city_reward_quantity = PluginsManager.GetVariableValue<int>("friends_city_reward_quantity");
Plugins.m.friends_city_reward_interval = PluginsManager.GetVariableValue<int>("friends_city_reward_interval");
Plugins.m.enable_invite_friends = PluginsManager.GetVariableValue<int>("enable_invite_friends");

Plugins.m.enable_offerwall_dropdown = PluginsManager.GetVariableValue<int>("enable_offerwall_dropdown");
Plugins.m.enable_video_reward_dropdown = PluginsManager.GetVariableValue<int>("enable_video_reward_dropdown");

// A count of zero or less is treated as unset and replaced, e.g. a remote auto sync frequency of 0
// becomes 4.
if(Plugins.m.auto_user_data_sync_freq <= 0)
{
    Plugins.m.auto_user_data_sync_freq = 4;
}

if(Plugins.m.manual_user_data_sync_freq <= 0)
{
    Plugins.m.manual_user_data_sync_freq = 4;
}

if (Plugins.m.save_unlock_level <= 0)
{
    Plugins.m.save_unlock_level = 4;
}

if (Plugins.m.sync_duration_sec <= 0)
{
    Plugins.m.sync_duration_sec = 60;
}

// Negatives collapse to 0, so any value at or below zero reads as off; the same pattern is used
// for invite friends and reward type.
if(Plugins.show_game_service_outside <= 0)
{
    Plugins.show_game_service_outside = 0;
}

// Name settings treat null, empty, the literal text "null" and a single space as missing and fall
// back to a fixed name.
if(string.IsNullOrEmpty(Plugins.m.name_mavis_level) || Plugins.m.name_mavis_level == "null" || Plugins.m.name_mavis_level == " ")
{
    Plugins.m.name_mavis_level = "Willie";
}

if(string.IsNullOrEmpty(Plugins.m.name_drac_level) || Plugins.m.name_drac_level == "null" || Plugins.m.name_drac_level == " ")
{
    Plugins.m.name_drac_level = "Phil";
}

// Unlike the names, the URL settings only map "null" or a single space to empty; a null value is
// left as it is.
if(Plugins.m.image_mavis_url == "null" || Plugins.m.image_mavis_url == " ")
{
	Plugins.m.image_mavis_url = string.Empty;
}

if(Plugins.m.image_drac_url == "null" || Plugins.m.image_drac_url == " ")
{
	Plugins.m.image_drac_url = string.Empty;
}

if(Plugins.m.screenshot_trigger_time <= 0)
{
    Plugins.m.screenshot_trigger_time = 10;
}

if(Plugins.m.enable_invite_friends <= 0)
{
    Plugins.m.enable_invite_friends = 0;
}

if(string.IsNullOrEmpty(Plugins.m.screenshot_share_msg) || Plugins.m.screenshot_share_msg == "null" || Plugins.m.screenshot_share_msg == " ")
{
    Plugins.m.screenshot_share_msg = "Sharing a screenshot";
}

// Appended after the fallback, so a fixed store link follows both the remote and the default
// message, once per Awake.
Plugins.m.screenshot_share_msg += "    https://play.google.com/store/apps/details?id=com.example.parkgame";

if(string.IsNullOrEmpty(Plugins.m.screenshot_share_title) || Plugins.m.screenshot_share_title == "null" || Plugins.m.screenshot_share_title == " ")
{
    Plugins.m.screenshot_share_title = "Hotel Transylvania 2";
}

if(Plugins.m.screenshot_max_zoom <= 0)
{
    Plugins.m.screenshot_max_zoom = 100;
}

if(Plugins.m.friends_city_reward_amount <= 0)
{
Plugins.m.friends_city_reward_amount = 100;
}

if(Plugins.m.friends_city_reward_type <= 0)
{
Plugins.m.friends_city_reward_type = 0;
}

if(Plugins.m.friends_city_reward_quantity <= 0)
{
Plugins.m.friends_city_reward_quantity = 3;
}

// The interval is compared against a float, and an unset value falls back to 300.
if(Plugins.m.friends_city_reward_interval <= 0.0f)
{
Plugins.m.friends_city_reward_interval = 300.00f;
}

// The tween is rewound and left idle, so it does not play when the scene opens.
PerfectIndicatorTween.Reset();
PerfectIndicatorTween.enabled = false;
}

IEnumerator Start()
{
// Both panels are toggled by SetState's Edit branch, so they must be found before the first switch
// into Edit.
uiEditModeNormal = EditModeButtons.FindRecursive("uiEditModeNormal");
uiEditModePurchase = EditModeButtons.FindRecursive("uiEditModePurchase");
PurchaseConfirm = allMenus_AnchorCenter.FindRecursive("PurchaseConfirm").gameObject;
// Runs alongside the rest of Start; mainMenu stays null until the additive load completes.
StartCoroutine(PrecacheMainMenu());
StartCoroutine(PrecacheToolData());
// Entering Normal here also runs the exit branch for whatever value parkState holds at this point.
SetState(ParkSceneStates.Normal);
QuestManager.SetupParksceneCallbacks();
// The park counts as loaded once every other Start (the layout's among them) has run.
yield return null;
loadedPark = true;
// One frame more, for the Start of the characters the layout spawned.
yield return null;
QuestManager.RefreshQuests();
}

/// <summary>
/// Waits until no loading screen exists and the park is loaded, then reads the stored quest id. The
/// key is deleted first, so it acts at most once, and the quest is completed only when it is in the
/// accepted state.
/// </summary>
IEnumerator HackAutoCompleteQuests()
{
while(LoadingScreenScript.m || !this.loadedPark)
{
	yield return null;
	}
string hackCompleteQuest = Client.GetString("HACK_completeQuest");
if (!string.IsNullOrEmpty(hackCompleteQuest)) {
	Client.DeleteKey("HACK_completeQuest");
		Quest q = this.mainControl.quests.FirstOrDefault(a => a.questID == hackCompleteQuest);
	if (q && q.state == QuestState.accepted) {
		QuestManager.CompleteQuest(q);
		QuestManager.RefreshQuests(true);
		
	}
}
}


IEnumerator PrecacheMainMenu()
{
// Loads the MainMenu scene on top of the park without unloading it. Only after the load is its
// MainMenu found and its menuRoot added to the roots list.
yield return Application.LoadLevelAdditiveAsync("MainMenu");
this.mainMenu = GameObject.FindObjectOfType<MainMenu>();
MenuRootsToCheck.Add( this.mainMenu.menuRoot );
}

IEnumerator PrecacheToolData()
{
// The result is discarded; the lookup is simply made once with a fixed item id during Start.
Rewards.GetLocationsItemCanBeDropped("f9bcaedc-47f0-4853-8188-1b44fc82cb56");

yield break;
}

public void SetMusicVol(float volume = -1)
{
	// -1 is a sentinel meaning use the saved option volume rather than a caller value.
	if (volume == -1) volume = MusicVol;

	// When music is switched off the source is muted at 0 whatever volume was requested.
	if (!MainControlScript.Instance) return;
	if (MainControlScript.Instance.MusicOn == false)
	{
		Music.volume = 0;
	}
	else
	{
		Music.volume = volume;
	}
}


//---------------------------------------------------------------------
// member funcs

public void UpdateXP(float xp, float xpNextLvl)
{
	// The fill is the share of the level reached: for xp 50 and xpNextLvl 200 the label reads
	// "50/200" and the fill is 0.25. A next-level value of zero or less shows the max level text
	// with fill 0.
	float fillAmt = 0f;
        if(xpNextLvl > 0f)
        {
            newXPStr = string.Format("{0}/{1}", xp, xpNextLvl);
            fillAmt = xp / xpNextLvl;
            if(bRefreshXP)
            {
                XPAmount.text = string.Format("{0}/{1}", xp, xpNextLvl);
            }
        }
        else
        {
            newXPStr = "Max Level";
            if(bRefreshXP)
            {
                XPAmount.text = "Max Level";
            }
        }
	
	newXPFill = fillAmt;
	if(bRefreshXP)
    {
		XPBar.fillAmount = fillAmt;
    }
}

/// <summary>
/// The level text is cached on every call, but the refreshes below only run when the level actually
/// changed; for example, UpdateLevel(5, 5) updates text only.
/// </summary>
public void UpdateLevel(int level, int oldLevel)
{
	newLevelStr = level.ToString();
	if(bRefreshXP)
    {
		LevelText.text = level.ToString();
    }
	
	if(level != oldLevel)
	{
		foreach(ddCharacter ch in this.ddCharacters)
		{
			ch.RefreshUI();
		}
		

		// The task list is refreshed only when its menu is open at the moment the level changes.
		if(this.TaskMenu.isOpen)
		{
			this.TaskMenu.RefreshItems();
		}
		
		// AccountInfo appears only at or above save_unlock_level (4 when the remote value is
		// unset) and only on social-capable devices.
		if (this.AccountInfo != null && slider && Plugins.IsDeviceCapableForSocial()) {
			this.AccountInfo.SetActive( MainControlScript.Instance.PlayerLevel >= Plugins.m.save_unlock_level );
			if (this.AccountInfo.activeSelf) {
				this.AccountInfo.transform.localPosition = accountInfoPos;
			}
			this.MainMenuSlider.HideMainMenuElement("AccountInfo", false); // hack to force the menu to reupdate its positions
		}


		// Reaching the unlock level also triggers a save through the async menu.
		if (MainControlScript.Instance.PlayerLevel >= Plugins.m.save_unlock_level)
		{
			RG_AsyncMenu.Instance.TrySaveAndUpdate(true);
		}

		if (this.VisitButton != null && Plugins.IsDeviceCapableForSocial()) {
			this.VisitButton.SetActive( MainControlScript.Instance.PlayerLevel >= Plugins.m.save_unlock_level );
			if (this.VisitButton.activeSelf) {
				this.VisitButton.transform.localPosition = VisitButtonPos;
			}
		}
		// The starter pack button is revealed once, when the item count is zero or less, the
		// button exists and is hidden, and the player meets a level threshold read fresh on each
		// call.
		if(Inventory.GetItemQuantity(Plugins.m.JohnLukeId) <= 0 && StarterPackAnimButton != null && !StarterPackAnimButton.activeSelf)
		{
			int min_player_level = PluginsManager.GetVariableValue<int>("starter_pack_anim_unlock_level");
			if(MainControlScript.Instance.PlayerLevel >= min_player_level)
			{
				StarterPackAnimButton.SetActive(true);
				this.bTweenRepeate = true;
				prevTime = Time.realtimeSinceStartup;
			}
		}
	}
}

public void UpdateSoftCurrency(int sc)
{
	newSCStr = "" + sc;
	if(bRefreshSC)
    {
		SoftCurrencyText.text = "" + sc;
    }
}

public void UpdateHardCurrency(int hc)
{
	newHCStr = "" + hc;
	if(bRefreshHC)
    {
		HardCurrencyText.text = "" + hc;
    }
}
	

public void SetState(ParkSceneStates newState)
{
// Exit phase: undoes what the old state set up, before parkState is overwritten.
if (this.parkState == ParkSceneStates.Edit)
{
	// Clearing the selection before recalculating paths means the paths see the layout without an
	// object in hand.
	SelectEditObject(null);
	LayoutScript.Ref.reCalcPaths();
	EditModeButtons.SetActive(false);
	
	if (this.mainControl.LandExpansionCamera) {
		this.mainControl.LandExpansionCamera.SetActive(false);
	}
	}
else if (this.parkState == ParkSceneStates.EditPaths)
{
	LayoutScript.Ref.reCalcPaths();
	}else if (this.parkState == ParkSceneStates.Normal)
	{
		IconPanel.SetActive(false);
	}
	else if (this.parkState == ParkSceneStates.CharacterCloseUp)
	{
		GameUtil.FadePanel(topBarPanel,true,this.transitionTime);
		GameUtil.FadePanelsRecursive(IconPanel, true, this.transitionTime);
		IconPanel.SetActive(true);
	}
	else if (this.parkState == ParkSceneStates.Visit)
	{
		VisitModeButtons.SetActive(false);
		}
		else if (this.parkState == ParkSceneStates.Camera)
		{
			// Restores the zoom range and far clip that were captured when Camera mode was
			// entered.
			this.mainControl.maxCamRange = this.defaultCameraZoomRange;
			Camera.main.farClipPlane = this.defaultFarClip;
			if (CameraModeButtons)
				{
					CameraModeButtons.SetActive(false);
					}
					}
					
	// Set between the exit and enter phases, so the enter branches test the new state.
	this.parkState = newState;
	
	if (this.parkState == ParkSceneStates.Normal)
	{
		this.StoreMenu.LastBoughtDecor = null;
			
		this.EditModeButtons.SetActive(false);
			NormalModeButtons.SetActive(true);
			this.OtherNormalModeButtons.SetActive(true);
				
				 
				
		LayoutScript.TurnOffGridGuides();
									 	   
		// An empty message with a very long duration clears the notice until another state sets
		// one.
		MainControlScript.parkSceneController.NoticeMenu.SetMessage(string.Empty, 100000000f);

if (!this.preventFadeIn) {
			GameUtil.FadePanel(topBarPanel,true,1.0f);
		}

		IconPanel.SetActive(true);
		
		foreach (ddCharacter ch in this.ddCharacters) {
			ch.secondaryCollider.enabled = true;
			ch.SetRenderersEnabled(true);
		}


		//for scenic
		foreach(ConcessionData cd in this.mainControl.concessionDatas)
		{
			if(cd.sceneObject)
			{
				ConcessionScript cs = cd.sceneObject.GetComponent<ConcessionScript>();
				if(cs && cs.indicatorRoot)
					cs.indicatorRoot.SetActive(true);
			}
		}
	}
else if (this.parkState == ParkSceneStates.Edit)
{
	NormalModeButtons.SetActive(false);
	this.OtherNormalModeButtons.SetActive(true);
		
		EditModeButtons.SetActive(true);

	//add grid lines
	LayoutScript.TurnOnGridGuides();


	// The label stays up for the whole Edit session because of the long duration; the next state
	// replaces it.
	MainControlScript.parkSceneController.NoticeMenu.SetMessage("Edit Mode", 100000000f);
		
	GameUtil.FadePanel(topBarPanel, false, 1.0f);

	if (this.mainControl.LandExpansionCamera) {
		this.mainControl.LandExpansionCamera.SetActive(true);
	}

	if (this.slider) {
		OpenMainMenuSlider();
	}
			
	LayoutScript.Ref.lastDecorationPurchased = null;
	this.uiEditModeNormal.SetActive(true);
	this.uiEditModePurchase.SetActive(false);
	this.btnEdit_EditPaths.clickable = true;
	this.btnEdit_EditPaths.SetColorUIRecursive(Color.white, false);	   
	// With nothing selected, rotate, cancel and sell are drawn greyed out; this branch never
	// restores their colours.
	if (this.CurrentEditObject == null) {
				btnEdit_Rotate.SetColorUIRecursive(GameUtil.ColorDisabled,true);
				labelEdit_Rotate.SetColorUI(GameUtil.ColorDisabled);
				
				btnEdit_Cancel.SetColorUIRecursive(GameUtil.ColorDisabled,true);
				labelEdit_Cancel.SetColorUI(GameUtil.ColorDisabled);
				
				btnEdit_Sell.SetColorUIRecursive(GameUtil.ColorDisabled,true);
				labelEdit_Sell.SetColorUI(GameUtil.ColorDisabled);
				}
				
				
					   
					this.StoreMenu.CloseButton();
		
		//also turn off character renderers
		foreach (ddCharacter ch in this.ddCharacters) {
			ch.secondaryCollider.enabled = false;
			ch.SetRenderersEnabled(false);
		}
		
		//also turn off indicator roots
		//for scenic
		foreach(ConcessionData cd in this.mainControl.concessionDatas)
		{
			if(cd.sceneObject)
			{
				ConcessionScript cs = cd.sceneObject.GetComponent<ConcessionScript>();
				if(cs && cs.indicatorRoot)
					cs.indicatorRoot.SetActive(false);
			}
		}
		
		}
    else if (parkState == ParkSceneStates.EditPaths)
    {
        NormalModeButtons.SetActive(false);
        OtherNormalModeButtons.SetActive(true);

        //add grid lines
        LayoutScript.TurnOnGridGuides();

        MainControlScript.parkSceneController.NoticeMenu.SetMessage("Path Builder", 100000000f);

        btnEdit_EditPaths.SetActive(true);
        PathNodesManager.Ref.StartEditPaths();

        // XP and level are logged as strings together with the path builder event.
        Plugins.m.LogMetricGPC2("Edit_Mode", "Path_Builder", null, null, null, null, null, null, null, this.mainControl.PlayerXP.ToString(), this.mainControl.PlayerLevel.ToString(), null);

        //also turn off character renderers
        foreach (ddCharacter ch in ddCharacters)
        {
            ch.secondaryCollider.enabled = false;
            ch.SetRenderersEnabled(false);
        }
    }
    else if (parkState == ParkSceneStates.CharacterCloseUp)
    {
        NormalModeButtons.SetActive(false);
        LayoutScript.TurnOffGridGuides();
        MainControlScript.parkSceneController.NoticeMenu.SetMessage(string.Empty, 100000000f);

        GameUtil.FadePanel(topBarPanel, false, this.transitionTime);
        GameUtil.FadePanelsRecursive(this.IconPanel, false, this.transitionTime);

        // The panel is deactivated 0.15 seconds after the fade time, so the fade-out can finish
        // first.
        this.InvokeGPC(transitionTime + 0.15f, () => IconPanel.SetActive(false));

        //for scenic
        foreach(ConcessionData cd in this.mainControl.concessionDatas)
        {
            if(cd.sceneObject)
            {
                ConcessionScript cs = cd.sceneObject.GetComponent<ConcessionScript>();
                if(cs)
                    cs.indicatorRoot.SetActive(false);
            }
        }
    }
    else if(parkState == ParkSceneStates.Visit)
    {
        VisitModeButtons.SetActive(true);
        EditModeButtons.SetActive(false);
        NormalModeButtons.SetActive(true);
        OtherNormalModeButtons.SetActive(true);
        // Every item in ItemsNotInVisitMode is hidden; the Visit exit branch only hides
        // VisitModeButtons.
        for(int i = 0; i < ItemsNotInVisitMode.Length; i++)
        {
            ItemsNotInVisitMode[i].SetActive(false);
        }
        IconPanelForVisitMode.SetActive(true);
    }
    else if(parkState == ParkSceneStates.Camera)
    {
        if(CameraModeButtons)
        {
            CameraModeButtons.SetActive(true);
        }

        VisitModeButtons.SetActive(false);
        EditModeButtons.SetActive(false);
        NormalModeButtons.SetActive(false);
        OtherNormalModeButtons.SetActive(false);
        for(int i = 0; i < ItemsNotInCameraMode.Length; i++)
        {
            ItemsNotInCameraMode[i].SetActive(false);
        }

        // Defaults are saved before the overrides; with a far clip of 1000 the camera sees to 2000
        // in Camera mode, and the saved 1000 is restored on exit.
        defaultCameraZoomRange = MainControlScript.Instance.maxCamRange;
        defaultFarClip = Camera.main.farClipPlane;
        MainControlScript.Instance.maxCamRange = Plugins.m.screenshot_max_zoom;
        Camera.main.farClipPlane = defaultFarClip * 2;
    }
    else
    {
        // Any other state hides every mode button group, grid guide and notice.
        if(CameraModeButtons)
        {
            CameraModeButtons.SetActive(false);
        }

        EditModeButtons.SetActive(false);
        NormalModeButtons.SetActive(false);
        OtherNormalModeButtons.SetActive(false);
        LayoutScript.TurnOffGridGuides();
        MainControlScript.parkSceneController.NoticeMenu.SetMessage(string.Empty, 100000000f);
    }
    // After every transition except Visit, AccountInfo is re-evaluated against the unlock level,
    // just as UpdateLevel does.
    if (this.AccountInfo != null && this.parkState != ParkSceneStates.Visit && slider && Plugins.IsDeviceCapableForSocial()) {
        this.AccountInfo.SetActive( MainControlScript.Instance.PlayerLevel >= Plugins.m.save_unlock_level );
        if (this.AccountInfo.activeSelf) {
            this.AccountInfo.transform.localPosition = accountInfoPos;
        }
        this.MainMenuSlider.HideMainMenuElement("AccountInfo", false); // hack to force the menu to reupdate its positions
    }

    // VisitButton visibility is rechecked on every transition, including into Visit.
    if (this.VisitButton != null && Plugins.IsDeviceCapableForSocial()) {
        this.VisitButton.SetActive( MainControlScript.Instance.PlayerLevel >= Plugins.m.save_unlock_level );
        if (this.VisitButton.activeSelf) {
            this.VisitButton.transform.localPosition = VisitButtonPos;
        }
    }
}

/// <summary>
/// Handling is deferred by 0.05 seconds and then routed by the state at that moment. Edit cancels
/// only when no sell, storage or message popup is open; EditPaths always cancels; Visit shows a
/// toast; Camera leaves screenshot mode; other states do nothing.
/// </summary>
void OnGetEscapeKeyUp() {
			this.InvokeGPC(0.05f, () => { 
            if (parkState == ParkSceneStates.Edit)
            {
                if (!this.SellMenu.isOpen && !InventoryStorageMenu.Ref.isOpen && !MessagePopupMenu.Ref.isOpen)
                {
                    CancelAndConfirmEditButton();
                }
            }
            else if (parkState == ParkSceneStates.EditPaths)
            {
                PathNodesManager.Ref.OnEscapeKeyUp();
                CancelAndConfirmEditButton();
            }
            else if(parkState == ParkSceneStates.Visit)
            {
                PopupToast.Ref.ShowGuiMessageBackBtnDisabled();
            }
            else if(parkState == ParkSceneStates.Camera)
            {
                ExitScreenShotMode();
            }
            });
}
}
