// The screen edge a HUD sprite keeps its distance to vertically; Middle leaves it centred.
public enum AlignVertical
{
	Top,
	Middle,
	Bottom
}
