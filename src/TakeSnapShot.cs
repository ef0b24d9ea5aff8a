using UnityEngine;
using System;
using System.Collections;
using System.IO;

/// <summary>
/// On the "Screenshot Camera" under the main camera. TakeSnap writes the park's picture under
/// persistentDataPath once the frame is drawn (the caller hides its buttons first), then raises
/// OnScreenshotTaken the frame after, when the file is written.
/// </summary>
public class TakeSnapShot : MonoBehaviour
{
	public Action OnScreenshotTaken;

	public void TakeSnap()
	{
		StartCoroutine(Snap());
	}

	IEnumerator Snap()
	{
		yield return new WaitForEndOfFrame();
		string path = Path.Combine(Application.persistentDataPath, "Snapshot_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png");
		Application.CaptureScreenshot(path);
		Debug.Log("Snapshot: " + path);
		yield return null;
		if (OnScreenshotTaken != null)
		{
			OnScreenshotTaken();
		}
	}
}
