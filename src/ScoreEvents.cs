/// <summary>
/// Score event keys, numbered 0 to 5 in listed order.
/// </summary>
public enum ScoreEvents
{
	OnClearSightIncrement,
	OnComboDropped,
	OnComboUp,
	OnFlagPickup,
	OnPickupSpawned,
	OnScoreIncremented
}
