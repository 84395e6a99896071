/// <summary>
/// RequestOpen and RequestClose repost as Open and Close of the same overlay.
/// </summary>
public enum OverlayMessage
{
	Close,
	Open,
	RequestClose,
	RequestOpen
}
