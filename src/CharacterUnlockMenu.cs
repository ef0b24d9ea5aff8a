using UnityEngine;

public class CharacterUnlockMenu : MenuScript
{
	/// <summary>
	/// The character becomes owned; its park characters refresh and quests may now come to it.
	/// </summary>
	public static void UnlockCharacter(ViewableItem ch)
	{
		Inventory.SetItemQuantity(ch.ID, 1);
		foreach (ddCharacter character in MainControlScript.parkSceneController.ddCharacters)
		{
			if (character.data.ID == ch.ID)
				character.RefreshUI();
		}
		QuestManager.RefreshQuests();
	}
}
