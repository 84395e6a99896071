// Stand-in for the Unity engine's Rigidbody (UnityEngine): a position set on the body moves the body at once and its
// transform at the next fixed step (unless the transform was moved since), rotation on the transform, velocity moved
// each fixed step (no gravity), forces, MovePosition/MoveRotation applied at the next fixed step, and SweepTest.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component
	{
		Vector3? movePosition;
		Quaternion? moveRotation;

		Vector3? bodyPosition;
		Vector3 transformAtSet;

		public Vector3 position
		{
			get { return bodyPosition ?? transform.position; }
			set
			{
				bodyPosition = value;
				transformAtSet = transform.position;
			}
		}
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public Vector3 centerOfMass { get; set; }

		public void MovePosition(Vector3 position) { movePosition = position; }
		public void MoveRotation(Quaternion rot) { moveRotation = rot; }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			velocity += Change(force, mode);
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			angularVelocity += Change(torque, mode);
		}

		Vector3 Change(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return f * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / mass;
				default: return f;
			}
		}

		public void Sleep()
		{
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
		}

		internal void Integrate(float dt)
		{
			if (bodyPosition.HasValue && transform.position == transformAtSet) transform.position = bodyPosition.Value;
			bodyPosition = null;
			if (movePosition.HasValue) transform.position = movePosition.Value;
			if (moveRotation.HasValue) rotation = moveRotation.Value;
			movePosition = null;
			moveRotation = null;
			if (isKinematic) return;
			if (velocity.sqrMagnitude > 0f) transform.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0f) rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * rotation;
		}

		// The body's own solid colliders, placed where the body is, each swept as probes: a sphere at its centre (radius
		// grown by its smallest half extent) and spheres (or rays, for boxes) from the corners of its core.
		public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (direction.sqrMagnitude < 1e-12f) return false;
			List<Collider> targets = Physics.Colliders().Where(c => !c.isTrigger && c.attachedRigidbody != this).ToList();
			bool any = false;
			foreach (Collider own in GetComponentsInChildren<Collider>().Where(c => c.Live && !c.isTrigger && c.attachedRigidbody == this))
			{
				Shape s = own.GetShape();
				s.c += position - transform.position;
				var probes = new List<(Vector3, float)> { (s.c, s.r + Math.Min(s.h.x, Math.Min(s.h.y, s.h.z))) };
				if (!s.IsPoint)
					for (int i = 0; i < 8; i++)
						probes.Add((s.ToWorld(new Vector3((i & 1) == 0 ? -s.h.x : s.h.x, (i & 2) == 0 ? -s.h.y : s.h.y, (i & 4) == 0 ? -s.h.z : s.h.z)), s.r));
				foreach (var probe in probes)
				{
					RaycastHit hit;
					if (Physics.Nearest(targets, probe.Item1, direction, probe.Item2, distance, out hit) && (!any || hit.distance < hitInfo.distance))
					{
						hitInfo = hit;
						any = true;
					}
				}
			}
			return any;
		}
	}
}
