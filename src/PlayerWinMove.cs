/*
 * Plays the level-win exit. The player stops its tweens, faces the teleporter, and tweens to it.
 * It then rises fifty units while the model spins, and a fly-up sound is scheduled 2.5 seconds in.
 */
using UnityEngine;

public class PlayerWinMove : BaseMove 
{

    public PlayerWinMove()
    {

    }

    public override void BeginMove(Player player)
    {
		Debug.LogWarning("PlayerWinMoveCreated");
        base.BeginMove(player);
        iTween.Stop(player.gameObject, true);
        var victoryBot = Teleporter.Instance;
        player.transform.localRotation = Quaternion.identity;
        player.Model.transform.localRotation = Quaternion.identity;
        player.transform.LookAt(victoryBot.transform.position.FlatY());
        InvokeManager.Add(PlayFlyingSound,2.5f);
        player.gameObject.MoveTo(victoryBot.transform.position.FlatY(),1.5f,2.5f,EaseType.easeInOutCubic);
        player.gameObject.MoveTo(
            victoryBot.transform.position.FlatY()+Vector3.up*50, 
            3f, 
            4f, 
            EaseType.easeInExpo);
        player.Model.gameObject.RotateBy(Vector3.up*10,3f,4f,EaseType.easeInExpo);
    }

    private void PlayFlyingSound()
    {
        SoundEffects.Instance.PlayFX(SoundEffects.Instance.levelCompleteClearsightFlyup,1f);
    }

    public override bool CanSupercede(BaseMove isThisJumpable)
    {
        // As in the other end-state moves, the queried move is posted as interrupted and is always
        // accepted.
        Messenger<CombatEvents,BaseMove>.postMessage(CombatEvents.OnVerbInterrupted,isThisJumpable);
        return true;
    }
}
