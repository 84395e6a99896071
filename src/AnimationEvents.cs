/// <summary>
/// Animation event keys, numbered 0 to 2 in listed order.
/// </summary>
public enum AnimationEvents
{
	OnAnimReachedCutscenePause,
	OnHideConversationBox,
	OnShowConversationBox
}
