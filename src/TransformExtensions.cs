/*
 * Transform helpers for finding a component by a dotted child path, aiming at a point and
 * resetting local values.
 */
using UnityEngine;

public static class TransformExtensions
{

	/// <summary>
	/// Path "Arm.Hand" looks up child Arm, then its child Hand, one level per segment, and returns
	/// that object's T.
	/// </summary>
	public static T FindChild<T>( this Transform t, string path ) where T : Component {
		var currentTransform = t;

		// split the path
		string[] transforms = path.Split( new char[] { '.' } );
		foreach( string transName in transforms ) {
			currentTransform = currentTransform.FindChild( transName );
		}

		return currentTransform.GetComponent<T>();
	}


	public static Quaternion LookRotation( this Transform trans, Vector3 targetPos ) {
		// Within about 0.32 units (squared distance 0.1) the direction is unreliable, so identity
		// is returned.
		if( ( targetPos - trans.position ).sqrMagnitude > 0.1f ) {
			return Quaternion.LookRotation( targetPos - trans.position, trans.up );
		}
		else {
			return Quaternion.identity;
		}
	}


	// Resets the local transform values to identity.
	public static void ResetToParent( this Transform trans ) {
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
	}

}
