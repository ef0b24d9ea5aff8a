using UnityEngine;

/// <summary>
/// The character side of a building: its characters spawn at characterHomePivot.
/// </summary>
public class ddBuilding : MonoBehaviour
{
	public Transform characterHomePivot;

	/// <summary>
	/// Spawns the building's character and those whose "Home Character" it is. A character is
	/// owned from then on unless its data says "Locked" (then CharacterUnlockMenu.UnlockCharacter
	/// owns it); one living with another shows up only once owned.
	/// </summary>
	public ddCharacter SpawnCharacter(ViewableItem ch)
	{
		ddCharacter character = Spawn(ch);
		foreach (ViewableItem guest in GenericEditor.GetGroup("Group_Characters"))
		{
			if (guest["Home Character"] == ch.ID && (!guest["Locked"].Bool() || Inventory.GetItemQuantity(guest.ID) > 0))
				Spawn(guest);
		}
		return character;
	}

	ddCharacter Spawn(ViewableItem ch)
	{
		if (!ch["Locked"].Bool() && Inventory.GetItemQuantity(ch.ID) <= 0)
			Inventory.SetItemQuantity(ch.ID, 1);
		ddCharacter character = ddCharacter.SpawnCharacter(ch.ID, characterHomePivot.position, characterHomePivot.rotation);
		character.myBuilding = this;
		return character;
	}
}
