using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// A dialog being played: its entries, the one shown, and what runs when it ends or is skipped.
public class CharacterDialogMenuData
{
	public List<ViewableItem> dialogEntries;
	public int entryIdx;
	public Action onDone;
	public Action<CharacterDialogMenuData> onSkipped;

	public ViewableItem currentEntry { get { return dialogEntries[entryIdx]; } }

	public CharacterDialogMenuData(ViewableItem dialog, Action onDone)
	{
		this.onDone = onDone;
		dialogEntries = GenericEditor.GetGroup("Group_DialogEntries_" + dialog.ID) ?? new List<ViewableItem>();
	}
}
