// Stands in for NGUI's UIImageButton: shows the pressed sprite on its target sprite while it is pressed (UICamera
// sends OnPress), else the normal one, unless its collider is switched off.
using UnityEngine;

public class UIImageButton : MonoBehaviour {
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;

	void Awake() {
		if (target == null)
			target = GetComponentInChildren<UISprite>();
	}

	void OnEnable() {
		UpdateImage();
	}

	void OnPress(bool pressed) {
		if (pressed)
			SetSprite(pressedSprite);
		else
			UpdateImage();
	}

	void UpdateImage() {
		Collider col = GetComponent<Collider>();
		if (col == null || col.enabled)
			SetSprite(normalSprite);
	}

	void SetSprite(string sprite) {
		if (target != null && !string.IsNullOrEmpty(sprite))
			target.spriteName = sprite;
	}
}
