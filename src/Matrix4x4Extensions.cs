/*
 * Extension helpers that read translation, axes and rotation from a Matrix4x4, and set translation and rotation in it.
 */
using UnityEngine;

public static class Matrix4x4Extensions
{
	public static void setPosition( ref this Matrix4x4 mat, Vector3 pos )
	{
		mat.SetTRS( pos, mat.rotation(), mat.scale() );
	}


	public static Vector3 position( this Matrix4x4 mat )
	{
		// Transforming the origin as a point yields the translation column.
		return mat.MultiplyPoint3x4( Vector3.zero );
	}


	// assumes no matrix shear
	public static Vector3 scale( this Matrix4x4 mat )
	{
		return new Vector3( mat.right().magnitude, mat.up().magnitude, mat.forward().magnitude );
	}


	/// <summary>
	/// MultiplyVector ignores translation, so up, right and forward return the transformed axis
	/// directions, scaled by any scale in the matrix.
	/// </summary>
	public static Vector3 up( this Matrix4x4 mat )
	{
		return mat.MultiplyVector( Vector3.up );
	}


	public static Vector3 right( this Matrix4x4 mat )
	{
		return mat.MultiplyVector( Vector3.right );
	}


	public static Vector3 forward( this Matrix4x4 mat )
	{
		return mat.MultiplyVector( Vector3.forward );
	}


	public static Quaternion rotation( this Matrix4x4 mat )
	{
		// Rebuilds the rotation from the matrix's forward and up axes.
		return Quaternion.LookRotation( mat.forward(), mat.up() );
	}


	public static void setRotation( ref this Matrix4x4 mat, Quaternion rot )
	{
		mat = Matrix4x4.TRS( mat.position(), rot, mat.scale() );
	}

}
