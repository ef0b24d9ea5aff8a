using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A timer's progress bar: its UIFilledSprite fills as the time passes and its UILabel shows the
/// time left (secondsLeft) until the finish time it was set up with.
/// </summary>
public class TimerBarScript : MonoBehaviour
{
	public float secondsLeft;
	DateTimeWrapper finish;
	float totalSeconds;

	public void SetupTimer(DateTimeWrapper finish, TimeSpan total)
	{
		SetupTimer(finish, (float)total.TotalSeconds);
	}

	public void SetupTimer(DateTimeWrapper finish, float totalSeconds)
	{
		this.finish = finish;
		this.totalSeconds = totalSeconds;
		Update();
	}

	void Update()
	{
		if (finish == null)
		{
			return;
		}
		secondsLeft = Mathf.Max(0f, (float)((DateTime)finish - InternetChecker.dateTimeNow).TotalSeconds);
		UIFilledSprite bar = GetComponentInChildren<UIFilledSprite>(true);
		if (bar != null)
		{
			bar.fillAmount = totalSeconds > 0f ? 1f - secondsLeft / totalSeconds : 1f;
		}
		UILabel label = GetComponentInChildren<UILabel>(true);
		if (label != null)
		{
			label.text = GameUtil.FormatTimeSpan(TimeSpan.FromSeconds(secondsLeft));
		}
	}
}
