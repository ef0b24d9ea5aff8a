using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The menu a tap on a building under construction opens: its name and construction timer, with
/// speed-up (items) and complete-now (hard currency) buttons. It closes when the time is up.
/// </summary>
public class BuildingUpgradingMenuScript : MenuScript
{
	public TimerBarScript TimerBar;
	UILabel TitleText;
	Transform btnCompleteNow;
	ConcessionData concession;

	void Awake()
	{
		TitleText = transform.FindRecursive("TitleText").label();
		transform.FindRecursive("ButtonSpeedUp").GetComponent<GpcBtn>().OnClickCallback = SpeedUpButton;
		btnCompleteNow = transform.FindRecursive("ButtonCompleteNow");
		btnCompleteNow.GetComponent<GpcBtn>().OnClickCallback = CompleteNowButton;
	}

	void Update()
	{
		if (isOpen && TimerBar.secondsLeft <= 0f)
		{
			CloseButton();
		}
	}

	public void OpenMenu(ConcessionData c)
	{
		concession = c;
		TitleText.text = c.data["Display Name"];
		TimerBar.SetupTimer(c.constructionFinishTime, c.data["Minutes to Complete"].Float() * 60f);
		OpenMenu();
		TimerSpeedUpMenu.Ref.SetupCompleteNowButton(btnCompleteNow, c.constructionFinishTime, MainControlScript.CurrencyTypes.HardCurrency);
	}

	void SpeedUpButton(GpcBtn btn)
	{
		TimerSpeedUpMenu.Ref.OpenMenu(concession.constructionFinishTime, null);
	}

	void CompleteNowButton(GpcBtn btn)
	{
		TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices(concession.constructionFinishTime, null);
	}
}
