// Stand-in for the Unity engine (UnityEngine): the player loop, driven by the host through EngineLoop.Frame; the
// messages it sends by reflection (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy),
// coroutines and their yield instructions, Invoke timers, end-of-frame Destroy, scene loading by name, and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<Behaviour> pending = new List<Behaviour>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static int building;

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		public static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			foreach (var b in behaviours.ToArray())
				if (b.live && !b.started && !b.destroyed)
				{
					b.started = true;
					if (Send(b, "Start") is IEnumerator e && b is MonoBehaviour m) m.StartCoroutine(e);
				}
			Each("FixedUpdate");
			Each("Update");
			foreach (var c in coroutines.ToArray()) if (c.Ready()) c.Step();
			foreach (var i in invokes.ToArray()) i.Run();
			invokes.RemoveAll(i => i.done);
			Each("LateUpdate");
			foreach (var c in coroutines.ToArray()) if (!c.done && c.wait is WaitForEndOfFrame) c.Step();
			for (int i = 0; i < destroys.Count;)
				if (Time.time >= destroys[i].at) { var o = destroys[i].obj; destroys.RemoveAt(i); DestroyNow(o); }
				else i++;
			Input.EndFrame();
		}

		// Destroys every object at once (OnDisable/OnDestroy run) and resets Time, Input and the cached PlayerPrefs.
		public static void Reset()
		{
			foreach (var g in objects.ToArray()) if (g.transform.parentT is null) DestroyNow(g);
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); pending.Clear();
			building = 0;
			Time.Reset(); Input.Reset(); PlayerPrefs.Reset(); Resources.Reset();
		}

		// The host ends the session: every behaviour gets OnApplicationQuit, as Unity sends it.
		public static void Quit()
		{
			foreach (var b in behaviours.ToArray()) if (b.awoken && !b.destroyed) Send(b, "OnApplicationQuit");
		}

		static void Each(string message)
		{
			foreach (var b in behaviours.ToArray())
				if (b.live && b.started && !b.destroyed && Method(b.GetType(), message, 0) is MethodInfo m) Call(b, m, null);
		}
		static object Send(Behaviour b, string message) => Method(b.GetType(), message, 0) is MethodInfo m ? Call(b, m, null) : null;

		// A method of that name with at most maxParams parameters, private or inherited too, as Unity finds messages.
		internal static MethodInfo Method(Type type, string name, int maxParams)
		{
			if (methods.TryGetValue((type, name, maxParams), out var found)) return found;
			for (var t = type; t != null && found == null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= maxParams && !m.ContainsGenericParameters) { found = m; break; }
			return methods[(type, name, maxParams)] = found;
		}
		// Like Unity, an exception in a script is logged and the loop goes on.
		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		// Brings a behaviour's messages in line with its state: Awake once when first active, OnEnable/OnDisable on change.
		internal static void Refresh(Component c)
		{
			if (!(c is Behaviour b) || b.destroyed) return;
			if (building > 0) { if (!b.pending) { b.pending = true; pending.Add(b); } return; }
			if (!b.go.activeInHierarchy) { if (b is MonoBehaviour m) m.StopAllCoroutines(); }
			else if (!b.awoken) { b.awoken = true; Send(b, "Awake"); if (b.destroyed) return; }
			bool want = b.on && b.awoken && b.go.activeInHierarchy;
			if (want == b.live) return;
			b.live = want;
			Send(b, want ? "OnEnable" : "OnDisable");
		}

		// While a scene builder (or Instantiate) runs, Awake/OnEnable wait; then they run in creation order.
		internal static void Build(Action build)
		{
			building++;
			try { build(); }
			finally
			{
				if (--building == 0)
				{
					var list = pending.ToArray();
					pending.Clear();
					foreach (var b in list) { b.pending = false; Refresh(b); }
				}
			}
		}

		internal static void Load(string name, bool additive)
		{
			if (!scenes.TryGetValue(name, out var build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
				foreach (var g in objects.ToArray()) if (g.transform.parentT is null && !g.keep) DestroyNow(g);
			Build(build);
		}

		internal static void DestroyNow(Object o)
		{
			if (o is null || o.destroyed) return;
			if (o is GameObject g)
			{
				var tree = new List<GameObject>();
				Tree(g, tree);
				foreach (var x in tree) foreach (var c in x.components.ToArray()) if (c is Behaviour b) Disable(b);
				foreach (var x in tree) foreach (var c in x.components.ToArray()) if (c is Behaviour b && b.awoken && !b.destroyed) Send(b, "OnDestroy");
				foreach (var x in tree) { foreach (var c in x.components) Forget(c); x.destroyed = true; objects.Remove(x); }
				g.transform.parentT?.children.Remove(g.transform);
			}
			else if (o is Component comp)
			{
				if (comp is Transform) return;
				if (comp is Behaviour b) { Disable(b); if (b.awoken) Send(b, "OnDestroy"); }
				Forget(comp);
				comp.go.components.Remove(comp);
			}
			else o.destroyed = true;
		}
		static void Tree(GameObject g, List<GameObject> into)
		{
			into.Add(g);
			foreach (var t in g.transform.children) Tree(t.go, into);
		}
		static void Disable(Behaviour b)
		{
			if (b is MonoBehaviour m) m.StopAllCoroutines();
			if (b.live) { b.live = false; Send(b, "OnDisable"); }
		}
		static void Forget(Component c)
		{
			c.destroyed = true;
			if (c is Behaviour b) behaviours.Remove(b);
			if (c is MonoBehaviour m)
			{
				m.StopAllCoroutines();
				foreach (var i in invokes) if (ReferenceEquals(i.owner, m)) i.done = true;
			}
		}

		internal sealed class Invocation
		{
			internal MonoBehaviour owner;
			internal string name;
			internal float at, rate;
			internal bool done;

			internal void Run()
			{
				if (done || Time.time < at) return;
				if (rate > 0) at += rate; else done = true;
				if (owner.destroyed) { done = true; return; }
				var m = Method(owner.GetType(), name, 0);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
				else
					Call(owner, m, null);
			}
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Resumes at the end of the current frame (or of the next one, when yielded between frames).
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// Scene loading here is done at once.
	public class AsyncOperation : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal float resumeAt;
		internal int lastFrame = -1;
		internal bool done;
		internal Coroutine waiter;

		internal Coroutine() { }

		internal bool Ready() => !done && lastFrame != Time.frameCount && wait switch
		{
			WaitForSeconds _ => Time.time >= resumeAt,
			Coroutine c => c.done,
			WaitForEndOfFrame _ => false,
			_ => true
		};

		// Runs up to the next yield; a yielded IEnumerator runs as a nested coroutine that this one waits for.
		internal void Step()
		{
			while (!done)
			{
				lastFrame = Time.frameCount;
				bool more;
				try { more = routine.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; }
				if (done) return;
				if (!more)
				{
					Stop();
					if (waiter != null && !waiter.done && waiter.wait == this) waiter.Step();
					return;
				}
				wait = routine.Current;
				if (wait is WaitForSeconds s) resumeAt = Time.time + s.seconds;
				if (wait is IEnumerator nested) wait = owner.StartCoroutine(nested);
				if (wait is Coroutine c)
				{
					if (c.done) continue;
					c.waiter = this;
				}
				return;
			}
		}

		internal void Stop()
		{
			done = true;
			EngineLoop.coroutines.Remove(this);
			owner.routines.Remove(this);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			deltaTime = dt;
			time += dt;
			realtimeSinceStartup += dt;
		}
		internal static void Reset()
		{
			deltaTime = time = realtimeSinceStartup = 0;
			frameCount = 0;
		}
	}
}
