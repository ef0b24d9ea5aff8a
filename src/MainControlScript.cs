using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The player's state: level, XP, currencies and the park's records. Awake loads it from the save
/// (a new game starts with the general settings' values); SaveNow writes it back through Client.
/// Save only marks it, so all the changes of one frame are written once, at the end of the frame.
/// </summary>
public class MainControlScript : MonoBehaviour
{
	public enum CurrencyTypes { XP = 0, SoftCurrency = 1, EventCurrency = 2, HardCurrency = 3 }
	public enum CamState { Normal, NoControl }
	public static MainControlScript Instance;
	public static ParkSceneScript parkSceneController;
	// Runs once for each level gained, with PlayerLevel already at that level.
	public static Action OnPlayerLevelUp;
	static bool saveQueued;

	public int PlayerLevel;
	// All the XP gained; reaching the next level's "XP Required" moves up to it.
	public int PlayerXP;
	public int PlayerSoftCurrency;
	public int PlayerHardCurrency;
	public bool MusicOn = true;
	public float maxCamRange;
	public bool DoNPCzoom;
	public bool TouchedWorld;
	public Vector3[] fingerTouchPos = new Vector3[1];
	public GameObject CameraDragPlane;
	public GameObject LandExpansionCamera;
	public Camera CameraToDrag;
	public CamState camState;
	public ClickControllerScript lastClicked;
	public GameInputClass GameInput;
	public List<Decoration> decorations;
	public List<ConcessionData> concessionDatas;
	public List<CraftItem> craftItems;
	public List<Quest> quests;
	public List<TaskData> taskDatas;
	bool dragging;
	Vector3 dragHold;

	void Awake()
	{
		Instance = this;
		ViewableItem settings = ToolHelper.generalSettings;
		PlayerLevel = Client.GetInt("PlayerLevel", settings["Starting Level"].Int());
		PlayerXP = Client.GetInt("PlayerXP", settings["Starting XP"].Int());
		PlayerSoftCurrency = Client.GetInt("PlayerSoftCurrency", settings["Starting Soft Currency"].Int());
		PlayerHardCurrency = Client.GetInt("PlayerHardCurrency", settings["Starting Hard Currency"].Int());
		// The park reads this option without a default, so a new game gets full volume here.
		Client.GetFloat("Options_MusicVol", 1f);

		decorations = LoadRecords("Decorations", Decoration.Deserialize);
		concessionDatas = LoadRecords("ConcessionDatas", ConcessionData.Deserialize);
		craftItems = LoadRecords("CraftItems", CraftItem.Deserialize);
		quests = LoadRecords("Quests", Quest.Deserialize);
		taskDatas = LoadRecords("TaskDatas", TaskData.Deserialize);
		// A new game's recurring quests start one interval from now.
		QuestManager.nextTimeToUpdateRecurringQuestPool = new DateTime(long.Parse(Client.GetString("NextRecurringQuestTime", InternetChecker.dateTimeNow.Ticks.ToString())));
	}

	// A loaded park shows what depends on the level (the starter pack, Visit and AccountInfo
	// buttons) as a level change would.
	void Start()
	{
		UpdateHud(0);
	}

	void LateUpdate()
	{
		MoveCamera();
		if (saveQueued)
		{
			SaveNow();
		}
	}

	public static void Save()
	{
		saveQueued = true;
	}

	public static void SaveNow()
	{
		saveQueued = false;
		MainControlScript mc = Instance;
		Client.SetInt("PlayerLevel", mc.PlayerLevel);
		Client.SetInt("PlayerXP", mc.PlayerXP);
		Client.SetInt("PlayerSoftCurrency", mc.PlayerSoftCurrency);
		Client.SetInt("PlayerHardCurrency", mc.PlayerHardCurrency);
		Client.SetString("Decorations", string.Join("\n", mc.decorations.Select(entry => entry.Serialize())));
		Client.SetString("ConcessionDatas", string.Join("\n", mc.concessionDatas.Select(entry => entry.Serialize())));
		Client.SetString("CraftItems", string.Join("\n", mc.craftItems.Select(entry => entry.Serialize())));
		Client.SetString("Quests", string.Join("\n", mc.quests.Select(entry => entry.Serialize())));
		Client.SetString("TaskDatas", string.Join("\n", mc.taskDatas.Select(entry => entry.Serialize())));
		Client.SetString("NextRecurringQuestTime", QuestManager.nextTimeToUpdateRecurringQuestPool.Ticks.ToString());
		Client.Ref.Save();
	}

	// A list is saved as one value, a record (its Serialize string, without newlines) per line.
	static List<T> LoadRecords<T>(string key, Func<string, T> deserialize)
	{
		string saved = Client.GetString(key, string.Empty);
		return saved.Length == 0 ? new List<T>() : saved.Split('\n').Select(deserialize).ToList();
	}

	/// <summary>
	/// The XP that takes a player of this level to the next one (its "XP Required" in the data's
	/// level table); 0 at the table's last level.
	/// </summary>
	public static int XPForNextLevel(int level)
	{
		ViewableItem next = GenericEditor.GetGroup("Group_Levels").FirstOrDefault(item => item["Level"].Int() == level + 1);
		return next != null ? next["XP Required"].Int() : 0;
	}

