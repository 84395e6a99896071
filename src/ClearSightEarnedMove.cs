/*
 * Adds nothing to BaseMove; AttackRecoveryTarget yields to it by type.
 */
using UnityEngine;

public class ClearSightEarnedMove : BaseMove {
	
}
