// Stands in for NGUI's UIWidget, the base of labels, sprites and textures: a colour and an alpha; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;

	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}
}
