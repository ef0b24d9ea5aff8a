using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The park's bouncing icon (ParkSceneScript.bounceIconTemplate).
/// </summary>
public class BounceIconScript : MonoBehaviour
{
}
