using UnityEngine;

/// <summary>
/// Achievements; there is no game service here, so an update is logged.
/// </summary>
public static class GameCenterHelper
{
	public enum GameCenterAchivements { Roads }

	public static void UpdateAchievementData(GameCenterHelper.GameCenterAchivements a)
	{
		Debug.Log("Achievement updated: " + a);
	}
}
