using UnityEngine;

/// <summary>
/// Developer switches; a scene may hold one. All off by default.
/// </summary>
public class CheatsUI : MonoBehaviour
{
	public class Settings
	{
		public bool debugDecorationPurchase;
		public bool skipInitialTutorialSequence;
	}

	public static CheatsUI m;
	public CheatsUI.Settings settings = new CheatsUI.Settings();
	public bool quickTimers;
	public bool skipTownTutorials;
	public ddCharacter selectedCharacterForQuestTesting;

	void Awake()
	{
		m = this;
	}
}
