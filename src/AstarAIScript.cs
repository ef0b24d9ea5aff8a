using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;

/// <summary>
/// Moves its object straight to a target point at the given speed, easing the speed in and out,
/// turns it to face the way it goes, and notices when it stops making progress. Nodes are the
/// walkable points of the park's 3-unit path grid.
/// </summary>
public class AstarAIScript : MonoBehaviour
{
	public const float NodeSpacing = 3f;

	public float maxTimeStuck = 5f;
	public bool allowUpdateStuck = true;
	public float currentSpeedSmooth;
	public float speed;
	public float acceleration = 8f;
	public bool movementEnabled = true;
	public bool rotationEnabled = true;
	public Transform CacheTransform;
	public Vector3 targetForward;

	/// <summary>Called on arriving at the target, or on giving up after being stuck.</summary>
	public Action OnTargetReached;

	internal bool hasTarget;
	Vector3 target;
	float stuckTimer;

	void Awake()
	{
		CacheTransform = transform;
		targetForward = transform.forward;
	}

	public void SetTarget(Vector3 pos)
	{
		target = pos;
		hasTarget = true;
		stuckTimer = 0f;
	}

	public void Stop()
	{
		hasTarget = false;
		currentSpeedSmooth = 0f;
	}

	/// <summary>
	/// The walkable grid node nearest pos: on the park's ground and under no object but path tiles
	/// (searched up to five nodes around; pos's own node when none is walkable).
	/// </summary>
	public Node GetClosestNode(Vector3 pos)
	{
		Vector3 snapped = new Vector3(GameUtil.RoundToNearestInterval(pos.x, NodeSpacing), pos.y, GameUtil.RoundToNearestInterval(pos.z, NodeSpacing));
		Vector3 best = snapped;
		float bestDistance = float.MaxValue;
		for (int r = 0; r <= 5 && bestDistance == float.MaxValue; r++)
		{
			for (int x = -r; x <= r; x++)
			{
				for (int z = -r; z <= r; z++)
				{
					Vector3 p = snapped + new Vector3(x, 0f, z) * NodeSpacing;
					if ((Mathf.Abs(x) == r || Mathf.Abs(z) == r) && (p - pos).sqrMagnitude < bestDistance && IsWalkable(p))
					{
						best = p;
						bestDistance = (p - pos).sqrMagnitude;
					}
				}
			}
		}
		return new Node(best);
	}

	static bool IsWalkable(Vector3 p)
	{
		List<Decoration> found = new List<Decoration>();
		return LayoutScript.Ref.getDecorationsAtPos(p, MainControlScript.Instance.decorations, found)
			&& found.All(d => d.toolData.type == DecorationInfo.DecorationType.Path);
	}

	void Update()
	{
		if (!hasTarget || !movementEnabled)
		{
			currentSpeedSmooth = 0f;
			return;
		}

		Vector3 toTarget = target - CacheTransform.position;
		toTarget.y = 0f;
		currentSpeedSmooth = Mathf.MoveTowards(currentSpeedSmooth, speed, acceleration * Time.deltaTime);
		float step = currentSpeedSmooth * Time.deltaTime;

		if (toTarget.magnitude <= step || toTarget.magnitude < 0.01f)
		{
			CacheTransform.position = target;
			Arrive();
			return;
		}

		targetForward = toTarget.normalized;
		CacheTransform.position += targetForward * step;
		if (rotationEnabled)
			CacheTransform.forward = targetForward;

		// Standing (almost) still while on the way counts as stuck; after maxTimeStuck seconds the
		// walk is given up where it stands.
		if (allowUpdateStuck)
		{
			stuckTimer = step < 0.001f ? stuckTimer + Time.deltaTime : 0f;
			if (stuckTimer > maxTimeStuck)
			{
				Debug.LogWarning(name + " is stuck on the way to " + target);
				Arrive();
			}
		}
	}

	void Arrive()
	{
		Stop();
		if (OnTargetReached != null)
			OnTargetReached();
	}
}
