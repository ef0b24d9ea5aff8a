/*
 * Runs a popup that shortens one or more timers with inventory speed-up items, a rewarded video,
 * or a currency price that depends on the time left. OpenMenu stores the timers and builds one row
 * per item through SetupItems when the popup opens. Each button callback sets Popup.Answer and
 * closes the popup, and the popup's close callback acts on that answer, shortens the timers and
 * saves. OpenMenuDynamicPrices shows the price panel instead and charges the cost from
 * CalculateDynamicSpeedUpPrice, which builds a shared cost table on first use. Update closes the
 * menu once every timer has finished and keeps the shown price current.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class TimerSpeedUpMenu : MenuScript
{
	public UIDraggablePanel ScrollParent;
	Vector3 ScrollParentOrgPos;
	public GameObject ItemTemplate;
	internal List<GameObject> uiItems = new List<GameObject>();
	public static TimerSpeedUpMenu Ref = null;
	internal string firstItemId;
	float PanelOrgXCenter;
	/// <summary>
	/// Static, so it is built once on the first price request and shared by every instance; each
	/// key is a currency type name and each value is that currency's list of minute ranges.
	/// </summary>
	static Dictionary<string, List<ViewableItem>> completeTimerNowCosts; // [currencyType] = ViewableItems (with ranges)
	/// <summary>
	/// A finish time already passed costs 0, and a currency with no table entry costs 0. Ranges are
	/// tested in list order as low inclusive, high exclusive, with a high of 0 meaning no limit.
	/// Example: ranges [0,60) cost 5 and [60,0) cost 20 with 90 minutes left give 20. If no range
	/// matches, the last entry's cost is used.
	/// </summary>
	public static int CalculateDynamicSpeedUpPrice(DateTime finishTime, MainControlScript.CurrencyTypes currencyType)
	{
		// find time we are calculating for
		if (finishTime < InternetChecker.dateTimeNow) return 0;
		
		// setup cost lookup if not done already
		if (completeTimerNowCosts == null)
		{ 
			var costDataGroup = GenericEditor.GetGroup("Group_CompleteTimerNowCosts");
			completeTimerNowCosts = new Dictionary<string, List<ViewableItem>>(); // so we don't accidentally leave it incomplete
			foreach (ViewableItem costEntry in costDataGroup) 
			{
				// When a currency type appears twice, the first entry is kept and each later one
				// is logged and skipped.
				if (completeTimerNowCosts.ContainsKey(costEntry["Currency Type"]))
				{
					Debug.LogError(string.Format("completeTimerNowCosts already has key {0}", costEntry["Currency Type"]));
					continue;
				}
				// Each cost entry's ranges come from a separate group whose name ends in that
				// entry's ID.
				var rangeGroup = GenericEditor.GetGroup("Group_CompleteTimerNowCostRange_" + costEntry.ID);
				
				// i.e. group exists but isn't filled out with stuff...
				if (rangeGroup == null) 
				{
					Debug.LogError(string.Format("Item does not have any cost range data {0}", costEntry));
					continue;
				}
				
				completeTimerNowCosts.Add(costEntry["Currency Type"], rangeGroup);
			}
		}
			
		// find entry in detailed cost list (range defined minutes => cost)
		List<ViewableItem> costRange = null;
		if ( completeTimerNowCosts.TryGetValue(currencyType.ToString(), out costRange) == false)
			return 0;
		
		// Fractional minutes are kept, so 90 seconds left is 1.5 and falls in a range starting at
		// 1.
		var minutesLeft = (float)(finishTime - InternetChecker.dateTimeNow).TotalMinutes;
		var res = costRange.FirstOrDefault((ViewableItem entry) => 
		{
			float[] range = entry["Range In Minutes"].FloatRange();
			if (range[1] == 0) range[1] = float.MaxValue; // 0 as upper bounds means no upper limit
			if (minutesLeft >= range[0] && minutesLeft < range[1])
				return true;
			return false;
		});
		
		// fallback to last item in list
		if (res == null)
		{
			res = costRange[costRange.Count - 1];
		}
		
		if (res != null)
			return res["Cost"].Int();
		
		return 0;
	}
	
	/// <summary>
	/// A second instance destroys itself, so Ref stays on the first one. It also finds the child
	/// objects for the item list and the dynamic price panel, which both modes switch between.
	/// </summary>
	void Awake()
	{
		// Singleton enforce
		if (Ref != null)
		{
			Destroy(gameObject);
			return;
		}
		Ref = this;
		
		uiSpeedUpItems = transform.FindRecursive("uiSpeedUpItems");
		uiDynamicPrice = transform.FindRecursive("uiDynamicPrice");
		dynamicPriceLabel = transform.FindRecursive("Cost").GetComponent<UILabel>();
		
	}
	
	protected override void Start ()
	{
		base.Start();
		// This is the scroll origin that SetupItems returns to on every rebuild.
		ScrollParentOrgPos = ScrollParent.gameObject.transform.localPosition;
	}
	/// <summary>
	/// Refreshs the items without resetting scroll position
	/// </summary>
	public void RefreshItems()
	{
		// Actual refresh	
		Vector3 scrollParentPosSet = ScrollParent.gameObject.transform.localPosition;
		// SetupItems moves the scroll back to its origin, so the position is saved before the call
		// and restored after it.
		SetupItems();
		ScrollParent.gameObject.transform.localPosition = scrollParentPosSet;
	}
	
	void SetupItems()
	{
		ScrollParent.gameObject.transform.localPosition = ScrollParentOrgPos;
		// Rows are deactivated before Destroy because Unity only removes them at the end of the
		// frame, and they would otherwise stay visible next to the new rows.
		foreach (var item in uiItems)
		{
			item.SetActive(false);
			Destroy(item);
		}
		uiItems.Clear();
		
		// new hotness => Speed Ups have a SalesLogic, so they have to be prefiltered by it.
		List<ViewableItem> viewableItems = GenericEditor.GetGroup("Group_TimerSpeedUps");
		if (viewableItems == null)
			return;
		
		// filter out on pricing logic
		viewableItems = viewableItems.Where((ViewableItem entry) => 
			{
				// An item with no value override is always kept, and an item with an override is
				// kept only while its OnSale flag is true.
				if (entry.Properties.overrideGetValue == null || entry["OnSale"].Bool() == true)
					return true;
				return false;
			}).ToList();
		
		// Reorder if needed
		if (!string.IsNullOrEmpty(firstItemId))
		{
			// The item whose ID is firstItemId is moved to the top. If no item has that ID, the
			// order stays the same.
			var item = viewableItems.FirstOrDefault(x => x.ID == firstItemId);
			if (item != null)
			{
				viewableItems.Remove(item);
				viewableItems.Insert(0, item);
			}
		}
		
		// The template is switched on while it is copied so the copies start active, and it is
		// switched off again after the loop.
		ItemTemplate.SetActive(true);
		foreach (var viewableItem in viewableItems)
		{
			// The video Skip Timer row is left out on devices that cannot show ads.
			if (!AdsManager.IsDeviceCapableToShowAds() && viewableItem["Display Name"] == "Skip Timer")
				continue;
				
			var copyItem = ItemTemplate.transform.CopyNGUI();
			uiItems.Add(copyItem.gameObject);

			// Update Sales
			RGPricingToolImplementation.ApplyUiStickers(viewableItem.Properties, copyItem.FindRecursive("Sales Icons"));
			
			// Set Name
			copyItem.FindRecursive("Name").SetText(viewableItem["Display Name"]);

			// Set Icon
			copyItem.FindRecursive("Icon").SetIconKeepSizePreserveRatio(viewableItem.GetIconPathWithName(), true);
			
			// Setup Currency Icon
			MainControlScript.CurrencyTypes currencyType = viewableItem.GetCurrencyType();
			// Hard currency gets the coins icon, and every other currency type gets the bucks
			// icon.
			var currencyIconName = (currencyType == MainControlScript.CurrencyTypes.HardCurrency) ? "Icons/Items/icon-coins" : "Icons/Items/icon-bucks";
			copyItem.FindRecursive("CurrencyIcon").SetIcon(currencyIconName,true);
			
			var itemCost = viewableItem.GetItemCost(1);
			
			// Set Price
			copyItem.FindRecursive("PriceText").SetText(itemCost.ToString());
			
			// Setup Desc + Inventory Count
			var itemCount = Inventory.GetItemQuantity(viewableItem.ID);
			copyItem.FindRecursive("Desc").SetText(string.Format("Speeds up timer by\n{0}\nYou Own: {1}",GameUtil.FormatTimeSpan(viewableItem["Speed Up Minutes"].Float()), itemCount));
			
			// disable use button and put disable text
			var useSpeedUpDisableText = copyItem.FindRecursive("UseSpeedUpDisabled");
			
			// The button keeps the item in data and the row in data2, and UseSpeedUp reads the
			// item from data.
			var useButton = copyItem.FindRecursive("UseSpeedUp").GetComponent<GpcBtn>();
			useButton.OnClickCallback = UseSpeedUp;
			useButton.data = viewableItem;
			useButton.data2 = copyItem;
			
			// setup purchase button
			var purchaseButton = copyItem.FindRecursive("PurchaseButton").GetComponent<GpcBtn>();
			// The Skip Timer row turns its purchase button into a watch-video button that calls
			// UseSpeedUp. Its Speed Up Minutes value is shown and applied as a percentage of the
			// time left.
			if (viewableItem["Display Name"] == "Skip Timer")
			{
				
				var labelText = copyItem.FindRecursive("Label").GetComponent<UILabel>();
				labelText.SetText("Watch Video\nTo Speed Up!");
				
				var labelPos = labelText.transform.localPosition;
				labelPos.y = 54.8f;
				labelText.transform.localPosition = labelPos;
				
				copyItem.FindRecursive("Desc").SetText(string.Format("Speeds up timer by\n{0}%",(int)viewableItem["Speed Up Minutes"].Float()));
				
				copyItem.FindRecursive("PriceText").SetText("WATCH");
				// Setup Currency Icon
				copyItem.FindRecursive("CurrencyIcon").SetIcon("Icons/Items/video_icon",true);
				copyItem.FindRecursive("CurrencyIcon").parent.transform.localScale = new Vector3(0.2f, 0.2f, 1f);

				UIImageButton imag = copyItem.FindRecursive("PurchaseButton").GetComponent<UIImageButton>();
				// With no video ad ready, the button is greyed out and its collider is turned off
				// so it cannot be clicked.
				if (viewableItem["Display Name"] == "Skip Timer" && !RGMainMenuAdSDK.isVideoAdAvail)
				{
					copyItem.FindRecursive("Label").GetComponent<UILabel>().SetText("Please Try Later");
					
					copyItem.FindRecursive("Desc").SetText("Currenly No Ads Available");
					copyItem.FindRecursive("CurrencyIcon").SetIcon("Icons/Items/video_icon_off",true);

					imag.normalSprite = "button-off-stretchy-grey-32x32-tiles";
					imag.hoverSprite = "button-off-stretchy-grey-32x32-tiles";
					imag.pressedSprite = "button-off-stretchy-grey-32x32-tiles"; 
					imag.GetComponent<BoxCollider>().enabled = false; 
					
					imag.transform.FindRecursive("ButtonImage").GetComponent<UISprite>().spriteName = "button-off-stretchy-grey-32x32-tiles";
				}
				
				purchaseButton.OnClickCallback = UseSpeedUp;
				purchaseButton.data = viewableItem;
				purchaseButton.data2 = copyItem;
			}
			else
			{
				purchaseButton.OnClickCallback = BuySpeedUp;
				purchaseButton.data = viewableItem;
				purchaseButton.data2 = copyItem;
			}
			
			// Toggle show out of stock we have 1 or more in inventory
			if (itemCount > 0)
			{
				// The use button shows only when at least one of the item is owned, and the
				// out-of-stock text shows otherwise.
				useSpeedUpDisableText.SetActive(false);
				useButton.SetActive(true);
			}
			else
			{
				useSpeedUpDisableText.SetActive(true);
				useButton.SetActive(false);
			}
			
			// Hide Use Button 
			if (viewableItem["Display Name"] == "Skip Timer")
			{
				// This overrides the stock toggle above, so a Skip Timer row never shows the use
				// button or the out-of-stock text.
				useSpeedUpDisableText.SetActive(false);
				useButton.SetActive(false);
			}
		}
		
		ItemTemplate.SetActive(false);
		// Makes the grid lay out the new rows.
		ItemTemplate.transform.parent.GetComponent<UIGrid>().repositionNow = true;
	}
	
	ViewableItem speedupToUse;
	internal ViewableItem lastSpeedUpUsed;
	/// <summary>
	/// Only records the choice and closes the popup, and OpenMenu's close callback applies it.
	/// lastSpeedUpUsed stays readable after that callback clears nothing.
	/// </summary>
	void UseSpeedUp(GpcBtn btn)
	{
		speedupToUse = btn.data as ViewableItem;
		lastSpeedUpUsed = speedupToUse;
		Popup.Answer = "UseSpeedUp";
		Popup.Close();
	}
	
	/// Due to the speedup purchase menu being overlayed on the current timer speedup menu
	/// close all popups must be stopped, so closeOnGetEscapeKeyUp
	/// is set to false
	/// Once purchase menu closes, everything will be recovered
	void BuySpeedUp(GpcBtn btn)
	{
		ViewableItem speedUpItem = btn.data as ViewableItem;
		gameObject.SetActive(false);
		closeOnGetEscapeKeyUp = false;
		// The callback runs whatever didBuy is, so this menu is shown again and its counts
		// refreshed even after a cancelled purchase.
		PurchaseConfirmMenu.Ref.OpenMenu(speedUpItem.Properties, (bool didBuy)=>
		{
			this.InvokeGPC(0f, ()=>
			{
				closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
			});
			
			gameObject.SetActive(true);
			RefreshItems(); // Update quanity of items after purchase
		}, 1, true, false);
	}
	
	
	/// <summary>
	/// Not serialized by Unity. OpenMenuDynamicPrices sets it, and the price display and the metric
	/// methods read it.
	/// </summary>
	[NonSerialized]
	internal MainControlScript.CurrencyTypes dynamicPriceCurrencyType = MainControlScript.CurrencyTypes.HardCurrency;

	Transform uiSpeedUpItems;
	Transform uiDynamicPrice;
	
	void ConfirmDynamicPurchase()
	{
		Popup.Answer = "ConfirmDynamicPurchase";
		Popup.Close();
	}
	
	public override void CloseButton()
	{
		// With the answer set to Cancel, the close callback applies no speed-up.
		timersToSpeedUp = null;
		Popup.Answer = "Cancel";
		Popup.Close();
	}
	
	DateTimeWrapper[] timersToSpeedUp;
	public void OpenMenu(DateTimeWrapper TimerToSpeedUp, Action<float> OnSpeedupUsed, Action OnClosedCallback = null)
	{
		// A single timer is wrapped in a one-element array.
		OpenMenu(new DateTimeWrapper[]{TimerToSpeedUp}, OnSpeedupUsed, OnClosedCallback);
	}
	public void OpenMenu(DateTimeWrapper[] TimersToSpeedUp, Action<float> OnSpeedupUsed, Action OnClosedCallback = null)
	{
		// Clears the last session's choice so it cannot be applied when this popup closes without
		// a new choice.
		speedupToUse = null;
		lastSpeedUpUsed = null;
		timersToSpeedUp = TimersToSpeedUp;
		
		// The first callback runs when the popup opens and the second when it closes, where
		// Popup.Answer picks the action.
		Popup.Open("TimerSpeedUpMenu", (Transform obj) =>
		{
			base.OpenMenu();
			
			// show speed ups
			uiDynamicPrice.SetActive(false);
			uiSpeedUpItems.SetActive(true);
			
			// Re-setup from top
			ScrollParent.ResetPosition();
			SetupItems();
		},
			(obj) =>
			{
			switch(Popup.Answer)
			{
				case "UseSpeedUp":
					// Without both a timer list and a chosen item, nothing is applied and the log
					// says which of the two is missing.
					if (timersToSpeedUp != null && speedupToUse != null)
					{
						if (speedupToUse["Display Name"] == "Skip Timer")
						{
							if (RGMainMenuAdSDK.isVideoAdAvail)
							{
								// Internet access is checked only after a video ad is reported as
								// ready.
								if (InternetChecker.m.hasInternet == false)
								{
									MainMenu.Ref.DisplayInternetConnectionRequired();
								}
								else
								{
									AdsManager.SetFyberToastNotification(false);

									// Timers are shortened only inside this result callback, and
									// only on success with a placement equal to SPEED_UP_TASK
									// after lowercasing and trimming. A new video is preloaded
									// whether or not the ad succeeded.
									RGAdWaterfall.RGAdMediationManager.ShowVideoRewardAd(AdsManager.SPEED_UP_TASK, (RGAdWaterfall.RGAdMediationResult result) => 
									{
										if (result.IsSuccess)
										{
											Debug.Log("Timer Video, " + result.ToString() );
											for(int i = 0 ; i < timersToSpeedUp.Length; i++)
											{
												string gaLogAd = "SPEED_UP_TASK : Success : Placement : " + result.Placement + " SDK : " + result.SDKEnum.ToString() + " AdType : " + result.SDKAdType.ToString() + " CurrencyName : " + result.CurrencyName + " Amount : " + result.RewardAmount;

												Debug.Log("success Call back......" + gaLogAd + " >>" +  (result.Placement.ToLower().Trim() == AdsManager.SPEED_UP_TASK));

												if (result.Placement.ToLower().Trim() == AdsManager.SPEED_UP_TASK)
												{
													Debug.Log("success Call back +++++++++");
													// Each timer uses its own remaining time in whole
													// minutes from integer tick division. Example: 120.7
													// minutes left with Speed Up Minutes 25 gives 120 ×
													// 25 / 100 = 30 minutes removed.
													var time = timersToSpeedUp[i].time.Ticks - InternetChecker.dateTimeNow.Ticks;
													var minutesLeft = time/TimeSpan.TicksPerMinute;
													float minutesToSubtract = minutesLeft * speedupToUse["Speed Up Minutes"].Float() / 100;
													
													timersToSpeedUp[i].SubtractMinutes(minutesToSubtract);
													// OnSpeedupUsed is defined at OpenMenu() and can be null
													if (OnSpeedupUsed != null)
														OnSpeedupUsed(minutesToSubtract);
													MainControlScript.Save();
													
													Debug.Log("success Call back --------------");
												}
											}
										}
										else
										{
							                string gaLogAd = "SPEED_UP_TASK : Failure : Placement : " + result.Placement + " SDK : " + result.SDKEnum.ToString() + " AdType : " + result.SDKAdType.ToString();
											Debug.Log("fail Call back......" + gaLogAd);
										}

										RGMainMenuAdSDK.PreloadVideoAd();
									});
								}
							}
						}
						else 
						{
							// One item is used up per use however many timers there are, and each
							// timer loses the same fixed number of minutes.
							Inventory.IncrementItemQuantity(speedupToUse.ID,-1);
							for(int i = 0 ; i < timersToSpeedUp.Length; i++)
							{
								timersToSpeedUp[i].SubtractMinutes(speedupToUse["Speed Up Minutes"].Float());
							}
							if (OnSpeedupUsed != null)
								OnSpeedupUsed(speedupToUse["Speed Up Minutes"].Float());
							MainControlScript.Save();
						}
					}
					else
					{
						Debug.LogError(string.Format("ERROR in speed up timer. {0}\n{1}",
							(timersToSpeedUp != null) ? string.Empty : "No date times to speed up",
							(speedupToUse != null) ? string.Empty : "No speed up item selected"));
					}
					break;
			}
			// Runs for every answer, Cancel included, and the caller's close callback runs after
			// it.
			base.CloseButton();
			if(OnClosedCallback != null)
				OnClosedCallback();
		});
	}
	
	/// <summary>
	/// Always works on a single timer, and the currency type is kept in a field for the price label
	/// and the metrics.
	/// </summary>
	public void OpenMenuDynamicPrices(DateTimeWrapper TimerToSpeedUp, Action<float> OnSpeedupUsed, Action OnClosedCallback = null, MainControlScript.CurrencyTypes currencyType = MainControlScript.CurrencyTypes.HardCurrency)
	{
		speedupToUse = null;
		timersToSpeedUp = new DateTimeWrapper[]{TimerToSpeedUp};
		dynamicPriceCurrencyType = currencyType;
		
		Popup.Open("TimerSpeedUpMenu", (Transform obj) =>
		{
			// show speed ups
			uiDynamicPrice.SetActive(true);
			uiSpeedUpItems.SetActive(false);
			
			// cost
			string currencyIconName = ToolHelper.GetCurrencyIconNameFromCurrencyType(dynamicPriceCurrencyType, true);
			uiDynamicPrice.FindRecursive("CurrencyIcon").SetIconKeepSizePreserveRatio(currencyIconName, true);
			
			// For hard currency with the spend-confirm option off, the popup closes at once with
			// the confirm answer, so the purchase goes ahead without the panel being shown.
			if (currencyType == MainControlScript.CurrencyTypes.HardCurrency && !Client.GetBool("Options_HardCurrencySpendConfirm"))
			{
				// no confirm
				Popup.Answer = "ConfirmDynamicPurchase";
				Popup.Close();
			}
			else
				base.OpenMenu();
		},
			(obj) =>
			{
			switch(Popup.Answer)
			{
				case "ConfirmDynamicPurchase":
					if (TimerToSpeedUp != null)
					{
						// The price is worked out again at close time rather than taken from the
						// label. It is stored for the metrics even if the payment then fails.
						var currentCost = CalculateDynamicSpeedUpPrice((DateTime)TimerToSpeedUp, dynamicPriceCurrencyType);
						lastCompleteNowCost = currentCost;
						// If AdjustCurrency returns false and a park scene controller exists, a
						// notice is shown and the store opens at that currency's tab.
						if (MainControlScript.Instance.AdjustCurrency(-currentCost, dynamicPriceCurrencyType, false))
						{
							// Unlike the minutes passed in OpenMenu, this value is in seconds: the
							// size of the gap between now and the old finish time, after which the
							// timer is set to now.
							float SpeedupUsed = Mathf.Abs((float)(InternetChecker.dateTimeNow - (DateTime)TimerToSpeedUp).TotalSeconds);
							TimerToSpeedUp.time = InternetChecker.dateTimeNow;
							if (OnSpeedupUsed != null)
								OnSpeedupUsed(SpeedupUsed);
							
							MainControlScript.Save();
						}
						else if (MainControlScript.parkSceneController)
						{
							MainControlScript.parkSceneController.NoticeMenu.SetMessage(dynamicPriceCurrencyType, 3f, null);
							MainControlScript.parkSceneController.StoreMenu.CloseAllOtherMenusAndOpenCurrencyTab(dynamicPriceCurrencyType);
						}
					}
					break;
			}
			base.CloseButton();
			if(OnClosedCallback != null)
				OnClosedCallback();
		});
	}
	
	public void SetupCompleteNowButton(Transform root, DateTimeWrapper finishTime, MainControlScript.CurrencyTypes currencyType = MainControlScript.CurrencyTypes.HardCurrency)
	{
		// Runs on GameUtil.surrogateMono instead of this menu, so the loop keeps going while the
		// menu is inactive.
		GameUtil.surrogateMono.StartCoroutine(UpdateCompleteNowButtonCR(root, finishTime, currencyType));
	}

	IEnumerator UpdateCompleteNowButtonCR(Transform root, DateTimeWrapper finishTime, MainControlScript.CurrencyTypes currencyType)
	{
		UILabel cost = root.FindRecursive("Cost").label();
		yield return 0; // wait a frame for nice enable popup
		// The label updates every 0.2 seconds while it is active in the hierarchy and the timer
		// has not finished, and is cleared when the loop ends.
		while (cost != null && cost.gameObject.activeInHierarchy && finishTime != null && (DateTime)finishTime > InternetChecker.dateTimeNow)
		{
			cost.text = CalculateDynamicSpeedUpPrice((DateTime)finishTime, currencyType).ToString();
			yield return new WaitForSeconds(0.2f);
		}
		if (cost != null)
			cost.text = string.Empty;
	}
	
	public string GetLastCompleteNowMetricData()
	{
		// Joined with semicolons, the currency type number appears both second and last, around
		// the last cost and the current balance.
		return GameUtil.CombineStrings(";" , "Sink",
			Convert.ToInt32(dynamicPriceCurrencyType).ToString(), 
			lastCompleteNowCost.ToString(), 
			MainControlScript.Instance.GetCurrency(dynamicPriceCurrencyType).ToString(),
			Convert.ToInt32(dynamicPriceCurrencyType).ToString());
		
	}
	
	public string[] GetLastCompleteNow_MetricData()
	{	
		return new string[] {
			Convert.ToInt32(dynamicPriceCurrencyType).ToString(),
			lastCompleteNowCost.ToString(),
			MainControlScript.Instance.GetCurrency(dynamicPriceCurrencyType).ToString()};
	}
	internal int lastCompleteNowCost;
	UILabel dynamicPriceLabel;

	void Update()
	{
		if (isOpen)
		{
			// Closes when there is no timer list or when each timer is null or already past. The
			// closing check stops CloseButton from being called again every frame while the popup
			// closes.
			if (timersToSpeedUp == null || timersToSpeedUp.All((entry) => entry == null || InternetChecker.dateTimeNow > (DateTime)entry))
			{
				if (!closing)
				{
					Debug.Log(Time.realtimeSinceStartup + "\t" + string.Format("[TimerSpeedUpMenu.Update] closing menu, {0}", (timersToSpeedUp == null) ? "timersToSpeedUp == null" : "all timers finished"));
					CloseButton();
				}
			}

			if (timersToSpeedUp != null && uiDynamicPrice.gameObject.activeSelf)
			{
				// Only the first timer sets the price, and the price is recomputed every frame
				// while the price panel is active.
				dynamicPriceLabel.text = CalculateDynamicSpeedUpPrice((DateTime)timersToSpeedUp[0], dynamicPriceCurrencyType).ToString();
			}
		}
	}
}
