using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The store. Its items tab lists the buildings and decorations that have a price, each row its name
/// and price or what locks it (a higher "Level Unlocked", or the build cap of
/// Group_PlayerLevelToBuildCap_<id> until the level that raises it); buying one hands it to the
/// park (LastBoughtDecor, ParkSceneScript.ConfirmEditButton) to be paid for and placed. Its currency
/// tab lists the in-app packs of one currency (Group_CurrencyPacks).
/// </summary>
public class StoreMenuScript : MenuScript
{
	public enum StoreCategories { decorations }
	public static StoreMenuScript Ref;
	public StoreItemData LastBoughtDecor;

	Transform itemsTab;
	Transform currencyTab;
	Transform uiItemTemplate;
	Transform uiPackTemplate;
	List<Transform> uiItems = new List<Transform>();

	void Awake()
	{
		Ref = this;
		itemsTab = transform.FindRecursive("ItemsTab");
		currencyTab = transform.FindRecursive("CurrencyTab");
		uiItemTemplate = transform.FindRecursive("Store Item Template");
		uiPackTemplate = transform.FindRecursive("Currency Pack Template");
		uiItemTemplate.SetActive(false);
		uiPackTemplate.SetActive(false);
	}

	public static ViewableItem GetPackDataFromName(string name, string group)
	{
		return GenericEditor.GetGroup(group).FirstOrDefault(entry => entry["Display Name"] == name);
	}

	public override void OpenMenu()
	{
		ShowTab(itemsTab);
		uiItemTemplate.SetActive(true);
		foreach (ViewableItem item in GenericEditor.GetGroup("Group_Buildings").Concat(GenericEditor.GetGroup("Group_Decorations")).Where(entry => ToolHelper.GetItemCost(entry) > 0))
		{
			StoreItemData storeItem = GetStoreItemData(item);
			string price = storeItem.cost + " " + ToolHelper.GetCurrencyName(storeItem.cost, storeItem.costCurrencyType);
			AddRow(uiItemTemplate, item, storeItem.unlocked == 0 ? price : storeItem.unlocked > 0 ? "Level " + storeItem.unlocked : "Limit reached", BuyButton).data = storeItem;
		}
		uiItemTemplate.SetActive(false);
		base.OpenMenu();
		AdsManager.ShowInterstitialsAd(AdsManager.GENERAL_STORE_PLACEMENT, result => { });
	}

	StoreItemData GetStoreItemData(ViewableItem item)
	{
		StoreItemData storeItem = new StoreItemData();
		storeItem.data = item;
		storeItem.ToolId = item.ID;
		storeItem.cost = ToolHelper.GetItemCost(item);
		storeItem.costCurrencyType = ToolHelper.GetCurrencyType(item);
		SerializableSortedStrings cap = MainControlScript.parkSceneController.GetBuildLimitData(item);
		if (item["Level Unlocked"].Int() > MainControlScript.Instance.PlayerLevel)
		{
			storeItem.unlocked = item["Level Unlocked"].Int();
		}
		else if (cap.Exists("Limit") && cap["Count"].Int() >= cap["Limit"].Int())
		{
			storeItem.unlocked = cap.Exists("Next Level to Unlock More") ? cap["Next Level to Unlock More"].Int() : -1;
		}
		return storeItem;
	}

	void BuyButton(GpcBtn btn)
	{
		LastBoughtDecor = (StoreItemData)btn.data;
		CloseButton();
		MainControlScript.parkSceneController.ConfirmEditButton();
	}

	/// <summary>
	/// Opens the store on the currency tab, with the packs of that currency.
	/// </summary>
	public void CurrencyButtonActivate(MainControlScript.CurrencyTypes t)
	{
		ShowTab(currencyTab);
		currencyTab.FindRecursive("TitleText").SetText("Get more " + ToolHelper.GetCurrencyName(0, t));
		uiPackTemplate.SetActive(true);
		foreach (ViewableItem pack in GenericEditor.GetGroup("Group_CurrencyPacks").Where(entry => ToolHelper.GetCurrencyType(entry) == t))
		{
			AddRow(uiPackTemplate, pack, pack["Price"], BuyPackButton).data = pack;
		}
		uiPackTemplate.SetActive(false);
		base.OpenMenu();
		AdsManager.ShowInterstitialsAd(t == MainControlScript.CurrencyTypes.HardCurrency ? AdsManager.COIN_STORE_PLACEMENT : AdsManager.BUCKS_STORE_PLACEMENT, result => { });
	}

	public void CloseAllOtherMenusAndOpenCurrencyTab(MainControlScript.CurrencyTypes t)
	{
		foreach (MenuScript menu in FindObjectsOfType<MenuScript>())
		{
			if (menu != this && menu.isOpen)
			{
				menu.CloseButton();
			}
		}
		CurrencyButtonActivate(t);
	}

	/// <summary>
	/// A pack is bought in-app; once paid, its "Amount" of its currency is granted.
	/// </summary>
	void BuyPackButton(GpcBtn btn)
	{
		ViewableItem pack = (ViewableItem)btn.data;
		Plugins.m.purchaseIAP(pack["IAP ID"], delegate (string id, bool didVerify, bool realPurchase)
		{
			MainControlScript.Instance.AdjustCurrency(pack["Amount"].Int(), ToolHelper.GetCurrencyType(pack), false);
			MainControlScript.Save();
		}, OnIapCanceledCallback, OnIapFailedCallback);
	}

	public void OnIapCanceledCallback(string id)
	{
		MainControlScript.parkSceneController.NoticeMenu.SetMessage("Purchase cancelled", 3f);
	}

	public void OnIapFailedCallback(string error)
	{
		MainControlScript.parkSceneController.NoticeMenu.SetMessage("Purchase failed: " + error, 3f);
	}

	void ShowTab(Transform tab)
	{
		foreach (Transform row in uiItems)
		{
			Destroy(row.gameObject);
		}
		uiItems.Clear();
		itemsTab.SetActive(tab == itemsTab);
		currencyTab.SetActive(tab == currencyTab);
	}

	// A copy of the template named after the item, with its "Name" and "Price" labels; its
	// "ButtonBuy" calls onBuy.
	GpcBtn AddRow(Transform template, ViewableItem item, string price, Action<GpcBtn> onBuy)
	{
		Transform row = template.CopyNGUI();
		row.name = item.ID;
		row.FindRecursive("Name").SetText(item["Display Name"]);
		row.FindRecursive("Price").SetText(price);
		uiItems.Add(row);
		GpcBtn buy = row.FindRecursive("ButtonBuy").GetComponent<GpcBtn>();
		buy.OnClickCallback = onBuy;
		return buy;
	}
}
