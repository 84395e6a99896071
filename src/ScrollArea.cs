/*
 * Drags a target vertically with pointer input and lets it glide on after release. The input
 * callbacks record the latest screen point and delta, and Update turns them into a world-space
 * step through the pressing camera, keeping a decaying velocity for momentum. When the target
 * leaves the range from its starting height up to maxOffset, momentum is dropped and it eases back
 * to the nearest limit.
 */
using UnityEngine;

public class ScrollArea : AbstractInput {

	private const float slideFriction = 0.3f;

	public Transform dragTarget;
	public float maxOffset = 2;
	private bool isScrollingAllowed;
	private InputVO.InputID dragID;
	private Vector3 velocity = new Vector3();
	private Vector3 targetPos;
	private Vector3 targetDeltaPos;
	private bool dragPositionChanged;
	private Vector3 startPos;
	private Camera conversionCamera;
	private Vector3 boundsPosition;

	private void Start() {
        startPos = dragTarget.transform.position;
	}

	public void Update() {
        // WithinBounds is evaluated first in this condition, so boundsPosition is always refreshed
        // before the else branch reads it.
        if (WithinBounds() || IsDown())
        {
            if (IsDown() && isScrollingAllowed && dragPositionChanged)
            {
                // Subtracting the delta recovers the previous pointer point, so the world
                // difference is how far the pointer moved this frame.
                Vector3 pos = targetPos - targetDeltaPos;
                Vector3 targetWorldPos = conversionCamera.ScreenToWorldPoint(targetPos).FlatZ();
                Vector3 currentTargetWorldPos = conversionCamera.ScreenToWorldPoint(pos).FlatZ();

                Vector3 newVelocity = targetWorldPos - currentTargetWorldPos;
                // Vector3.Lerp clamps its factor to 1, so a faster drag adopts the new velocity
                // outright while a slower one averages halfway.
                velocity = (velocity.magnitude < newVelocity.magnitude) ? Vector3.Lerp(velocity, newVelocity, 1.5f) : Vector3.Lerp(velocity, newVelocity, 0.5f);
                velocity = velocity.FlatX();
                newVelocity = newVelocity.FlatX();

                dragTarget.transform.position += newVelocity;
                dragPositionChanged = false;
            }
            else if (velocity != Vector3.zero)
            {
                
                dragTarget.gameObject.MoveUpdate((startPos.FlatY()) + (dragTarget.transform.position.y * Vector3.up), 1);
                dragTarget.transform.position += velocity * Time.deltaTime * 20;
                // Friction lowers speed by 0.3 units per second, so a velocity of 0.6 dies out
                // after two seconds.
                velocity = Vector3.MoveTowards(velocity, Vector3.zero, Time.deltaTime * slideFriction);
            }
        }
        else
        {
            velocity = Vector3.zero;
            // Closes a tenth of the gap each frame: 2 units off moves 0.2, then 0.18, and so on.
            dragTarget.position = dragTarget.position + (boundsPosition - dragTarget.position) / 10;
        }
	}

    private bool WithinBounds()
    {
        if (dragTarget.position.y < startPos.y)
        {
            boundsPosition = startPos;
            return false;
        }
        else if (dragTarget.position.y > maxOffset)
        {
            boundsPosition = new Vector3(startPos.x, maxOffset, startPos.z);
            return false;
        }
        return true;
    }

	internal override void OnInputDown(InputVO e ) {

		// Only the first pointer is captured; later presses leave the drag state alone until it
		// lifts.
		if ( dragID == InputVO.InputID.None ) {
			velocity = Vector3.zero;
			dragID = e.inputID;
			targetPos = e.position;
			isScrollingAllowed = true;
			targetDeltaPos = e.deltaPosition;
			conversionCamera = e.camera;
		}
		base.OnInputDown( e );
	}

	protected override void OnInputUp(InputVO e) {
		if ( dragID != InputVO.InputID.None ) {
			dragID = InputVO.InputID.None;
			isScrollingAllowed = false;
		}
		base.OnInputUp( e );
	}

    protected override void OnInputDrag(InputVO e)
    {
        dragPositionChanged = true;
        targetPos = e.position;
        targetDeltaPos = e.deltaPosition;
        base.OnInputDrag(e);
    }
}
