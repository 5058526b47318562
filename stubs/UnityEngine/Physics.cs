// Stand-in for the engine's physics: colliders with their shapes in world space from the transform,
// raycasts against those shapes, trigger messages and rigidbody motion in each fixed step.
// After FixedUpdate, each Rigidbody that is not kinematic moves by its velocity (gravity and drag
// applied) and is pushed out of the solid colliders it runs into; then every pair of enabled
// colliders whose bounds start or stop overlapping, one of them a trigger and one of them with a
// Rigidbody (as Unity requires), gets OnTriggerEnter / OnTriggerExit on both objects. A collider
// that is switched off or destroyed leaves its pairs without OnTriggerExit, as in Unity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Ignore = 1,
		Collide = 2
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Bounds bounds { get { return WorldBounds(); } }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		internal override void OnEngineAwake() { Physics.s_Colliders.Add(this); }
		internal override void OnEngineDestroy() { Physics.s_Colliders.Remove(this); }

		internal bool Active { get { return enabled && IsAlive && m_GameObject.activeInHierarchy; } }

		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

		// The distance along the ray (whose direction is a unit vector) to where it enters the shape.
		internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			return false;
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float d;
			Vector3 n;
			if (!Active || !Intersect(ray, out d, out n) || d > maxDistance) return false;
			hitInfo.m_Collider = this;
			hitInfo.distance = d;
			hitInfo.point = ray.GetPoint(d);
			hitInfo.normal = n;
			return true;
		}

		internal Vector3 InverseTransformVector(Vector3 v) { return transform.InverseTransformPoint(v) - transform.InverseTransformPoint(Vector3.zero); }

		internal float MaxScale { get { Vector3 s = transform.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }

		internal static bool RaySphere(Ray ray, Vector3 c, float r, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float cc = Vector3.Dot(oc, oc) - r * r;
			if (cc <= 0f) return false;
			float disc = b * b - cc;
			if (disc < 0f || b > 0f) return false;
			distance = -b - Mathf.Sqrt(disc);
			normal = (ray.GetPoint(distance) - c).normalized;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds WorldBounds()
		{
			Vector3 e = size * 0.5f;
			Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
			return b;
		}

		// The slab test in the box's own space; the ray's parameter stays the world distance.
		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = InverseTransformVector(ray.direction);
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				float s = -1f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
				if (t1 > near) { near = t1; axis = i; sign = s; }
				if (t2 < far) far = t2;
				if (near > far) return false;
			}
			if (axis < 0 || near < 0f) return false;
			Vector3 local = Vector3.zero;
			local[axis] = sign;
			distance = near;
			normal = transform.TransformDirection(local).normalized;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		float WorldRadius { get { return radius * MaxScale; } }

		internal override Bounds WorldBounds()
		{
			float r = WorldRadius;
			return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
		}

		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			return RaySphere(ray, transform.TransformPoint(center), WorldRadius, out distance, out normal);
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		float WorldRadius { get { return radius * MaxScale; } }

		void Ends(out Vector3 a, out Vector3 b)
		{
			Vector3 axis = Vector3.zero;
			axis[Mathf.Clamp(direction, 0, 2)] = 1f;
			Vector3 mid = transform.TransformPoint(center);
			Vector3 half = transform.TransformVector(axis * (height * 0.5f));
			float r = WorldRadius;
			float len = half.magnitude;
			half = len > r ? half * ((len - r) / len) : Vector3.zero;
			a = mid - half;
			b = mid + half;
		}

		internal override Bounds WorldBounds()
		{
			Vector3 a, b;
			Ends(out a, out b);
			float r = WorldRadius;
			Bounds bounds = new Bounds(a, new Vector3(r, r, r) * 2f);
			bounds.Encapsulate(new Bounds(b, new Vector3(r, r, r) * 2f));
			return bounds;
		}

		// The nearest of the two end spheres and the side of the cylinder between them.
		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 a, b;
			Ends(out a, out b);
			float r = WorldRadius;
			bool hit = false;
			distance = float.PositiveInfinity;
			normal = Vector3.zero;
			float d;
			Vector3 n;
			if (RaySphere(ray, a, r, out d, out n) && d < distance) { distance = d; normal = n; hit = true; }
			if (RaySphere(ray, b, r, out d, out n) && d < distance) { distance = d; normal = n; hit = true; }
			Vector3 axis = b - a;
			float len = axis.magnitude;
			if (len > 1e-6f)
			{
				axis /= len;
				Vector3 oc = ray.origin - a;
				Vector3 dp = ray.direction - axis * Vector3.Dot(ray.direction, axis);
				Vector3 op = oc - axis * Vector3.Dot(oc, axis);
				float qa = Vector3.Dot(dp, dp), qb = 2f * Vector3.Dot(dp, op), qc = Vector3.Dot(op, op) - r * r;
				float disc = qb * qb - 4f * qa * qc;
				if (qa > 1e-9f && disc >= 0f && qc > 0f)
				{
					float t = (-qb - Mathf.Sqrt(disc)) / (2f * qa);
					Vector3 p = ray.GetPoint(t);
					float along = Vector3.Dot(p - a, axis);
					if (t >= 0f && along >= 0f && along <= len && t < distance)
					{
						distance = t;
						normal = (p - (a + axis * along)).normalized;
						hit = true;
					}
				}
			}
			return hit;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		internal override void OnEngineAwake() { Physics.s_Bodies.Add(this); }
		internal override void OnEngineDestroy() { Physics.s_Bodies.Remove(this); }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		/// <summary>
		/// Changes velocity at once in this stub. Unity gathers forces and applies them at the next
		/// physics step, so velocity read right after AddForce differs.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		/// <summary>
		/// Sets the transform at once in this stub; Unity moves the body to the position during the
		/// next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
		public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
		/// <summary>
		/// Does nothing in this stub, which has no sleep state; in Unity it wakes a sleeping body.
		/// </summary>
		public void WakeUp() { }

		internal void Step(float dt)
		{
			if (isKinematic || !IsAlive || !m_GameObject.activeInHierarchy) return;
			Vector3 v = velocity;
			if (useGravity) v += Physics.gravity * dt;
			if (drag > 0f) v *= Mathf.Clamp01(1f - drag * dt);
			velocity = v;
			if (v != Vector3.zero) transform.position += v * dt;
			if (angularVelocity != Vector3.zero)
				transform.rotation = Quaternion.Euler(angularVelocity * (Mathf.Rad2Deg * dt)) * transform.rotation;
			if (v != Vector3.zero) PushOut();
		}

		// Moves the body out of the solid colliders its own solid colliders overlap, along the axis of
		// least overlap, and stops its motion into them.
		void PushOut()
		{
			// Contacts here only move the body and tests use axis-aligned bounds, not the shapes.
			// Unlike Unity, no OnCollisionEnter, OnCollisionStay or OnCollisionExit message is
			// ever sent.
			foreach (Collider own in GetComponentsInChildren<Collider>())
			{
				if (!own.Active || own.isTrigger || own.attachedRigidbody != this) continue;
				foreach (Collider other in Physics.s_Colliders.ToArray())
				{
					if (!other.Active || other.isTrigger || other.attachedRigidbody == this) continue;
					Bounds a = own.bounds, b = other.bounds;
					if (!a.Intersects(b)) continue;
					int axis = -1;
					float push = float.PositiveInfinity;
					for (int i = 0; i < 3; i++)
					{
						float up = b.max[i] - a.min[i], down = a.max[i] - b.min[i];
						float p = up < down ? up : -down;
						if (Mathf.Abs(p) < Mathf.Abs(push)) { push = p; axis = i; }
					}
					if (axis < 0 || push == 0f) continue;
					Vector3 move = Vector3.zero;
					move[axis] = push;
					transform.position += move;
					Vector3 v = velocity;
					if (v[axis] * push < 0f) { v[axis] = 0f; velocity = v; }
				}
			}
		}
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;

		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int IgnoreRaycastLayer = 4;
		public const int AllLayers = -1;

		internal static readonly List<Collider> s_Colliders = new List<Collider>();
		internal static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
		static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		static Physics()
		{
			EngineHost.FixedStep += Step;
			EngineHost.ResetAll += () =>
			{
				s_Colliders.Clear();
				s_Bodies.Clear();
				s_Touching.Clear();
			};
		}

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		static void Step()
		{
			foreach (Rigidbody body in s_Bodies.ToArray()) body.Step(Time.fixedDeltaTime);
			UpdateTriggers();
		}

		/// <summary>
		/// Overlap is tested on axis-aligned world bounds in this stub, not on the shapes as in
		/// Unity. OnTriggerStay is never sent, though Unity sends it each step a pair keeps
		/// touching.
		/// </summary>
		static void UpdateTriggers()
		{
			List<Collider> active = s_Colliders.Where(c => c.Active).ToList();
			// Each collider's body and bounds once a step: the pairs below ask for them many times.
			Rigidbody[] bodies = active.Select(c => c.attachedRigidbody).ToArray();
			Bounds[] bounds = active.Select(c => c.bounds).ToArray();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < active.Count; i++)
			{
				Collider a = active[i];
				Rigidbody ra = bodies[i];
				for (int j = i + 1; j < active.Count; j++)
				{
					Collider b = active[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					Rigidbody rb = bodies[j];
					if (ra == null && rb == null) continue;
					if (ra != null && ra == rb) continue;
					if (!bounds[i].Intersects(bounds[j])) continue;
					(Collider, Collider) pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
					now.Add(pair);
				}
			}
			foreach ((Collider, Collider) pair in s_Touching.ToArray())
			{
				if (now.Contains(pair)) continue;
				s_Touching.Remove(pair);
				if (pair.Item1.Active && pair.Item2.Active) Send("OnTriggerExit", pair.Item1, pair.Item2);
			}
			foreach ((Collider, Collider) pair in now)
			{
				if (!s_Touching.Add(pair)) continue;
				if (pair.Item1.Active && pair.Item2.Active) Send("OnTriggerEnter", pair.Item1, pair.Item2);
			}
		}

		// Each collider's object (and its rigidbody's, where that is another) hears of the other collider.
		static void Send(string message, Collider a, Collider b)
		{
			SendTo(message, a, b);
			if (a.Active && b.Active) SendTo(message, b, a);
		}

		static void SendTo(string message, Collider self, Collider other)
		{
			GameObject go = self.gameObject;
			go.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != go && body.gameObject.activeInHierarchy)
				body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			if (hits.Length == 0) return false;
			hitInfo = hits[0];
			return true;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Raycast(new Ray(origin, direction), out h); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { RaycastHit h; return Raycast(new Ray(origin, direction), out h, maxDistance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask); }

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }

		// Every collider on the layers of the mask that the ray enters within maxDistance, nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			// Unity does not sort the hits of RaycastAll, so code that relies on this
			// nearest-first order works only in this stub.
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in s_Colliders.ToArray())
			{
				if (!c.Active || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				RaycastHit h;
				if (c.Raycast(ray, out h, maxDistance)) hits.Add(h);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}
}
