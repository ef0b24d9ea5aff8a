/*
 * Queue and current are static, shared by every instance and emptied in Awake; QueueDialog is
 * static but goes through Ref, so an instance must have awoken first. QueueDialog starts playback
 * only when nothing is current. PlayNext, ShowEntry and the two buttons then walk current.entryIdx
 * through dialogEntries, and Finish hands over to the next queued dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// Plays dialogs one at a time, entry by entry: each tap moves on; after the last entry the
// dialog's callback runs and the next queued dialog starts. A skip first tells the dialog's onSkipped.
public class CharacterDialogMenu : MenuScript
{
	public static CharacterDialogMenu Ref;

	public CharacterDialogCharacter leftChar;
	public CharacterDialogCharacter rightChar;
	public UILabel textLabel;

	static Queue<CharacterDialogMenuData> queue = new Queue<CharacterDialogMenuData>();
	static CharacterDialogMenuData current;

	void Awake()
	{
		Ref = this;
		queue.Clear();
		current = null;
		transform.FindRecursive("Next Button").GetComponent<GpcBtn>().OnClickCallback = btn => NextButton();
		transform.FindRecursive("SkipDialogButton").GetComponent<GpcBtn>().OnClickCallback = btn => SkipDialogButton();
	}

	public static void QueueDialog(ViewableItem dialog, Action onDone, Action<CharacterDialogMenuData> onSkipped = null)
	{
		CharacterDialogMenuData data = new CharacterDialogMenuData(dialog, onDone);
		data.onSkipped = onSkipped;
		queue.Enqueue(data);
		if(current == null)
			Ref.PlayNext();
	}

	void PlayNext()
	{
		current = queue.Dequeue();
		// A dialog with no entries finishes at once without opening the menu, and its onDone still
		// runs.
		if(current.dialogEntries.Count == 0){
			Finish();
			return;
		}
		ShowEntry();
		OpenMenu();
	}

	void ShowEntry()
	{
		ViewableItem entry = current.currentEntry;
		ViewableItem character = GenericEditor.GetItem(entry["Character"]);
		// Only "Right" puts the speaker on the right; any other value shows it on the left, and
		// the other side gets null.
		bool right = entry["Text Bubble Direction"] == "Right";
		leftChar.Show(right ? null : character);
		rightChar.Show(right ? character : null);
		textLabel.text = entry["Text"];
	}

	public void NextButton()
	{
		if(current == null)
			return;
		current.entryIdx++;
		if(current.entryIdx < current.dialogEntries.Count)
			ShowEntry();
		else
			Finish();
	}

	public void SkipDialogButton()
	{
		if(current == null)
			return;
		if(current.onSkipped != null)
			current.onSkipped(current);
		Finish();
	}

	void Finish()
	{
		// current is cleared before onDone runs, so a dialog queued from onDone starts at once
		// through QueueDialog; the current == null test below then keeps PlayNext from running a
		// second time.
		CharacterDialogMenuData done = current;
		current = null;
		if(isOpen)
			CloseButton();
		if(done.onDone != null)
			done.onDone();
		if(current == null && queue.Count > 0)
			PlayNext();
	}
}
