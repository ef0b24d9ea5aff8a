// Stand-in for the Unity engine (UnityEngine): Camera (one fixed perspective or orthographic projection from its
// transform onto the Screen), colliders as world-space boxes, Physics casts against those boxes, LayerMask names and
// Renderer (enabled, bounds from the transform). No renderer and no physics engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public int cullingMask { get; set; } = -1;
		public float fieldOfView { get; set; } = 60;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5;
		public float aspect => (float)Screen.width / Screen.height;

		// The first enabled camera on an active object tagged "MainCamera", else null.
		public static Camera main
		{
			get
			{
				foreach (var g in EngineLoop.objects)
					if (g.activeInHierarchy)
						foreach (var c in g.components)
							if (c is Camera cam && cam.enabled && g.tag == "MainCamera")
								return cam;
				return null;
			}
		}

		// The camera-space point at depth z that projects onto screen point (sx, sy).
		Vector3 Local(float sx, float sy, float z)
		{
			float nx = sx / Screen.width * 2 - 1, ny = sy / Screen.height * 2 - 1;
			if (orthographic) return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, z);
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(nx * h * aspect * z, ny * h * z, z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * Local(position.x, position.y, position.z);
		public Ray ScreenPointToRay(Vector3 position)
		{
			var origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}
		public Ray ViewportPointToRay(Vector3 position) => ScreenPointToRay(new Vector3(position.x * Screen.width, position.y * Screen.height, 0));
		// x, y in pixels; z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float sx, sy;
			if (orthographic) { sx = l.x / (orthographicSize * aspect); sy = l.y / orthographicSize; }
			else
			{
				float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				sx = l.x / (l.z * h * aspect);
				sy = l.y / (l.z * h);
			}
			return new Vector3((sx + 1) / 2 * Screen.width, (sy + 1) / 2 * Screen.height, l.z);
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Physics.Cast(this, ray, 0, maxDistance, out hitInfo);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		// The world-space box around the eight transformed corners.
		public override Bounds bounds
		{
			get
			{
				var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
				return b;
			}
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
			SphereCast(ray, 0, out hitInfo, maxDistance, layerMask);
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			var hits = Hits(ray, radius, maxDistance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : default;
			return hits.Count > 0;
		}
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
			Colliders(layerMask).FindAll(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();

		// Nearest first. A cast that starts inside a box does not hit it, like Unity.
		static List<RaycastHit> Hits(Ray ray, float radius, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (var c in Colliders(layerMask)) if (Cast(c, ray, radius, maxDistance, out var h)) hits.Add(h);
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}
		static List<Collider> Colliders(int layerMask)
		{
			var list = new List<Collider>();
			foreach (var g in EngineLoop.objects)
				if (g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
					foreach (var c in g.components) if (c is Collider col && col.enabled) list.Add(col);
			return list;
		}
		// A sphere cast is approximated by a ray against the box grown by the radius.
		internal static bool Cast(Collider c, Ray ray, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = default;
			var b = c.bounds;
			if (radius > 0) b.Expand(radius * 2);
			if (!b.IntersectRay(ray, out float t) || t < 0 || t > maxDistance) return false;
			hit = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = c };
			return true;
		}
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };

		// Unity's built-in layers; any other name gets the next free index from 8, kept for the run.
		public static int NameToLayer(string layerName)
		{
			int i = Array.IndexOf(names, layerName);
			if (i >= 0) return i;
			i = Array.IndexOf(names, null, 8);
			if (i >= 0) names[i] = layerName;
			return i;
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Bounds bounds
		{
			get
			{
				var s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public class MeshRenderer : Renderer { }
}
