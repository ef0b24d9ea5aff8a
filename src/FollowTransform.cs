using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FollowTransform : MonoBehaviour
{
	public Transform toFollow;
	public Camera cam2D;
	public Camera cam3D;
	public Space offsetSpace;
	public Vector3 offset;
}
