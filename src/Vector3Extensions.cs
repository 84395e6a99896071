/*
 * Vector helpers: FlatX/FlatY/FlatZ zero that component (FlatY puts a point on the floor),
 * UnitSnap rounds each component to the nearest whole unit, and ToPixels turns HUD world units
 * into pixels given the world size of one pixel.
 */
using UnityEngine;

public static class Vector3Extensions
{
	public static Vector3 FlatX(this Vector3 v)
	{
		return new Vector3(0f, v.y, v.z);
	}

	public static Vector3 FlatY(this Vector3 v)
	{
		return new Vector3(v.x, 0f, v.z);
	}

	public static Vector3 FlatZ(this Vector3 v)
	{
		return new Vector3(v.x, v.y, 0f);
	}

	// (1.8, -0.4, 0.6) becomes (2, 0, 1).
	public static Vector3 UnitSnap(this Vector3 v)
	{
		return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
	}

	// x and y in pixels; z is kept.
	public static Vector3 ToPixels(this Vector3 v, float pixelRatio)
	{
		return new Vector3(v.x / pixelRatio, v.y / pixelRatio, v.z);
	}
}
