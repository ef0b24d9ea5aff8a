/*
 * Drives one placed building in the park scene, from purchase and construction through periodic
 * resource collection, tap-to-open menus and removal. LayoutSetup binds the shared ConcessionData
 * record first, and Init then picks the starting state: a fresh purchase awaiting confirmation, a
 * building still under construction, or a finished one. Each frame, Update moves construction and
 * collection readiness forward using InternetChecker.dateTimeNow and turns click-controller states
 * into actions that depend on the park state (Edit, Normal or Visit). RefreshIndicators turns the
 * flags this class keeps into the single floating indicator shown above the building.
 * ConfirmButton, CancelButton and DestroyButton settle the purchase and undo inventory and
 * currency changes using the flags set along the way.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RGPlugins.Utilities;

/// <summary>
/// Needs a ClickControllerScript on the same GameObject, and LayoutSetup must have set
/// concessionData before Start or Init runs, because almost every member reads it through the data
/// property.
/// </summary>
public class ConcessionScript : MonoBehaviour {
    /// <summary>
    /// Global switch shared by every building: Update handles input only while both this and the
    /// per-instance thisClickable are true.
    /// </summary>
    public static bool clickable = true;
    /// <summary>
    /// Holds the first live instance seen for each "Building Type" value. Init adds it if the key
    /// is missing, or replaces an entry that compares equal to null, which in Unity includes a
    /// destroyed object.
    /// </summary>
    public static Dictionary<string, ConcessionScript> buildingsOfEachType = new Dictionary<string, ConcessionScript>();

    /// <summary>
    /// Each indicator name must match a child's name under uiIndicators exactly, because
    /// RefreshIndicators activates only the child whose name equals the chosen string.
    /// uiNameConstructionFinished and uiNameDuckCallReadyToCollect share the same child.
    /// </summary>
    private const string uiNameResourcesReady = "dollar";
    /// <summary>
    /// Format string filled with the building type, so a Gunsmith looks for a child named "craft
    /// ready - Gunsmith".
    /// </summary>
    private const string uiNameCraftBuildingAllItemsReady = "craft ready - {0}";
    private const string uiNameMiniGameReady = "joystick";
    private const string uiNameUnderConstruction = "progress bar";
    private const string uiNameConstructionFinished = "check";
    private const string uiNameDuckCallReadyToCollect = "check";
    private const string uiNameRewardsDepotFreeItemReady = "box timer";
    private const string uiNameVideo = "video";
    private const string uiNameCraftingRewardsReady = "dynamic icon";

    /// <summary>
    /// Raised after a freshly built building finishes construction, but not for one placed from
    /// inventory storage.
    /// </summary>
    public static Action<ConcessionData> OnConstructionFinishedCallback;
    /// <summary>
    /// Raised from Update whenever the click controller reports Released while input is enabled, in
    /// any park state.
    /// </summary>
    public static Action<ConcessionScript> OnGotClicked;
    /// <summary>
    /// Raised at the end of Collect with the rewards list that was built, which can be empty.
    /// </summary>
    public static Action<ConcessionData, List<SerializableSortedStrings>> OnCollectedResources;

    Action OnCoroutineReturned;

    public Transform indicatorRoot;
    Transform uiIndicators;
    GameObject indicatorCollider;
    public GameObject modelConstructionPrefab;

    internal ConcessionData concessionData;
    /// <summary>
    /// Set when a Clicked state triggers a collection, so the Released that follows in the same tap
    /// does not also open a menu. Released clears it again.
    /// </summary>
    [HideInInspector] internal bool collectedOnLastInput = false;
    string buldingType = string.Empty;
    /// <summary>
    /// Per-building input gate, combined with the static clickable in Update.
    /// </summary>
    internal bool thisClickable = true;
    /// <summary>
    /// True only for buildings with a positive generation frequency and at least one kind of
    /// reward, worked out in Init. Collection readiness and the collect menu depend on it.
    /// </summary>
    [HideInInspector] internal bool validCollectionBuilding;
    /// <summary>
    /// True while a newly placed building has not yet been confirmed or cancelled. Update skips
    /// construction and collection checks while it is set.
    /// </summary>
    [HideInInspector] internal bool awaitingPurchaseConfirmation = false;
    /// <summary>
    /// Stays false until BeginConstruction or SetAsConstructed runs. Until then RefreshIndicators
    /// treats the building as being placed and shows no construction progress bar.
    /// </summary>
    [HideInInspector] internal bool initialPlacementConfirmed = false;
    [HideInInspector] internal bool canEditPlacement;

    /// <summary>
    /// Footprint in layout grid cells, copied into the decoration's tool data by LayoutSetup.
    /// </summary>
    public int width = 5;
    public int height = 5;

    /// <summary>
    /// Shortcut to the catalog item behind this building. It throws if concessionData has not been
    /// set yet.
    /// </summary>
    internal ViewableItem data { get { return concessionData.data; } }

    public bool readyToCollect { get; protected set; }
    public bool waitingForConstructionFinishConfirm { get; protected set; }
    /// <summary>
    /// Stays null until UpdateCollectionTimes or SetAsConstructed fills it. CheckReadyToCollect
    /// ignores the timer while it is null.
    /// </summary>
    public DateTimeWrapper nextCollectTime = null;
    ClickControllerScript ccs;
    GameObject buildFX;
    GameObject constructionModel;
    GameObject finishBuildingFX;
    float finishBuildingFXEndTime;
    bool inited;
    internal ddCharacter myCharacter;
    /// <summary>
    /// Set either by consuming a redeemable in Init or by CreatedFromInventoryStorage. When true,
    /// ConfirmButton skips the purchase metric, CancelButton skips the refund, and DestroyButton
    /// returns one redeemable.
    /// </summary>
    bool wasRedeemPurchase = false; // this is a box item purchase
    /// <summary>
    /// Marks a building taken back out of decoration storage. It skips construction rewards and the
    /// finished callback, and DestroyButton puts the item back into storage.
    /// </summary>
    bool createdFromInventoryStorage = false;

    /// <summary>
    /// Set once OnConstructionFinished or SetAsConstructed has raised the owned quantity, so
    /// DestroyButton lowers it again only in that case.
    /// </summary>
    bool didAdjustInventoryQuantity;
    bool didAdjustInventoryRedeemQuantity;
    /// <summary>
    /// Set when a visitor collects. While it is true, CheckReadyToCollect keeps the building not
    /// ready in a friend's scene.
    /// </summary>
    bool collectedAsGuest = false;

    FriendCollectionManager friendCollectManager;

    /// <summary>
    /// Real-time deadline for a delayed RefreshIndicators. Any value of zero or less means no
    /// refresh is pending.
    /// </summary>
    float refrshIndicatorsDelay;
    /// <summary>
    /// Makes DestroyButton run at most once, even when PlacementFailed and CancelButton both reach
    /// it.
    /// </summary>
    bool destroying = false;

    void Start()
    {
        // Init can also run earlier from CancelButton, PlacementFailed or
        // CreatedFromInventoryStorage. Its inited guard makes every later call return at once.
        Init();
    }

    public void Init()
    {
        if (inited)
        {
            return;
        }
        inited = true;

        // The drag plane is set here and set again in Update, which clears it outside Edit mode.
        ccs = GetComponent<ClickControllerScript>();
        ccs.dragPlane = MainControlScript.Instance.CameraDragPlane.collider;
        gameObject.layer = LayerMask.NameToLayer("Obstacles");

        readyToCollect = false;
        validCollectionBuilding = false;

        // Cached for OnItemQuantityChanged, RefreshIndicators and similar checks, so a building's
        // type is read only once.
        buldingType = concessionData.data["Building Type"];

        // If we have a generation frequency, then it counts as a valid collection building
        if (concessionData.data["Generation Frequency in Minutes"].Int() > 0)
        {
            // Check to see if it has any group rewards. If so, it's valid.
            if (data["XP Reward"].Int() > 0)
            {
                validCollectionBuilding = true;
            }
            else if (data["Soft Currency Reward"].Int() > 0)
            {
                validCollectionBuilding = true;
            }
            else
            {
                // With no XP or soft currency reward, a building still counts as a collection
                // building if a group named "Group_Rewards_" plus its item ID exists. For example,
                // a 60-minute building with XP 0 and soft currency 0 qualifies only through that
                // group.
                List<ViewableItem> rewardsGroup = GenericEditor.GetGroup("Group_Rewards_" + data.ID);
                if (rewardsGroup != null)
                {
                    validCollectionBuilding = true;
                }
            }
        }

        // A true "Uneditable" flag stops the building from being selected or dragged in Edit mode.
        canEditPlacement = !data["Uneditable"].Bool();

        // The first instance of a building type to run Init claims the entry, and later duplicates
        // leave it alone.
        if (!buildingsOfEachType.ContainsKey(data["Building Type"]))
        {
            buildingsOfEachType.Add(data["Building Type"], this);
        }
        else // If our dictionary contains a null object, replace it
        if (buildingsOfEachType[data["Building Type"]] == null)
        {
            buildingsOfEachType[data["Building Type"]] = this;
        }


        // If this building was purchased but un-placed from the decoration box (Boxes v2)
        if (LoadingScreenScript.m == null && Inventory.GetItemStoredQuantity(data.ID) > 0)
        {
            // Only done when no loading screen exists and at least one unit of this item sits in
            // storage. That call sets createdFromInventoryStorage and level 1, which routes Init
            // into the storage branch below.
            CreatedFromInventoryStorage();
        }

        // Stored items are never marked under construction here, even when the layout reports them
        // as a purchase.
        if (!createdFromInventoryStorage && LayoutScript.Ref.IsPurchase(gameObject))
        {
            concessionData.underConstruction = true;
        }

        // Must run before RefreshIndicators and BeginConstruction, which both use indicatorRoot
        // and uiIndicators.
        SetupIndicators();

        ViewableItem generalSettings = ToolHelper.generalSettings;
        // The configured starting building, when not yet owned, skips purchase and construction:
        // it is set to level 1, finished now, and completed at once.
        if (concessionData.level <= 0 && concessionData.toolId == generalSettings["Starting Building"] && Inventory.GetItemQuantity(concessionData.toolId) <= 0)
        {
            concessionData.level = 1;
            concessionData.constructionFinishTime = new DateTimeWrapper(InternetChecker.dateTimeNow);
            concessionData.underConstruction = false;
            OnConstructionFinished();
        }
        else if (concessionData.level > 0)
        {
            // Buildings loaded at level 1 or higher either resume their construction timer or
            // appear already built. Stored items go through OnConstructionFinished so the owned
            // count goes up by one.
            if (!concessionData.underConstruction)
            {
                if (createdFromInventoryStorage)
                {
                    OnConstructionFinished();
                    LayoutScript.Ref.ConfirmDecorationPurchase();
                }
                else
                {
                    SetAsConstructed();
                }
            }
            else
            {
                // A saved building that is still under construction restarts its visual
                // construction state. Its existing constructionFinishTime is kept, so elapsed time
                // still counts.
                awaitingPurchaseConfirmation = false;
                BeginConstruction();
            }
        }
        else
        {
            // A brand-new purchase is level 0: it becomes level 1, waits for confirmation, and
            // gets a provisional finish time that ConfirmButton recalculates later.
            concessionData.level = 1;
            awaitingPurchaseConfirmation = true;
            concessionData.constructionFinishTime = new DateTimeWrapper(InternetChecker.dateTimeNow.AddMinutes(data["Minutes to Complete"].Float()));
            LayoutScript.Ref.moveObject(gameObject);
            LayoutScript.Ref.ConfirmDecorationPurchase();
            LayoutScript.Ref.consideringPurchase = LayoutScript.Ref.getDecoration(gameObject);

            // If a redeemable unit exists, one is used up instead of a currency payment. For
            // example, a count of 2 becomes 1, and DestroyButton gives it back if the purchase is
            // undone.
            int redeemQuantity = Inventory.GetItemRedeemableQuantity(data.ID);
            if (redeemQuantity > 0)
            {
                if (CheatsUI.m != null && CheatsUI.m.settings != null && CheatsUI.m.settings.debugDecorationPurchase)
                {
                    Debug.Log(string.Format("{0}\t[ConcessionScript.Start] Consume redeemable item. Old Count {1} new count {2}, createdFromInventoryStorage = {3}\n{4}", Time.realtimeSinceStartup, redeemQuantity, redeemQuantity - 1, createdFromInventoryStorage, data), this);
                }
                redeemQuantity--;
                Inventory.SetItemRedeemableQuantity(data.ID, redeemQuantity);
                wasRedeemPurchase = true;
            }
            MainControlScript.Save();
        }

        // Runs after the state branches above, so the indicator reflects whichever state was just
        // chosen.
        RefreshIndicators();

        // Paired with the unsubscribe in OnDestroy, so a destroyed building never receives
        // inventory events.
        Inventory.OnItemQuantityChanged += OnItemQuantityChanged;

        collectedAsGuest = false;

        // Marked static for normal play. Update clears the flag in Edit mode so the object can be
        // moved.
        gameObject.isStatic = true;
    }

    void OnDestroy()
    {
        // The event field is static and shared, so without this line it would keep this destroyed
        // instance reachable.
        Inventory.OnItemQuantityChanged -= OnItemQuantityChanged;
    }

    void SetupIndicators()
    {
        // Prefabs can supply an indicatorRoot. Otherwise one is created above the building.
        if (indicatorRoot == null)
        {
            // If this building doesn't have a specific spot for the indicators, find the renderer with the largest mesh and put the indicators above it
            Renderer renderer = GameUtil.FindRendererWithLargestMesh(gameObject);
            Bounds b = renderer.bounds;
            indicatorRoot = new GameObject("Indicators (Generated)").transform;
            indicatorRoot.parent = transform;
            Vector3 raisedPos = transform.position;
            // The indicator sits one unit above the top of the largest mesh. For example, bounds
            // with max y of 7.5 put it at y 8.5, level with the building's own x and z.
            raisedPos.y = b.max.y + 1;
            indicatorRoot.position = raisedPos;
        }

        // The indicator prefab must contain a child named "ui" holding one child per indicator
        // name plus a "_Collision" object.
        GameObject g = Instantiate(MainControlScript.parkSceneController.prefabBuildingIndicators, indicatorRoot.transform.position, Quaternion.identity) as GameObject;
        g.transform.parent = indicatorRoot;

        uiIndicators = g.transform.FindChild("ui");
        indicatorCollider = uiIndicators.FindChild("_Collision").gameObject;
        // The indicator's collider is added to the click controller's tertiary colliders, so taps
        // on the indicator are handled alongside the building's own.
        ccs.tertiaryCollider.Add(indicatorCollider.collider);
    }

    void OnItemQuantityChanged(string id, int amount)
    {
        // Only item tags that matter to this building's type schedule a refresh. For example, a
        // "Weapon" change affects only a Gunsmith, and any unlisted tag is ignored.
        ViewableItem item = GenericEditor.GetItem(id);
        string tag = item["Tag"];
        if (tag == "Vehicle")
        {
            if (!(buldingType == "Water Vehicles" || buldingType == "Land Vehicles"))
            {
                return;
            }
        }
        else if (tag == "Weapon")
        {
            if (buldingType != "Gunsmith")
            {
                return;
            }
        }
        else if (tag == "Recipe")
        {

            if (!(buldingType == "Kitchen" || buldingType == "Potions"))
            {
                return;
            }
        }
        else if (tag == "Duck Call")
        {
            if (buldingType != "Duck Call Factory")
            {
                return;
            }
        }
        else
        {
            return;
        }
        // Defers the refresh by one real second. A change at 10.0 s refreshes on the first frame
        // after 11.0 s, and further changes inside that second push the deadline back.
        refrshIndicatorsDelay = Time.realtimeSinceStartup + 1f;
    }

    public void RefreshIndicators(string UiToShow = null)
    {
        // Move this value up here to check for events needing indicators
        string targetIndicator = string.Empty;

        // We want the UI indicators on the building thingy to play the animation when a resource is ready to collect, or show the progress bar when
        // we're waiting for construction to finish...but everything else looks bad with the animation. So disable the entire animation for
        // all other types, and reenable the one key to whatever conditions meet our "get this UI bouncing" parameters.
        bool shouldPlayUIIndicatorBounceAnimation = true;

        string iconPath = null;

        // A non-null argument skips every check below and forces that indicator name.
        if (UiToShow == null)
        {
            // Until the initial placement is confirmed, the building counts as being built even
            // when underConstruction is false.
            if (concessionData.underConstruction || !initialPlacementConfirmed)
            {
                if (waitingForConstructionFinishConfirm)
                {
                    targetIndicator = uiNameConstructionFinished;
                }
                else if (initialPlacementConfirmed)
                {
                    // Only the progress bar turns off the bounce animation. Every other indicator
                    // keeps it.
                    shouldPlayUIIndicatorBounceAnimation = false;

                    targetIndicator = uiNameUnderConstruction;
                    Transform uiProgressBar = uiIndicators.FindChild(uiNameUnderConstruction);
                    if (uiProgressBar)
                    {
                        TimerBarScript timerScript = uiProgressBar.GetComponent<TimerBarScript>();
                        // Minutes become seconds for the timer. For example, a 30-minute build
                        // gives 1800 seconds counted down to constructionFinishTime.
                        timerScript.SetupTimer(concessionData.constructionFinishTime, data["Minutes to Complete"].Float() * 60);
                    }
                }
            }
            else
            {
                // We have resources ready to collect
                if (validCollectionBuilding && readyToCollect && MainControlScript.Instance.PlayerLevel >= 3)
                {
                    // Players below level 3 never see the resources-ready indicator. Some cases in
                    // the switch below can also replace this choice.
                    targetIndicator = uiNameResourcesReady;
                }

                // Building-specific indicators override the resources-ready one whenever their
                // case sets targetIndicator.
                switch (buldingType)
                {
                    case "Standard":
                    case "Character":
                        break;
                    case "Water Vehicles":
                    case "Land Vehicles":
                    case "Gunsmith":
                        {
                            // Check if we're waiting for another vehicle to finish building
                            List<ViewableItem> workshopVehicles = CraftingMenu.GetItems(concessionData.data["Building Type"]);
                            foreach (ViewableItem vehicle in workshopVehicles)
                            {
                                // Items of this building's type that are still crafting are
                                // skipped. Only idle, unowned items whose unlock requirements are
                                // all met turn on the craft-ready indicator.
                                CraftItem craftItem = MainControlScript.Instance.craftItems.FirstOrDefault(a => a.ID == vehicle.ID);
                                if (craftItem != null && craftItem.onTimer)
                                {
                                    // An item is still being crafted for this vehicle. move on to the next vehicle.
                                    continue;
                                }
                                else
                                {
                                    int quantity = Inventory.GetItemQuantity(vehicle.ID);
                                    bool ownsVehicle = quantity > 0;
                                    if (!ownsVehicle)
                                    {
                                        // Come to terms with ourselves...what if it can't be deployed right now?
                                        List<SerializableSortedStrings> unlockData = UnlockItemHelper.GetUnlockData(vehicle.ID);
                                        if (unlockData != null)
                                        {
                                            // Each requirement passes when Available is at least
                                            // Total. For example, entries of 3/3 and 5/4 pass,
                                            // while 2/3 fails the whole item.
                                            bool allRequirementsMet = unlockData.All(entry => entry["Available"].Int() >= entry["Total"].Int());
                                            if (allRequirementsMet)
                                            {
                                                // We don't own this vehicle, and meet the requirements to deploy it. break out.
                                                targetIndicator = string.Format(uiNameCraftBuildingAllItemsReady, buldingType);
                                                // Leaves only the foreach loop, so the switch
                                                // continues to the break that follows.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case "Kitchen":
                    case "Duck Call Factory":
                    case "Potions":
                        {
                            // Kitchens, Duck Call Factories and Potions show a dynamic icon of the
                            // first craft item that can give rewards. Its icon path is applied to
                            // the active indicator below.
                            ViewableItem craftItem = CraftingMenu.Ref.GetCraftItemWhichCanGiveRewards(concessionData.data["Building Type"]);
                            if (craftItem != null)
                            {
                                targetIndicator = uiNameCraftingRewardsReady;
                                iconPath = ToolHelper.GetIconPathWithName(craftItem);
                            }
                        }
                        break;
                    case "Duck Hunting":
                    case "Varmint Hunting":
                        {
                            // The mini-game entry is matched by its "Mini Game Type" value against
                            // this building's type.
                            ViewableItem miniGame = GenericEditor.GetGroup("Group_MiniGames").FirstOrDefault(entry => entry["Mini Game Type"] == buldingType);
                            bool canPlayMinigame = true;
                            if (Client.HasKey(string.Format("MiniGame_NextPlayTime_{0}", miniGame.ID)))
                            {
                                // The stored value is a tick count. The joystick indicator appears
                                // only when no next-play time is stored or that time has passed.
                                DateTime dt = new DateTime(long.Parse(Client.GetString(string.Format("MiniGame_NextPlayTime_{0}", miniGame.ID))));
                                if (InternetChecker.dateTimeNow < dt)
                                {
                                    canPlayMinigame = false;
                                }
                            }
                            if (canPlayMinigame)
                            {
                                targetIndicator = uiNameMiniGameReady;
                            }
                        }
                        break;
                    case "Rewards Depot":
                        {
                            List<ViewableItem> boxes = GenericEditor.GetGroup("Group_RewardsBoxes");
                            foreach (ViewableItem box in boxes)
                            {
                                bool allowsToOpen = true;
                                if (Client.HasKey(string.Format("RewardsBoxNextCanOpenTime_{0}", box.ID)))
                                {
                                    DateTime dt = new DateTime(long.Parse(Client.GetString(string.Format("RewardsBoxNextCanOpenTime_{0}", box.ID))));
                                    if (dt > InternetChecker.dateTimeNow)
                                    {
                                        allowsToOpen = false;
                                    }
                                }
                                // The box-timer indicator appears for the first rewards box that
                                // can be opened now and costs nothing. The break then stops the
                                // loop.
                                if (allowsToOpen && ToolHelper.GetItemCost(box) <= 0)
                                {
                                    targetIndicator = uiNameRewardsDepotFreeItemReady;
                                    break;
                                }
                            }
                        }
                        break;
                    case "Cinema":
                        break;
                }
            }
        }
        else
        {
            targetIndicator = UiToShow;
        }

        // The animation sits on the indicator prefab root, the parent of the "ui" node.
        uiIndicators.parent.animation.enabled = shouldPlayUIIndicatorBounceAnimation;

        bool haveActiveIndicators = false;

        foreach (Transform child in uiIndicators)
        {
            // At most one child ends up active, the one whose name equals targetIndicator. With an
            // empty target, all of them are switched off.
            bool shouldBeActive = (child.name == targetIndicator);
            child.gameObject.SetActive(shouldBeActive);
            if (shouldBeActive)
            {
                haveActiveIndicators = true;
                if (!string.IsNullOrEmpty(iconPath))
                {
                    child.SetIconKeepSizePreserveRatio(iconPath);
                }
            }
        }

        // The tap collider is enabled only when an indicator is showing.
        indicatorCollider.SetActive(haveActiveIndicators);
    }

    void CheckReadyToCollect()
    {
        if (validCollectionBuilding)
        {
            // In another player's scene, readiness ignores the timer. It depends only on whether
            // this visitor has already collected and whether the friend manager still allows
            // collecting.
            if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene)
            {
                if (collectedAsGuest || (Plugins.currentFriendManager != null && !Plugins.currentFriendManager.CanCollect()))
                {
                    if (readyToCollect)
                    {
                        readyToCollect = false;
                        RefreshIndicators();
                        // Hides the whole indicator root once a visitor can no longer collect. The
                        // branch below shows it again when collecting becomes possible.
                        uiIndicators.gameObject.SetActive(false);
                        indicatorRoot.gameObject.SetActive(false);
                    }
                }
                else if (!readyToCollect)
                {
                    uiIndicators.gameObject.SetActive(true);
                    indicatorRoot.gameObject.SetActive(true);

                    readyToCollect = true;
                    RefreshIndicators();
                }
            }
            else if (nextCollectTime != null && InternetChecker.dateTimeNow > (DateTime)nextCollectTime)
            {
                // In the owner's scene, the building becomes ready once the current time passes
                // nextCollectTime. RefreshIndicators runs only on the change from not ready to
                // ready.
                if (!readyToCollect)
                {
                    readyToCollect = true;
                    RefreshIndicators();
                }
            }
        }
    }

    public void LayoutSetup(Decoration decor)
    {
        // Finds the saved record whose uniqueId matches the decoration and points it back at this
        // component. Records with an empty ID are never matched.
        concessionData = null;
        if (!string.IsNullOrEmpty(decor.uniqueId))
        {
            foreach (ConcessionData a in MainControlScript.Instance.concessionDatas)
            {
                if (a.uniqueId == decor.uniqueId)
                {
                    concessionData = a;
                    concessionData.sceneObject = this;
                    break;
                }
            }
        }

        if (concessionData == null)
        {
            // No matching record means a new placement, so a new record is created and saved at
            // once.
            concessionData = ConcessionData.newConcessionData(decor.uniqueId, decor.toolId, this);
            MainControlScript.Save();
        }

        // Copies this prefab's footprint into the decoration's tool data for the layout system.
        decor.toolData.width = width;
        decor.toolData.height = height;
    }

    public void Collect()
    {
        List<SerializableSortedStrings> rewards = new List<SerializableSortedStrings>();

        // Owners receive the building's configured rewards. Visitors receive a fixed friend reward
        // instead, and none at all at a Rewards Depot.
        if (RG_AsyncMenu.Instance != null && RG_AsyncMenu.Instance.IsOwnScene)
        {
            rewards = Rewards.GiveRewards(data, true, true);
        }
        else
        {
            if (data["Building Type"] != "Rewards Depot")
            {
                // A friends_city_reward_type of zero or below selects soft currency, and any
                // positive value selects hard currency. The icon and metric type follow the same
                // choice.
                MainControlScript.CurrencyTypes rewardtype = (Plugins.m.friends_city_reward_type <= 0) ? MainControlScript.CurrencyTypes.SoftCurrency : MainControlScript.CurrencyTypes.HardCurrency;
                rewards.Add(new SerializableSortedStrings(new string[]
                    {
                        "Display Name", ToolHelper.GetCurrencyName(Plugins.m.friends_city_reward_amount, rewardtype),
                        "Amount", Plugins.m.friends_city_reward_amount.ToString(),
                        "Icon", (rewardtype == MainControlScript.CurrencyTypes.SoftCurrency) ? "icon-bucks" : "icon-coins",
                        "Icon Path", "Icons/Items/",
                        "metricType", (rewardtype == MainControlScript.CurrencyTypes.SoftCurrency)? "SoftCurrency" : "HardCurrency"
                    }));

                // The friend reward is added up in FriendCollectionManager's static total, which
                // is shared by all buildings.
                FriendCollectionManager.AmountToReward += Plugins.m.friends_city_reward_amount;
                FriendCollectionManager.RewardType = rewardtype;
                if (Plugins.currentFriendManager != null)
                {
                    Plugins.currentFriendManager.Collect();
                }
            }
        }

        // Reward popups spawn at this building whether the list came from GiveRewards or from the
        // friend reward.
        SplashDooberScript.QueueSplashDoobers(rewards, gameObject);

        // Find out if stuff was collected, and what metrics to log
        SerializableSortedStrings resourceReward = rewards.FirstOrDefault(entry =>
        {
            // The resource reward for metrics is the first entry that is not hard currency, soft
            // currency or XP.
            if (entry["metricType"] == "HardCurrency" || entry["metricType"] == "SoftCurrency" || entry["metricType"] == "XP")
            {
                return false;
            }
            return true;
        });

        MainControlScript.CurrencyTypes currencyType = MainControlScript.CurrencyTypes.SoftCurrency;

        // Hard currency wins over soft, and the predicates record the type as a side effect. For
        // example, rewards [XP 10, Soft 50, Wood 3] give Wood as the resource and Soft 50 as the
        // currency reward.
        SerializableSortedStrings reward = rewards.FirstOrDefault(entry =>
        {
            if (entry["metricType"] == "HardCurrency")
            {
                currencyType = MainControlScript.CurrencyTypes.HardCurrency;
                return true;
            }
            return false;
        });
        // The search for soft currency runs only when no hard currency reward is found. With
        // neither, the metric below sends "-1" for the currency fields.
        if (reward == null)
        {
            reward = rewards.FirstOrDefault(entry =>
            {
                if (entry["metricType"] == "SoftCurrency")
                {
                    currencyType = MainControlScript.CurrencyTypes.SoftCurrency;
                    return true;
                }
                return false;
            });
        }

        // Sends the collection metric: item name twice, the resource name and amount, four empty
        // fields, current XP, level and "Source". The currency type, amount and balance follow as
        // separate arguments.
        Plugins.m.sendStoreRGA("Building_Reg_Reward", string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10}",
            data["Display Name"], // Placement Item Name
            data["Display Name"], // Placement Category
            resourceReward != null ? resourceReward["Display Name"] : string.Empty,
            resourceReward != null ? resourceReward["Amount"] : string.Empty,
            string.Empty, // Second Item Name
            string.Empty, // Second Item ID
            string.Empty, // Metric Name
            string.Empty, // Metric Value
            MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP),
            MainControlScript.Instance.PlayerLevel,
            "Source"
            ),
            // Currency Actuals
            reward != null ? ((int)currencyType).ToString() : "-1",
            reward != null ? reward["Amount"] : "-1",
            reward != null ? MainControlScript.Instance.GetCurrency(currencyType).ToString() : "-1");

        // Restarts the generation timer from now and saves, whoever collected.
        UpdateCollectionTimes();
        MainControlScript.Save();

        // A visitor's collection leaves readyToCollect set. CheckReadyToCollect clears it on the
        // next frame because collectedAsGuest or the friend manager now blocks it.
        if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene)
        {
            // Friends visiting don't refresh their own scene
        }
        else
        {
            readyToCollect = false;
        }

        RefreshIndicators();
        if (OnCollectedResources != null)
        {
            OnCollectedResources(concessionData, rewards);
        }

        // After each collection, video ads are preloaded again if the device can show ads and none
        // is available yet.
        if (AdsManager.IsDeviceCapableToShowAds() && !RGMainMenuAdSDK.isVideoAdAvail && FyberManager.Instance != null)
        {
            RGPluginsLogs.Log("Refreshing Preload Videos");
            FyberManager.Instance.PreloadVideos();
        }
    }

    void UpdateCollectionTimes()
    {
        // Records now as the last collection. SetAsConstructed later uses it to rebuild
        // nextCollectTime.
        concessionData.lastCollectTime = InternetChecker.dateTimeNow;

        float frequency = data["Generation Frequency in Minutes"].Float();
        if (CheatsUI.m && CheatsUI.m.quickTimers)
        {
            // With quick timers on, 0.06 minutes gives a 3.6-second cycle instead of the
            // configured frequency.
            frequency = 0.06f;
        }

        // The wrapper is created on first use and then only its time field is updated.
        if (nextCollectTime == null)
        {
            nextCollectTime = new DateTimeWrapper();
        }

        // For example, a frequency of 60 makes the building ready again one hour after this call.
        nextCollectTime.time = InternetChecker.dateTimeNow.AddMinutes(frequency);
    }

    public void MakeFinishBuildingFX()
    {
        // Destroy the fx, if we have one already and did not clean that up by accident
        if (finishBuildingFX)
        {
            // Any earlier effect is removed first, so a second finish never stacks two effects.
            Destroy(finishBuildingFX);
        }
        finishBuildingFX = Instantiate(MainControlScript.parkSceneController.CollectFX) as GameObject;
        finishBuildingFX.transform.position = transform.position;
        // Unity destroys the effect by itself after 5 seconds.
        Destroy(finishBuildingFX, 5.0f);
    }

    void Update()
    {
        // Fires the refresh scheduled by OnItemQuantityChanged once. The large negative value then
        // fails the positive check until another change schedules a new refresh.
        if (refrshIndicatorsDelay > 0 && Time.realtimeSinceStartup > refrshIndicatorsDelay)
        {
            refrshIndicatorsDelay = -9999;
            RefreshIndicators();
        }

        // Locked or under construction
        if (concessionData.level > 0 && !awaitingPurchaseConfirmation)
        {
            // Construction and collection checks run only for placed, confirmed buildings.
            if (concessionData.underConstruction)
            {
                // Have we passed construction time still?
                if (!waitingForConstructionFinishConfirm && InternetChecker.dateTimeNow > (DateTime)concessionData.constructionFinishTime)
                {
                    // Passing the finish time only shows the check indicator. Construction
                    // completes when the player taps and releases the building.
                    waitingForConstructionFinishConfirm = true;
                    if (buildFX)
                    {
                        Destroy(buildFX);
                    }
                    RefreshIndicators();
                }
            }
            else
            {
                CheckReadyToCollect();
            }
        }

        // Controls enabled
        if (clickable && thisClickable)
        {
            // Only one of the Edit, Normal or Visit branches runs each frame. Any other park state
            // disables clicking on this building.
            if (MainControlScript.parkSceneController.parkState == ParkSceneScript.ParkSceneStates.Edit)
            {
                if (gameObject.isStatic)
                {
                    // Buildings stay static except while editing, so they can be moved.
                    gameObject.isStatic = false;
                }
                if (canEditPlacement)
                {
                    ccs.check = true;
                    // The selected building keeps its drag plane, and each release passes it to
                    // the layout for a move check.
                    if (MainControlScript.parkSceneController.CurrentEditObject == gameObject)
                    {
                        ccs.dragPlane = MainControlScript.Instance.CameraDragPlane.collider;
                        if (ccs.state == ClickControllerScript.ClickStates.Released || ccs.state == ClickControllerScript.ClickStates.ReleasedOff)
                        {
                            LayoutScript.Ref.checkObjectMove(gameObject);
                        }
                    }
                    else if (MainControlScript.parkSceneController.CurrentEditObject == null || !LayoutScript.Ref.IsPurchase(MainControlScript.parkSceneController.CurrentEditObject))
                    {
                        // Other buildings cannot be dragged. A release selects them only when
                        // nothing is selected or the selection is not an unconfirmed purchase, so
                        // a pending purchase keeps the selection locked.
                        ccs.dragPlane = null;
                        if (ccs.state == ClickControllerScript.ClickStates.Released)
                        {
                            MainControlScript.parkSceneController.SelectEditObject(gameObject);
                        }
                    }
                }
            }
            else if (MainControlScript.parkSceneController.parkState == ParkSceneScript.ParkSceneStates.Normal)
            {
                if (!gameObject.isStatic)
                {
                    gameObject.isStatic = true;
                }
                ccs.dragPlane = null;
                ccs.check = true;

                // Collection happens on Clicked. Menus open on Released, which comes later in the
                // same tap.
                if (ccs.state == ClickControllerScript.ClickStates.Clicked)
                {
                    // Collects only when construction is done and confirmed and resources are
                    // ready.
                    if (!waitingForConstructionFinishConfirm && readyToCollect && !concessionData.underConstruction)
                    {
                        Collect();
                        collectedOnLastInput = true;
                    }
                }
                else if (ccs.state == ClickControllerScript.ClickStates.Released)
                {
                    if (waitingForConstructionFinishConfirm)
                    {
                        // The first release after the timer ends completes construction. It grants
                        // ownership and rewards, shows the finish effect, and skips the rest of
                        // this frame's input handling.
                        waitingForConstructionFinishConfirm = false;
                        OnConstructionFinished();
                        MakeFinishBuildingFX();
                        return;
                    }

                    // A tap that just collected resources does not also open a menu.
                    if (!collectedOnLastInput)
                    {
                        // A building still under construction opens the construction menu for its
                        // record.
                        if (concessionData.underConstruction)
                        {
                            MainControlScript.parkSceneController.BUgMenu.OpenMenu(concessionData);
                        }
                        else
                            switch (data["Building Type"])
                            {
                                case "Character":
                                case "Standard":
                                    {
                                        // Standard and Character buildings open the collect menu
                                        // only when they are collection buildings.
                                        if (validCollectionBuilding)
                                        {
                                            MainControlScript.parkSceneController.ConcessionMenu.OpenMenu(concessionData);
                                        }
                                    }
                                    break;
                                case "Duck Hunting":
                                case "Varmint Hunting":
                                    {
                                        List<ViewableItem> ddCat = GenericEditor.GetGroup("Group_MiniGames");
                                        if (ddCat != null)
                                        {
                                            // Opens the mini-game menu for the entry whose "Mini
                                            // Game Type" equals this building type, and does
                                            // nothing when none matches.
                                            ViewableItem miniGame = ddCat.FirstOrDefault(a => a["Mini Game Type"] == data["Building Type"]);
                                            if (miniGame)
                                            {
                                                LoadMiniGameMenu.Ref.OpenMenu(miniGame);
                                            }
                                        }
                                    }
                                    break;
                                case "Rewards Depot":
                                    // Visitors get nothing from a Rewards Depot tap. Owners open
                                    // the depot menu and a tap metric is sent.
                                    if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene)
                                    {
                                    }
                                    else
                                    {
                                        DepotBuildingMenu.Ref.OpenMenu();
                                        Plugins.m.sendRGA("Gift_Shop", "Tapped;;;;;;;0;" + MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";" + MainControlScript.Instance.PlayerLevel + ";");
                                    }
                                    break;
                                case "Cinema":
                                    break;
                                default:
                                    // Crafting-type buildings tied to a character stay locked
                                    // until that character is unlocked. A locked one shows a
                                    // message naming the character.
                                    if (myCharacter == null || myCharacter.unlocked)
                                    {
                                        bool allowMenu = true;
                                        if (data["Building Type"] == "Kitchen")
                                        {
                                            // A Kitchen also needs this specific quest completed.
                                            // A missing quest record counts as not completed and
                                            // shows a popup naming the quest.
                                            Quest q = MainControlScript.Instance.quests.FirstOrDefault(a => a.questID == "e3afbbe2-7920-4d5d-ab18-fb30b55b62f3");
                                            ViewableItem qItem = GenericEditor.GetItem("e3afbbe2-7920-4d5d-ab18-fb30b55b62f3");
                                            if (q == null || q.state != QuestState.completed)
                                            {
                                                allowMenu = false;
                                                MessagePopupMenu.Ref.OpenMenu(data["Display Name"], string.Format("Complete quest \"{0}\" to access this building", qItem["Display Name"], data["Display Name"]));
                                            }
                                        }

                                        if (allowMenu)
                                        {
                                            // If a finished craft item can give rewards, tapping
                                            // consumes those rewards. Otherwise the crafting menu
                                            // opens.
                                            ViewableItem craftItem = CraftingMenu.Ref.GetCraftItemWhichCanGiveRewards(concessionData.data["Building Type"]);
                                            if (craftItem == null)
                                            {
                                                CraftingMenu.Ref.OpenMenu(data.Properties);
                                            }
                                            else
                                            {
                                                CraftingMenu.Ref.ConsumeCraftItemRewards(craftItem, this);

                                                var main = MainControlScript.Instance;
                                                Plugins.m.LogMetricGPC2("Item_Engage", "Consumed", data["Display Name"], craftItem["Display Name"], null, null, null, null, null, main.PlayerXP.ToString(), main.PlayerLevel.ToString());
                                            }
                                        }
                                    }
                                    else
                                    {
                                        MessagePopupMenu.Ref.OpenMenu(data["Display Name"], string.Format("Unlock {0} to access this building", myCharacter.data["Display Name"], data["Display Name"]));
                                    }

                                    break;
                            }
                    }
                    // Clearing this on every release means only the tap right after a collection
                    // is suppressed.
                    collectedOnLastInput = false;
                }
            }
            else if (MainControlScript.parkSceneController.parkState == ParkSceneScript.ParkSceneStates.Visit)
            {
                // While visiting, buildings cannot be dragged. A click collects only when the
                // friend manager allows it, and marks this building as collected by a guest.
                ccs.dragPlane = null;
                ccs.check = true;

                if (ccs.state == ClickControllerScript.ClickStates.Clicked)
                {
                    if (!waitingForConstructionFinishConfirm && readyToCollect && !concessionData.underConstruction && Plugins.currentFriendManager != null && Plugins.currentFriendManager.CanCollect())
                    {
                        Collect();
                        collectedAsGuest = true;
                        collectedOnLastInput = true;
                    }
                }
                else if (ccs.state == ClickControllerScript.ClickStates.Released)
                {
                    collectedOnLastInput = false;
                }
            }
            else
            {
                ccs.dragPlane = null;
                ccs.check = false;
            }

            // Runs for every release in any handled park state, after the building's own handling.
            if (ccs.state == ClickControllerScript.ClickStates.Released)
            {
                if (OnGotClicked != null)
                {
                    OnGotClicked(this);
                }
            }
            // Resets the state so each click state is acted on in only one frame.
            ccs.state = ClickControllerScript.ClickStates.Idle;
        }

    }

    void CreatedFromInventoryStorage()
    {
        createdFromInventoryStorage = true;

        awaitingPurchaseConfirmation = true;    // don't want this function to instawin since it's actually still for sale
        concessionData.constructionFinishTime = new DateTimeWrapper(InternetChecker.dateTimeNow);
        wasRedeemPurchase = true;   // Should keep the redeemable, which saved this from being sold.
        concessionData.underConstruction = false;
        concessionData.level = 1;

        // Read only for the debug log below, which compares it with the count after the decrement.
        int redeemQuantity = Inventory.GetItemRedeemableQuantity(data.ID);
        // Taking an item out of storage uses one redeemable unit and one stored unit.
        // DestroyButton adds both back, through wasRedeemPurchase and createdFromInventoryStorage.
        Inventory.IncrementItemRedeemableQuantity(data.ID, -1);

        didAdjustInventoryRedeemQuantity = true;
        Inventory.IncrementItemStoredQuantity(data.ID, -1);

        if (CheatsUI.m != null && CheatsUI.m.settings != null && CheatsUI.m.settings.debugDecorationPurchase)
        {
            Debug.Log(string.Format("{0}\t[ConcessionScript.CreatedFromInventoryStorage] oldRedeemQuantity = {1}, newRedeemQuantity = {2}, ", Time.realtimeSinceStartup, redeemQuantity, Inventory.GetItemRedeemableQuantity(data.ID)), this);
        }

        // When called from Init, inited is already true, so this returns immediately.
        Init();
    }

    void PlaceInStorage()
    {
        // Removes the building's record and scene object without changing inventory, unlike
        // SoldItem and DestroyButton.
        if (buildFX)
        {
            Destroy(buildFX);
        }
        MainControlScript.Instance.concessionDatas.Remove(concessionData);
        LayoutScript.Ref.destroyObject(gameObject);

        if (myCharacter != null)
        {
            myCharacter.Destroy();
        }
    }

    public void ConfirmButton()
    {
        // Let's not increment inventory quantity if that already was how this was purchased...
        if (awaitingPurchaseConfirmation && !createdFromInventoryStorage)
        {
            // The finish time is measured from confirmation, not from when the item was first
            // placed. For example, a 45-minute building confirmed now finishes 45 minutes from
            // now.
            concessionData.constructionFinishTime = new DateTimeWrapper(InternetChecker.dateTimeNow.AddMinutes(data["Minutes to Complete"].Float()));
            
            Sound.Play(Sounds.Purchase);

            // Starts construction only for real new purchases. Stored items were finished in Init
            // and just clear the flag below.
            BeginConstruction();

            // Redeemed purchases cost no currency, so they send no purchase metric.
            if (!wasRedeemPurchase)
            {
                string type = "Building";
                if (!string.IsNullOrEmpty(data["Character"]))
                {
                    type = "Character";
                }
                int cost = ToolHelper.GetItemCost(data);
                MainControlScript.CurrencyTypes currency = ToolHelper.GetCurrencyType(data);
                int currencyRemaining = 0;
                // During a purchase-price event, the remaining balance is read from the event's
                // currency ID instead of the item's currency type.
                if (string.IsNullOrEmpty(MainControlScript.parkSceneController.PurchasePriceEventCurrencyID))
                {
                    currencyRemaining = MainControlScript.Instance.GetCurrency(currency);
                }
                else
                {
                    currencyRemaining = MainControlScript.Instance.GetCurrency(MainControlScript.parkSceneController.PurchasePriceEventCurrencyID);
                }

                if (CheatsUI.m != null && CheatsUI.m.settings != null && CheatsUI.m.settings.debugDecorationPurchase)
                {
                    Debug.Log(string.Format("{0}\t[ConcessionScript.ConfirmButton] log Buy_VI; awaitingPurchaseConfirmation && !wasRedeemPurchase {1}",
                        Time.realtimeSinceStartup, data != null ? data.ToString() : "null"), this);
                }

                // Items without an event currency send a standard store sink metric. Event items
                // log an event store metric with the event currency cost.
                if (string.IsNullOrEmpty(data["Event Currency"]))
                {
                    Plugins.m.sendStoreRGA("Buy_VI", type + ";" + data["Display Name"] + ";;;;;;0;" + MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";" + MainControlScript.Instance.PlayerLevel + ";Sink",
                        ((int)currency).ToString(), cost.ToString(), currencyRemaining.ToString()
                    );
                }
                else
                {
                    Plugins.m.LogMetricGPC2("Event_Store", EventManager.m.GetEventFromCurrency(data["Event Currency"]).data["Display Name"], data["Display Name"], null, null, null, null, null, null,
                        MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString(), "Sink", MainControlScript.CurrencyTypes.EventCurrency, data["Event Currency Cost"].Int(), data["Event Currency"]);
                }
            }
        }
        // Cleared for every caller, so Update starts checking construction and collection from the
        // next frame.
        awaitingPurchaseConfirmation = false;

        // Once placement is final, paths in the layout under this decoration are tidied.
        Decoration decor = LayoutScript.Ref.getDecoration(gameObject);
        LayoutScript.Ref.cleanUpPaths(decor);
    }

    void PlacementFailed()
    {
        // Init runs first so CancelButton and DestroyButton have a set-up building.
        // DestroyButton's destroying guard stops the second destroy from repeating if CancelButton
        // already destroyed it.
        Init();
        CancelButton();
        DestroyButton();
    }

    void SoldItem()
    {
        // Selling lowers the owned count by one and removes the record and object. Redeemable and
        // stored counts are left unchanged.
        Inventory.IncrementItemQuantity(data.ID, -1);
        if (buildFX)
        {
            Destroy(buildFX);
        }
        MainControlScript.Instance.concessionDatas.Remove(concessionData);
        LayoutScript.Ref.destroyObject(gameObject);

        if (myCharacter != null)
        {
            myCharacter.Destroy();
        }
    }

    public void CancelButton()
    {
        Init();
        // Cancelling affects only a purchase that is still waiting for confirmation. A confirmed
        // building is left as it is.
        if (awaitingPurchaseConfirmation)
        {
            if (!wasRedeemPurchase) // a real purchase
            {
                // Real purchases pass the item's cost to AdjustCurrency, by currency type, or by
                // the item's event currency ID for event-currency items.
                MainControlScript.CurrencyTypes currency = ToolHelper.GetCurrencyType(data);
                if (currency != MainControlScript.CurrencyTypes.EventCurrency)
                {
                    MainControlScript.Instance.AdjustCurrency(ToolHelper.GetItemCost(data), currency, false);
                }
                else
                {
                    MainControlScript.Instance.AdjustCurrency(ToolHelper.GetItemCost(data), data["Event Currency"], false);
                }
            }
            DestroyButton();
        }
    }

    public void DestroyButton()
    {
        // A second call returns before any inventory changes are undone again.
        if (destroying)
        {
            return;
        }

        destroying = true;

        int oldQuantity = Inventory.GetItemQuantity(data.ID);
        // Each inventory change is undone only if its flag shows it was made. A building still
        // under construction never raised the owned count, so that count stays the same.
        if (didAdjustInventoryQuantity)
        {
            Inventory.IncrementItemQuantity(data.ID, -1);
        }

        // Returns the redeemable unit used by a redeemed purchase or a storage placement.
        if (wasRedeemPurchase)
        {
            Inventory.IncrementItemRedeemableQuantity(data.ID, 1);
        }

        // Puts a stored item back into storage when its placement is undone.
        if (createdFromInventoryStorage)
        {
            Inventory.IncrementItemStoredQuantity(data.ID, 1);
        }

        if (CheatsUI.m != null && CheatsUI.m.settings != null && CheatsUI.m.settings.debugDecorationPurchase)
        {
            Debug.Log(string.Format("{0}\t[ConcessionScript.DestroyButton] oldInvQuantity = {1}, new quantity = {2}, wasRedeemPurchase = {3}, createdFromInventoryStorage = {4}", Time.realtimeSinceStartup, oldQuantity, Inventory.GetItemQuantity(data.ID), wasRedeemPurchase, createdFromInventoryStorage), this);
        }

        if (buildFX)
        {
            Destroy(buildFX);
        }
        // Removing the record keeps the next save from bringing the destroyed building back.
        MainControlScript.Instance.concessionDatas.Remove(concessionData);
        LayoutScript.Ref.destroyObject(gameObject);
        if (myCharacter != null)
        {
            myCharacter.Destroy();
        }
    }

    void BeginConstruction()
    {
        // Noooooo we don't want this to happen when we're visiting friends!
        if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene)
        {
            // In a friend's scene nothing is started, so the visitor never sees or changes
            // construction state.
            return;
        }

        Sound.Play(ParkSceneScript.m.sfxStartConstruction);
        concessionData.underConstruction = true;
        waitingForConstructionFinishConfirm = false;
        initialPlacementConfirmed = true;
        // Hides the building's children, then shows the indicator root again so the progress bar
        // stays visible.
        GameUtil.SetChildrenActive(transform, false);
        indicatorRoot.SetActive(true);
        if (ccs.secondaryCollide)
        {
            ccs.secondaryCollide.gameObject.SetActive(true);
        }
        RefreshIndicators();
        // The construction effect is parented to the building at zero local offset, and later
        // removed by OnConstructionFinished, PlaceInStorage, SoldItem or DestroyButton.
        buildFX = Instantiate(MainControlScript.parkSceneController.constructionPrefabs[1]) as GameObject;
        buildFX.transform.parent = transform;
        buildFX.transform.localPosition = Vector3.zero;
        buildFX.transform.localRotation = Quaternion.identity;

        // An optional construction model stands in for the building while it is being built.
        // SetAsConstructed destroys it.
        if (modelConstructionPrefab)
        {
            constructionModel = Instantiate(modelConstructionPrefab, transform.position, transform.rotation) as GameObject;
            constructionModel.transform.parent = transform;
            constructionModel.SetLayerRecursive(LayerMask.NameToLayer("Obstacles"));
        }
    }

    void OnConstructionFinished()
    {
        if (buildFX)
        {
            Destroy(buildFX);
        }

        int oldQuantity = Inventory.GetItemQuantity(data.ID);
        // The owned count only goes up once construction is finished, not at purchase.
        // DestroyButton lowers it by one again only if this increment happened.
        Inventory.IncrementItemQuantity(data.ID, 1);

        didAdjustInventoryQuantity = true;

        if (CheatsUI.m != null && CheatsUI.m.settings != null && CheatsUI.m.settings.debugDecorationPurchase)
        {
            Debug.Log(string.Format("{0}\t[ConcessionScript.OnConstructionFinished] oldInvQuantity = {1}, new quantity = {2}, wasRedeemPurchase = {3}, createdFromInventoryStorage = {4}", Time.realtimeSinceStartup, oldQuantity, Inventory.GetItemQuantity(data.ID), wasRedeemPurchase, createdFromInventoryStorage), this);
        }

        // Stored items were already built once, so they give no construction rewards and do not
        // raise the finished callback below.
        if (!createdFromInventoryStorage)
        {
            var rewards = Rewards.GiveRewards(data, false, false, " On Construction Complete");
            SplashDooberScript.QueueSplashDoobers(rewards, gameObject);
        }

        // Starts the first generation cycle from the moment construction finishes.
        UpdateCollectionTimes();

        // SetAsConstructed then shows the model, spawns any character and saves.
        SetAsConstructed();

        if (!createdFromInventoryStorage && OnConstructionFinishedCallback != null)
        {
            OnConstructionFinishedCallback(concessionData);
        }

        RefreshIndicators();

        // The char won't be unlocked yet
        this.InvokeGPC(1.0f, delegate()
        {
            // After one second, every character's UI is refreshed so a character unlocked by this
            // building is shown correctly.
            foreach (ddCharacter ddc in ParkSceneScript.m.ddCharacters)
            {
                ddc.RefreshUI();
            }
        });
    }

    private void SetAsConstructed()
    {
        // Read before any change. It drives the debug log and the owned-count correction at the
        // end.
        int quantity = Inventory.GetItemQuantity(data.ID);
        if (CheatsUI.m != null && CheatsUI.m.settings != null && CheatsUI.m.settings.debugDecorationPurchase)
        {
            Debug.Log(string.Format("{0}\t[ConcessionScript.SetAsConstructed] invCount = {1}, redeemCount = {2}, wasRedeemPurchase = {3}, createdFromInventoryStorage = {4}", Time.realtimeSinceStartup, quantity, Inventory.GetItemRedeemableQuantity(data.ID), wasRedeemPurchase, createdFromInventoryStorage), this);
        }
        // Both flags are needed: RefreshIndicators shows the construction state while either
        // underConstruction is true or initialPlacementConfirmed is false.
        concessionData.underConstruction = false;
        initialPlacementConfirmed = true;

        if (constructionModel)
        {
            constructionModel.transform.parent = null;
            Destroy(constructionModel);
        }
        // Shows every child again after construction, then hides the grid placement guide, which
        // must exist as a child under that exact name.
        GameUtil.SetChildrenActive(transform, true);
        transform.FindChild("Grid Placement Guide(Clone)").SetActive(false);
        ddBuilding ddb = GetComponent<ddBuilding>();
        // Buildings with a "Character" field spawn that character through the ddBuilding component
        // on the same object.
        if (!string.IsNullOrEmpty(data["Character"]))
        {
            ViewableItem ch = GenericEditor.GetItem(data["Character"]);
            myCharacter = ddb.SpawnCharacter(ch);
        }
        switch (data["Building Type"])
        {
            case "Standard":
                break;
            case "Character":
                break;
            case "Gunsmith":
                break;
            case "Duck Call Factory":
                break;
            case "Land Vehicles":
                break;
            case "Water Vehicles":
                break;
            case "Kitchen":
                break;
            case "Varmint Hunting":
                break;
            case "Duck Hunting":
                break;
        }

        if (validCollectionBuilding)
        {
            // Rebuilds the timer from the saved last collection. For example, a collection at time
            // T with a 30-minute frequency makes the building ready at T plus 30 minutes, so time
            // spent offline counts.
            nextCollectTime = new DateTimeWrapper(concessionData.lastCollectTime.AddMinutes(data["Generation Frequency in Minutes"].Float()));
        }

        Decoration decor = LayoutScript.Ref.getDecoration(gameObject);
        LayoutScript.Ref.cleanUpPaths(decor);

        // A finished building must be owned at least once. A count of zero or below is logged as
        // an error and set to 1, and the flag lets DestroyButton undo it.
        if (quantity <= 0)
        {
            Debug.LogError(string.Format("Uh oh! Somehow the inventory quantity for {0} is {1}, even though the construction is finished! Setting inventor to 1", data["Display Name"], quantity));
            Inventory.SetItemQuantity(data.ID, 1);
            didAdjustInventoryQuantity = true;
        }

        // Saves at the end of every completion, whether the building is loaded already built or
        // finished just now.
        MainControlScript.Save();
    }
}
