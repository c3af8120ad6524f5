// Stand-in for the engine (Unity): rigid bodies, box and sphere colliders, ray and sphere casts, layers.
// Bodies move by their velocity (and gravity) in the fixed step and are pushed out of the solid boxes they overlap;
// whoever plays the engine's part sends the trigger and collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	[Flags]
	public enum RigidbodyConstraints {
		FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float drag;
		public bool useGravity = true, isKinematic;
		public RigidbodyConstraints constraints;
		[NonSerialized] bool sleeping;
		/// <summary>
		/// These move the transform at once; Unity applies MovePosition and MoveRotation in the
		/// next physics step.
		/// </summary>
		public void MovePosition(Vector3 target) { transform.position = target; sleeping = false; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; sleeping = false; }
		public bool IsSleeping() { return sleeping; }
		public void WakeUp() { sleeping = false; }
		internal void Step(float dt) {
			if (isKinematic) return;
			if (useGravity) velocity += Physics.gravity * dt;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
			if (drag > 0) velocity *= Mathf.Clamp01(1f - drag * dt);
			if (velocity == Vector3.zero) { sleeping = true; return; }
			sleeping = false;
			transform.position += velocity * dt;
		}
	}

	public class Joint : Component {
		public Vector3 connectedAnchor;
	}

	public class Collider : Component {
		public bool enabled = true, isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal virtual bool Cast(Ray ray, float radius, out float distance, out Vector3 normal) { distance = 0; normal = Vector3.zero; return false; }
	}

	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
		/// <summary>
		/// A rotated box is cast against and separated by its world axis-aligned bounds here, not
		/// by its own turned shape as in Unity.
		/// </summary>
		public override Bounds bounds {
			get {
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
				return b;
			}
		}
		internal override bool Cast(Ray ray, float radius, out float distance, out Vector3 normal) {
			Bounds b = bounds;
			// The sphere cast grows the box by the radius on each side, so its corners count as
			// square, where Unity's sweep rounds them.
			b.Expand(radius * 2);
			normal = Vector3.zero;
			if (b.Contains(ray.origin) || !b.IntersectRay(ray, out distance)) { distance = 0; return false; }
			Vector3 p = ray.GetPoint(distance) - b.center, e = b.extents;
			Vector3 q = new Vector3(e.x > 0 ? p.x / e.x : 0, e.y > 0 ? p.y / e.y : 0, e.z > 0 ? p.z / e.z : 0);
			if (Mathf.Abs(q.x) >= Mathf.Abs(q.y) && Mathf.Abs(q.x) >= Mathf.Abs(q.z)) normal = new Vector3(Mathf.Sign(q.x), 0, 0);
			else if (Mathf.Abs(q.y) >= Mathf.Abs(q.z)) normal = new Vector3(0, Mathf.Sign(q.y), 0);
			else normal = new Vector3(0, 0, Mathf.Sign(q.z));
			return true;
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2); } }
		internal override bool Cast(Ray ray, float radius, out float distance, out Vector3 normal) {
			Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
			float r = WorldRadius + radius, b = Vector3.Dot(oc, ray.direction), disc = b * b - (oc.sqrMagnitude - r * r);
			distance = -b - Mathf.Sqrt(Mathf.Max(disc, 0));
			normal = (ray.GetPoint(distance) - c).normalized;
			return disc >= 0 && distance > 0 && oc.sqrMagnitude > r * r;
		}
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct ContactPoint {
		public Vector3 normal;
	}

	public class Collision {
		public Collider collider;
		public ContactPoint[] contacts = new ContactPoint[0];
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct LayerMask {
		/// <summary>
		/// A fixed table of names stands in for the project's layer settings, which Unity reads.
		/// </summary>
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Player", "Platform", "PlatformNoPlayer", "PlayerOnly", "BackPlane" };
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~4;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		internal static void Reset() { gravity = new Vector3(0, -9.81f, 0); ignored.Clear(); }

		internal static void Step(float dt) {
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) { body.Step(dt); Separate(body); }
		}

		// Solid contacts: a moving body's solid box is pushed out of the solid boxes it overlaps, along the shallowest
		// axis, and stops moving into them. Pairs set to ignore each other, players with players and players with
		// "PlatformNoPlayer" pass through.
		static void Separate(Rigidbody body) {
			// Only box against box is resolved, so sphere colliders never push or get pushed here,
			// while Unity resolves every shape.
			if (body.isKinematic) return;
			int player = LayerMask.NameToLayer("Player"), noPlayer = LayerMask.NameToLayer("PlatformNoPlayer");
			foreach (BoxCollider mine in body.GetComponents<BoxCollider>()) {
				if (!mine.enabled || mine.isTrigger) continue;
				foreach (BoxCollider other in Object.FindObjectsOfType<BoxCollider>()) {
					if (!other.enabled || other.isTrigger || other.attachedRigidbody == body || ignored.Contains((mine, other))) continue;
					int a = mine.gameObject.layer, b = other.gameObject.layer;
					// These fixed layer pairs stand in for Unity's layer collision matrix from the
					// project settings.
					if (a == player && (b == player || b == noPlayer) || b == player && a == noPlayer) continue;
					Bounds m = mine.bounds, o = other.bounds;
					if (!m.Intersects(o)) continue;
					float dx = m.center.x < o.center.x ? o.min.x - m.max.x : o.max.x - m.min.x;
					float dy = m.center.y < o.center.y ? o.min.y - m.max.y : o.max.y - m.min.y;
					float dz = m.center.z < o.center.z ? o.min.z - m.max.z : o.max.z - m.min.z;
					Vector3 v = body.velocity;
					if (Mathf.Abs(dy) <= Mathf.Abs(dx) && Mathf.Abs(dy) <= Mathf.Abs(dz)) { body.transform.position += new Vector3(0, dy, 0); if (v.y * dy < 0) v.y = 0; }
					else if (Mathf.Abs(dx) <= Mathf.Abs(dz)) { body.transform.position += new Vector3(dx, 0, 0); if (v.x * dx < 0) v.x = 0; }
					else { body.transform.position += new Vector3(0, 0, dz); if (v.z * dz < 0) v.z = 0; }
					body.velocity = v;
				}
			}
		}

		public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }
		public static void IgnoreCollision(Collider a, Collider b, bool ignore) {
			if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); } else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
		}
		public static bool GetIgnoreCollision(Collider a, Collider b) { return ignored.Contains((a, b)); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			return Cast(ray.origin, 0, ray.direction, out hitInfo, maxDistance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			return Cast(origin, 0, direction, out hitInfo, maxDistance, layerMask);
		}
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			return Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask);
		}

		static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit { distance = Mathf.Infinity };
			Ray ray = new Ray(origin, direction);
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) {
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.Cast(ray, radius, out float d, out Vector3 n) && d <= maxDistance && d < hitInfo.distance)
					hitInfo = new RaycastHit { distance = d, normal = n, point = ray.GetPoint(d) - n * radius, collider = c };
			}
			if (hitInfo.collider != null) return true;
			hitInfo = default(RaycastHit);
			return false;
		}
	}
}
