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
		TitleText = transform.FindRecursive("TitleText").label();
		// TimerSpeedUpMenu moves task.finishTime earlier itself.
		transform.FindRecursive("ButtonSpeedUp").GetComponent<GpcBtn>().OnClickCallback = b =>
			TimerSpeedUpMenu.Ref.OpenMenu(task.finishTime, minutes => MainControlScript.Save());
		transform.FindRecursive("ButtonCompleteNow").GetComponent<GpcBtn>().OnClickCallback = b =>
			TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices(task.finishTime, minutes => MainControlScript.Save());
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
		TimerSpeedUpMenu.Ref.SetupCompleteNowButton(transform.FindRecursive("ButtonCompleteNow"), task.finishTime);
		OpenMenu();
	}
}
