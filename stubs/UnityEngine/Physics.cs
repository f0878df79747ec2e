// Stand-in for the engine's physics: world-aligned box colliders, rigidbodies that keep their
// velocity as stored and feel no forces, trigger and collision messages after each fixed step, and
// raycasts against the boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;
		internal virtual (Vector3 min, Vector3 max) Box => (transform.position, transform.position);
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody>() is Rigidbody r) return r;
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		/// <summary>The box stays aligned with the world's axes: the centre follows the object, the size its scale.</summary>
		internal override (Vector3 min, Vector3 max) Box
		{
			get
			{
				Vector3 c = transform.TransformPoint(center);
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				Vector3 h = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2;
				return (c - h, c + h);
			}
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		/// <summary>
		/// This stub moves the transform at once, whereas Unity applies MovePosition during the
		/// next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) => transform.position = position;
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
	}

	public struct RaycastHit
	{
		public Transform transform { get; internal set; }
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		static List<Collider> ActiveColliders()
		{
			var list = new List<Collider>();
			foreach (GameObject go in Engine.objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider col && col.enabled && !col.destroyed) list.Add(col);
			return list;
		}

		static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
			a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y && a.min.z <= b.max.z && a.max.z >= b.min.z;

		/// <summary>After a fixed step: each overlapping pair of which one has a rigidbody gets its messages.</summary>
		internal static void Step()
		{
			List<Collider> all = ActiveColliders();
			var now = new HashSet<(Collider, Collider)>();
			var messages = new List<Action>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
					if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) continue;
					if (!Overlap(a.Box, b.Box)) continue;
					var pair = (a, b);
					now.Add(pair);
					bool fresh = !contacts.Contains(pair);
					// This stub sends only OnTriggerEnter, OnTriggerStay and OnCollisionEnter.
					// Unity also sends OnTriggerExit, OnCollisionStay and OnCollisionExit.
					if (a.isTrigger || b.isTrigger)
					{
						string msg = fresh ? "OnTriggerEnter" : "OnTriggerStay";
						messages.Add(() => { Deliver(a, msg, b); Deliver(b, msg, a); });
					}
					else if (fresh)
						messages.Add(() => { Deliver(a, "OnCollisionEnter", new Collision { collider = b }); Deliver(b, "OnCollisionEnter", new Collision { collider = a }); });
				}
			contacts.Clear();
			contacts.UnionWith(now);
			foreach (Action m in messages) m();
		}

		/// <summary>Physics messages go to every behaviour of the collider's object (disabled ones too, as in the engine), and to its rigidbody's object.</summary>
		static void Deliver(Collider to, string message, object arg)
		{
			if (to.destroyed || !to.gameObject.activeInHierarchy) return;
			var targets = new List<GameObject> { to.gameObject };
			Rigidbody rb = to.attachedRigidbody;
			if (rb != null && rb.gameObject != to.gameObject) targets.Add(rb.gameObject);
			foreach (GameObject go in targets)
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour b && b.awoken) Engine.Send(b, message, arg);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			Vector3 d = direction.normalized;
			float best = float.MaxValue;
			foreach (Collider c in ActiveColliders())
			{
				// This stub never hits triggers, whereas Unity's raycasts hit them by default, as
				// Physics.queriesHitTriggers starts out true.
				if (c.isTrigger) continue;
				var box = c.Box;
				if (Enter(origin, d, box, out float t, out Vector3 normal) && t <= maxDistance && t < best)
				{
					best = t;
					hitInfo = new RaycastHit { transform = c.transform, collider = c, point = origin + d * t, normal = normal, distance = t };
				}
			}
			return best != float.MaxValue;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Raycast(origin, direction, out _, maxDistance);

		/// <summary>Slab test: where the ray enters the box; a box that holds the origin is not entered.</summary>
		static bool Enter(Vector3 o, Vector3 d, (Vector3 min, Vector3 max) box, out float tEnter, out Vector3 normal)
		{
			tEnter = float.MinValue;
			float tExit = float.MaxValue;
			normal = Vector3.zero;
			float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, mn = { box.min.x, box.min.y, box.min.z }, mx = { box.max.x, box.max.y, box.max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(dd[i]) < 1e-9f)
				{
					if (oo[i] < mn[i] || oo[i] > mx[i]) return false;
					continue;
				}
				float t1 = (mn[i] - oo[i]) / dd[i], t2 = (mx[i] - oo[i]) / dd[i];
				float sign = -1;
				if (t1 > t2) { (t1, t2) = (t2, t1); sign = 1; }
				if (t1 > tEnter)
				{
					tEnter = t1;
					normal = new Vector3(i == 0 ? sign : 0, i == 1 ? sign : 0, i == 2 ? sign : 0);
				}
				tExit = Math.Min(tExit, t2);
			}
			return tEnter >= 0 && tEnter <= tExit;
		}
	}
}
