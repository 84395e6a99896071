/// <summary>
/// Input message keys; MovementTarget listens for InputUp, carrying an InputVO.
/// </summary>
public enum InputMessage
{
	ButtonPressed,
	ButtonReleasedInsideClickedButton,
	InputUp
}
