/// <summary>
/// One message key, OnReset, with value 0.
/// </summary>
public enum MessageType
{
	OnReset
}
