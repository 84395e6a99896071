// Stand-in for the Unity engine's colliders (UnityEngine): Collider, BoxCollider, SphereCollider, CapsuleCollider,
// PhysicMaterial, RaycastHit and Collision; world shapes come from the transform's position, rotation and lossyScale.
using System;

namespace UnityEngine
{
	public enum PhysicMaterialCombine { Average = 0, Multiply = 1, Minimum = 2, Maximum = 3 }

	public class PhysicMaterial : Object
	{
		public float bounciness { get; set; }
		public PhysicMaterialCombine bounceCombine { get; set; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		/// <summary>
		/// Gives the hit collider's own transform; Unity gives the transform of the collider's
		/// attached Rigidbody when it has one, which may be a parent's.
		/// </summary>
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Collision
	{
		internal Collision(Collider other) { collider = other; }
		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	// A world shape: a box core (half extents h along orthonormal axes; all zero for a sphere, one axis for a
	// capsule) grown by radius r.
	internal struct Shape
	{
		public Vector3 c, x, y, z, h;
		public float r;

		public Vector3 ToLocal(Vector3 p) { p -= c; return new Vector3(Vector3.Dot(p, x), Vector3.Dot(p, y), Vector3.Dot(p, z)); }
		public Vector3 LocalDir(Vector3 d) { return new Vector3(Vector3.Dot(d, x), Vector3.Dot(d, y), Vector3.Dot(d, z)); }
		public Vector3 ToWorld(Vector3 l) { return c + x * l.x + y * l.y + z * l.z; }
		public Vector3 CoreClosest(Vector3 l) { return new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z)); }
		public bool IsPoint { get { return h.x == 0f && h.y == 0f && h.z == 0f; } }

		public Bounds Aabb()
		{
			var e = new Vector3(
				Math.Abs(x.x) * h.x + Math.Abs(y.x) * h.y + Math.Abs(z.x) * h.z + r,
				Math.Abs(x.y) * h.x + Math.Abs(y.y) * h.y + Math.Abs(z.y) * h.z + r,
				Math.Abs(x.z) * h.x + Math.Abs(y.z) * h.y + Math.Abs(z.z) * h.z + r);
			return new Bounds(c, e * 2f);
		}
	}

	public class Collider : Component
	{
		PhysicMaterial physicMaterial;

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get { return physicMaterial ?? (physicMaterial = new PhysicMaterial()); } set { physicMaterial = value; } }
		public Bounds bounds { get { return GetShape().Aabb(); } }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		internal bool Live { get { return !destroyed && enabled && owner != null && owner.live && owner.active; } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			return Live && Physics.Cast(this, GetShape(), ray.origin, ray.direction, 0f, distance, ref hitInfo);
		}

		internal virtual Shape GetShape() { return Make(Vector3.zero, Vector3.zero, 0f); }

		internal Shape Make(Vector3 center, Vector3 h, float r)
		{
			Quaternion q = transform.rotation;
			return new Shape { c = transform.TransformPoint(center), x = q * Vector3.right, y = q * Vector3.up, z = q * Vector3.forward, h = h, r = r };
		}

		internal Vector3 AbsScale { get { Vector3 s = transform.lossyScale; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		internal override Shape GetShape() { return Make(center, Vector3.Scale(size, AbsScale) * 0.5f, 0f); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;

		internal override Shape GetShape()
		{
			Vector3 s = AbsScale;
			return Make(center, Vector3.zero, radius * Math.Max(s.x, Math.Max(s.y, s.z)));
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		internal override Shape GetShape()
		{
			Vector3 s = AbsScale;
			int d = Mathf.Clamp(direction, 0, 2);
			float r = radius * Math.Max(s[(d + 1) % 3], s[(d + 2) % 3]);
			var h = Vector3.zero;
			h[d] = Math.Max(0f, height * s[d] * 0.5f - r);
			return Make(center, h, r);
		}
	}
}
