/*
 * Handles the park's edit-mode buttons, the main-menu and social buttons, and the camera zoom onto
 * a character. Selecting an object keeps it in CurrentEditObject, turns its collisions off and
 * records its position. Rotate, confirm, cancel and sell then act on that object and hand
 * placement checks to LayoutScript.Ref. Store decorations reach edit mode through
 * StoreMenuScript.Ref.LastBoughtDecor plus the PurchasePrice fields, which ConfirmEdit reads to
 * show the spend and then resets. The character zoom saves the old camera pose, moves the camera,
 * then hides walkers and obstacles that would block the view.
 */
using UnityEngine;
using System.Collections.Generic;
using Constants_CalmeFen;
using System.Linq;
using System.Xml.Serialization;
using System;
using P31RestKit;
using RG_VariableLib;
using RGPlugins;


public partial class ParkSceneScript : MonoBehaviour
{
	// rotate button
	public void RotateButton()  {
		// The same guard opens most button handlers: the press is ignored while the last clicked
		// element has priority below 2.
		if (MainControlScript.Instance.lastClicked != null && MainControlScript.Instance.lastClicked.priority < 2 ) {
			Debug.Log("lastClicked is " + MainControlScript.Instance.lastClicked.gameObject.name);
			return;
		}

		if (CurrentEditObject == null) {
			return;
		}

		Decoration dec = LayoutScript.Ref.getDecoration(CurrentEditObject);
		// Objects restricted to water are never rotated here, but the RotateButton message below
		// is still sent to them.
		bool restrictionWater = false;
		if (dec.data != null) {
			restrictionWater = (dec.data["Placement Restriction"] == "Water");
		}

		Vector3 oldRot = CurrentEditObject.transform.localEulerAngles;
		if (restrictionWater) {

		} else if (freeRotate) {
			CurrentEditObject.transform.Rotate(0,90,0);
		} else {
			// Without freeRotate, the object flips between two world headings. One facing +z
			// (forward.z above 0.95) turns +90 to face +x. Any other heading turns -90, so an
			// object facing +x goes back to +z.
			if(CurrentEditObject.transform.forward.z > 0.95f){
				CurrentEditObject.transform.Rotate(0,90,0,Space.World);
			}else{
				CurrentEditObject.transform.Rotate(0,-90,0,Space.World);
			}
		}
		
		// The turned object is checked in place. If the spot is invalid, the saved local angles
		// put it back, so an invalid rotation never stays.
		if(LayoutScript.Ref.checkObjectMove(CurrentEditObject)){
			SetCancelEditButtonHighlighted(true);
		} else {
			Debug.Log(string.Format("Cannot rotate object {0} to {1}, reverting to old euler angles {2}",CurrentEditObject.name, CurrentEditObject.transform.localEulerAngles, oldRot));
			CurrentEditObject.transform.localEulerAngles = oldRot; // revert
		}

		CurrentEditObject.SendMessage("RotateButton", SendMessageOptions.DontRequireReceiver);
	}
	
