// Stand-in for the Unity engine (UnityEngine): GameObject: name, tag, layer, active state, its components (always a
// Transform first), AddComponent, SendMessage and GameObject.Find over the active scene objects.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool asset, keep, active = true;

		public Transform transform { get; }
		/// <summary>
		/// Any int is stored here, whereas Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }
		/// <summary>
		/// Any string is accepted here, unlike Unity, where setting a tag that is not defined in
		/// the project throws.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		// An asset (a loaded prefab) is not in the scene: no messages, not found by Find.
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			transform = new Transform { go = this };
			components.Add(transform);
			if (!asset) EngineLoop.objects.Add(this);
		}

		public bool activeSelf => active;
		internal bool ActiveChain => active && (transform.parentT is null || transform.parentT.go.ActiveChain);
		public bool activeInHierarchy => !asset && ActiveChain;
		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			RefreshTree();
		}
		internal void RefreshTree()
		{
			foreach (var c in components.ToArray()) EngineLoop.Refresh(c);
			foreach (var t in transform.children.ToArray()) t.go.RefreshTree();
		}

		public Camera camera => GetComponent<Camera>();
		public Collider collider => GetComponent<Collider>();
		public Animation animation => GetComponent<Animation>();

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is Behaviour b && !asset) EngineLoop.behaviours.Add(b);
			EngineLoop.Refresh(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T[] GetComponents<T>() => Typed<T>(components.FindAll(typeof(T).IsInstanceOfType));
		public T GetComponentInChildren<T>(bool includeInactive = false) { var l = Gather(typeof(T), includeInactive); return l.Count > 0 ? (T)(object)l[0] : default; }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Typed<T>(Gather(typeof(T), includeInactive));
		public T GetComponentInParent<T>()
		{
			for (var t = transform; !(t is null); t = t.parentT)
				if (t.go.ActiveChain && t.go.GetComponent(typeof(T)) is Component c) return (T)(object)c;
			return default;
		}
		static T[] Typed<T>(List<Component> list)
		{
			var a = new T[list.Count];
			for (int i = 0; i < a.Length; i++) a[i] = (T)(object)list[i];
			return a;
		}
		List<Component> Gather(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			if (includeInactive || ActiveChain) Walk(type, includeInactive, list);
			return list;
		}
		void Walk(Type type, bool includeInactive, List<Component> list)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c)) list.Add(c);
			foreach (var t in transform.children) if (includeInactive || t.go.active) t.go.Walk(type, includeInactive, list);
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		// Every MonoBehaviour of an active object that has the method (private too, with or without the one argument).
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool found = false;
			if (activeInHierarchy)
				foreach (var c in components.ToArray())
					if (c is MonoBehaviour && !c.destroyed && EngineLoop.Method(c.GetType(), methodName, 1) is MethodInfo m)
					{
						found = true;
						EngineLoop.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
					}
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// By name, or by path "a/b/c" (a leading "/" means a root object); active objects only.
		public static GameObject Find(string name)
		{
			var parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			foreach (var g in EngineLoop.objects)
				if (g.activeInHierarchy && g.Matches(parts, rooted)) return g;
			return null;
		}
		bool Matches(string[] parts, bool rooted)
		{
			var t = transform;
			for (int i = parts.Length - 1; i >= (rooted ? 1 : 0); i--)
			{
				if (t is null || t.go.name != parts[i]) return false;
				t = t.parentT;
			}
			return !rooted || t is null;
		}
	}
}
