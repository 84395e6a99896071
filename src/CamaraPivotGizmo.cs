/*
 * Marks this object's origin in the editor with a small yellow wire sphere.
 */
using UnityEngine;

public class CamaraPivotGizmo : MonoBehaviour
{
	void OnDrawGizmos ()
	{
		Gizmos.color = Color.yellow;
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawWireSphere( Vector3.zero, 0.2f );
	}

}
