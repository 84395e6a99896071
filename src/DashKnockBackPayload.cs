/*
 * Pushes targets away from a segment that runs back from the dash's position instead of away from
 * the player, and shows no hit effect when the payload deals no damage.
 */
using UnityEngine;

public class DashKnockBackPayload : DamagePayload
{
	private CapsuleCollider col;

	void Awake()
	{
		col = GetComponentInChildren<CapsuleCollider>();
	}
	
	public override Vector3 GetKnockBackVector(Transform knockBackee)
	{
		Vector3 lineStart = transform.position;
		// The segment runs along -forward for the capsule's height, so Awake must have found the
		// capsule first.
		Vector3 lineEnd = transform.position - transform.forward * col.height;
		Vector3 curLinePoint = closestPointOnLine(lineStart,lineEnd,knockBackee.position);
		return (knockBackee.position - curLinePoint).FlatY().normalized;
	}
	
	Vector3 closestPointOnLine(Vector3 vA, Vector3 vB, Vector3 vPoint) {
		Vector3 vVector1 = vPoint - vA;
		Vector3 vVector2 = (vB - vA).normalized;
		
		float d = Vector3.Distance(vA, vB);
		float t = Vector3.Dot(vVector2, vVector1);
		
		// Clamps the projection to the segment ends: with height 4, a projection t of -1 returns
		// the start and 5 returns the end.
		if (t <= 0)
			return vA;
		
		if (t >= d)
			return vB;
		
		Vector3 vVector3 = vVector2 * t;
		
		Vector3 vClosestPoint = vA + vVector3;
		
		return vClosestPoint;
	}

	public override GameObject GetHitEffect ()
	{
		if(Damage > 0)
		{
			return base.GetHitEffect();
		}
		return null;
	}
}
