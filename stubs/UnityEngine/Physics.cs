// Stand-in for the Unity engine: plain rigid bodies, box colliders, trigger and collision messages, joints.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public Vector3 centerOfMass { get; set; }
		internal Vector3? target;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		/// <summary>
		/// The change reaches velocity at once, so velocity read right after the call already shows
		/// it; Unity collects forces and applies them in the next physics step.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { velocity += Change(force, mode); }
		public void AddRelativeForce(float x, float y, float z) { AddForce(transform.rotation * new Vector3(x, y, z)); }
		public void AddRelativeTorque(float x, float y, float z, ForceMode mode)
		{
			angularVelocity += Change(transform.rotation * new Vector3(x, y, z), mode);
		}
		/// <summary>
		/// Integrate uses the target only on kinematic bodies, so on a non-kinematic body this stub
		/// never moves it, while Unity moves such a body as well.
		/// </summary>
		public void MovePosition(Vector3 position) { target = position; }

		Vector3 Change(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return force * (Physics.Step_ / mass);
				case ForceMode.Acceleration: return force * Physics.Step_;
				case ForceMode.Impulse: return force / mass;
				default: return force;
			}
		}

		bool Frozen(RigidbodyConstraints c) { return (constraints & c) != 0; }

		internal void Integrate(float dt, bool standing)
		{
			if (isKinematic)
			{
				if (target.HasValue) transform.position = target.Value;
				target = null;
				return;
			}
			Vector3 v = velocity;
			if (useGravity && !standing) v += Physics.gravity * dt;
			if (standing && v.y < 0f) v.y = 0f;
			v *= Mathf.Clamp01(1f - drag * dt);
			if (Frozen(RigidbodyConstraints.FreezePositionX)) v.x = 0f;
			if (Frozen(RigidbodyConstraints.FreezePositionY)) v.y = 0f;
			if (Frozen(RigidbodyConstraints.FreezePositionZ)) v.z = 0f;
			velocity = v;

			Vector3 w = angularVelocity * Mathf.Clamp01(1f - angularDrag * dt);
			if (Frozen(RigidbodyConstraints.FreezeRotationX)) w.x = 0f;
			if (Frozen(RigidbodyConstraints.FreezeRotationY)) w.y = 0f;
			if (Frozen(RigidbodyConstraints.FreezeRotationZ)) w.z = 0f;
			if (w.magnitude > Physics.MaxAngularSpeed) w = w.normalized * Physics.MaxAngularSpeed;
			angularVelocity = w;

			transform.position += v * dt;
			if (w.sqrMagnitude > 0f)
				transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		/// <summary>The nearest Rigidbody up the hierarchy, which this collider moves with.</summary>
		internal Rigidbody body
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		internal virtual bool Bounds(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		/// <summary>The world box, scaled and moved with the transform; rotation is ignored.</summary>
		internal override bool Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 s = transform.lossyScale;
			Vector3 half = Vector3.Scale(size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))) * 0.5f;
			Vector3 c = transform.position + transform.rotation * Vector3.Scale(center, s);
			min = c - half;
			max = c + half;
			return true;
		}
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get; internal set; }
	}

	public class HingeJoint : Component
	{
		public Vector3 axis { get; set; }
		public Vector3 anchor { get; set; }
		/// <summary>
		/// Holds settings only: nothing in this stub constrains bodies by a hinge, unlike Unity's
		/// joint.
		/// </summary>
		public Rigidbody connectedBody { get; set; }
	}

	/// <summary>The fixed step: bodies, then overlaps and their messages.</summary>
	static class Physics
	{
		internal static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		internal const float MaxAngularSpeed = 7f;
		internal const float Step_ = 0.02f;
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		internal static void Reset() { touching.Clear(); }

		static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Engine.objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider && ((Collider)c).enabled) list.Add((Collider)c);
			return list;
		}

		static bool Overlap(Collider a, Collider b)
		{
			Vector3 amin, amax, bmin, bmax;
			if (!a.Bounds(out amin, out amax) || !b.Bounds(out bmin, out bmax)) return false;
			return amin.x < bmax.x && amax.x > bmin.x && amin.y < bmax.y && amax.y > bmin.y && amin.z < bmax.z && amax.z > bmin.z;
		}

		/// <summary>A body stands when one of its solid colliders overlaps another body's solid collider from above.</summary>
		static bool Standing(Rigidbody body, List<Collider> colliders)
		{
			foreach (Collider own in colliders)
			{
				if (own.isTrigger || own.body != body) continue;
				foreach (Collider other in colliders)
				{
					if (other.isTrigger || other.body == body || !Overlap(own, other)) continue;
					Vector3 omin, omax, min, max;
					other.Bounds(out omin, out omax);
					own.Bounds(out min, out max);
					if (min.y >= (omin.y + omax.y) * 0.5f) return true;
				}
			}
			return false;
		}

		internal static void Step(float dt)
		{
			List<Collider> colliders = Colliders();
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (GameObject go in Engine.objects.ToArray())
				if (go.activeInHierarchy)
					bodies.AddRange(go.components.OfType<Rigidbody>());
			foreach (Rigidbody body in bodies) body.Integrate(dt, !body.isKinematic && Standing(body, colliders));

			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody ra = a.body, rb = b.body;
					if ((ra == null && rb == null) || ra == rb || !Overlap(a, b)) continue;
					Tuple<Collider, Collider> pair = Tuple.Create(a, b);
					now.Add(pair);
					bool isNew = !touching.Contains(pair);
					if (a.isTrigger || b.isTrigger)
					{
						// Only OnTriggerEnter is ever sent for triggers; Unity also sends
						// OnTriggerStay and OnTriggerExit, which this stub never does.
						if (!isNew) continue;
						Engine.SendToObject(a.gameObject, "OnTriggerEnter", b);
						Engine.SendToObject(b.gameObject, "OnTriggerEnter", a);
					}
					else Contact(a, b, isNew ? "OnCollisionEnter" : "OnCollisionStay");
				}
			foreach (Tuple<Collider, Collider> gone in touching)
				if (!now.Contains(gone) && !gone.Item1.isTrigger && !gone.Item2.isTrigger && gone.Item1 != null && gone.Item2 != null)
					Contact(gone.Item1, gone.Item2, "OnCollisionExit");
			touching = now;
		}

		static void Contact(Collider a, Collider b, string message)
		{
			GameObject bodyA = a.body != null ? a.body.gameObject : a.gameObject;
			GameObject bodyB = b.body != null ? b.body.gameObject : b.gameObject;
			Engine.SendToObject(bodyA, message, new Collision { collider = b, gameObject = bodyB });
			Engine.SendToObject(bodyB, message, new Collision { collider = a, gameObject = bodyA });
		}

		/// <summary>Sends OnMouseDown to the nearest collider under a GUI point, seen from the main camera.</summary>
		internal static void MouseDown(Vector2 guiPoint)
		{
			Camera cam = Camera.main;
			if (cam == null) return;
			Vector3 origin = cam.transform.position;
			Vector3 dir = (cam.ViewportToWorldPoint(new Vector3(guiPoint.x / Screen.width, 1f - guiPoint.y / Screen.height, 1f)) - origin).normalized;
			Collider nearest = null;
			float best = float.MaxValue;
			foreach (Collider c in Colliders())
			{
				Vector3 min, max;
				if (!c.Bounds(out min, out max)) continue;
				float d;
				if (Hit(origin, dir, min, max, out d) && d < best) { best = d; nearest = c; }
			}
			if (nearest != null) Engine.SendToObject(nearest.gameObject, "OnMouseDown", null);
		}

		static bool Hit(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float distance)
		{
			float near = 0f, far = float.MaxValue;
			float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			distance = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(dd[i]) < 1e-8f) { if (oo[i] < lo[i] || oo[i] > hi[i]) return false; continue; }
				float t1 = (lo[i] - oo[i]) / dd[i], t2 = (hi[i] - oo[i]) / dd[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
				if (near > far) return false;
			}
			distance = near;
			return true;
		}
	}
}
