/// <summary>
/// Request, with a ScreenName, swaps screens; Enter follows the new screen showing.
/// </summary>
public enum ScreenMessage
{
	Enter,
	Request
}
