using UnityEngine;
using System;
using System.Collections;
using Pathfinding;

/// <summary>
/// A character's feet: idles and strolls around its home spot (IdleNotHome), stands still
/// (LongTermIdleNotHome) or walks to a destination (GoToBuilding), and plays its idle, walk and run
/// clips while it has animation control and no other animation is playing.
/// </summary>
public class ParkWalkerScript : MonoBehaviour
{
	public enum WalkerState { IdleNotHome, LongTermIdleNotHome, GoToBuilding }

	/// <summary>Asked on arrival at a GoToBuilding destination; true means it handles the arrival.</summary>
	public Func<bool> OnDestinationReachedOverrideBehavior;
	public AstarAIScript AstarScript;
	public Node currentNode;
	public float walkSpeed = 2f;
	public float runSpeed = 5f;
	public float wanderRange = 9f;
	public float[] idleDelay = new float[] { 2, 5 };
	public bool hasAnimationControl = true;
	public ddCharacterModel model;
	public WalkerState state;
	public Vector3 home;

	bool running;
	float idleTimer;
	int animsPlaying;
	Vector3 destination;

	void Awake()
	{
		AstarScript = GetComponent<AstarAIScript>();
		model = GetComponentInChildren<ddCharacterModel>(true);
		AstarScript.OnTargetReached += OnTargetReached;
		home = transform.position;
	}

	void Update()
	{
		currentNode = AstarScript.GetClosestNode(transform.position);
		model.SpeedNormalized = AstarScript.currentSpeedSmooth / runSpeed;

		if (state == WalkerState.IdleNotHome && !AstarScript.hasTarget && (idleTimer -= Time.deltaTime) <= 0f)
		{
			Vector2 offset = UnityEngine.Random.insideUnitCircle * wanderRange;
			GoTo(AstarScript.GetClosestNode(home + new Vector3(offset.x, 0f, offset.y)).position);
		}

		if (hasAnimationControl && animsPlaying == 0)
		{
			string clip = AstarScript.currentSpeedSmooth < 0.05f ? "Idle" : (running ? "Run" : "Walk");
			if (!model.animation.IsPlaying(clip))
				model.animation.Play(clip);
		}
	}

	public void SetRunningEnabled(bool e)
	{
		running = e;
		AstarScript.speed = running ? runSpeed : walkSpeed;
	}

	/// <summary>
	/// Parameters: "Destination" (Vector3.Serialize(), kept for a later GoToBuilding without one)
	/// and "Animation Control Enabled" (bool).
	/// </summary>
	public void SetState(ParkWalkerScript.WalkerState s, SerializableSortedStrings p = null, object p3 = null)
	{
		state = s;
		if (p != null && p.Exists("Animation Control Enabled"))
			hasAnimationControl = p["Animation Control Enabled"].Bool();
		if (p != null && p.Exists("Destination"))
			destination = p["Destination"].ToVector3();

		switch (s)
		{
			case WalkerState.GoToBuilding:
				GoTo(destination);
				break;
			case WalkerState.IdleNotHome:
				AstarScript.movementEnabled = AstarScript.rotationEnabled = true;
				AstarScript.Stop();
				idleTimer = UnityEngine.Random.Range(idleDelay[0], idleDelay[1]);
				break;
			case WalkerState.LongTermIdleNotHome:
				AstarScript.Stop();
				break;
		}
	}

	void GoTo(Vector3 pos)
	{
		AstarScript.movementEnabled = AstarScript.rotationEnabled = true;
		AstarScript.speed = running ? runSpeed : walkSpeed;
		AstarScript.SetTarget(pos);
	}

	void OnTargetReached()
	{
		if (state == WalkerState.GoToBuilding)
		{
			if (OnDestinationReachedOverrideBehavior != null && OnDestinationReachedOverrideBehavior())
				return;
			SetState(WalkerState.IdleNotHome);
		}
		else
		{
			idleTimer = UnityEngine.Random.Range(idleDelay[0], idleDelay[1]);
		}
	}

	/// <summary>
	/// Plays the clip of anim on the model (and on its prop, when the prop has that clip): once,
	/// or again and again when anim.loop is set, until stopCond returns true. The walker's own
	/// clips wait meanwhile.
	/// </summary>
	public IEnumerator PlayAnimCR(ddAnimData anim, Func<bool> stopCond = null)
	{
		if (anim == null || string.IsNullOrEmpty(anim.clip))
			yield break;

		Animation animation = model.animation;
		animsPlaying++;
		do
		{
			if (!animation.Play(anim.clip))
			{
				Debug.LogError("Missing animation " + anim.clip + " on " + name, this);
				break;
			}
			if (anim.MainProp && anim.MainProp.animation)
				anim.MainProp.animation.Play(anim.clip);

			float timeLeft = animation[anim.clip].length;
			while ((timeLeft -= Time.deltaTime) > 0f && (stopCond == null || !stopCond()))
				yield return null;
		}
		while (anim.loop && (stopCond == null || !stopCond()));

		if (anim.MainProp)
			anim.MainProp.transform.localPosition = anim.MainPropPosition;
		animsPlaying--;
	}
}
