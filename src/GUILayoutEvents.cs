/// <summary>
/// One GUI layout event key, Changed, with value 0.
/// </summary>
public enum GUILayoutEvents
{
	Changed
}
