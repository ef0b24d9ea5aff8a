// Stands in for the screen NGUI would draw: a text dump of the active UI, one line per enabled label (its
// text) and sprite (its sprite name) on an active object not scaled to nothing, as "Root/Panel/Label: text",
// in hierarchy order.
using System.Linq;
using System.Text;
using UnityEngine;

public static class UIScreen {
	public static string Dump() {
		StringBuilder sb = new StringBuilder();
		foreach (UIWidget w in Object.FindObjectsOfType<UIWidget>().Where(w => w.enabled && w.gameObject.activeInHierarchy && w.transform.lossyScale.x != 0f && w.transform.lossyScale.y != 0f).OrderBy(w => Order(w.transform), System.StringComparer.Ordinal)) {
			UILabel label = w as UILabel;
			UISprite sprite = w as UISprite;
			if (label != null)
				sb.Append(Path(w.transform)).Append(": ").Append(label.text).Append('\n');
			else if (sprite != null)
				sb.Append(Path(w.transform)).Append(": ").Append(sprite.spriteName).Append('\n');
		}
		return sb.ToString();
	}

	static string Path(Transform t) {
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}

	static string Order(Transform t) {
		string index = t.GetSiblingIndex().ToString("D6");
		return t.parent == null ? index : Order(t.parent) + "/" + index;
	}
}
