/*
 * Collision-aware movement for rigidbodies built on Rigidbody.SweepTest. SweptSphereMoveAll
 * replays the last physics step's movement in slides, stopping at each hit and deflecting the
 * rest, then resets velocity to match. The MoveToClipped overloads shorten a target or each path
 * point to just before the first obstacle and hand the move to MoveTo or MovePosition. They and
 * the positional SweepTest move the body to a start point for the sweep and restore its position
 * afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public static class RigidBodyExtensions {

	#region SweptTests

	/// <summary>
	/// Same as the overload below, discarding the recorded path.
	/// </summary>
	public static RaycastHit[] SweptSphereMoveAll( this Rigidbody rb ) {
		Vector3[] pathPoints;
		return SweptSphereMoveAll( rb, out pathPoints );
	}


	/// <summary>
	/// Returns null when IsSafeSpeed holds; otherwise the hits in sweep order, possibly empty, with
	/// pathPoints holding the start, each contact and the end, or null when nothing was hit.
	/// </summary>
	public static RaycastHit[] SweptSphereMoveAll( this Rigidbody rb, out Vector3[] pathPoints ) {
		if( IsSafeSpeed( rb ) ) {
			pathPoints = null;
			return null;
		}

		// Store start position and move the Rigidbody out a little so we are not already inside the collider.
		float ourPenetration = Physics.minPenetrationForPenalty;
		float ourBounciness = rb.collider.material.bounciness;

		D.assert( rb.collider != null );


		var hitInfos = new List<RaycastHit>();
		var positionHistory = new List<Vector3>();
		RaycastHit hitInfo;

		// The body is taken to have already moved one fixed step, so it is rewound by that step
		// and the movement replayed with sweeps; finalPosition starts as the current position.
		Vector3 projectedMovement = rb.velocity * Time.fixedDeltaTime;
		Vector3 startPosition = rb.position - projectedMovement;
		Vector3 finalPosition = startPosition + projectedMovement;

		// Caps the number of slides so a body wedged between surfaces cannot loop forever.
		const int slideLimit = 50;
		int loopCount = slideLimit;
		positionHistory.Add( startPosition );
		rb.position = startPosition;

		while( loopCount > 0 && projectedMovement.sqrMagnitude > 0f && rb.SweepTest( projectedMovement.normalized, out hitInfo, projectedMovement.magnitude ) ) {
			loopCount--;
			hitInfos.Add( hitInfo );

			// Inch forward so that we are not already colliding
			rb.position = rb.position + projectedMovement.normalized * Mathf.Max( 0f, hitInfo.distance - ourPenetration );
			positionHistory.Add( rb.position );
			// What remains of the step after stopping at the contact; its component along the
			// normal is the part that bounces.
			projectedMovement = finalPosition - rb.position;

			Vector3 normalOfMovement = hitInfo.normal * Vector3.Dot( projectedMovement, hitInfo.normal );

			// calculate the bounciness using unity's code from RigidBody.SweepTest
			switch( rb.collider.material.bounceCombine ) {
			// Only this body's bounceCombine picks the rule; e.g. Average with 0.2 and 0.6 gives
			// 0.4.
			case PhysicMaterialCombine.Average:
				ourBounciness = ( rb.collider.material.bounciness + hitInfo.collider.material.bounciness ) * 0.5f;
				break;
			case PhysicMaterialCombine.Maximum:
				ourBounciness = Mathf.Max( rb.collider.material.bounciness, hitInfo.collider.material.bounciness );
				break;
			case PhysicMaterialCombine.Minimum:
				ourBounciness = Mathf.Min( rb.collider.material.bounciness, hitInfo.collider.material.bounciness );
				break;
			case PhysicMaterialCombine.Multiply:
				ourBounciness = rb.collider.material.bounciness * hitInfo.collider.material.bounciness;
				break;
			default:
				ourBounciness = rb.collider.material.bounciness;
				break;
			}

			// Slides along the surface and reflects part of the normal push: remaining (1,0,-2) on
			// normal (0,0,1) with bounciness 0.5 becomes (1,0,0) - (0,0,-2) * 0.5 = (1,0,1).
			projectedMovement = Vector3.Exclude( hitInfo.normal, projectedMovement ) - normalOfMovement * ourBounciness;
			finalPosition = rb.position + projectedMovement;
		}

		// Reached both when the sweep finds nothing and when the slide limit runs out.
		rb.position = finalPosition;
		positionHistory.Add( finalPosition );

		if( loopCount == 0 )
			D.log( "Goofed" );

		if( hitInfos.Count > 0 ) {
			// Undo the movement from the fixedupdate and only apply the amount of projectedMovement that we were actually able to move without moving into a wall
			Vector3 movementVelocity = projectedMovement / Time.fixedDeltaTime;
			// VelocityChange applies at once and ignores mass, so the body's velocity becomes
			// exactly movementVelocity.
			rb.AddForce( -rb.velocity + movementVelocity, ForceMode.VelocityChange );
			Debug.DrawLine( finalPosition, finalPosition + ( movementVelocity * Time.fixedDeltaTime ), Color.blue );

			pathPoints = positionHistory.ToArray();
		}
		else {
			pathPoints = null;
		}

		return hitInfos.ToArray();
	}


	public static bool IsSafeSpeed( this Rigidbody rb ) {
		// Safe when one fixed step moves less than half the bounds diagonal: speed 20 at step 0.02
		// moves 0.4, under 0.866 for a 1x1x1 box.
		return (rb.velocity.magnitude * Time.fixedDeltaTime) < (rb.collider.bounds.size.magnitude * 0.5f);
	}


	// moves with clipping protection
	public static void MoveToClipped( this Rigidbody rb, Vector3 targetPos, float time, float delay, EaseType ease ) {
		Vector3 currentPos = rb.position;
		Vector3 moveDir = ( targetPos - currentPos ).normalized;

		// start the movement slightly inside of the collider
		var alteredStartingPoint = currentPos - ( moveDir * Physics.minPenetrationForPenalty );
		var alteredEndPoint = targetPos;
		rb.position = alteredStartingPoint;

		// move a test to see if we hit anything and alter our target position if we did
		RaycastHit hitInfo;
		if( rb.SweepTest( moveDir, out hitInfo, ( alteredStartingPoint - alteredEndPoint ).magnitude ) ) {
			Debug.Log( "Collided with: " + hitInfo.transform.gameObject.name );
			Debug.DrawLine( alteredStartingPoint, hitInfo.point, Color.red );
			// Stops the minimum penetration short of the contact along moveDir.
			targetPos = alteredStartingPoint + ( moveDir * ( hitInfo.distance - Physics.minPenetrationForPenalty ) );
		}

		// we want to maintain our initial speed if possible
		var normalizedDistance = Mathf.Clamp01( ( targetPos - currentPos ).magnitude / ( alteredEndPoint - currentPos ).magnitude );

		rb.position = currentPos;
		rb.gameObject.MoveTo( targetPos, time * normalizedDistance, delay, ease );
	}


	/// <summary>
	/// Unlike the tweened overload, the clipped target goes to MovePosition, which the next physics
	/// step applies.
	/// </summary>
	public static void MoveToClipped( this Rigidbody rb, Vector3 targetPos ) {
		Vector3 currentPos = rb.position;
		Vector3 moveDir = ( targetPos - currentPos ).normalized;

		// start the movement slightly inside of the collider
		var alteredStartingPoint = currentPos - ( moveDir * Physics.minPenetrationForPenalty );
		var alteredEndPoint = targetPos;
		rb.position = alteredStartingPoint;

		// move a test to see if we hit anything and alter our target position if we did
		RaycastHit hitInfo;
		if( rb.SweepTest( moveDir, out hitInfo, ( alteredStartingPoint - alteredEndPoint ).magnitude ) ) {
			Debug.DrawLine( alteredStartingPoint, hitInfo.point, Color.red );
			targetPos = alteredStartingPoint + ( moveDir * ( hitInfo.distance - Physics.minPenetrationForPenalty ) );
		}

		rb.position = currentPos;
		rb.MovePosition( targetPos );
	}


	// moves with clipping protection for each point
	public static void MoveToClipped( this Rigidbody rb, Vector3[] path, float time, float delay, EaseType ease ) {
		// time covers the whole path, not each segment, and is not shortened when points are
		// clipped.
		Vector3 currentPos = rb.position;
		var alteredPath = new Vector3[path.Length];

		// move to first point and from there just continuously move between points instead of back to the rb.position
		Vector3 lastStartingPoint = currentPos;
		for( int i = 0; i < path.Length; i++ ) {
			Vector3 moveDir = ( path[i] - lastStartingPoint ).normalized;

			// start the movement slightly inside of the collider
			var alteredStartingPoint = lastStartingPoint - ( moveDir * Physics.minPenetrationForPenalty );
			var alteredEndPoint = path[i];

			rb.position = alteredStartingPoint;

			// move a test to see if we hit anything and alter our target position if we did
			RaycastHit hitInfo;
			if( rb.SweepTest( moveDir, out hitInfo, ( alteredStartingPoint - alteredEndPoint ).magnitude ) ) {
				Debug.DrawLine( alteredStartingPoint, hitInfo.point, Color.red, 5f );
				alteredPath[i] = alteredStartingPoint + ( moveDir * ( hitInfo.distance - Physics.minPenetrationForPenalty ) );
			}
			else {
				alteredPath[i] = path[i];
			}

			// store the previous point so we can start from there
			lastStartingPoint = alteredPath[i];
		}

		rb.position = currentPos;
		rb.gameObject.MoveTo( alteredPath, time, delay, ease );
	}


	/// <summary>
	/// Tests the straight path between two points regardless of where the body currently is.
	/// </summary>
	public static bool SweepTest( this Rigidbody rb, Vector3 startTracePoint, Vector3 endTracePos, out RaycastHit hitInfo ) {
		// store the rigidbody's position and push it to the start of the trace
		var rigidbodyPos = rb.position;
		rb.position = startTracePoint;

		// now run a sweep test
		var traceDelta = endTracePos - startTracePoint;
		var magnitude = traceDelta.magnitude;
		var hit = rb.SweepTest( traceDelta.normalized, out hitInfo, magnitude );

		// done: reset the rigidbody
		rb.position = rigidbodyPos;

		return hit;
	}


	/// <summary>
	/// Point where the sweep stopped: start (0,0,0), end (10,0,0) and hit distance 3 give (3,0,0).
	/// </summary>
	public static Vector3 CalcSweepEndPos( this Rigidbody rb, Vector3 startPos, Vector3 endPos, RaycastHit hitInfo ) {
		Vector3 pos = endPos - startPos;
		return hitInfo.distance * pos.normalized + startPos;
	}

	#endregion
}
