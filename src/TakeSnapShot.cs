using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TakeSnapShot : MonoBehaviour
{
	public Action OnScreenshotTaken;
	public void TakeSnap() { throw new NotImplementedException("J18"); }
}
