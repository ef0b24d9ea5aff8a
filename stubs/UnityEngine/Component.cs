// Stand-in for the Unity engine (UnityEngine): Component (what is attached to a GameObject, with the legacy shortcut
// properties), Behaviour (enabled) and MonoBehaviour (coroutines, Invoke); the loop that drives them is EngineLoop.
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
		public string tag { get => go.tag; set => go.tag = value; }
		public bool CompareTag(string tag) => go.tag == tag;

		public Camera camera => go.camera;
		public Collider collider => go.collider;
		public Animation animation => go.animation;
		public Renderer renderer => go.renderer;

		public Component GetComponent(System.Type type) => go.GetComponent(type);
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

		public void SendMessage(string methodName) => go.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);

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
		public bool isActiveAndEnabled => on && go.activeInHierarchy;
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
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = EngineLoop.Method(GetType(), methodName, 1);
			if (m == null || !(EngineLoop.Call(this, m, m.GetParameters().Length == 1 ? new[] { value } : null) is IEnumerator e))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var c = StartCoroutine(e);
			if (c != null) c.method = methodName;
			return c;
		}
		public void StopCoroutine(IEnumerator routine) { foreach (var c in routines.ToArray()) if (c.routine == routine) c.Stop(); }
		public void StopCoroutine(Coroutine routine) => routine?.Stop();
		public void StopCoroutine(string methodName) { foreach (var c in routines.ToArray()) if (c.method == methodName) c.Stop(); }
		public void StopAllCoroutines() { foreach (var c in routines.ToArray()) c.Stop(); }

		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);
		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			EngineLoop.invokes.Add(new EngineLoop.Invocation { owner = this, name = methodName, at = Time.time + time, rate = repeatRate });
		public void CancelInvoke() => CancelInvoke(null);
		public void CancelInvoke(string methodName)
		{
			foreach (var i in EngineLoop.invokes) if (ReferenceEquals(i.owner, this) && (methodName == null || i.name == methodName)) i.done = true;
		}
		public bool IsInvoking() => IsInvoking(null);
		public bool IsInvoking(string methodName) =>
			EngineLoop.invokes.Exists(i => !i.done && ReferenceEquals(i.owner, this) && (methodName == null || i.name == methodName));
	}
}
