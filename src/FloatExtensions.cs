// Turns a length in pixels into HUD world units given the world size of one pixel (the inverse of Vector3Extensions.ToPixels).
public static class FloatExtensions
{
	public static float FromPixels(this float pixels, float pixelRatio)
	{
		return pixels * pixelRatio;
	}
}
