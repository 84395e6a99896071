/*
 * Turns floor presses into pooled movement markers at the hit point while the player is alive, in
 * gameplay and not attacking. prefabToUse normally holds MoveMarker; when the VerminsRevenge
 * special starts it switches to EmergeMarker and subscribes to queued verbs. It switches back to
 * MoveMarker, and unsubscribes, after one marker is placed, when a VerminEmergeMove is queued or
 * when the special finishes.
 */
using UnityEngine;

public class FloorButton : Button 
{
	void Start () 
	{
        prefabToUse = MoveMarker.gameObject;
        Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialStarted, OnSpecialStarted);
        Messenger<CombatEvents, StylesUnlocks>.addListener(CombatEvents.OnSpecialFinishedActive, OnSpecialFinishedActive);
	}

    void OnSpecialStarted(StylesUnlocks style)
    {
        if (style == StylesUnlocks.VerminsRevenge)
        {
            // The OnVerbQueued listener is subscribed only while the emerge marker is pending.
            prefabToUse = EmergeMarker.gameObject;
            Messenger<CombatEvents, BaseMove>.addListener(CombatEvents.OnVerbQueued, OnVerbQueued);
        }
    }

    void OnSpecialFinishedActive(StylesUnlocks style)
    {
        if (style == StylesUnlocks.VerminsRevenge)
        {
            prefabToUse = MoveMarker.gameObject;
            Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbQueued, OnVerbQueued);
        }
    }

    void OnVerbQueued(BaseMove move)
    {
        if (move is VerminEmergeMove)
        {
            // Reverts only while the emerge marker is still armed.
            if (prefabToUse == EmergeMarker.gameObject)
            {
                prefabToUse = MoveMarker.gameObject;
                Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbQueued, OnVerbQueued);
            }
        }
    }

    public MovementTarget MoveMarker;
    public VerminEmergeMove EmergeMarker;

    GameObject prefabToUse;
	internal override void OnInputDown(InputVO e) {
		// Outside gameplay or with the player dead, input is dropped without reaching the base
		// Button.
		if(!MainGameScene.isInGameplay || Player.player.IsDead()) 
		{	
			return;
		}
		// With time frozen no marker is placed, but the base handler still runs.
		if(Time.timeScale == 0) {
			base.OnInputDown(e);
			return;
		}

        Debug.DrawLine(e.hitInfo.point, e.hitInfo.point + Vector3.up, Color.red, 1f);

		// Touch and left mouse share the same spawn path; other input IDs only reach the base
		// handler.
		if (InputVO.IsTouchID(e.inputID)) {
			if(!Player.player.IsAttacking()) {
				// If the pooled prefab has no MovementTarget, the marker is placed but nothing
				// follows the input.
				MovementTarget target = ObjectPoolManager.createPooled(prefabToUse, e.hitInfo.point.FlatY(), Quaternion.identity).GetComponent<MovementTarget>();
				if(target != null) {

					target.SetFollowTouch(e);
				}

                // The emerge marker is single-use: one placement restores the normal marker.
                if (prefabToUse == EmergeMarker.gameObject)
                {
                    prefabToUse = MoveMarker.gameObject;
                    Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbQueued, OnVerbQueued);
                }
			}
		} else if (e.inputID == InputVO.InputID.Mouse0) {
			if(!Player.player.IsAttacking()) {
				MovementTarget target = ObjectPoolManager.createPooled(prefabToUse, e.hitInfo.point.FlatY(), Quaternion.identity).GetComponent<MovementTarget>();
				if(target != null) {
					target.SetFollowTouch(e);
				}

                if (prefabToUse == EmergeMarker.gameObject)
                {
                    prefabToUse = MoveMarker.gameObject;
                    Messenger<CombatEvents, BaseMove>.removeListener(CombatEvents.OnVerbQueued, OnVerbQueued);
                }
			}
		}
		base.OnInputDown(e);
	}

    protected override void OnInputUp(InputVO e)
    {
        Debug.DrawLine(e.hitInfo.point, e.hitInfo.point + Vector3.up, Color.green, 1f);
        base.OnInputUp(e);
    }

    protected override void OnInputUpInside(InputVO e)
    {
        Debug.DrawLine(e.hitInfo.point, e.hitInfo.point + Vector3.up, Color.blue, 1f);
        base.OnInputUpInside(e);
    }
}
