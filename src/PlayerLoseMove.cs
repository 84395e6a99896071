/*
 * Adds nothing to the base move on start, and any queried move is posted as interrupted and always
 * allowed to replace it.
 */
using UnityEngine;

public class PlayerLoseMove : BaseMove 
{

    public PlayerLoseMove()
    {

    }

    public override void BeginMove(Player player)
    {
        base.BeginMove(player);
    }

    public override bool CanSupercede(BaseMove isThisJumpable)
    {
        Messenger<CombatEvents,BaseMove>.postMessage(CombatEvents.OnVerbInterrupted,isThisJumpable);
        return true;
    }
}
