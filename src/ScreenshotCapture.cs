/*
 * Saves a numbered PNG screenshot to a fixed folder each time S is pressed, with the resolution
 * multiplied by ImageScale.
 */
using UnityEngine;

public class ScreenshotCapture : MonoBehaviour {

    public int ImageScale = 1;

    public string imageName = "Capture";
    int captureIndex = 0;

    void Start () {
            
    }
    

    void Update () {
        if (Input.GetKeyDown ("s")) {

            Application.CaptureScreenshot("C:/Screenshots/" + imageName + captureIndex + ".png" , ImageScale);
            captureIndex++;
        }
    }

}
