/// <summary>
/// Keyboard event keys Close, Closed, Open, Opened, numbered 0 to 3.
/// </summary>
public enum KeyboardEvent
{
	Close,
	Closed,
	Open,
	Opened
}
