// The screen edge a HUD sprite keeps its distance to horizontally; Center leaves it centred.
public enum AlignHorizontal
{
	Left,
	Center,
	Right
}
