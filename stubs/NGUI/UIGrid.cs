// Stands in for NGUI's UIGrid: when repositionNow is set, the next Update lays the active children out
// in a row or a column, one cell apart.
using UnityEngine;

public class UIGrid : MonoBehaviour {
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;

	void Update() {
		if (repositionNow) {
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition() {
		int cell = 0;
		for (int i = 0; i < transform.childCount; i++) {
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf)
				continue;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * cell, 0f, t.localPosition.z)
				: new Vector3(0f, -cellHeight * cell, t.localPosition.z);
			cell++;
		}
	}
}
