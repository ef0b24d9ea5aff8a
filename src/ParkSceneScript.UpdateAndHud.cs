/*
 * Drives the park scene each frame and keeps its HUD in step. Update finishes tasks and craft
 * items whose finishTime has passed on InternetChecker's clock, tops up recurring quests and, in
 * Normal state, replays the starter-pack tween. FixedUpdate handles the edit modes (red collision
 * tint on the held decoration, laying paths, syncing edit labels, moving the object) and the
 * friend-visit collection readout. The starter-pack tween cycles through PlayTween,
 * OnTweenFinished, a timed PlayTweenReverse and OnTweenReverseFinished, after which Update replays
 * it following an interval while TweenRepeateCount lasts. CheckHudRewards clears the bRefresh
 * flags, and the Refresh methods set them again when they copy staged strings into the labels.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using RGAdWaterfall;
using RGPlugins.Utilities;

public partial class ParkSceneScript : MonoBehaviour
{

	/// <summary>
	/// Pays out a collected task: drops it from taskDatas, applies any pending XP multiplier and
	/// gives the rewards. When the task has a character it also queues reward popups and sends a
	/// metric. It then plays the collect sound and calls OnTaskCollectedCallback last.
	/// </summary>
	public void OnTaskCollected(TaskData task)
	{
		mainControl.taskDatas.Remove(task);

		// The task itself is already gone, so RemoveCount counts only other tasks with the same
		// charID; any such extra is removed too and reported as an error.
		int RemoveCount = mainControl.taskDatas.RemoveAll(delegate(TaskData entry) {  return entry.charID == task.charID; });
		if (RemoveCount != 0)
		{
			Debug.LogError(string.Format("Multiple tasks ({0}) detected for character {1}", RemoveCount, task.ddChar.name));
		}

		// The pref holds "id|multiplier" and applies when the second '_'-separated part of
		// uniqueId equals id: "7|3" with uniqueId "t_7" turns an XP Reward of 50 into 150. The new
		// value is written into task.data before GiveRewards reads it, and the pref is emptied so
		// it applies once. uniqueId needs at least one '_', and the multiplier must parse as an
		// int or Int32.Parse throws.
		string sTempRewardReceived = PlayerPrefs.GetString("SpecialRewardTask", string.Empty); //save this value for collect sound playing
		if (!string.IsNullOrEmpty(sTempRewardReceived))
		{
			string[] sTaskRewards = sTempRewardReceived.Split('|');
			string[] idBits = task.uniqueId.Split('_');
			if (!string.IsNullOrEmpty(sTaskRewards[0]) && (idBits[1] == sTaskRewards[0]))
			{
				int multiplier = Int32.Parse(sTaskRewards[1]);
				int rewardValue = task.data["XP Reward"].Int();
				rewardValue = rewardValue * multiplier;
				task.data["XP Reward"] = rewardValue.ToString();
				PlayerPrefs.SetString("SpecialRewardTask", string.Empty);
			}
		}
		
		// The rewards given are kept on the task as rewardsGivenUiData and feed the popups and the
		// metric below.
		List<SerializableSortedStrings> rewardsGiven = Rewards.GiveRewards(task.data, true, true, null, null, null);
		task.rewardsGivenUiData = rewardsGiven;

		if (task.ddChar != null)
		{
			SplashDooberScript.QueueSplashDoobers(rewardsGiven, task.ddChar.gameObject, null);

			// The first reward that is not hard currency, soft currency or XP; it is null when
			// every reward is one of those, which leaves its metric fields empty.
			SerializableSortedStrings firstNonCurrencyReward = rewardsGiven.FirstOrDefault(entry =>
			{
				if (entry["metricType"] == "HardCurrency" ||
				    entry["metricType"] == "SoftCurrency" ||
				    entry["metricType"] == "XP")
				{
					return false;
				}
				else
				{
					return true;
				}
			});

			// log currency metrics
			var currencyType = MainControlScript.CurrencyTypes.SoftCurrency;
			// Prefers the first HardCurrency reward, else the first SoftCurrency one. Each lambda
			// sets currencyType only on the entry where FirstOrDefault stops, so currencyType
			// matches firstCurrency whenever that is found. With no currency reward, the three
			// trailing metric values are "-1".
			var firstCurrency = rewardsGiven.FirstOrDefault(entry => {
				if (entry["metricType"] == "HardCurrency")
				{
					currencyType = MainControlScript.CurrencyTypes.HardCurrency;
					return true;
				}
				return false;
			}) ?? rewardsGiven.FirstOrDefault(entry => {
				if (entry["metricType"] == "SoftCurrency")
				{
					currencyType = MainControlScript.CurrencyTypes.SoftCurrency;
					return true;
				}
				return false;
			});
			// Only the first active event is named; with none, the null formats as an empty field.
			EventData currentEvent = EventManager.m.events.FirstOrDefault (a => a.active);

	        // Eleven ';'-separated fields, then the currency type as its int, the amount given and
	        // the balance read after the rewards were given.
	        Plugins.m.sendStoreRGA(
	            "Collect_Reward",
	            string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10}",
	                          task.charData["Display Name"],
	                          task.data["Display Name"],
	                          firstNonCurrencyReward != null ? firstNonCurrencyReward["Display Name"] : string.Empty,
	                          firstNonCurrencyReward != null ? firstNonCurrencyReward["Amount"] : string.Empty,
	                          string.Empty,
	                          string.Empty,
	                          currentEvent != null ? currentEvent.data["Display Name"] : null,
	                          string.Empty,
	                          mainControl.PlayerXP.ToString(),
	                          mainControl.PlayerLevel.ToString(),
	                          "Source"
	                         ),
	            firstCurrency != null ? ((int)currencyType).ToString() : "-1",
				firstCurrency != null ? firstCurrency["Amount"] : "-1",
				firstCurrency != null ? mainControl.GetCurrency(currencyType).ToString() : "-1"
			);
		}
		
		if (!string.IsNullOrEmpty(task.data["Collect Sound"]))
		{
			// The sound is looked up under Resources "Audio Files/" by the task's Collect Sound
			// name; a missing clip only logs a warning.
			AudioClip clip = Resources.Load<AudioClip>("Audio Files/" + task.data["Collect Sound"]);
			if (clip != null)
			{
				Sound.Play(clip);
			}
			else
			{
				Debug.LogWarning("Missing resource: " + "Audio Files/" + task.data["Collect Sound"]);
			}
		}

		if (OnTaskCollectedCallback != null)
		{
			OnTaskCollectedCallback(task);	
		}
	}
	
	/// <summary>
	/// The button is white when state is true and GameUtil.ColorDisabled when false, but
	/// OverrideCancelButtonColor, when set, replaces either. The label gets editLabelColor whatever
	/// the state.
	/// </summary>
	void SetCancelEditButtonHighlighted(bool state)
	{
		Color btnTint = Color.white;
		Color labelTint = editLabelColor;
		if (state == false)
		{
			btnTint = GameUtil.ColorDisabled;
		}
		if (OverrideCancelButtonColor != null)
		{
			btnTint = OverrideCancelButtonColor();
		}
		btnEdit_Cancel.SetColorUIRecursive(btnTint, true);
		labelEdit_Cancel.SetColorUI(labelTint);
	}

	void UpdateTasks()
	{
		// Where is lazy and never returns null. The cast to DateTime runs only for tasks in
		// progress, because && short-circuits. A task counts as done once the clock reaches
		// finishTime.
		var expiredTasks = mainControl.taskDatas.Where(entry => entry.inProgress && InternetChecker.dateTimeNow >= (DateTime)entry.finishTime);
		if (expiredTasks != null)
		{
			if (expiredTasks.Count(entry => entry != null) > 0)
			{
				// The loop works on a copy, so it does not enumerate taskDatas while
				// OnTaskFinished runs. Clearing inProgress keeps a finished task out of later
				// frames' queries.
				TaskData[] toUpdate = expiredTasks.ToArray();
				for (int i = 0; i < toUpdate.Length; ++i)
				{
					var task = toUpdate[i];
					task.inProgress = false;

					Debug.LogError("Task Complete: " + task.data["Display Name"]);

					// The completion metric needs the character, its data and the task's data;
					// without them the task still finishes and OnTaskFinished still runs.
					if (task.ddChar && task.ddChar.data && task.data)
					{
						EventData currentEvent = EventManager.m.events.FirstOrDefault(a => a.active);
						Plugins.m.LogMetricGPC2("Character_Task_Completed",
							task.ddChar.data["Display Name"],
							task.data["Display Name"],
							task.data["Minutes to Complete"].Float().ToString(),
							null,
							null,
							null,
							currentEvent != null ? currentEvent.data["Display Name"] : null,
							null,
							mainControl.PlayerXP.ToString(),
							mainControl.PlayerLevel.ToString(),
							null
						);
					}

					if (OnTaskFinished != null)
					{
						OnTaskFinished(task);
					}
				}

				// One save covers every task finished this frame.
				MainControlScript.Save();
			}
		}
	}

	private void UpdateCraftItems()
	{
		foreach (var craftItem in mainControl.craftItems)
		{
			// Each finished craft item triggers its own save, so several items finishing in the
			// same frame save several times.
			if (craftItem.onTimer && InternetChecker.dateTimeNow >= (DateTime)craftItem.finishTime)
			{
				craftItem.OnTimerFinished();
				MainControlScript.Save();
			}
		}
	}
	
	/// <summary>
	/// Tints the grid guide of flashyObj on a sine wave: i = 0.5 + 0.5·sin(6·Time.time), and the
	/// color is (i, i, 1−i). It swings between (1, 1, 0) and (0, 0, 1) about once every 1.05 s
	/// (2π/6). A null object does nothing.
	/// </summary>
	public void UpdateFlashyEditObject(GameObject flashyObj)
	{
		if (flashyObj != null)
		{	
			//oscillate green-blue color
			float time = Time.time * 6.0f;
			float intensity = 0.5f + 0.5f*Mathf.Sin(time);
			Color color = new Color(intensity, intensity, 1.0f - intensity);
			LayoutScript.TintGridGuide(flashyObj, color);
		}
	}
	
	/// <summary>
	/// Tests whether dec would collide where it now stands, or at overridenPos, and tints its grid
	/// guide red if so. It returns true only while a press is held and the check fails. With no
	/// press, or with dec or its scene object missing, it returns false without updating
	/// lastUpdateRedHighlightPos or lastUpdateRedHighlightResult.
	/// </summary>
	public bool UpdateCheckRedHighlight(Decoration dec, Vector2 overridenPos, bool overridePos, Func<Vector3, bool> customCollisionCheck = null)
	{
		if (dec == null || dec.sceneObject == null)
		{
			return false; //fail
		}
		
		// In the editor a held left mouse button counts as the press; on a device any touch does.
		if (Application.isEditor)
		{
			if (!Input.GetMouseButton(0))
			{
				return false;
			}
		}
		else
		{
			if (Input.touchCount == 0)
			{
				return false;
			}
		}
		
		// This value is stored rounded with interval 1.0; the collision test below uses the
		// unrounded position.
		Vector3 currPos = GameUtil.RoundToNearestInterval(dec.sceneObject.transform.localPosition, 1.0f);
		lastUpdateRedHighlightPos = currPos;
		
		//make a dummy deco to collision check against
		{
			// The dummy is built once and then reused. It is a GameObject under
			// ParentOfAllPlaceableObjects that takes dec's place in setCollisions, so the real
			// decoration is not moved for the test.
			if (dummyDecorationToCheckForRedHighlight == null)
			{
				dummyDecorationToCheckForRedHighlight = new Decoration();			
				dummyDecorationToCheckForRedHighlight.toolData = new DecorationInfo();
				
				dummyDecorationToCheckForRedHighlight.sceneObject = new GameObject("_dummyDecorationToCheckForRedHighlight");
				dummyDecorationToCheckForRedHighlight.sceneObject.transform.parent = LayoutScript.Ref.ParentOfAllPlaceableObjects.transform;
			}
			
			// Copies dec's local x and z into pos (x, y) and back into the dummy's local position
			// at height 0: local (12.4, 0.7, -3.6) gives pos (12.4, -3.6) and a dummy position of
			// (12.4, 0, -3.6). rot and toolData are copied too, so the test uses dec's data.
			dummyDecorationToCheckForRedHighlight.pos = new Vector2(dec.sceneObject.transform.localPosition.x, dec.sceneObject.transform.localPosition.z);
			dummyDecorationToCheckForRedHighlight.rot = dec.rot;
			
			if (overridePos == true)
			{
				dummyDecorationToCheckForRedHighlight.pos = overridenPos;
			}
			Vector2 modifiedPos = dummyDecorationToCheckForRedHighlight.pos;
			dummyDecorationToCheckForRedHighlight.sceneObject.transform.localPosition = new Vector3(modifiedPos.x, 0.00f, modifiedPos.y);

			dummyDecorationToCheckForRedHighlight.toolData = dec.toolData;
		}

		//check dummy deco's collision
		bool passedCollisionCheck = false;
		
		if (customCollisionCheck == null)
		{
			passedCollisionCheck = LayoutScript.Ref.setCollisions(dummyDecorationToCheckForRedHighlight, true, true);
		}
		else
		{
			// A custom check gets dec's world position, not the dummy's, so overridenPos has no
			// effect on it.
			passedCollisionCheck = customCollisionCheck(dec.sceneObject.transform.position); 
		}
		

		//update the deco showing the search grid
		if (!passedCollisionCheck)
		{
			LayoutScript.TintGridGuide(dec.sceneObject, new Color(0.95f, 0, 0, 0.95f));
			lastUpdateRedHighlightResult = true;
		}
		else
		{
			lastUpdateRedHighlightResult = false;
		}

		return lastUpdateRedHighlightResult;
	}

	/// <summary>
	/// Toggles a path tile at the touch. The touch is rounded with interval 3 in world x and z. If
	/// its local x is below riverXForPaths + 3, it is pushed to that line and x is rounded again:
	/// with riverXForPaths 0 and local x 1.5, x becomes 3 before converting back.
	/// </summary>
	void UpdateEditPaths()
	{
		if (MainControlScript.Instance.TouchedWorld)
		{
			List<Decoration> pathsTouched = new List<Decoration>();
			Vector3 fingerTouchWorldPos = MainControlScript.Instance.fingerTouchPos[0];

			Vector3 rounded = fingerTouchWorldPos;
			rounded.x = GameUtil.RoundToNearestInterval(rounded.x, 3.0f);
			rounded.z = GameUtil.RoundToNearestInterval(rounded.z, 3.0f);
			Vector3 localOffset = LayoutScript.Ref.ParentOfAllPlaceableObjects.transform.InverseTransformPoint(rounded);
			if (localOffset.x < (LayoutScript.Ref.riverXForPaths + 3.0f))
			{
				localOffset.x = (LayoutScript.Ref.riverXForPaths + 3.0f);
				rounded = LayoutScript.Ref.ParentOfAllPlaceableObjects.transform.TransformPoint(localOffset);
				rounded.x = GameUtil.RoundToNearestInterval(rounded.x, 3.0f);
			}
			fingerTouchWorldPos = rounded;
			
			bool collided = false;
			//check the center path, and 8 surrounding paths
			for (int x = -1; x <= 1; x++)
			{
				// Samples the snapped point and its eight neighbours one unit away. Each call may
				// add what it finds to pathsTouched, and any call that returns true sets collided.
				for (int z = -1; z <= 1; z++)
				{
					Vector3 checkPos = fingerTouchWorldPos;
					checkPos.x += x;
					checkPos.z += z;
					if (LayoutScript.Ref.getDecorationsAtPos(checkPos, MainControlScript.Instance.decorations, pathsTouched))
					{
						collided = true;
					}
				}
			}
			
			if (collided == true)
			{
				// A hit with nothing collected lays a new path at the snapped point. Otherwise
				// only the first Path-type decoration found is removed; if none of them is a path
				// nothing changes, though the save below still runs.
				if(pathsTouched.Count == 0)
				{
					//add path
					GameObject newPathObj = LayoutScript.Ref.CreateDecoration("path", fingerTouchWorldPos);
					newPathObj.SendMessage("JustCreated");
					GameCenterHelper.UpdateAchievementData(GameCenterHelper.GameCenterAchivements.Roads);
				}
				else
				{
					//toggle off existing path
					foreach (Decoration d in pathsTouched)
					{
						if (d.toolData.type == DecorationInfo.DecorationType.Path)
						{
							d.sceneObject.SendMessage("LayoutDestroyObject", SendMessageOptions.DontRequireReceiver);
							LayoutScript.Ref.destroyObject(d.sceneObject);
							break;
						}
					}
				}

				MainControlScript.Save();
			}
		}
	}
	
	/// <summary>
	/// Holds TouchedWorld as seen in the last FixedUpdate spent in EditPaths. It is only written in
	/// that state, so on returning to EditPaths it still holds the value from the last frame there.
	/// </summary>
	bool pathsTouchedWorld;

	void FixedUpdate()
	{
		//update red highlights on selected deco
		if (currentEditDecoration != null)
		{
			// The flashing tint is applied only when no red tint was set this step.
			bool showing_red_highlight = UpdateCheckRedHighlight(currentEditDecoration, Vector2.zero, false, null);
			if (showing_red_highlight == false)
			{
				UpdateFlashyEditObject(this.CurrentEditObject);
			}
		}
		
		if (this.parkState == ParkSceneStates.EditPaths)
		{
			// A touch on the ground lays or takes away a tile once, as it starts.
			if (MainControlScript.Instance.TouchedWorld && !pathsTouchedWorld)
			{
				UpdateEditPaths();
			}
			pathsTouchedWorld = MainControlScript.Instance.TouchedWorld;
		}
		else if (this.parkState == ParkSceneStates.Edit)
		{
			//show/hide labels according to button state
			if (labelEdit_Sell && btnEdit_Sell)
			{
				// Each edit label follows its button's activeSelf, so hiding a button hides its
				// label; a missing label or button is skipped.
				labelEdit_Sell.gameObject.SetActive(btnEdit_Sell.gameObject.activeSelf);
			}
			if (labelEdit_Rotate && btnEdit_Rotate)
			{
				labelEdit_Rotate.gameObject.SetActive(btnEdit_Rotate.gameObject.activeSelf);
			}
			if (labelEdit_Cancel && btnEdit_Cancel)
			{
				labelEdit_Cancel.gameObject.SetActive(btnEdit_Cancel.gameObject.activeSelf);
			}
			if (labelEdit_Confirm && btnEdit_Confirm)
			{
				labelEdit_Confirm.gameObject.SetActive(btnEdit_Confirm.gameObject.activeSelf);
			}
			if (labelEdit_EditPaths && btnEdit_EditPaths)
			{
				labelEdit_EditPaths.gameObject.SetActive(btnEdit_EditPaths.gameObject.activeSelf);
			}
			if (labelEdit_Storage && btnEdit_Storage)
			{
				labelEdit_Storage.gameObject.SetActive(btnEdit_Storage.gameObject.activeSelf);
			}
			
			//move object around
			if (CurrentEditObject != null)
			{
				if (MainControlScript.Instance.TouchedWorld)
				{
					//double check that the touch pos is acutally colliding another deco, dont allow moving into the deep waters
					bool didTouchSomething = LayoutScript.Ref.getDecorationsAtPos(MainControlScript.Instance.fingerTouchPos[0], new List<Decoration>(), null);
					if (didTouchSomething == true)
					{
						// The object follows the touch point only where that point hits a
						// decoration; a true result from checkObjectMove then lights the cancel
						// button.
						CurrentEditObject.transform.position = MainControlScript.Instance.fingerTouchPos[0];
						
						if (LayoutScript.Ref.checkObjectMove(CurrentEditObject))
						{
							SetCancelEditButtonHighlighted(true);
						}
					}
				}
				else
				{
					// With no touch, any offset from preEditObjPos re-runs checkObjectMove on the
					// decoration and lights the cancel button on every step while the offset
					// remains.
					if (this.preEditObjPos != CurrentEditObject.transform.position)
					{
						LayoutScript.Ref.checkObjectMove(currentEditDecoration);
						SetCancelEditButtonHighlighted(true);
					}
				}
			}
			
			//sync up state of editstorage ui according to count of meals/barifam
			if (btnEdit_Storage && btnEdit_Storage.imageBtn && 
				btnEdit_Storage.imageBtn.target && btnEdit_Storage.imageBtn.target.color != GameUtil.ColorDisabled)
			{
				// The storage label and texture take their enabled colours unless the button, its
				// image or its target is missing, or the target already shows
				// GameUtil.ColorDisabled.
				if (labelEdit_Storage)
				{
					labelEdit_Storage.SetColorUI(editLabelColor);
				}
				if (textureEdit_Storage)
				{
					textureEdit_Storage.SetColorUI(Color.white);
				}
			}
			else
			{
				if (labelEdit_Storage)
				{
					labelEdit_Storage.SetColorUI(GameUtil.ColorDisabled);
				}
				if (textureEdit_Storage)
				{
					textureEdit_Storage.SetColorUI(GameUtil.ColorDisabled);
				}
			}
		}
		else if (this.parkState == ParkSceneStates.Visit)
		{
		    if (Plugins.currentFriendManager != null && CollectionAmount != null && CollectionTime != null)
		    {
		        // When collection is possible, the amount reads collected/reward quantity, such as
		        // "2/5". Otherwise the time until NextCollectTime on InternetChecker's clock is
		        // shown. Only one of the two texts is active at a time.
		        if (Plugins.currentFriendManager.CanCollect())
		        {
                    CollectionAmountText.SetActive(true);
                    CollectionTimeText.SetActive(false);
		            CollectionAmount.text = "" + Plugins.currentFriendManager.AmountCollected() + "/" + Plugins.m.friends_city_reward_quantity;
		            CollectionTime.text = "";
		        }
		        else
		        {
                    CollectionAmountText.SetActive(false);
                    CollectionTimeText.SetActive(true);
		            TimeSpan nextTime = Plugins.currentFriendManager.NextCollectTime() - InternetChecker.dateTimeNow;
		            CollectionTime.text = "" + FriendCollectionManager.GetFormattedTime(nextTime);
		            CollectionAmount.text = "";
		        }
		    }
		}
	}

	/// <summary>
	/// Task, craft and recurring-quest upkeep runs every frame in every state; the rest runs only
	/// in Normal state.
	/// </summary>
	void Update()
	{
		UpdateTasks();

		UpdateCraftItems();

		QuestManager.TryUpdateRecurringQuestPool();


		if (this.parkState == ParkSceneStates.Normal)
		{
			if (CameraModeButtons && CameraModeButtons.activeSelf == true)
			{
				CameraModeButtons.SetActive(false);
			}

			if (bTweenRepeate == true)
			{
				// Counts real time since prevTime, unaffected by time scale. Armed at 100 s with
				// an interval of 30, the tween replays on the first frame at or after 130 s.
				// bTweenRepeate is cleared, so the tween replays once per arming.
				var elapsed = Time.realtimeSinceStartup - prevTime;
				if (elapsed >= TweenRepeateIntervalSec)
				{
					prevTime = Time.realtimeSinceStartup;
					bTweenRepeate = false;
					PlayTween();
				}
			}
		}
	}
		
	/// <summary>
	/// Needs internet; without it, the method shows the connection notice and sends nothing. The
	/// Options metric goes out as soon as the offerwall is requested, not after its result. A
	/// successful result adds the reward to hard currency, saves, and logs the new balance.
	/// </summary>
	public void ShowOfferWall()
	{
		Debug.Log("Show Offer wall....");
		if (InternetChecker.m.hasInternet == false)
		{
			MainMenu.Ref.DisplayInternetConnectionRequired();
			return;
		}
		
		RGAdMediationManager.ShowOfferwallAd(AdsManager.MAIN_MENU_OFFERWALL,(RGAdMediationResult result) =>
			{
				RGPluginsLogs.Log("Offerwall Result :" + result.IsSuccess + ", Currency: " + result.CurrencyName + ", Reward: " + result.RewardAmount);
				if (result.IsSuccess == true)
				{
					MainControlScript.Instance.AdjustHardCurrency((int)result.RewardAmount);
					MainControlScript.Save();
					
					Plugins.m.sendStoreRGA("Ad_Reward",
					                     string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10}",
						"Offerwall", "", "", "", "", "", "", "",
						MainControlScript.Instance.PlayerXP,
						MainControlScript.Instance.PlayerLevel,
						"Source"
						),
						((int)MainControlScript.CurrencyTypes.HardCurrency).ToString(),
					                     ((int)result.RewardAmount).ToString (),
					                     MainControlScript.Instance.PlayerHardCurrency.ToString ());
				}
			});
		
		Plugins.m.sendRGA("Options",
		                  string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10}",
			"OfferWall", "", "", "", "", "", "", "",
			MainControlScript.Instance.PlayerXP,
			MainControlScript.Instance.PlayerLevel,
			""
			));
	}
	
	void OpenScreenShotMode()
	{
		Plugins.m.sendRGA("Options",
		                  string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10}",
			"Screenshot", "", "", "", "", "", "", "",
			MainControlScript.Instance.PlayerXP,
			MainControlScript.Instance.PlayerLevel,
			""
			));
		OpenMainMenuSlider();
		SetState(ParkSceneStates.Camera);
	}
		
	void ExitScreenShotMode()
	{
		SetState(ParkSceneStates.Normal);
	}
	
	void TakePicture()
	{
		if (mSnapshot == null)
		{
			// The screenshot component is looked up once under Camera.main and cached in
			// mSnapshot. If it is not found, nothing is taken and the next call searches again.
			Transform screenshotCamera = Camera.main.transform.FindChild("Screenshot Camera");
			if (screenshotCamera != null)
			{
				mSnapshot = screenshotCamera.GetComponent<TakeSnapShot>();
			}
		}
		
		if (mSnapshot != null)
		{
			if (CameraModeButtons)
			{
				CameraModeButtons.SetActive (false);
			}
			// The camera buttons stay hidden during capture and come back in FinishSnapShot
			// through OnScreenshotTaken.
			mSnapshot.OnScreenshotTaken = FinishSnapShot;
			mSnapshot.TakeSnap ();
		}
	}
	
	void FinishSnapShot()
	{
		if (CameraModeButtons)
		{
			CameraModeButtons.SetActive (true);
		}
	}

	/// <summary>
	/// For each reward the item defines under the suffixed name, such as "XP Reward_2" for suffix
	/// "_2", this clears the matching refresh flag. RefreshXP, RefreshSC and RefreshHC set the
	/// flags true again. A null item changes nothing.
	/// </summary>
	public void CheckHudRewards(ViewableItem item, string rewardsSuffix)
	{
		if (item != null)
		{
			if (item.Properties.Exists("XP Reward" + rewardsSuffix))
			{
				bRefreshXP = false;
			}
			if (item.Properties.Exists("Soft Currency Reward" + rewardsSuffix))
			{
				bRefreshSC = false;
			}
			if (item.Properties.Exists("Hard Currency Reward" + rewardsSuffix))
			{
				bRefreshHC = false;
			}
		}
	}

	/// <summary>
	/// Sets bRefreshXP and copies the staged XP text, bar fill and level text into the HUD.
	/// </summary>
	public void RefreshXP()
	{
		bRefreshXP = true;
		XPAmount.text = newXPStr;
		XPBar.fillAmount = newXPFill;
		LevelText.text = newLevelStr;
	}

	public void RefreshSC()
	{
		bRefreshSC = true;
		SoftCurrencyText.text = newSCStr;
	}
	
	public void RefreshHC()
	{
		bRefreshHC = true;
		HardCurrencyText.text = newHCStr;
	}

	public void RefreshHud()
	{
		RefreshXP();
		RefreshSC();
		RefreshHC();
	}
	
	/// <summary>
	/// Zooms the camera back from a character close-up to oldCamPos and oldCamLook. A second call
	/// is refused while zoomingCamera is set, and only OnFinishCamZoomOut clears it.
	/// </summary>
	public void DoCameraZoomOutFromCharacter(ddCharacter ddChar, NpcCameraSetting[] npcCamSettings, Action OnFinishCallback)
	{	
		if (this.zoomingCamera == true)
		{
			Debug.LogWarning("Already doing a camera zoom out from character");
			return;
		}
		
		this.zoomingCamera = true;
		
		//setup some in-scope variables for the onFinish code to work
		Transform cam = MainControlScript.Instance.CameraToDrag.transform;
		Vector3 desiredCamPos = oldCamPos;
		
		// Uses the setting whose name equals the character's Display Name, else the first one, so
		// npcCamSettings must not be empty.
		NpcCameraSetting camSetting = npcCamSettings[0];
		foreach (NpcCameraSetting npcSett in npcCamSettings)
		{
			if (npcSett.name == ddChar.data["Display Name"])
			{
				camSetting = npcSett;
				break;
			}
		}

		desiredCamPos = oldCamPos;
		transitionTime = camSetting.transitionTime;

		ConcessionScript[] concessionScripts = UnityEngine.Object.FindObjectsOfType<ConcessionScript>();
		foreach (ConcessionScript kiosk in concessionScripts) {
			kiosk.indicatorRoot.SetActive(true);
		}

		//function to handle transitioning the character back to normal state
		Action OnFinishCamZoomOut = delegate() {
			// Snaps the camera to the exact target, returns the camera and park to Normal, clears
			// zoomingCamera and then calls the caller's callback. It runs at once when DoNPCzoom
			// is off.
			cam.forward = oldCamLook;
			cam.position = desiredCamPos;
			MainControlScript.Instance.SetCamState(MainControlScript.CamState.Normal);
			MainControlScript.parkSceneController.SetState(ParkSceneStates.Normal);
			zoomingCamera = false;
			if (OnFinishCallback != null)
			{
				OnFinishCallback();
			}
		};
		
		//play closeup camera-out animation, followed by the callback that we're done
		{
			ddChar.gameObject.SendMessage("OnCloseUpCameraZoomOut");
		}
		
		if (MainControlScript.Instance.DoNPCzoom)
		{
			Vector3 moveStart = cam.position;
			
			Vector3 offset = (desiredCamPos - moveStart);

			
			//start an update timer to ease characters back to the exact center of the line
			float smooth = 0.0f;
			float time = 0.0f;
			float startDelay = 0.0f;
			this.InvokeRepeatingGPC(startDelay, camSetting.transitionTime, delegate()
			                   {
				//time progress in the montage with respect to the ease
				float timeProgress = (time/camSetting.transitionTime);
				// Stretches progress around the midpoint by zoomFudge before clamping. With
				// zoomFudge 1.5 and transitionTime 2, time 0.5 gives 0.25, then (0.25−0.5)·1.5+0.5
				// = 0.125. With zoomFudge 1.5 the move fits into 1/6 to 5/6 of the span and holds
				// still at both ends.
				timeProgress = ((timeProgress-0.5f) * zoomFudge) + 0.5f;
				timeProgress = Mathf.Clamp01(timeProgress);
				// After the ease, the position uses progress squared, so the move starts slower
				// than the ease alone.
				timeProgress = GameUtil.easeInOut(timeProgress);
				
				//position the camera
				cam.position = moveStart + (offset)*timeProgress*timeProgress;
				time += Time.deltaTime;
				
				//ease camera away from tilt
				Vector3 desiredCamForward = oldCamLook;
				if (timeProgress > 0.01f &&
				    timeProgress < 0.99f)
				{
					// Turning builds up only while the move is under way, with progress between
					// 0.01 and 0.99; after that, smooth keeps its last value.
					smooth += Time.deltaTime*1.0f;
				}
				smooth = Mathf.Clamp01(smooth);
				// Moves forward toward oldCamLook by smooth² of the gap, scaled by deltaTime·60 so
				// the rate matches a 60 fps frame. At 60 fps with smooth 0.5, a quarter of the gap
				// closes each frame.
				cam.forward = cam.forward + (desiredCamForward-cam.forward) * smooth * smooth * (Time.deltaTime/(1.0f/60.0f));
			});
			
			// Finishes at 1.01× transitionTime, just after the easing span; OnFinishCamZoomOut
			// then sets the exact position and look.
			this.InvokeGPC(startDelay + camSetting.transitionTime*1.01f, OnFinishCamZoomOut);
		}
		else
		{
			OnFinishCamZoomOut();
		}
		
		//bring back in the non bubble elements
		foreach (ParkWalkerScript pw in npcParkWalkers)
		{
			// Renderers come back right away, not after the zoom ends. Characters use
			// SetRenderersEnabled; other walkers have every child Renderer re-enabled.
			ddCharacter ddc = pw.GetComponent<ddCharacter>();
			if (ddc!=null)
			{
				ddc.SetRenderersEnabled(true);
			}
			else
			{
				var renderers = pw.GetComponentsInChildren<Renderer>();
				foreach (var render in renderers)
				{
					render.enabled = true;
				}
			}
		}

		//bring back in the decorations
		foreach (Decoration deco in mainControl.decorations)
		{
			if (deco.sceneObject != null)
			{
				var renderers = deco.sceneObject.GetComponentsInChildren<Renderer>();
				foreach (var render in renderers)
				{
					render.enabled = true;
				}
			}
		}
	}

	/// <summary>
	/// Builds Count and Limit for a building. Count is every decoration with this toolId. Limit is
	/// the Number of the table row with the highest Player Level not above the player's, or "0" if
	/// there is none. When Count has reached Limit and a higher row exists, "Next Level to Unlock
	/// More" holds the lowest such level. Rows 1→2, 5→4 and 10→6 at level 6 with 4 built give Limit
	/// 4 and next level 10. Without a table the result is empty.
	/// </summary>
	public SerializableSortedStrings GetBuildLimitData(ViewableItem building, List<ViewableItem> cachedPurchaseLimitPerLevelTable = null)
	{
		SerializableSortedStrings result = new SerializableSortedStrings();

		List<ViewableItem> PurchaseLimitPerLevelTable = cachedPurchaseLimitPerLevelTable;

		// A passed table skips the Group_PlayerLevelToBuildCap_ lookup; null means the table is
		// looked up.
		if (cachedPurchaseLimitPerLevelTable == null)
		{
			PurchaseLimitPerLevelTable = GenericEditor.GetGroup("Group_PlayerLevelToBuildCap_" + building.ID);
		}

		if (PurchaseLimitPerLevelTable != null)
		{
			//filter for placed buildings of same type as building
			var visibleDecs = MainControlScript.Instance.decorations.Where (entry => {
				return entry.toolId == building.ID;
			});
			//then count those buildings, and get the appropriate limits available for the building for this player level
			int countOfBuildingsOfThisType = visibleDecs.Count();

			ViewableItem viableCap_item = null;
			ViewableItem higherCap_item = null;
			foreach (ViewableItem capLevelEntry in PurchaseLimitPerLevelTable)
			{
				if (capLevelEntry["Player Level"].Int() <= MainControlScript.Instance.PlayerLevel)
				{
					if (viableCap_item == null || capLevelEntry["Player Level"].Int() > viableCap_item["Player Level"].Int())
					{
						viableCap_item = capLevelEntry;
					}
				}
				else
				{
					if (higherCap_item == null || capLevelEntry["Player Level"].Int() < higherCap_item["Player Level"].Int())
					{
						higherCap_item = capLevelEntry;
					}
				}
			}
			string viableCapString = viableCap_item != null ? viableCap_item["Number"] : "0";

			result.Add(new string[] { "Count", countOfBuildingsOfThisType.ToString(), "Limit", viableCapString });

			if (countOfBuildingsOfThisType >= viableCapString.Int() &&
			    higherCap_item != null)
			{
				result.Add("Next Level to Unlock More", higherCap_item["Player Level"]);
			}
		}
		return result;
	}

	/// <summary>
	/// Only tween group 5 is handled. After the forward play, it waits starter_pack_anim_stay_sec
	/// seconds (10 when that value is not positive) and then plays the tween back through Invoke.
	/// </summary>
	public void OnTweenFinished(UITweener tween)
	{
		if (tween.tweenGroup == 5)
		{
			starterTween = tween;
			
			int starterPackAnimStaySec = RGPlugins.PluginsManager.GetVariableValue<int>("starter_pack_anim_stay_sec");
			if (starterPackAnimStaySec <= 0)
			{
				starterPackAnimStaySec = 10;//default value
			}
			
			Invoke("PlayTweenReverse", starterPackAnimStaySec);
		}
	}
		
	public void OnTweenReverseFinished(UITweener tween)
	{
		Debug.Log("OnTweenReverseFinished " + tween.tweenGroup);
		// With repeats left and group 5, this arms the replay that Update waits for. With none
		// left, the starter-pack button is hidden whatever the group.
		if (TweenRepeateCount > 0)
		{
			if (tween.tweenGroup == 5)
			{
				bTweenRepeate = true;
				prevTime = Time.realtimeSinceStartup;
			}
		}
		else
		{
			StarterPackAnimButton.SetActive(false);
			bTweenRepeate = false;
		}
	}

	/// <summary>
	/// Each reverse play uses up one repeat, floored at 0. With TweenRepeateCount 2, the button
	/// runs two forward-and-back cycles: the first reverse leaves 1 and arms a replay, and the
	/// second leaves 0 and hides the button.
	/// </summary>
	public void PlayTweenReverse()
	{
		if (starterTween != null)
		{
			//Call tween when repeate
			TweenRepeateCount--;
			if(TweenRepeateCount < 0)
			{
				TweenRepeateCount = 0;
			}
			bTweenRepeate = false;
			starterTween.callWhenFinished = "OnTweenReverseFinished";
			starterTween.Play(false);
		}
	}

	public void PlayTween()
	{
		bTweenRepeate = false;
		if (starterTween != null)
		{
			starterTween.callWhenFinished = "OnTweenFinished";
			starterTween.Play(true);
		}
	}

	public void ResetTween()
	{
		bTweenRepeate = true;
		prevTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// The reverse play here also uses up a repeat. The purchase starts only when the checked
	/// item's quantity is 0 or less; otherwise the button is simply hidden.
	/// </summary>
	private void OpenStarterPack()
	{	
		Debug.Log("OpenStarterPack() ");
		PlayTweenReverse();
		//continue shopping if the starter pack character is not in inventory
		if( Inventory.GetItemQuantity(Plugins.m.JohnLukeId) <= 0)
		{
			string name = "com.seldetro.duckdynasty.starterpack01a";
			Plugins.m.purchaseIAP (name, OnIapSuccessCallbackStartPack, 
				OnIapCanceledCallback, 
				OnIapFailedCallback);

		}
		else
		{
			//remove tween if character on inventoty
			StarterPackAnimButton.SetActive(false);
			bTweenRepeate = false;
		}
	}

	/// <summary>
	/// A finished purchase hides the button, stops replays, clears the notice and unlocks the
	/// Starter Pack data from Group_Buildings under the purchase id.
	/// </summary>
	public void OnIapSuccessCallbackStartPack(string id, bool didVerify, bool realPurchase)
	{
		//remove tween and unlock starter pack
		Debug.Log("OnIapSuccessCallback() ");
		
		StarterPackAnimButton.SetActive(false);
		bTweenRepeate = false;		
		MainControlScript.parkSceneController.NoticeMenu.SetMessage ("", 9999);
		UnlockStarterPack (StoreMenuScript.GetPackDataFromName ("Starter Pack", "Group_Buildings"), id);
	}

	public void OnIapSuccessCallback(string id, bool didVerify, bool realPurchase)
	{
		Debug.Log("OnIapSuccessCallback() ");
		// ResetTween re-arms the replay so the button animates again. Cancel and failure do the
		// same and also notify StoreMenuScript.Ref when it exists.
		ResetTween();		
		MainControlScript.parkSceneController.NoticeMenu.SetMessage ("", 9999);
	}

	public void OnIapCanceledCallback(string id)
	{
		Debug.Log("OnIapCanceledCallback() ");
		ResetTween();
		if (StoreMenuScript.Ref != null)
		{
			StoreMenuScript.Ref.OnIapCanceledCallback(id);
		}
	}

	public void OnIapFailedCallback(string errorMsg)
	{
		Debug.Log("OnIapCanceledCallback() ");
		ResetTween();
		if (StoreMenuScript.Ref != null)
		{
			StoreMenuScript.Ref.OnIapFailedCallback(errorMsg);
		}
	}
}
