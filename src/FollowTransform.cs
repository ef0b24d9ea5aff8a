using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps the object over toFollow, offset in offsetSpace (Self: the target's local space). With
/// both cameras, the point seen by cam3D is placed where cam2D shows the same screen point.
/// </summary>
public class FollowTransform : MonoBehaviour
{
	public Transform toFollow;
	public Camera cam2D;
	public Camera cam3D;
	public Space offsetSpace;
	public Vector3 offset;

	void LateUpdate()
	{
		Vector3 p = offsetSpace == Space.Self ? toFollow.TransformPoint(offset) : toFollow.position + offset;
		if (cam3D && cam2D)
			p = cam2D.ScreenToWorldPoint(cam3D.WorldToScreenPoint(p));
		transform.position = p;
	}
}
