/*
 * A ClearSightPickup variant that also refreshes the player's cooling powers and health when
 * touched. For every unlocked power still cooling off, it posts a clear-sight increment worth 2000
 * at once, and it posts again one power every 0.25 seconds through a coroutine. It schedules a
 * health recharge, then calls the base method, which still sees HasBeenPickedUp as false and runs
 * the normal score, effects and exit. Reset stops both delayed actions before the base removal.
 */
using UnityEngine;
using System.Collections;

public class FlagPickup : ClearSightPickup {
    public bool RefreshAllAbilities = true;
    public bool RechargeHealth = true;

    internal override void OnPlayerTouched()
    {
        if (!HasBeenPickedUp)
        {
            ClearSightIncrement data = new ClearSightIncrement(Model.transform.position, Model.transform.position + (Model.transform.position - Player.player.Model.transform.position).FlatY().normalized * 5, 2000, GiveBonusClearSightToPower);
            if (RefreshAllAbilities)
            {
                StartCoroutine("DelayedRefreshPowers", data);
                // Walks the style enumeration from FearLineSwipe up to, but not including,
                // MAX_STYLES.
                for (StylesUnlocks power = StylesUnlocks.FearLineSwipe; power != StylesUnlocks.MAX_STYLES; power++)
                {
                    if (Player.player.abilityUnlocks.HasAbility(power) && Player.player.abilityUnlocks.IsAbilityCoolingOff(power))
                    {
                        data.styleOfClearSight = power;
                        Messenger<ScoreEvents, ClearSightIncrement>.postMessage(ScoreEvents.OnClearSightIncrement, data);
                    }
                }
            }
            GamePlayUI.PopupTextCenterWithBackground(TextModel.Instance.GetRandomFlagMessage());
            Messenger<ScoreEvents>.postMessage(ScoreEvents.OnFlagPickup);
            InvokeManager.Add(DelayedHealthRecharge, 0.25f, false);
        }
        // This runs outside the guard, but the base method carries its own HasBeenPickedUp check,
        // so repeated touches do nothing after the first.
        base.OnPlayerTouched();
    }
    System.Collections.IEnumerator DelayedRefreshPowers(ClearSightIncrement clearSightData)
    {
        for (StylesUnlocks power = StylesUnlocks.FearLineSwipe; power != StylesUnlocks.MAX_STYLES; power++)
        {
            // The wait comes before each check, so the first delayed post arrives 0.25 seconds
            // after the touch.
            yield return new WaitForSeconds(0.25f);
            if (Player.player.abilityUnlocks.HasAbility(power) && Player.player.abilityUnlocks.IsAbilityCoolingOff(power))
            {
                clearSightData.styleOfClearSight = power;
                Messenger<ScoreEvents, ClearSightIncrement>.postMessage(ScoreEvents.OnClearSightIncrement, clearSightData);
            }
        }
        yield return null;
    }

    void DelayedHealthRecharge()
    {
        if (RechargeHealth)
        {
            Player.player.health.DoRecharge();
        }
    }

    /// <summary>
    /// Stops the power coroutine and the pending recharge so that nothing fires on an object that
    /// is being removed.
    /// </summary>
    protected override void OnReset()
    {
        StopAllCoroutines();
        InvokeManager.Remove(DelayedHealthRecharge);
        base.OnReset();
    }
}