	public void ConfirmEdit() {
		if (CurrentEditObject == null) {
			return;
		}

		GameObject objEdit = CurrentEditObject;
		// Cleared before the work below, so SendMessage receivers and OnEditConfirmed handlers see
		// no object in edit.
		CurrentEditObject = null;
		
		// purchasing
		if (PurchaseConfirm != null && PurchasePrice > 0 && StoreMenuScript.Ref.LastBoughtDecor != null) {
			Vector3 screenCoords = Camera.main.WorldToScreenPoint(objEdit.transform.position);
			// Screen coordinates are shifted so the screen centre is the origin. On a 1920x1080
			// screen, an object drawn at (960,540) puts the indicator at (0,0).
			PurchaseConfirm.transform.localPosition = new Vector3(screenCoords.x-Screen.width/2f, screenCoords.y-Screen.height/2f, -10);

			SpendingIndicator spendingIndicator = PurchaseConfirm.GetComponent<SpendingIndicator>();
			
			string currencyIconName = string.Empty;
			string currencyName = string.Empty;
			// Event currencies take their icon from the event currency ID and their display name
			// from that item's data. Other currencies use the currency type.
			if(PurchasePriceType != MainControlScript.CurrencyTypes.EventCurrency){
				currencyIconName = ToolHelper.GetCurrencyIconNameFromCurrencyType(PurchasePriceType);
				currencyName = ToolHelper.GetCurrencyName(PurchasePrice, PurchasePriceType);			
			}else{
				ViewableItem eventCurrencyItem = GenericEditor.GetItem(PurchasePriceEventCurrencyID);
				currencyIconName = ToolHelper.GetCurrencyIconNameFromCurrencyType(PurchasePriceEventCurrencyID);
				currencyName = eventCurrencyItem["Display Name"];
			}

			spendingIndicator.ShowIndicator(currencyIconName, "-" + PurchasePrice + "  " + currencyName);
		}
		
		LayoutScript.Ref.moveObject(objEdit);
		// for decorations
		LayoutScript.Ref.setCollisions(currentEditDecoration, true, false);

		objEdit.SendMessage("ConfirmButton", SendMessageOptions.DontRequireReceiver);
		
		// PlaceObject is called on the first DecorationPlacement found, on the object itself or
		// else on a child.
		if (objEdit.GetComponent<DecorationPlacement>() != null) {
			objEdit.GetComponent<DecorationPlacement>().PlaceObject();
		} else if (objEdit.GetComponentInChildren<DecorationPlacement>() != null) {
			objEdit.GetComponentInChildren<DecorationPlacement>().PlaceObject();
		}

		LayoutScript.Ref.ConfirmDecorationPurchase();
		
		PurchasePrice = 0;

		if (OnEditConfirmed != null) {
			OnEditConfirmed(objEdit);
		}

		// Save runs after the OnEditConfirmed handlers, so changes they make are in the same save.
		MainControlScript.Save();
		}
	
