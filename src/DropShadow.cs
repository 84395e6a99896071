/*
 * Keeps a shadow at ground level under its parent, facing the root's flat forward direction, and
 * can shrink it as the parent rises.
 */
using UnityEngine;

public class DropShadow : MonoBehaviour
{
	public bool shrinkWithHeight = true;
	public float shrunkToZeroHeight = 10.0f;
	private Vector3 startScale;
	void Awake()
	{
		startScale = transform.localScale;
	}

	void LateUpdate()
	{
		transform.position = transform.parent.position.FlatY();
		transform.rotation = Quaternion.LookRotation(transform.root.forward.FlatY().normalized,Vector3.up);

		if(shrinkWithHeight)
		{
			// Scale falls with the square of height: at y 5 of 10, percent is 0.5 and the scale is
			// a quarter; at 10 or more it is zero.
			float percent = 1 - Mathf.Clamp01(Mathf.Abs(transform.parent.position.y) / shrunkToZeroHeight);
			transform.localScale = startScale * Mathf.Pow(percent,2);
		}
	
	}
}
