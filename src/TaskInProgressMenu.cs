using UnityEngine;

/// <summary>
/// Shows a running task with its timer; its buttons speed the task up (ButtonSpeedUp) or complete
/// it now (ButtonCompleteNow) through TimerSpeedUpMenu. Closes once the task has finished.
/// </summary>
public class TaskInProgressMenu : MenuScript
{
	public static TaskInProgressMenu Ref;

	UILabel TitleText;
	public TimerBarScript TimerBar;
	TaskData task;

	void Awake()
	{
		Ref = this;
		TitleText = OBMELIA_NGUI_Extender.label(transform.FindRecursive("TitleText"));
	}

	void Update()
	{
		if (isOpen && !task.inProgress)
			CloseButton();
	}

	public void OpenMenu(TaskData t)
	{
		task = t;
		TitleText.text = task.data["Display Name"];
		TimerBar.SetupTimer(task.finishTime, task.data["Minutes to Complete"].Float() * 60f);
		TimerSpeedUpMenu.Ref.SetupCompleteNowButton(transform.FindRecursive("ButtonCompleteNow"), task.finishTime, MainControlScript.CurrencyTypes.HardCurrency);
		OpenMenu();
	}

	public void SpeedUpButton()
	{
		TimerSpeedUpMenu.Ref.OpenMenu(task.finishTime, OnSpeedUp);
	}

	public void CompleteNowButton()
	{
		TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices(task.finishTime, OnSpeedUp, null, MainControlScript.CurrencyTypes.HardCurrency);
	}

	// TimerSpeedUpMenu has already moved task.finishTime earlier.
	void OnSpeedUp(float minutes)
	{
		MainControlScript.Save();
	}
}
