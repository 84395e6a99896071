/*
 * Draws this object's box collider as a blue wire cube in the editor, in local space.
 */
using UnityEngine;

public class ShowBoxColliders : MonoBehaviour
{
	void OnDrawGizmos ()
	{
		Gizmos.color = Color.blue;
		Gizmos.matrix = transform.localToWorldMatrix;

		BoxCollider boxCollider = (BoxCollider)GetComponent( typeof( BoxCollider ) );
		Gizmos.DrawWireCube( boxCollider.center, boxCollider.size );
	}
}
