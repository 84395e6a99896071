// Stand-in for the Unity engine's Physics (UnityEngine): raycasts and sphere casts against the scene's colliders
// (layer masks honoured, triggers hit), and the fixed-step simulation that moves rigidbodies and sends the
// OnTrigger*/OnCollision* messages (layer pairs set to ignore each other, the project's collision matrix, never touch).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		class Contact { public Collider a, b; public bool trigger; }

		static Dictionary<(int, int), Contact> contacts = new Dictionary<(int, int), Contact>();
		static HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

		public static float minPenetrationForPenalty { get; set; } = 0.01f;

		internal static void Reset()
		{
			contacts.Clear();
			ignoredLayers.Clear();
			minPenetrationForPenalty = 0.01f;
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			var pair = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
			if (ignore) ignoredLayers.Add(pair);
			else ignoredLayers.Remove(pair);
		}

		internal static List<Collider> Colliders()
		{
			var list = new List<Collider>();
			foreach (GameObject go in Engine.SceneObjects)
				if (go.active)
					foreach (Collider c in go.GetComponents<Collider>())
						if (c.enabled) list.Add(c);
			return list;
		}

		static bool InMask(Collider c, int layerMask) { return (layerMask & (1 << (c.gameObject.layer & 31))) != 0; }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = -5)
		{
			return Nearest(Colliders().Where(c => InMask(c, layerMask)), ray.origin, ray.direction, 0f, distance, out hitInfo);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = -5)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Colliders())
			{
				var hit = new RaycastHit();
				if (InMask(c, layerMask) && Cast(c, c.GetShape(), ray.origin, ray.direction, 0f, distance, ref hit)) hits.Add(hit);
			}
			return hits.ToArray();
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = -5)
		{
			return Nearest(Colliders().Where(c => InMask(c, layerMask)), origin, direction, radius, distance, out hitInfo);
		}

		internal static bool Nearest(IEnumerable<Collider> targets, Vector3 o, Vector3 d, float radius, float max, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			bool any = false;
			foreach (Collider c in targets)
			{
				var hit = new RaycastHit();
				if (Cast(c, c.GetShape(), o, d, radius, max, ref hit) && (!any || hit.distance < hitInfo.distance))
				{
					hitInfo = hit;
					any = true;
				}
			}
			return any;
		}

		// Sweeps a sphere of radius R (0: a ray) from o along d against the shape; a start inside it is no hit.
		internal static bool Cast(Collider col, Shape s, Vector3 o, Vector3 d, float R, float max, ref RaycastHit hit)
		{
			if (d.sqrMagnitude < 1e-12f) return false;
			d = d.normalized;
			Vector3 lo = s.ToLocal(o), ld = s.LocalDir(d);
			float rr = s.r + R;
			if ((lo - s.CoreClosest(lo)).magnitude < rr || (rr == 0f && Math.Abs(lo.x) < s.h.x && Math.Abs(lo.y) < s.h.y && Math.Abs(lo.z) < s.h.z)) return false;
			float t;
			int axis;
			if (!RoundedBox(lo, ld, s.h, rr, out t, out axis) || t > max) return false;
			Vector3 p = lo + ld * t, q = s.CoreClosest(p), n = p - q;
			if (n.magnitude > 1e-5f) n = n.normalized;
			else
			{
				n = Vector3.zero;
				n[axis] = p[axis] >= 0f ? 1f : -1f;
			}
			hit.collider = col;
			hit.distance = t;
			hit.normal = s.x * n.x + s.y * n.y + s.z * n.z;
			hit.point = s.ToWorld(q + n * s.r);
			return true;
		}

		// Ray (origin outside) against the box of half extents h grown by r: the first entry distance.
		static bool RoundedBox(Vector3 o, Vector3 d, Vector3 h, float r, out float t, out int axis)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			t = 0f;
			axis = 0;
			for (int i = 0; i < 3; i++)
			{
				float e = h[i] + r;
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (Math.Abs(o[i]) > e) return false;
					continue;
				}
				float t1 = (-e - o[i]) / d[i], t2 = (e - o[i]) / d[i];
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				tmax = Math.Min(tmax, t2);
			}
			if (tmin > tmax || tmax < 0f) return false;
			if (tmin >= 0f)
			{
				Vector3 p = o + d * tmin;
				int outside = 0;
				for (int i = 0; i < 3; i++) if (Math.Abs(p[i]) > h[i] + 1e-5f) outside++;
				if (outside <= 1 || r == 0f) { t = tmin; return true; }
			}
			// Entry at an edge or corner: the capsules round the twelve edges.
			bool any = false;
			for (int i = 0; i < 3; i++)
			{
				int j = (i + 1) % 3, k = (i + 2) % 3;
				for (int sj = -1; sj <= 1; sj += 2)
				{
					for (int sk = -1; sk <= 1; sk += 2)
					{
						Vector3 a = Vector3.zero;
						a[j] = sj * h[j];
						a[k] = sk * h[k];
						Vector3 b = a;
						a[i] = -h[i];
						b[i] = h[i];
						float tc;
						if (RayCapsule(o, d, a, b, r, out tc) && (!any || tc < t)) { t = tc; any = true; }
					}
				}
			}
			return any;
		}

		static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t)
		{
			t = float.PositiveInfinity;
			Vector3 ba = b - a, oa = o - a;
			float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
			float qa = baba - bard * bard;
			if (baba > 1e-12f && qa > 1e-12f)
			{
				float qb = baba * Vector3.Dot(d, oa) - baoa * bard, qc = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
				float disc = qb * qb - qa * qc;
				if (disc >= 0f)
				{
					float tb = (-qb - (float)Math.Sqrt(disc)) / qa, y = baoa + tb * bard;
					if (tb >= 0f && y > 0f && y < baba) t = tb;
				}
			}
			float ts;
			if (RaySphere(o, d, a, r, out ts)) t = Math.Min(t, ts);
			if (baba > 1e-12f && RaySphere(o, d, b, r, out ts)) t = Math.Min(t, ts);
			return !float.IsPositiveInfinity(t);
		}

		static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
		{
			Vector3 oc = o - c;
			float b = Vector3.Dot(oc, d), disc = b * b - (Vector3.Dot(oc, oc) - r * r);
			t = disc >= 0f ? -b - (float)Math.Sqrt(disc) : -1f;
			return t >= 0f;
		}

		static bool Overlap(Shape a, Shape b, Bounds ba, Bounds bb)
		{
			if (!ba.Intersects(bb)) return false;
			if (b.IsPoint) { Shape x = a; a = b; b = x; }
			// When neither shape reports IsPoint, intersecting bounds alone count as a contact,
			// which is coarser than Unity, where the collider shapes themselves are tested.
			if (!a.IsPoint) return true;
			Vector3 l = b.ToLocal(a.c);
			return (l - b.CoreClosest(l)).magnitude < a.r + b.r;
		}

		internal static void Simulate()
		{
			float dt = Time.fixedDeltaTime;
			foreach (GameObject go in Engine.SceneObjects)
				if (go.active)
					foreach (Rigidbody rb in go.GetComponents<Rigidbody>()) rb.Integrate(dt);

			// Simulate itself only integrates the bodies and reports contacts; unlike Unity's
			// solver, it does not push overlapping colliders apart or exchange impulses between
			// them.
			List<Collider> all = Colliders();
			var bodies = all.Select(c => c.attachedRigidbody).ToList();
			var order = Enumerable.Range(0, all.Count).OrderBy(i => bodies[i] == null ? 1 : 0).ToArray();
			var shapes = all.Select(c => c.GetShape()).ToArray();
			var boxes = shapes.Select(s => s.Aabb()).ToArray();
			var now = new Dictionary<(int, int), Contact>();
			for (int oi = 0; oi < order.Length && bodies[order[oi]] != null; oi++)
			{
				int i = order[oi];
				for (int oj = oi + 1; oj < order.Length; oj++)
				{
					int j = order[oj];
					Rigidbody ri = bodies[i], rj = bodies[j];
					if (ri == rj) continue;
					int la = all[i].gameObject.layer, lb = all[j].gameObject.layer;
					if (ignoredLayers.Contains((Math.Min(la, lb), Math.Max(la, lb)))) continue;
					bool trigger = all[i].isTrigger || all[j].isTrigger;
					if (!trigger && !(ri != null && !ri.isKinematic) && !(rj != null && !rj.isKinematic)) continue;
					if (!Overlap(shapes[i], shapes[j], boxes[i], boxes[j])) continue;
					int ia = all[i].GetInstanceID(), ib = all[j].GetInstanceID();
					now[(Math.Min(ia, ib), Math.Max(ia, ib))] = new Contact { a = all[i], b = all[j], trigger = trigger };
				}
			}
			var messages = new List<(Collider to, Collider other, string name)>();
			foreach (var pair in now)
			{
				Contact c = pair.Value;
				bool known = contacts.ContainsKey(pair.Key);
				// A contact that is not a trigger and already existed gets no message. So unlike
				// Unity, OnCollisionStay is never sent here, while triggers get OnTriggerStay on
				// each step.
				string name = c.trigger ? (known ? "OnTriggerStay" : "OnTriggerEnter") : (known ? null : "OnCollisionEnter");
				if (name == null) continue;
				messages.Add((c.a, c.b, name));
				messages.Add((c.b, c.a, name));
			}
			foreach (var pair in contacts)
			{
				Contact c = pair.Value;
				if (now.ContainsKey(pair.Key) || !c.a.Live || !c.b.Live) continue;
				string name = c.trigger ? "OnTriggerExit" : "OnCollisionExit";
				messages.Add((c.a, c.b, name));
				messages.Add((c.b, c.a, name));
			}
			contacts = now;
			foreach (var m in messages)
			{
				if (!m.to || !m.other) continue;
				object arg = m.name.StartsWith("OnTrigger") ? (object)m.other : new Collision(m.other);
				GameObject target = m.to.gameObject;
				target.SendMessage(m.name, arg, SendMessageOptions.DontRequireReceiver);
				Rigidbody rb = m.to.attachedRigidbody;
				if (rb && rb.gameObject != target && rb.gameObject) rb.gameObject.SendMessage(m.name, arg, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
