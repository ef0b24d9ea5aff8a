using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using RGPlugins;

/// <summary>
/// The player's own park and the cities visited from it. In the own park (IsOwnScene) it saves the
/// progress and shows its popups. It lives across the park's reloads: its select-map screen lists
/// the cities the server gives, and choosing one reloads the park from that city's save.
/// </summary>
public class RG_AsyncMenu : MonoBehaviour
{
	public enum eLevelType { OwnLevel, MavisLevel, DracLevel, FriendLevel }
	public enum eMenuScreens { None, SelectMapScreen }
	public static RG_AsyncMenu Instance;
	public static bool IsInReload;
	public bool IsOwnScene = true;
	public RG_AsyncMenu.eLevelType LevelType;
	public GameObject selectMapScreen;
	// Hidden; copied once for each city listed.
	public GpcBtn cityTemplate;
	List<GameObject> cityEntries = new List<GameObject>();

	void Awake()
	{
		// The copy that a reloaded park brings goes at once, before anything on it wakes.
		if (Instance)
		{
			DestroyImmediate(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// In the own park the save also goes to the server; a visited city's save is never sent.
	public void TrySaveAndUpdate(bool force)
	{
		MainControlScript.SaveNow();
		if (IsOwnScene)
		{
			AsyncServer.UploadSave(Client.Ref.GetSavedData());
		}
	}

	public void ConfigurePopup(string message, string title)
	{
		MessagePopupMenu.Ref.OpenMenu(title, message);
	}

	public void ShowScreen(RG_AsyncMenu.eMenuScreens screen)
	{
		selectMapScreen.SetActive(screen == eMenuScreens.SelectMapScreen);
		if (screen != eMenuScreens.SelectMapScreen)
		{
			return;
		}

		foreach (GameObject entry in cityEntries)
		{
			Destroy(entry);
		}
		cityEntries.Clear();
		cityTemplate.SetActive(true);
		foreach (AsyncServer.City city in AsyncServer.GetFriendCities())
		{
			AddCity(city.id, city.name, eLevelType.FriendLevel, city.saveData);
		}
		AddCity(Plugins.m.name_mavis_level, Plugins.m.name_mavis_level, eLevelType.MavisLevel, AsyncServer.GetLevelData(Plugins.m.name_mavis_level));
		AddCity(Plugins.m.name_drac_level, Plugins.m.name_drac_level, eLevelType.DracLevel, AsyncServer.GetLevelData(Plugins.m.name_drac_level));
		cityTemplate.SetActive(false);
		cityTemplate.transform.parent.GetComponent<UIGrid>().repositionNow = true;
	}

	void AddCity(string cityID, string cityName, eLevelType levelType, string saveData)
	{
		Transform entry = cityTemplate.transform.CopyNGUI();
		entry.name = cityID;
		entry.FindRecursive("Label").SetText(cityName);
		entry.GetComponent<GpcBtn>().OnClickCallback = btn => Visit(cityID, levelType, saveData);
		cityEntries.Add(entry.gameObject);
	}

	// The city's collection state is read now, from the own save, before the city's save replaces it.
	void Visit(string cityID, eLevelType levelType, string saveData)
	{
		if (levelType == eLevelType.MavisLevel)
		{
			Client.willieLevelData = saveData;
		}
		else if (levelType == eLevelType.DracLevel)
		{
			Client.philLevelData = saveData;
		}
		else
		{
			Client.friendLevelData = saveData;
		}
		LevelType = levelType;
		IsOwnScene = false;
		Plugins.currentFriendManager = FriendCollectionManager.GetFriendManager(cityID);
		RG_PopUp.Ref.Close();
		ReloadGame(null);
	}

	public void ReloadGame(object arg)
	{
		StartCoroutine(Reload());
	}

	// Runs a frame later, once the caller has set the level (VisitOwnScene sets it after calling
	// ReloadGame). Client's holder is dropped so that Client.Ref loads the level's save. In a city
	// the park enters Visit; back home the collected reward is granted and saved.
	IEnumerator Reload()
	{
		yield return null;
		IsInReload = true;
		DestroyImmediate(FindObjectOfType<ClientScript>().gameObject);
		// The park never removes its back-key handler; the reloaded park adds its own.
		GameInputClass.OnGetEscapeKeyUp = null;
		Application.LoadLevel("Park");
		IsInReload = false;
		while (!ParkSceneScript.m.loadedPark)
		{
			yield return null;
		}
		if (IsOwnScene)
		{
			Plugins.currentFriendManager = null;
			FriendCollectionManager.GiveRewards();
		}
		else
		{
			ParkSceneScript.m.SetState(ParkSceneScript.ParkSceneStates.Visit);
		}
	}
}
