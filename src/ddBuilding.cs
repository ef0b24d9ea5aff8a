using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The character side of a building: its characters spawn at characterHomePivot.
/// </summary>
public class ddBuilding : MonoBehaviour
{
	public Transform characterHomePivot;

	/// <summary>
	/// Spawns the character, owned from now on unless its data says "Locked" (then it waits for
	/// CharacterUnlockMenu.UnlockCharacter), and the owned characters whose "Home Character" it is.
	/// </summary>
	public ddCharacter SpawnCharacter(ViewableItem ch)
	{
		if (!ch["Locked"].Bool() && Inventory.GetItemQuantity(ch.ID) <= 0)
			Inventory.SetItemQuantity(ch.ID, 1);

		ddCharacter character = ddCharacter.SpawnCharacter(ch.ID, characterHomePivot.position, characterHomePivot.rotation);
		character.myBuilding = this;

		List<ViewableItem> group = GenericEditor.GetGroup("Group_Characters");
		foreach (ViewableItem guest in group)
		{
			if (guest["Home Character"] == ch.ID && Inventory.GetItemQuantity(guest.ID) > 0)
				ddCharacter.SpawnCharacter(guest.ID, characterHomePivot.position, Quaternion.identity).myBuilding = this;
		}
		return character;
	}
}
