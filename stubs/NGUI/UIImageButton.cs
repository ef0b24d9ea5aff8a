// Stands in for NGUI's UIImageButton: swaps its target sprite between the normal, pressed and disabled
// sprites as it is pressed (UICamera sends OnPress) and its collider is switched off.
using UnityEngine;

public class UIImageButton : MonoBehaviour {
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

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
		SetSprite(col != null && !col.enabled ? disabledSprite : normalSprite);
	}

	void SetSprite(string sprite) {
		if (target != null && !string.IsNullOrEmpty(sprite))
			target.spriteName = sprite;
	}
}
