// Stands in for NGUI 2's UIDraggablePanel (a scroll view). Nothing drags its content here, so the
// content never leaves its start and ResetPosition has nothing to move.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour {
	public void ResetPosition() {
	}
}
