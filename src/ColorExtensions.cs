// The same colour with another alpha.
using UnityEngine;

public static class ColorExtensions
{
	public static Color Transparency(this Color color, float alpha)
	{
		return new Color(color.r, color.g, color.b, alpha);
	}
}
