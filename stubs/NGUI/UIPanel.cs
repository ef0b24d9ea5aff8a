// Stands in for NGUI's UIPanel: the alpha of the UI under it (faded by TweenAlpha); nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour {
	public float alpha = 1f;
}
