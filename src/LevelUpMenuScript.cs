using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Queues each level the player reaches and shows them one at a time; a level leaves the queue
/// when its menu opens.
/// </summary>
public class LevelUpMenuScript : MenuScript
{
	public static List<int> queuedLevels = new List<int>();
	public UILabel levelLabel;

	protected override void Start()
	{
		base.Start();
		MainControlScript.OnPlayerLevelUp += OnPlayerLevelUp;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		MainControlScript.OnPlayerLevelUp -= OnPlayerLevelUp;
	}

	void OnPlayerLevelUp()
	{
		queuedLevels.Add(MainControlScript.Instance.PlayerLevel);
	}

	void Update()
	{
		if (!isOpen && queuedLevels.Count > 0)
		{
			levelLabel.text = "Level " + queuedLevels[0];
			queuedLevels.RemoveAt(0);
			OpenMenu();
		}
	}
}
