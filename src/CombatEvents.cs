/// <summary>
/// Combat message keys; MovementTarget posts OnVerbQueued with itself as the move.
/// </summary>
public enum CombatEvents
{
	OnAddedTargetToQueue,
	OnDodge,
	OnEnemyHitPlayer,
	OnHealthRegenABit,
	OnPlayerHitEnemy,
	OnPlayerQuickChained,
	OnSpecialEarnedRefresh,
	OnSpecialFinishedActive,
	OnSpecialStarted,
	OnStartFinalKillingBlow,
	OnVerbCompleted,
	OnVerbInterrupted,
	OnVerbQueued,
	OnVerbStarted
}