	public void ConfirmEditButton() {
		if (MainControlScript.Instance.lastClicked != null && MainControlScript.Instance.lastClicked.priority < 2 ) {
			Debug.Log("lastClicked is " + MainControlScript.Instance.lastClicked.gameObject.name);
			return;
		}

		if(LayoutScript.Ref.consideringPurchase != null){
			LayoutScript.Ref.consideringPurchase.hackFixDoNotUnsetCollisionsOnDestroy = false;
		}
		// Only decorations bought from the store take the purchase path. Any other case just
		// returns to Normal state.
		if (StoreMenuScript.Ref.LastBoughtDecor != null && ((StoreMenuScript.Ref.LastBoughtDecor.data["Tag"] == StoreMenuScript.StoreCategories.decorations.ToString()) || (StoreMenuScript.Ref.LastBoughtDecor.data["Tag"] == "Decoration"))) {
			// SetState is called with fade-in suppressed, then LastBoughtDecor is written back so
			// the item being confirmed stays selected through the state change.
			StoreItemData cachedLastBought = StoreMenuScript.Ref.LastBoughtDecor;
			preventFadeIn = true;
			SetState(ParkSceneStates.Normal);
			preventFadeIn = false;
			StoreMenuScript.Ref.LastBoughtDecor = cachedLastBought;
		
			bool free = false;
			MainControlScript.CurrencyTypes currencyType = StoreMenuScript.Ref.LastBoughtDecor.costCurrencyType;
			int cost = StoreMenuScript.Ref.LastBoughtDecor.cost;

			int redeemableQuantity = Inventory.GetItemRedeemableQuantity(StoreMenuScript.Ref.LastBoughtDecor.ToolId);

			// A redeemable copy in the inventory makes the placement free at cost 0. Otherwise an
			// item with a non-zero unlocked value is cancelled, and this return skips the final
			// TrySaveAndUpdate.
			if(redeemableQuantity > 0){
				Debug.LogError("ITEM IS FREE!!!!");
				free = true;
				cost = 0;
			}else if(StoreMenuScript.Ref.LastBoughtDecor.unlocked != 0){
				preventFadeIn = false;
				CancelEditButton();
				SetState(ParkSceneStates.Normal);
				return;
			}

			bool canAfford = false;
			if(currencyType != MainControlScript.CurrencyTypes.EventCurrency){
				canAfford = MainControlScript.Instance.CheckCurrency(cost, currencyType);
				// For a normal currency, a zero-cost item that is not free cancels the edit here,
				// but execution carries on to the checks below with the result of CheckCurrency.
				if(!free && cost == 0){
					preventFadeIn = false;
					CancelEditButton();
					SetState(ParkSceneStates.Normal);
				}
			}else {
				canAfford = MainControlScript.Instance.CheckCurrency(cost, StoreMenuScript.Ref.LastBoughtDecor.data["Event Currency"]);
				// For event currency, a zero-cost item that is not free is always treated as not
				// affordable.
				if(!free && cost == 0){
					canAfford = false;
				}
			}
			

			// The LastBoughtDecor reassignment around SetState repeats the earlier one, for the
			// same reason.
			if (free || canAfford|| !string.IsNullOrEmpty(StoreMenuScript.Ref.LastBoughtDecor.IAPID)) { // item is free, can be afforded or is bought in-app
				//get the instance of this decoration
				cachedLastBought = StoreMenuScript.Ref.LastBoughtDecor;
				preventFadeIn = true;
				SetState(ParkSceneStates.Normal);
				preventFadeIn = false;
				StoreMenuScript.Ref.LastBoughtDecor = cachedLastBought;

				GameObject newObject;
				

				ViewableItem viewableDeco = GenericEditor.GetItem(cachedLastBought.ToolId);
				// The price is stored on the controller before the decoration is created.
				// ConfirmEdit later uses it to show the spend.
				MainControlScript.parkSceneController.PurchasePrice = cost;
				MainControlScript.parkSceneController.PurchasePriceType = currencyType;
				MainControlScript.parkSceneController.PurchasePriceEventCurrencyID = viewableDeco["Event Currency"];
				
				// A null result means no free spot was found. The else branch then shows a message
				// that depends on the water restriction and cancels.
				newObject = LayoutScript.Ref.PurchaseDecoration(cachedLastBought.ToolId);

				if (newObject != null) {
					CurrentEditObject = null;

					// CurrentEditObject is cleared before entering Edit. SelectEditObject then
					// does not confirm a previous object as it takes up the new one.
					SetState(ParkSceneStates.Edit);
					MainControlScript.parkSceneController.SelectEditObject(newObject);

					uiEditModeNormal.SetActive(false);
					uiEditModePurchase.SetActive(true);

					// disable edit paths
					btnEdit_EditPaths.clickable = false;
					btnEdit_EditPaths.SetColorUIRecursive(GameUtil.ColorDisabled, false);
				} else {
					if (viewableDeco["Placement Restriction"] == "Water") {
						RG_AsyncMenu.Instance.ConfigurePopup("No space on the river bank", "ATTENTION!");
					} else {
						RG_AsyncMenu.Instance.ConfigurePopup("There's no room to place this", "ATTENTION!");
					}
					preventFadeIn = false;
					CancelEditButton();
					SetState(ParkSceneStates.Normal);
				}
			} else {
				// The item cannot be paid for, so the edit is cancelled and the notice menu and
				// the store currency button for that currency type are opened.
				preventFadeIn = false;
				CancelEditButton();
				SetState(ParkSceneStates.Normal);
			
				if(cachedLastBought != null && cachedLastBought.data){
					MainControlScript.parkSceneController.NoticeMenu.SetMessage(
						currencyType, 3, cachedLastBought.data["Event Currency"]
					);
				}
				StoreMenuScript.Ref.CurrencyButtonActivate(currencyType);
			}
		} else {
			preventFadeIn = false;
			SetState(ParkSceneStates.Normal);
		}
		
		RG_AsyncMenu.Instance.TrySaveAndUpdate(true);
	}
	
