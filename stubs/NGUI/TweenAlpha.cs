// Stands in for NGUI's TweenAlpha: tweens the alpha of the UIPanel, else the UIWidget, on its object.
using UnityEngine;

public class TweenAlpha : UITweener {
	public float from = 1f;
	public float to = 1f;

	public float alpha {
		get {
			UIPanel panel = GetComponent<UIPanel>();
			if (panel != null)
				return panel.alpha;
			UIWidget widget = GetComponent<UIWidget>();
			return widget != null ? widget.alpha : 1f;
		}
		set {
			UIPanel panel = GetComponent<UIPanel>();
			UIWidget widget = GetComponent<UIWidget>();
			if (panel != null)
				panel.alpha = value;
			else if (widget != null)
				widget.alpha = value;
		}
	}

	protected override void OnUpdate(float factor) {
		alpha = Mathf.Lerp(from, to, factor);
	}

	// As NGUI's: fades the object from its current alpha to `alpha` over `duration` seconds.
	public static TweenAlpha Begin(GameObject go, float duration, float alpha) {
		TweenAlpha tween = go.GetComponent<TweenAlpha>();
		if (tween == null)
			tween = go.AddComponent<TweenAlpha>();
		tween.from = tween.alpha;
		tween.to = alpha;
		tween.duration = duration;
		tween.callWhenFinished = null;
		tween.Play(true);
		tween.Reset();
		return tween;
	}
}
