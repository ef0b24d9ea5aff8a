// Stands in for NGUI's UIPanel: its alpha multiplies that of the widgets under it (UIWidget.finalAlpha).
using UnityEngine;

public class UIPanel : MonoBehaviour {
	public float alpha = 1f;
}