	/// <summary>
	/// Undoes the edit: the object goes back to its saved state. A store preview is removed
	/// completely, and the camera turns to an existing object if it is off screen.
	/// </summary>
	public void CancelEditButton() {
		if (MainControlScript.Instance.lastClicked != null && MainControlScript.Instance.lastClicked.priority < 2 ) {
			Debug.Log("lastClicked is " + MainControlScript.Instance.lastClicked.gameObject.name);
			return;
		}

		if (CurrentEditObject == null) {
			return;
		}
		CurrentEditObject.SendMessage("CancelButton", SendMessageOptions.DontRequireReceiver);

		// resetObject runs before the purchase check, so a preview object is reset before
		// CancelDecorationPurchase removes the purchase.
		LayoutScript.Ref.resetObject(CurrentEditObject, true);
		SetCancelEditButtonHighlighted(false);
		
		if (LayoutScript.Ref.IsPurchase(CurrentEditObject)) {
			CurrentEditObject = null;
			PurchasePrice = 0;
			SetState(ParkSceneStates.Normal);

			LayoutScript.Ref.CancelDecorationPurchase();
		} 

		// CurrentEditObject is still set here only when the object was not a purchase.
		if (CurrentEditObject != null && !mainControl.checkOnScreen(CurrentEditObject.transform.position)) {
			mainControl.camLookHere(CurrentEditObject.transform.position, true, true);
		}

		MainControlScript.Save();
		RG_AsyncMenu.Instance.TrySaveAndUpdate(true);


	}
	
	private void CancelAndConfirmEditButton() {
		CancelEditButton();
		SetState(ParkSceneStates.Normal);
	}

	/// <summary>
	/// During a store preview, Sell cancels the preview. Otherwise it opens the sell menu for the
	/// selected object.
	/// </summary>
	public void SellButton() {
		if (MainControlScript.Instance.lastClicked != null && MainControlScript.Instance.lastClicked.priority < 2)
			return;

		if (LayoutScript.Ref.IsPurchase(CurrentEditObject)) {
			CancelEditButton();
		}else{
			SellMenu.OpenMenu();
		}
	}
	
