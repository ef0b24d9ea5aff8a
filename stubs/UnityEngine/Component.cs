// Stand-in for the Unity engine (UnityEngine): Component (what is attached to a GameObject, with the legacy shortcut
// properties), Behaviour (enabled) and MonoBehaviour (coroutines, Invoke, InvokeRepeating); the loop that drives them is EngineLoop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }

		public Camera camera => go.camera;
		public Animation animation => go.animation;

		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

		public void SendMessage(string methodName) => go.SendMessage(methodName);

		// After Instantiate copied the fields: engine components that hold state objects take their own copies.
		internal virtual void Cloned() { }
	}

	public class Behaviour : Component
	{
		// awoken: Awake ran; live: OnEnable ran (enabled and active); started: Start ran; pending: Awake deferred.
		internal bool on = true, awoken, live, started, pending;

		public bool enabled
		{
			get => on;
			set { if (on == value) return; on = value; EngineLoop.Refresh(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> routines = new List<Coroutine>();

		// Runs the first step at once, like Unity.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this, routine = routine };
			routines.Add(c);
			EngineLoop.coroutines.Add(c);
			c.Step();
			return c;
		}
		public void StopAllCoroutines() { foreach (var c in routines.ToArray()) c.Stop(); }

		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);
		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			EngineLoop.invokes.Add(new EngineLoop.Invocation { owner = this, name = methodName, at = Time.time + time, rate = repeatRate });
	}
}
