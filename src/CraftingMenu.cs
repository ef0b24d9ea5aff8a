using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Menu of a crafting building (kitchen, workshops): one row per item the building type can
/// craft, each starting that item's timer. A finished item waits in the inventory until the
/// building's tap consumes it for its rewards.
/// </summary>
public class CraftingMenu : MenuScript
{
	public static CraftingMenu Ref;
	public Action<CraftItem> OnConsumedRecipe;
	
	UILabel TitleText;
	Transform uiItemTemplate;
	List<Transform> uiItems = new List<Transform>();
	
	void Awake()
	{
		Ref = this;
		TitleText = transform.FindRecursive("TitleText").label();
		uiItemTemplate = transform.FindRecursive("Craft Item Template");
		uiItemTemplate.SetActive(false);
	}
	
	/// <summary>
	/// The items of Group_CraftItems whose "Building Type" is the given one.
	/// </summary>
	public static List<ViewableItem> GetItems(string buildingType)
	{
		return GenericEditor.GetGroup("Group_CraftItems").Where(entry => entry["Building Type"] == buildingType).ToList();
	}
	
	/// <summary>
	/// The first item of the building type that is crafted and not yet consumed, or null.
	/// </summary>
	public ViewableItem GetCraftItemWhichCanGiveRewards(string buildingType)
	{
		return GetItems(buildingType).FirstOrDefault(entry => Inventory.GetItemQuantity(entry.ID) > 0);
	}
	
	public void OpenMenu(SerializableSortedStrings buildingData)
	{
		TitleText.text = buildingData["Display Name"];
		
		foreach (Transform item in uiItems)
		{
			Destroy(item.gameObject);
		}
		uiItems.Clear();
		
		// The template is shown only while it is copied.
		uiItemTemplate.SetActive(true);
		foreach (ViewableItem item in GetItems(buildingData["Building Type"]))
		{
			Transform row = uiItemTemplate.CopyNGUI();
			row.name = item["Display Name"];
			row.FindRecursive("Name").SetText(item["Display Name"]);
			
			// A row whose item is being crafted shows the time left instead of its craft button.
			CraftItem craftItem = MainControlScript.Instance.craftItems.FirstOrDefault(entry => entry.ID == item.ID);
			bool crafting = craftItem != null && craftItem.onTimer;
			float minutes = crafting ? (float)((DateTime)craftItem.finishTime - InternetChecker.dateTimeNow).TotalMinutes : item["Minutes to Complete"].Float();
			row.FindRecursive("Time").SetText(GameUtil.FormatTimeSpan(minutes));
			
			GpcBtn craftButton = row.FindRecursive("CraftButton").GetComponent<GpcBtn>();
			craftButton.OnClickCallback = CraftButton;
			craftButton.data = item;
			craftButton.SetActive(!crafting);
			uiItems.Add(row);
		}
		uiItemTemplate.SetActive(false);
		uiItemTemplate.parent.GetComponent<UIGrid>().repositionNow = true;
		
		OpenMenu();
	}
	
	/// <summary>
	/// Starts the row's item crafting for its "Minutes to Complete", then closes the menu.
	/// </summary>
	void CraftButton(GpcBtn btn)
	{
		ViewableItem item = btn.data as ViewableItem;
		CraftItem craftItem = MainControlScript.Instance.craftItems.FirstOrDefault(entry => entry.ID == item.ID);
		if (craftItem == null)
		{
			craftItem = new CraftItem();
			craftItem.ID = item.ID;
			MainControlScript.Instance.craftItems.Add(craftItem);
		}
		craftItem.onTimer = true;
		craftItem.timerType = "Crafting";
		craftItem.finishTime = new DateTimeWrapper(InternetChecker.dateTimeNow.AddMinutes(item["Minutes to Complete"].Float()));
		MainControlScript.Save();
		CloseButton();
	}
	
	/// <summary>
	/// Takes one crafted item out of the inventory, grants its rewards at the building and tells
	/// the listeners (quest objectives) that it was consumed.
	/// </summary>
	public void ConsumeCraftItemRewards(ViewableItem craftItem, ConcessionScript source)
	{
		Inventory.IncrementItemQuantity(craftItem.ID, -1);
		SplashDooberScript.QueueSplashDoobers(Rewards.GiveRewards(craftItem), source.gameObject);
		
		// An item that came from a reward, not from crafting, has no record of its own.
		CraftItem consumed = MainControlScript.Instance.craftItems.FirstOrDefault(entry => entry.ID == craftItem.ID) ?? new CraftItem { ID = craftItem.ID };
		if (OnConsumedRecipe != null)
			OnConsumedRecipe(consumed);
		MainControlScript.Save();
	}
}
