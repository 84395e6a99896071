/*
 * Does nothing on start and lets any move replace it; it completes when OnShowStart is called,
 * ignoring that call's animate flag.
 */
using UnityEngine;

public class VictoryMove : BaseMove 
{

    #region Engine

    public VictoryMove()
    {

    }

    private void OnShowStart(bool animate)
    {
        this.CompletedMove();
    }

    public override void BeginMove(Player player)
    {
    }

    public override bool CanSupercede(BaseMove isThisJumpable)
    {
        return true;
    }

    public override bool IsRemovedWhenSupercededBy(BaseMove interruptedBy)
    {
        return true;
    }
    #endregion
}
