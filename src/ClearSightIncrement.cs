/*
 * A plain data record of one clear-sight award: where and in which direction it was earned, the
 * amount earned, and its style.
 */
using UnityEngine;

public class ClearSightIncrement 
{
	public Vector3 earnedAtPosition;
	public Vector3 earnedAtDirection;
	public int AmountEarned;
	public StylesUnlocks styleOfClearSight;

	public ClearSightIncrement(Vector3 start, Vector3 mid, int increment, StylesUnlocks style)
	{
		earnedAtPosition = start;
		earnedAtDirection = mid;
		AmountEarned = increment;
		styleOfClearSight = style;
	}
}
