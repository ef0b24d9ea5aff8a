// Stands in for NGUI's UICamera (the UI's event system): the host's tap on a UI object becomes NGUI's
// messages to that object: OnPress(true), OnPress(false), OnClick.
using UnityEngine;

public class UICamera : MonoBehaviour {
	public static void Tap(GameObject target) {
		if (!target.activeInHierarchy)
			return;
		target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