	void UpdateHud(int oldLevel)
	{
		if (!parkSceneController)
		{
			return;
		}
		parkSceneController.UpdateXP(PlayerXP, XPForNextLevel(PlayerLevel));
		parkSceneController.UpdateLevel(PlayerLevel, oldLevel);
		parkSceneController.UpdateSoftCurrency(PlayerSoftCurrency);
		parkSceneController.UpdateHardCurrency(PlayerHardCurrency);
	}

	public void AdjustHardCurrency(int amount)
	{
		AdjustCurrency(amount, CurrencyTypes.HardCurrency, false);
	}

	public void AdjustSoftCurrency(int amount)
	{
		AdjustCurrency(amount, CurrencyTypes.SoftCurrency, false);
	}

	public void AdjustXP(int amount)
	{
		int oldLevel = PlayerLevel;
		PlayerXP += amount;
		for (int needed = XPForNextLevel(PlayerLevel); needed > 0 && PlayerXP >= needed; needed = XPForNextLevel(PlayerLevel))
		{
			PlayerLevel++;
			if (OnPlayerLevelUp != null)
			{
				OnPlayerLevelUp();
			}
		}
		UpdateHud(oldLevel);
	}

	/// <summary>
	/// Adds amount (negative to spend). A balance that would go below zero is refused: false, and
	/// nothing changes.
	/// </summary>
	public bool AdjustCurrency(int amount, MainControlScript.CurrencyTypes type, bool allowNegative)
	{
		if (type == CurrencyTypes.XP)
		{
			AdjustXP(amount);
			return true;
		}
		int balance = GetCurrency(type) + amount;
		if (balance < 0 && !allowNegative)
		{
			return false;
		}
		if (type == CurrencyTypes.SoftCurrency)
		{
			PlayerSoftCurrency = balance;
		}
		else if (type == CurrencyTypes.HardCurrency)
		{
			PlayerHardCurrency = balance;
		}
		UpdateHud(PlayerLevel);
		return true;
	}

	public bool AdjustCurrency(int amount, string eventCurrencyId, bool allowNegative)
	{
		int balance = GetCurrency(eventCurrencyId) + amount;
		if (balance < 0 && !allowNegative)
		{
			return false;
		}
		Client.SetInt("EventCurrency_" + eventCurrencyId, balance);
		return true;
	}

	public int GetCurrency(MainControlScript.CurrencyTypes type)
	{
		switch (type)
		{
			case CurrencyTypes.XP: return PlayerXP;
			case CurrencyTypes.SoftCurrency: return PlayerSoftCurrency;
			case CurrencyTypes.HardCurrency: return PlayerHardCurrency;
			default: return 0;
		}
	}

	// Event currencies are kept in the save itself, one value per event currency item.
	public int GetCurrency(string eventCurrencyId)
	{
		return Client.GetInt("EventCurrency_" + eventCurrencyId, 0);
	}

	public bool CheckCurrency(int cost, MainControlScript.CurrencyTypes type)
	{
		return GetCurrency(type) >= cost;
	}

	public bool CheckCurrency(int cost, string eventCurrencyId)
	{
		return GetCurrency(eventCurrencyId) >= cost;
	}

	public void SetCamState(MainControlScript.CamState s)
	{
		camState = s;
	}

	/// <summary>
	/// In Normal the player moves the camera; NoControl holds it. The pointer held on the ground
	/// (pressed on no click target, with no object being edited) keeps the ground point it took hold
	/// of under it; two touches pinch the camera along its view, 10 to maxCamRange from the ground
	/// point at the centre of the view.
	/// </summary>
	void MoveCamera()
	{
		Transform cam = CameraToDrag.transform;
		if (camState == CamState.Normal && Input.touchCount == 2)
		{
			Touch a = Input.GetTouch(0), b = Input.GetTouch(1);
			float range = -cam.position.y / cam.forward.y;
			float zoomed = Mathf.Clamp(range * Vector2.Distance(a.position - a.deltaPosition, b.position - b.deltaPosition) / Vector2.Distance(a.position, b.position), 10f, maxCamRange);
			cam.position = cam.position + cam.forward * (range - zoomed);
		}
		else if (camState == CamState.Normal && TouchedWorld)
		{
			if (!dragging)
			{
				dragging = lastClicked == null && !(parkSceneController && parkSceneController.CurrentEditObject);
				dragHold = fingerTouchPos[0];
			}
			else
			{
				cam.position = cam.position + new Vector3(dragHold.x - fingerTouchPos[0].x, 0f, dragHold.z - fingerTouchPos[0].z);
			}
		}
		else
		{
			dragging = false;
		}
	}

	public bool checkOnScreen(Vector3 pos)
	{
		Vector3 screen = CameraToDrag.WorldToScreenPoint(pos);
		return screen.z > 0f && screen.x >= 0f && screen.x <= Screen.width && screen.y >= 0f && screen.y <= Screen.height;
	}

	/// <summary>
	/// Moves the camera sideways until the ground point at the centre of its view is pos. (Its one
	/// caller passes true for both flags; the move does not depend on them.)
	/// </summary>
	public void camLookHere(Vector3 pos, bool a, bool b)
	{
		Transform cam = CameraToDrag.transform;
		Vector3 lookAt = cam.position + cam.forward * (-cam.position.y / cam.forward.y);
		cam.position = cam.position + new Vector3(pos.x - lookAt.x, 0f, pos.z - lookAt.z);
	}
}
