/*
 * Conditional attributes drop each call unless one of the listed symbols is defined. log needs any
 * of the three level symbols, warn needs WARN or ERROR, and error needs only ERROR. The asserts
 * need DEBUG_LEVEL_LOG or UNITY_EDITOR, and DrawPath is always compiled.
 */
using UnityEngine;
using System.Diagnostics;
/****
 *this class handles logging debug printing as well as assertions
 *	each call is only compiled in when its matching debug symbol is defined
 ***/
public class D	
{
	/**
	 * print a formatted string based to the console
	 */
	[Conditional("DEBUG_LEVEL_ERROR")]
	[Conditional("DEBUG_LEVEL_WARN")]
	[Conditional("DEBUG_LEVEL_LOG")]
	public  static void log(string format, params object[] paramList)
	{
		// paramList goes through string.Format, so literal braces in format must be written as {{
		// and }}.
		UnityEngine.Debug.Log(string.Format(format, paramList));
	}
	
	
	/**
	 * print a formatted string based to the console as a warning
	 */
	[Conditional("DEBUG_LEVEL_WARN")]
	[Conditional("DEBUG_LEVEL_ERROR")]
	public  static void warn(string format, params object[] paramList)
	{
		UnityEngine.Debug.LogWarning(string.Format(format, paramList));
	}
	
	
	/**
	 * print a formatted string based to the console as an error
	 */
	[Conditional("DEBUG_LEVEL_ERROR")]
	public  static void error(string format, params object[] paramList)
	{
		UnityEngine.Debug.LogError(string.Format(format, paramList));
	}
	
	
	// ASSERTIONS
	[Conditional("DEBUG_LEVEL_LOG")]
	[Conditional("UNITY_EDITOR")]
	public static void assert(bool condition)
	{
		// The one-argument form pauses the editor on failure, while the two-argument form only
		// logs.
		D.assert(condition, string.Empty, true);
	}
	
	[Conditional("UNITY_EDITOR")]
	[Conditional("DEBUG_LEVEL_LOG")]
	public static void assert(bool condition, string assertString)
	{
		D.assert(condition, assertString, false);
	}
	 
	[Conditional("DEBUG_LEVEL_LOG")]
	[Conditional("UNITY_EDITOR")]
	public static void assert(bool condition, string assertString, bool pauseOnFail)
	{
		if(!condition)
		{
			UnityEngine.Debug.LogError("assert failed! " + assertString);
			
			if(pauseOnFail)
			{
				UnityEngine.Debug.Break();
			}
		}
	}
	
	
	public static void DrawPath(Vector3[] path, Color col, float lifeTime)
	{		
		// Draws a segment between each pair of neighbouring points, so four points give three
		// lines. Fewer than two points draw nothing.
		if (path.Length < 2)
			return;
		
		for (int p = 0; p < path.Length - 1; p++)
		{
			UnityEngine.Debug.DrawLine(path[p], path[p+1], col, lifeTime);
		}
	}
	
	
}
