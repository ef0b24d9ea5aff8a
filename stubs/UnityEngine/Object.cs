// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object: identity, a destroyed object
// that compares equal to null, Destroy at the end of the frame, Instantiate (copies a GameObject tree and its
// components' fields, remapping references inside the tree to the copies) and the scene-wide FindObject(s)OfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get => objectName; set => objectName = value; }
		public override string ToString() => name + " (" + GetType().FullName + ")";

		static bool Dead(Object o) => o is null || o.destroyed;
		public static implicit operator bool(Object o) => !Dead(o);
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static void Destroy(Object obj) => Destroy(obj, 0);
		public static void Destroy(Object obj, float t) { if (!Dead(obj)) EngineLoop.destroys.Add((obj, Time.time + t)); }
		public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			var g = target as GameObject ?? (target as Component)?.gameObject;
			if (!(g is null)) g.keep = true;
		}

		public static Object Instantiate(Object original) => Copy(original, null);
		public static T Instantiate<T>(T original) where T : Object => (T)Copy(original, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
			Copy(original, t => { t.position = position; t.rotation = rotation; });

		static Object Copy(Object original, Action<Transform> place)
		{
			if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? (original as Component)?.gameObject;
			if (src is null) return (Object)original.MemberwiseClone();
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			// Awake/OnEnable of the copies wait until every field is copied, as Unity's copy is complete before Awake.
			EngineLoop.Build(() => {
				var copy = Clone(src, null, map);
				copy.name = src.name + "(Clone)";
				place?.Invoke(copy.transform);
				foreach (var pair in map)
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			});
			return (Object)map[original];
		}

		static GameObject Clone(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var g = new GameObject(src.name) { layer = src.layer, tag = src.tag, isStatic = src.isStatic };
			g.active = src.active;
			map[src] = g;
			map[src.transform] = g.transform;
			var t = g.transform;
			t.SetLocal(src.transform.localPosition, src.transform.localRotation, src.transform.localScale);
			if (!(parent is null)) { t.parentT = parent; parent.children.Add(t); }
			foreach (var c in src.components) if (!(c is Transform)) map[c] = g.AddComponent(c.GetType());
			foreach (var child in src.transform.children) Clone(child.go, t, map);
			return g;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			// Copies every instance field declared below MonoBehaviour, Behaviour and Component,
			// including private ones, skipping only [NonSerialized] and delegate fields. Unity's
			// Instantiate copies only serialized fields, so a private field without SerializeField
			// keeps its default value in a Unity copy.
			for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(to, Remap(f.GetValue(from), map));
			if (from is Behaviour b) ((Behaviour)to).on = b.on;
			to.Cloned();
		}

		// References into the copied tree point at the copies; arrays and lists get their own copy.
		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v is null) return null;
			if (map.TryGetValue(v, out var m)) return m;
			if (v is Array a && a.Rank == 1)
			{
				var n = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < n.Length; i++) if (n.GetValue(i) is object x && map.TryGetValue(x, out var y)) n.SetValue(y, i);
				return n;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(v.GetType());
				foreach (var x in l) n.Add(x != null && map.TryGetValue(x, out var y) ? y : x);
				return n;
			}
			// Any other reference object is shared with the original here; Unity gives each field
			// of a [Serializable] class type its own copy.
			return v;
		}

		public static Object FindObjectOfType(Type type) { var a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var g in EngineLoop.objects)
				if (g.activeInHierarchy)
				{
					if (type.IsInstanceOfType(g)) list.Add(g);
					foreach (var c in g.components) if (type.IsInstanceOfType(c)) list.Add(c);
				}
			var a = (Object[])Array.CreateInstance(type, list.Count);
			list.CopyTo(a);
			return a;
		}
	}
}
