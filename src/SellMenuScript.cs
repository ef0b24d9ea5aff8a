using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Asks whether to sell the object selected in edit mode, for its price ("Cost" in its currency).
/// </summary>
public class SellMenuScript : MenuScript
{
	UILabel MessageText;

	void Awake()
	{
		MessageText = transform.FindRecursive("MessageText").label();
		transform.FindRecursive("ButtonSell").GetComponent<GpcBtn>().OnClickCallback = SellButton;
	}

	// Nothing selected, nothing to sell.
	public override void OpenMenu()
	{
		GameObject obj = MainControlScript.parkSceneController.CurrentEditObject;
		if (obj == null)
		{
			return;
		}
		ViewableItem item = LayoutScript.Ref.getDecoration(obj).data;
		int price = ToolHelper.GetItemCost(item);
		MessageText.text = string.Format("Sell {0} for {1} {2}?", item["Display Name"], price, ToolHelper.GetCurrencyName(price, ToolHelper.GetCurrencyType(item)));
		base.OpenMenu();
	}

	/// <summary>
	/// Pays the price and takes the object out of the park (a building with its record and
	/// character), leaving nothing selected.
	/// </summary>
	void SellButton(GpcBtn btn)
	{
		ParkSceneScript park = MainControlScript.parkSceneController;
		GameObject obj = park.CurrentEditObject;
		ViewableItem item = LayoutScript.Ref.getDecoration(obj).data;
		MainControlScript.Instance.AdjustCurrency(ToolHelper.GetItemCost(item), ToolHelper.GetCurrencyType(item), false);
		obj.SendMessage("SoldItem", SendMessageOptions.DontRequireReceiver);
		LayoutScript.Ref.destroyObject(obj);
		park.CurrentEditObject = null;
		park.SelectEditObject(null);
		MainControlScript.Save();
		CloseButton();
	}
}