	/// <summary>
	/// Switches instantly between the park music and the given source, depending on whether the
	/// music object is active.
	/// </summary>
	public void CrossfadeMusic(AudioSource adS) {
		if (Music.gameObject.activeInHierarchy) {
			adS.Play();
			Music.gameObject.SetActive(false);
		} else  {
			adS.Stop();
			Music.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Selecting a new object first commits the one already selected through ConfirmEdit. Passing
	/// null just deselects it and greys out the rotate, cancel and sell buttons.
	/// </summary>
	public void SelectEditObject(GameObject obj) {
		bool purchasing = false;

		bool otherPurchase = false;
		// confirm currently selected item
		if (CurrentEditObject != null) {
			// unselect current item

			if (StoreMenuScript.Ref.LastBoughtDecor != null && obj != null && obj.name != CurrentEditObject.name) {
				// Objects are compared by name. A different object chosen while a store item is
				// pending clears LastBoughtDecor after the commit.
				otherPurchase = true;
			}


			LayoutScript.TintGridGuide(CurrentEditObject, Color.white);
		
			//was previewing a decor, switch back to edit mode
			if (LayoutScript.Ref.IsPurchase(CurrentEditObject)) {
				uiEditModeNormal.SetActive(true);
				uiEditModePurchase.SetActive(false);
			}

			// ConfirmEdit clears CurrentEditObject, and the new object is assigned right after it.
			ConfirmEdit();
		}

		if (otherPurchase) {
			StoreMenuScript.Ref.LastBoughtDecor = null;
		}

		CurrentEditObject = obj;
		
		if (CurrentEditObject != null) {
			//set up bool for which ui to use
			var deco = LayoutScript.Ref.getDecoration(CurrentEditObject);
			currentEditDecoration = deco;
			if (LayoutScript.Ref.IsPurchase(CurrentEditObject)) {
				purchasing = true;
			}
			LayoutScript.TintGridGuide(CurrentEditObject, Color.blue);

			// preEditObjPos and the collisions turned off here are what a later confirm or reset
			// works from. ConfirmEdit turns the collisions back on.
			preEditObjPos = CurrentEditObject.transform.position;
			LayoutScript.Ref.setCollisions(deco, false, false);

			btnEdit_Rotate.SetColorUIRecursive(Color.white, true); //rotate button
			labelEdit_Rotate.SetColorUI(editLabelColor);
			btnEdit_Cancel.SetColorUIRecursive(Color.white, true); //cancel button
			labelEdit_Cancel.SetColorUI(editLabelColor);
			// The cancel button starts highlighted for a store preview, because cancelling there
			// removes the object.
			if(purchasing){
				SetCancelEditButtonHighlighted(true);
			}else{
				SetCancelEditButtonHighlighted(false);
			}

			// Sell is enabled only when no store purchase is pending.
			if (StoreMenuScript.Ref.LastBoughtDecor == null) {
				btnEdit_Sell.SetColorUIRecursive(Color.white, true); //sell button
				labelEdit_Sell.SetColorUI(editLabelColor);
			}
		} else {
			currentEditDecoration = null;

			btnEdit_Rotate.SetColorUIRecursive(GameUtil.ColorDisabled, true); //rotate button
			labelEdit_Rotate.SetColorUI(GameUtil.ColorDisabled);
			btnEdit_Cancel.SetColorUIRecursive(GameUtil.ColorDisabled, true); //cancel button
			labelEdit_Cancel.SetColorUI(GameUtil.ColorDisabled);
			btnEdit_Sell.SetColorUIRecursive(GameUtil.ColorDisabled, true); //sell button
			labelEdit_Sell.SetColorUI(GameUtil.ColorDisabled);
		}
	}
	
	/// <summary>
	/// Each call destroys any earlier fence container and makes a new, empty "Fences" object.
	/// </summary>
	public void SetupFence() {
		if (fences != null) {
			Destroy(fences);
		}
		fences = new GameObject("Fences");
	}
	
	public void EditButton() {
		if (MainControlScript.Instance.lastClicked != null && MainControlScript.Instance.lastClicked.priority < 2 ) {
			Debug.Log("lastClicked is " + MainControlScript.Instance.lastClicked.gameObject.name);
			return;
		}

		// Toggles between Edit and Normal. Only entering Edit sends the analytics event, which
		// carries the player's XP and level after a fixed run of empty fields.
		if (parkState == ParkSceneStates.Edit) {
			SetState(ParkSceneStates.Normal);
		} else {
			SetState(ParkSceneStates.Edit);
			Plugins.m.sendRGA("Home", "Edit;;;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";");
		}
	}

	public void EditModeNewPurchase() {
		if (MainControlScript.Instance.lastClicked != null && MainControlScript.Instance.lastClicked.priority < 2 ) {
			Debug.Log("lastClicked is " + MainControlScript.Instance.lastClicked.gameObject.name);
			return;
		}

		// Works like EditButton, but shows the purchase toolbar and turns off the path editing
		// button while in Edit.
		if (parkState == ParkSceneStates.Edit) {
			SetState(ParkSceneStates.Normal);
		} else {
			SetState(ParkSceneStates.Edit);
			uiEditModeNormal.SetActive(false);
			uiEditModePurchase.SetActive(true);
			// disable edit paths
			btnEdit_EditPaths.clickable = false;
			btnEdit_EditPaths.SetColorUIRecursive(GameUtil.ColorDisabled, false);
		}
	}
	
	public void PathsButton() {
		if (MainControlScript.Instance.lastClicked != null && MainControlScript.Instance.lastClicked.priority < 2)
			return;

		// Toggles between EditPaths and Edit, never Normal.
		if (parkState == ParkSceneStates.EditPaths) {
			SetState(ParkSceneStates.Edit);
		} else {
			SetState(ParkSceneStates.EditPaths);
		}

	}
	
	public void OpenMainMenu() {
		mainMenu.OpenMenu();
		Plugins.m.sendRGA("Options", "Settings;;;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";");
	}

	public void OpenMainMenuSlider() {
		Plugins.m.sendRGA("Home", "Options;;;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";");

		// The tween plays in the direction of the current slider flag, and then the flag is
		// flipped. The active-button marker follows the new value.
		MainMenuSlider.gameObject.GetComponent<TweenPosition>().Play(slider);
		slider = !slider;
		MainMenuActiveButton.SetActive(slider);

		// Account info starts hidden. It is shown again only when the menu is opening outside a
		// visit on a social-capable device with the async feature on, and only for players at or
		// above the save unlock level.
		if (AccountInfo != null) {
			AccountInfo.SetActive(false);
			MainMenuSlider.HideMainMenuElement("AccountInfo", true);		
		}
		
		if (AccountInfo != null && parkState != ParkSceneStates.Visit && slider && Plugins.IsDeviceCapableForSocial() && RGPlugins.PluginsManager.GetVariableValue<int>("Enable_RG_Async") == 1) {
			AccountInfo.SetActive(MainControlScript.Instance.PlayerLevel >= Plugins.m.save_unlock_level);
			if (AccountInfo.activeSelf)
			{
				AccountInfo.transform.localPosition = accountInfoPos;
			}
		    MainMenuSlider.HideMainMenuElement("AccountInfo", !AccountInfo.activeSelf);
		}
		if( !AdsManager.IsDeviceCapableToShowAds() || Plugins.m.enable_offerwall_dropdown==0)
		{	
			MainMenuSlider.HideMainMenuElement("Offerwall", true);
			btn_OfferWall.SetActive(false);
		}
		// Video reward starts visible and is hidden when ads or a video are unavailable or the
		// dropdown flag is 0. Layout is adjusted last, after every element's visibility is set.
		btn_Video.SetActive(true);
		MainMenuSlider.HideMainMenuElement("Video Reward", false);
		if(!AdsManager.IsDeviceCapableToShowAds() || !RGMainMenuAdSDK.isVideoAdAvail || Plugins.m.enable_video_reward_dropdown==0)
		{
			btn_Video.SetActive(false);
			MainMenuSlider.HideMainMenuElement("Video Reward", true);
		}
		MainMenuSlider.AdjustScalesAndPositions();

	}

	public void OpenUiAchievements()
	{
		mainMenu.OpenAchievementsMenu();
	}
	
	public void OpenAccountInfo() {
		// A forced save runs before the cloud-save screen opens, so the synced data is current.
		MainControlScript.SaveNow();

		Plugins.m.sendRGA("Options", "CloudSave;;;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";");
		RG_PopUp.Ref.Activate(RG_AsyncMenu.eMenuScreens.None);
		RG_AsyncMultiplayer.Init();

	}

	public void OpenFriendsMenu(){
		MainControlScript.SaveNow();
		
		// Without a network, only a popup is shown and no analytics event is sent.
		if (!RG_PopUp.IsNetworkAvailable) {
			RG_AsyncMenu.Instance.ConfigurePopup("Check your connection and try again.", "ATTENTION!");
		}
		else {
			Plugins.m.sendRGA("Home", "Social;;;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";");
			RG_PopUp.Ref.Activate(RG_AsyncMenu.eMenuScreens.None);
			RG_AsyncMenu.Instance.ShowScreen(RG_AsyncMenu.eMenuScreens.SelectMapScreen);
		}
	}

	private void VisitOwnScene() {

		// The level type is set to the player's own level right after the reload request.
		RG_AsyncMenu.Instance.ReloadGame(null);
		RG_AsyncMenu.Instance.LevelType = RG_AsyncMenu.eLevelType.OwnLevel;
		RG_AsyncMenu.Instance.IsOwnScene = true;
	}
	
	/// <summary>
	/// zoomingCamera blocks overlapping zooms and is cleared only in finalizeZoom, so it stays set
	/// until the zoom is complete.
	/// </summary>
	public void DoCameraZoomInOnCharacter(ddCharacter ddChar, NpcCameraSetting[] npcCamSettings, System.Action OnFinishCallback) {
		if (zoomingCamera) {
			Debug.LogWarning("Already doing a camera zoom in on character");
			return;
		}
		zoomingCamera = true;

		Transform cam = MainControlScript.Instance.CameraToDrag.transform;

		MainControlScript.Instance.SetCamState(MainControlScript.CamState.NoControl);
		MainControlScript.parkSceneController.SetState(ParkSceneStates.CharacterCloseUp);

		// Sent without DontRequireReceiver, unlike the edit messages, so a receiver is expected on
		// the character.
		ddChar.gameObject.SendMessage("OnCloseUpCameraZoomIn");
		
		// save current cam pos for zoom out
		oldCamPos = cam.position;
		oldCamRot = cam.rotation;
		oldCamLook = cam.forward;

		// One helper transform is made once and reused. It stands in for the character's pose, so
		// offsets are in character space.
		if (characterTransformReplacement == null) {
			characterTransformReplacement = new GameObject("character zoom in transform helper").transform;
			characterTransformReplacement.parent = ddChar.transform.parent;
		}

		// Element 0 is the default, so npcCamSettings must not be empty. A setting whose name
		// equals the character's display name takes its place.
		NpcCameraSetting camSetting = npcCamSettings[0]; // fallback to first one
		foreach (NpcCameraSetting set in npcCamSettings) {
		    if (set.name == ddChar.data["Display Name"]) {
				camSetting = set;
				break;
			}
		}
		AstarAIScript ai = ddChar.GetComponent<AstarAIScript>();
		// The helper faces the AI's targetForward, not its current rotation, so the framing
		// matches the heading the character is turning to.
		characterTransformReplacement.position = ai.CacheTransform.position;
		characterTransformReplacement.forward = ai.targetForward;
		characterTransformReplacement.localScale = ai.CacheTransform.localScale;

		Vector3 desiredCamPos = characterTransformReplacement.TransformPoint(camSetting.position);
		Vector3 lookAt = characterTransformReplacement.TransformPoint(camSetting.lookAtPoint);
		transitionTime = camSetting.transitionTime;

		// hide indicator during character zoom in
		ConcessionScript[] kiosks = FindObjectsOfType<ConcessionScript>();
		foreach (ConcessionScript kiosk in kiosks) {
			kiosk.indicatorRoot.SetActive(false);
		}

		// Snaps the camera to its final pose, then hides every other park walker and any obstacle
		// that could block the view of the character.
		System.Action finalizeZoom = delegate {
			Vector3 finalCamLookDir = (lookAt - desiredCamPos).normalized;
			cam.forward = finalCamLookDir;
			cam.position = desiredCamPos;
				
			if (OnFinishCallback != null) {
				OnFinishCallback();
			}
			zoomingCamera = false;

			// temp: disable all other park walkers 
			foreach (ParkWalkerScript walker in npcParkWalkers) {
				// A walker that is a ddCharacter is hidden through SetRenderersEnabled. Any other
				// walker has all its child renderers turned off.
				if (walker.gameObject != ddChar.gameObject) {
					ddCharacter walkerChar = walker.GetComponent<ddCharacter>();
					if (walkerChar != null) {
						walkerChar.SetRenderersEnabled(false);
					} else {
						Renderer[] rends = walker.GetComponentsInChildren<Renderer>();
						foreach (Renderer rend in rends) {
							rend.enabled = false;
						}
					}
				}
			}

			// disable all obstacle renderers within View
			// cast a grid of rays, disable renderer of anything that they hit
			// also sphere cast a capsule around the world point
			Vector3[] positions = new Vector3[9] {
				new Vector3(0,0,0 ),
				new Vector3(-0.25f,0,0),
				new Vector3(0.25f, 0,0),
				new Vector3 (-0.5f,0,0),
				new Vector3 (0.5f,0,0),
				new Vector3 (-0.75f,0,0),
				new Vector3 (0.75f,0,0),
				new Vector3 (-1f,0,0),
				new Vector3 (1f,0,0)
			};

			// The mask covers the Obstacles layer and the Default layer. The & 31 keeps the second
			// shift inside 0–31.
			int layerMask = 1 << LayerMask.NameToLayer("Obstacles");
			layerMask += 1 << (LayerMask.NameToLayer("Default") & 31);
			// One unit past the character. With the camera 4 units away this is 5, which is both
			// the ray's start offset and the radius of the overlap sphere.
			float sphereDist = Vector3.Distance(cam.position, ddChar.transform.position) + 1;

			List<GameObject> coveredObjects = new List<GameObject>();

			// cast rays
			for (int i = 0; i < positions.Length; i++) {
				// Each ray is moved sphereDist along its direction and then turned around. It
				// casts back toward the camera from behind the character, flattened to horizontal.
				Ray r = cam.camera.ViewportPointToRay(positions[i]);
				r.origin += r.direction * sphereDist;
				r.direction = -r.direction;
				
				RaycastHit hit;
				hit = new RaycastHit();
				Vector4 temp = r.direction;
				temp.y = 0;
				temp.Normalize();
				r.direction = temp;
				
				// Rays that start lower than 0.5 are raised to 0.5, so objects at ground level are
				// not hit.
				if (r.origin.y < 0.5f) {
					// do not hide anything within 0.5 unity units of the ground, so we can see the footsteps
					temp = r.origin;
					temp.y = 0.5f;
					r.origin = temp;
				}

				float rayDist = 10;
				if(Physics.SphereCast(r, 0.25f, out hit, rayDist, layerMask))
				{
					GameObject obj = hit.transform.gameObject;
					// skip if already hidden
					if (!coveredObjects.Contains(obj)) {
						coveredObjects.Add(obj);
						Renderer[] rends = obj.GetComponentsInChildren<Renderer>();
						foreach (Renderer rend in rends)
							rend.enabled = false;
					}
				}
			}

			// check also sphere around the camera.
			Collider[] overlaps = Physics.OverlapSphere(cam.position, sphereDist, layerMask);
			if (overlaps != null && overlaps.Length > 0) {
				foreach (Collider coll in overlaps) {
					// disable renderers of all gameObjects
					GameObject gameObj = coll.gameObject;
					if (!coveredObjects.Contains(gameObj)) {
						coveredObjects.Add(gameObj);
						Renderer[] rends = gameObj.GetComponentsInChildren<Renderer>();
						foreach (Renderer rend in rends) 
							rend.enabled = false;
					}
				}
			}
		};

		// With DoNPCzoom off, the camera snaps at once through finalizeZoom.
		if (MainControlScript.Instance.DoNPCzoom) {
			Vector3 moveStart = cam.position;
			Vector3 offset = desiredCamPos - moveStart;

			float smooth = 0;
			float time = 0;
			float timeStart = 0;
			this.InvokeRepeatingGPC(timeStart, camSetting.transitionTime, delegate {
				// Progress is stretched about its midpoint and clamped. With a zoomFudge of 2, a
				// quarter of the way gives (0.25-0.5)*2+0.5 = 0, so the move waits at the start
				// and ends early.
				float prog = time/camSetting.transitionTime;
				prog = (prog - 0.5f) * zoomFudge + 0.5f;
				prog = Mathf.Clamp01(prog);

				cam.position = moveStart + offset * GameUtil.easeInOut(prog);
				// drift towards the starting angle at end
				time += Time.deltaTime;
				Vector3 desiredCamLook = (lookAt - cam.position).normalized;
				// smooth rises by 1 per second only while progress is between 0.01 and 0.99, then
				// is clamped to 1. The turn toward lookAt uses smooth squared, scaled by
				// deltaTime/0.0166667 to keep the turn rate equal at any frame rate.
				if (prog > 0.01f & prog < 0.99f) { // start smoothing after beginning
					smooth += Time.deltaTime * 1;	
				}	
				smooth = Mathf.Clamp01(smooth);
				cam.forward = cam.forward + (desiredCamLook - cam.forward) * smooth*smooth * (Time.deltaTime/0.0166667f);
			});

			// Runs 1% after the transition time, so the repeating update has finished before the
			// final pose is set.
			this.InvokeGPC(camSetting.transitionTime * 1.01f + timeStart, delegate(){
				finalizeZoom();

			});
			
		} else {
			finalizeZoom();
		}
		
		
		
	}
}
