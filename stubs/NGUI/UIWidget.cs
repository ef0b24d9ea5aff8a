// Stands in for NGUI's UIWidget, the base of labels, sprites and textures: a colour and an alpha; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;

	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}

	// The alpha the screen would show: the widget's own times that of every UIPanel above it.
	public float finalAlpha {
		get {
			float a = alpha;
			for (Transform t = transform; t != null; t = t.parent) {
				UIPanel panel = t.GetComponent<UIPanel>();
				if (panel != null)
					a *= panel.alpha;
			}
			return a;
		}
	}
}
