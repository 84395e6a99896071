/// <summary>
/// One key code event key, Match, with value 0.
/// </summary>
public enum KeyCodeEvent
{
	Match
}
