/*
 * Sends the player to the world origin: it stops running tweens, resets player and model rotation,
 * faces the origin, plays the dash sound and tweens there.
 */
using UnityEngine;

public class PlayerClearsightMove : BaseMove {

    public PlayerClearsightMove()
    {

    }


    public override void BeginMove(Player player)
    {
        base.BeginMove(player);
        iTween.Stop(player.gameObject, true);
        player.transform.localRotation = Quaternion.identity;
        player.Model.transform.localRotation = Quaternion.identity;
        player.transform.LookAt(Vector3.zero);
        SoundEffects.Instance.PlayFX(SoundEffects.Instance.playerDash,1f);
        player.gameObject.MoveTo(Vector3.zero,1f,1f,EaseType.easeInOutCubic);
    }

    public override bool CanSupercede(BaseMove isThisJumpable)
    {
        // Posts the queried move as interrupted, then always lets it replace this one.
        Messenger<CombatEvents,BaseMove>.postMessage(CombatEvents.OnVerbInterrupted,isThisJumpable);
        return true;
    }
}
