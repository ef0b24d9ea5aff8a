using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Asks the player to confirm buying a quantity of an item at its price. Confirming charges the
/// price and puts the items in the inventory, too little currency shows the notice and the store;
/// either way the menu closes and then tells the opener whether anything was bought. Its buttons
/// send ConfirmButton and CloseButton.
/// </summary>
public class PurchaseConfirmMenu : MenuScript
{
	public static PurchaseConfirmMenu Ref;
	
	ViewableItem item;
	Action<bool> onClosed;
	int quantity;
	int cost;
	MainControlScript.CurrencyTypes currencyType;
	
	void Awake()
	{
		Ref = this;
	}
	
	/// <summary>
	/// The two flags are not used by this menu.
	/// </summary>
	public void OpenMenu(SerializableSortedStrings itemData, Action<bool> OnClosed, int Quantity, bool a, bool b)
	{
		item = GenericEditor.GetItem(itemData["ID"]);
		onClosed = OnClosed;
		quantity = Quantity;
		cost = item.GetItemCost(quantity);
		currencyType = item.GetCurrencyType();
		
		transform.FindRecursive("Name").SetText(item["Display Name"]);
		transform.FindRecursive("Quantity").SetText("x" + quantity);
		transform.FindRecursive("Cost").SetText(cost.ToString());
		transform.FindRecursive("CurrencyIcon").SetIcon(ToolHelper.GetCurrencyIconNameFromCurrencyType(currencyType, true), true);
		
		OpenMenu();
	}
	
	public void ConfirmButton()
	{
		bool didBuy = MainControlScript.Instance.AdjustCurrency(-cost, currencyType, false);
		if (didBuy)
		{
			Inventory.IncrementItemQuantity(item.ID, quantity);
			MainControlScript.Save();
		}
		Close(didBuy);
		
		if (!didBuy)
		{
			MainControlScript.parkSceneController.NoticeMenu.SetMessage(currencyType, 3f, null);
			MainControlScript.parkSceneController.StoreMenu.CloseAllOtherMenusAndOpenCurrencyTab(currencyType);
		}
	}
	
	public override void CloseButton()
	{
		Close(false);
	}
	
	void Close(bool didBuy)
	{
		base.CloseButton();
		// Cleared first, so a later close of an already closed menu calls no one.
		Action<bool> callback = onClosed;
		onClosed = null;
		if (callback != null)
			callback(didBuy);
	}
}
