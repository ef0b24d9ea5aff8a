// Stands in for NGUI's UITweener, the base of its tweens: Play runs it over its duration in Update, forward
// or reverse, linearly; at the end it disables itself and sends callWhenFinished to its eventReceiver.
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
	public float duration = 1f;
	public int tweenGroup = 0;
	public GameObject eventReceiver;
	public string callWhenFinished;

	float mFactor = 0f;
	bool mForward = true;

	void Update() {
		mFactor = duration > 0f ? mFactor + (mForward ? 1f : -1f) * Time.deltaTime / duration : (mForward ? 1f : 0f);
		bool finished = mForward ? mFactor >= 1f : mFactor <= 0f;
		mFactor = Mathf.Clamp01(mFactor);
		OnUpdate(mFactor);
		if (finished) {
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void Play(bool forward) {
		mForward = forward;
		enabled = true;
	}

	// Back to the start of the direction it last played in.
	public void Reset() {
		mFactor = mForward ? 0f : 1f;
		OnUpdate(mFactor);
	}

	protected abstract void OnUpdate(float factor);
}
