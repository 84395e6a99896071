/*
 * Keeps the pickups currently in range and collects each one on entry when the player may pick it
 * up; PickupAllInRange touches every eligible one later.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClearSightAwards : MonoBehaviour {

    List<ClearSightPickup> pickupsInRange = new List<ClearSightPickup>();
	// Use this for initialization
	void Start () {
        Messenger<ScoreEvents, int, float>.addListener(ScoreEvents.OnComboUp, OnComboUp);
	}

    void OnComboUp(int comboValue, float coolDownDuration){
    }
	
	void OnPickupEnter(GameObject clearSight) {
        ClearSightPickup pickup = clearSight.GetComponent<ClearSightPickup>();
        pickupsInRange.AddUnique(pickup);
        if (Player.player.CanPickUpCoins(pickup)) {
            pickup.OnPlayerTouched();
            Player.player.OnPickupCoin(pickup);
        }
    }

    void OnPickupExit(GameObject clearSight) {
        ClearSightPickup pickup = clearSight.GetComponent<ClearSightPickup>();
        pickupsInRange.RemoveUnique(pickup);
    }

    /// <summary>
    /// Null entries are skipped. Pickups stay listed until OnPickupExit, and this path calls only
    /// OnPlayerTouched, not OnPickupCoin.
    /// </summary>
    internal void PickupAllInRange() {
        for (int i = 0; i < pickupsInRange.Count; i ++) {
            ClearSightPickup pickup = pickupsInRange[i];
            if (pickup != null && Player.player.CanPickUpCoins(pickup)) {
                pickup.OnPlayerTouched();
            }
        }
    }
}
