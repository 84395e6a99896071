// Where a ray meets a plane: false, with point left at zero, when the ray runs parallel to it or points away.
using UnityEngine;

public static class PlaneExtensions
{
	public static bool RayIntersectionPoint(this Plane plane, Ray ray, out Vector3 point)
	{
		float enter;
		if (plane.Raycast(ray, out enter))
		{
			point = ray.origin + ray.direction * enter;
			return true;
		}
		point = Vector3.zero;
		return false;
	}
}
