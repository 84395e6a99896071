/*
 * Pins a mesh shadow to ground level under its parent with no rotation, sinks it by up to its mesh
 * height as the parent climbs, and hides it at full height.
 */
using UnityEngine;

public class DropShadowSolid : MonoBehaviour
{
	public bool shrinkWithHeight = true;
	public float shrunkToZeroHeight = 10.0f;
	private Renderer rend;
	private MeshFilter mesh;
	private float meshHeight = 0;

	void Awake()
	{
		mesh = GetComponent<MeshFilter>();
		meshHeight = mesh.mesh.bounds.size.y;
		rend = renderer;
	}
	
	void LateUpdate()
	{
		transform.position = transform.parent.position.FlatY();
		transform.rotation = Quaternion.identity;
		
		if(shrinkWithHeight)
		{
			// Here percent grows with height: at y 5 of 10 the shadow sinks a quarter of the mesh
			// height, and at 10 its renderer is switched off.
			float percent = Mathf.Clamp01(Mathf.Abs(transform.parent.position.y) / shrunkToZeroHeight);
			if(percent == 1.0f)
			{
				rend.enabled = false;
				return;
			}
			else
			{
				rend.enabled = true;
			}
			float adjPercer = Mathf.Pow(percent,2);
			transform.position -= Vector3.up * meshHeight * adjPercer;
		}
		
	}
}
