using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A park character: made from its data, walked by its ParkWalkerScript, busy while it has a task,
/// with a badge over its head for a task or an available quest. A tap on it collects its finished
/// task, shows the running one, offers its quest, or opens its tasks menu.
/// </summary>
public class ddCharacter : MonoBehaviour
{
	public static bool clickable = true;

	public ViewableItem data;
	public ddBuilding myBuilding;
	public ParkWalkerScript npcWalkScript;
	public bool thisClickable = true;
	public bool modelActive = true;
	public ddCharacterModel model;
	public Collider secondaryCollider;
	public bool unlocked;
	public List<ViewableItem> questToolData;
	public Action<ddCharacter> OnClickReleasedCallback;
	public UISprite badge;

	ddCharState state;
	ClickControllerScript ccs;

	/// <summary>
	/// Builds the character the data names at pos: its model (clips from "Animation Clips", e.g.
	/// "Idle=2,Walk=1" as name=seconds, and the prop nodes), tap collider, walker and badge; the
	/// quests of "Group_Quests_" + id; and lists it in the park.
	/// </summary>
	public static ddCharacter SpawnCharacter(string id, Vector3 pos, Quaternion rot)
	{
		ViewableItem item = GenericEditor.GetItem(id);
		GameObject go = new GameObject(item["Display Name"]);
		// Not an obstacle: the close-up hides what stands in front of the camera on the obstacle and default layers.
		go.layer = LayerMask.NameToLayer("Characters");
		go.transform.position = pos;
		go.transform.rotation = rot;

		GameObject modelGo = new GameObject("Model");
		modelGo.transform.parent = go.transform;
		modelGo.transform.localPosition = Vector3.zero;
		Animation anim = modelGo.AddComponent<Animation>();
		foreach (string clip in item["Animation Clips"].Split(','))
		{
			string[] c = clip.Split('=');
			anim.AddClip(new AnimationClip { name = c[0], length = c[1].Float() }, c[0]);
		}
		modelGo.AddComponent<MeshRenderer>();
		new GameObject("PROP_NODE").transform.parent = modelGo.transform;
		new GameObject("PROP_NODE2").transform.parent = modelGo.transform;

		ddCharacter ch = go.AddComponent<ddCharacter>();
		ch.data = item;
		ch.model = modelGo.AddComponent<ddCharacterModel>();
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, 1f, 0f);
		box.size = new Vector3(1f, 2f, 1f);
		ch.secondaryCollider = box;
		ch.ccs = go.AddComponent<ClickControllerScript>();
		// A tap on a character standing before a building is the character's.
		ch.ccs.priority = 2f;
		go.AddComponent<AstarAIScript>();
		ch.npcWalkScript = go.AddComponent<ParkWalkerScript>();
		ch.npcWalkScript.walkSpeed = item["Walk Speed"].Float();
		ch.npcWalkScript.runSpeed = item["Run Speed"].Float();

		ch.badge = new GameObject("Badge").AddComponent<UISprite>();
		ch.badge.transform.parent = go.transform;
		ch.badge.transform.localPosition = new Vector3(0f, 2.5f, 0f);
		ch.badge.gameObject.SetActive(false);

		List<ViewableItem> quests = GenericEditor.GetGroup("Group_Quests_" + id);
		if (quests != null)
			ch.questToolData = quests.Select(entry => GenericEditor.GetItem(entry["Pointer"])).ToList();

		ParkSceneScript.m.ddCharacters.Add(ch);
		ParkSceneScript.m.npcParkWalkers.Add(ch.npcWalkScript);
		return ch;
	}

	/// <summary>
	/// A loaded task of this character gets its character back, and a running one its behaviour.
	/// </summary>
	void Start()
	{
		MainControlScript.parkSceneController.OnTaskFinished += OnTaskChanged;
		MainControlScript.parkSceneController.OnTaskCollectedCallback += OnTaskChanged;

		TaskData task = GetTask();
		if (task != null)
		{
			task.ddChar = this;
			if (task.inProgress)
				TasksMenuScript.StartTaskBehaviour(task);
		}
		RefreshUI();
	}

	void Update()
	{
		if (ccs.state == ClickControllerScript.ClickStates.Released && clickable && thisClickable
			&& MainControlScript.parkSceneController.parkState == ParkSceneScript.ParkSceneStates.Normal)
		{
			if (OnClickReleasedCallback != null)
				OnClickReleasedCallback(this);
			OnTapped();
		}
		ccs.state = ClickControllerScript.ClickStates.Idle;
	}

	void OnTapped()
	{
		TaskData task = GetTask();
		Quest quest = QuestManager.GetAvailableQuest(data.ID);
		if (task != null && !task.inProgress)
			MainControlScript.parkSceneController.OnTaskCollected(task);
		else if (task != null)
			TaskInProgressMenu.Ref.OpenMenu(task);
		else if (quest != null)
			QuestManager.AcceptQuest(quest);
		else if (unlocked)
			MainControlScript.parkSceneController.TaskMenu.OpenMenu(this);
		RefreshUI();
	}

	void OnTaskChanged(TaskData task)
	{
		if (task.charID == data.ID)
			RefreshUI();
	}

	TaskData GetTask()
	{
		return MainControlScript.Instance.taskDatas.FirstOrDefault(entry => entry.charID == data.ID);
	}

	public void SetState(ddCharState s, object p2 = null)
	{
		state = s;
	}

	public bool IsDoingTask()
	{
		return GetTask() != null;
	}

	public void SetModelActive(bool a)
	{
		modelActive = a;
		model.gameObject.SetActive(a);
	}

	public void SetRenderersEnabled(bool e)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			r.enabled = e;
		badge.enabled = e;
	}

	/// <summary>
	/// Unlocked means owned (inventory); the badge shows a finished or running task, else an
	/// available quest.
	/// </summary>
	public void RefreshUI()
	{
		unlocked = Inventory.GetItemQuantity(data.ID) > 0;
		TaskData task = GetTask();
		string icon = null;
		if (task != null)
			icon = task.inProgress ? "task in progress" : "task ready";
		else if (unlocked && QuestManager.GetAvailableQuest(data.ID) != null)
			icon = "quest available";
		badge.gameObject.SetActive(icon != null);
		if (icon != null)
			badge.spriteName = icon;
	}

	void OnCloseUpCameraZoomIn()
	{
		npcWalkScript.AstarScript.movementEnabled = false;
		badge.enabled = false;
	}

	void OnCloseUpCameraZoomOut()
	{
		npcWalkScript.AstarScript.movementEnabled = true;
		badge.enabled = true;
	}

	public void Destroy()
	{
		ParkSceneScript park = MainControlScript.parkSceneController;
		park.OnTaskFinished -= OnTaskChanged;
		park.OnTaskCollectedCallback -= OnTaskChanged;
		park.ddCharacters.Remove(this);
		park.npcParkWalkers.Remove(npcWalkScript);
		Destroy(gameObject);
	}
}
