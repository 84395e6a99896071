/*
 * A dash target that, once started, switches on its inherited damaging flag.
 */
using UnityEngine;

public class RhinoDashTarget : DashTarget {

    public RhinoDashTarget()
    {

    }

    public override void BeginMove(Player player)
    {
        base.BeginMove (player);
        _makeDamaging = true;
    }
}
