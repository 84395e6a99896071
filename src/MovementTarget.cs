/*
 * A walk: the marker FloorButton drops on the touched floor point. SetFollowTouch queues it. When
 * it starts, the player turns to the marker and walks there at MoveSpeed (the move's duration is
 * the distance over that speed), and the move completes on arrival. While the touch or mouse
 * button that made it stays down, the marker follows it over the floor, the walk heads for each
 * new point, and the move completes only once the input is released. A new walk supersedes it,
 * and whatever supersedes it removes it and stops the walk.
 */
using UnityEngine;

public class MovementTarget : BaseMove
{
	public float MoveSpeed = 10f;
	public float FollowThreshold = 0.5f; // how far the held input must move before the walk turns to it

	private InputVO _followInput;
	private Plane _floor;
	private bool _walking;
	private bool _arrived;

	public void SetFollowTouch(InputVO e)
	{
		_followInput = e;
		_floor = new Plane(Vector3.up, e.hitInfo.point);
		_walking = false;
		_arrived = false;
		Messenger<InputMessage, InputVO>.addListener(InputMessage.InputUp, OnInputUp);
		Messenger<CombatEvents, BaseMove>.postMessage(CombatEvents.OnVerbQueued, this);
	}

	public override bool CanSupercede(BaseMove isThisJumpable)
	{
		if (isThisJumpable is MovementTarget)
		{
			return true;
		}
		return base.CanSupercede(isThisJumpable);
	}

	public override bool IsRemovedWhenSupercededBy(BaseMove interruptedBy)
	{
		return true;
	}

	public override void BeginMove(Player player)
	{
		_walking = true;
		_arrived = false;
		Walk(player);
		base.BeginMove(player);
	}

	void Walk(Player player)
	{
		Vector3 target = transform.position.FlatY();
		Vector3 toTarget = (target - player.transform.position).FlatY();
		MoveDuration = toTarget.magnitude / MoveSpeed;
		if (toTarget.magnitude > 0.01f)
		{
			player.gameObject.RotateTo(Quaternion.LookRotation(toTarget, Vector3.up).eulerAngles, MoveDuration * .125f * player.rigidbody.mass, 0, EaseType.linear);
			player.rigidbody.MoveToClipped(target, MoveDuration * player.rigidbody.mass, 0, EaseType.linear);
		}
	}

	void Update()
	{
		if (_followInput == null)
		{
			return;
		}

		Vector2 screenPosition;
		if (!GetHeldPosition(out screenPosition))
		{
			OnInputReleased();
			return;
		}

		Vector3 point;
		if (_followInput.camera != null && _floor.RayIntersectionPoint(_followInput.camera.ScreenPointToRay(screenPosition), out point)
			&& (point.FlatY() - transform.position.FlatY()).magnitude > FollowThreshold)
		{
			transform.position = point.FlatY();
			if (_walking)
			{
				Player player = Player.player;
				_arrived = false;
				InvokeManager.Remove(CompletedMove);
				Walk(player);
				startTime = Time.time;
				InvokeManager.Add(CompletedMove, MoveDuration * player.rigidbody.mass);
			}
		}
	}

	// The screen position of the held touch or of the mouse; false once the touch has ended.
	bool GetHeldPosition(out Vector2 position)
	{
		if (_followInput.IsTouch())
		{
			int fingerId = (int)_followInput.inputID - (int)InputVO.InputID.Touch0;
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch t = Input.GetTouch(i);
				if (t.fingerId == fingerId && t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				{
					position = t.position;
					return true;
				}
			}
			position = Vector2.zero;
			return false;
		}
		position = Input.mousePosition;
		return true;
	}

	void OnInputUp(InputVO e)
	{
		if (_followInput != null && e.inputID == _followInput.inputID)
		{
			OnInputReleased();
		}
	}

	void OnInputReleased()
	{
		StopFollowing();
		if (_arrived)
		{
			CompletedMove();
		}
	}

	void StopFollowing()
	{
		_followInput = null;
		Messenger<InputMessage, InputVO>.removeListener(InputMessage.InputUp, OnInputUp);
	}

	protected override void CompletedMove()
	{
		if (_followInput != null)
		{
			// Arrived while the input is still held: wait for the release or for the next point.
			_arrived = true;
			InvokeManager.Remove(CompletedMove);
			return;
		}
		_walking = false;
		_arrived = false;
		base.CompletedMove();
	}

	public override void OnRemovedFromQueue(bool interrupted)
	{
		if (interrupted && _walking)
		{
			iTween.Stop(Player.player.gameObject);
		}
		StopFollowing();
		_walking = false;
		_arrived = false;
		base.OnRemovedFromQueue(interrupted);
	}

	protected override void OnDisable()
	{
		StopFollowing();
		_walking = false;
		_arrived = false;
		base.OnDisable();
	}
}
