/*
 * Button input that enlarges its collider while pressed. A primary press, meaning a touch or mouse
 * button 0, records where it landed, scales the box and sphere colliders by expandOnPressModifier
 * and posts ButtonPressed. Release restores the sizes captured in Awake, and
 * ButtonReleasedInsideClickedButton is posted only when the release lands on a button that was
 * pressed.
 */
using UnityEngine;

public class Button : AbstractInput {
	public float expandOnPressModifier = 1.2f;

	internal Vector2 posClicked;

	protected BoxCollider boxCol;
	protected SphereCollider sphereCol;
	protected Bounds originalSize;
	protected float originalRadius;
	protected bool isDown;
	
	virtual protected void Awake() {
		boxCol = GetComponentInChildren<BoxCollider>();
		sphereCol = GetComponentInChildren<SphereCollider>();
		if ( boxCol != null ) {
			originalSize = new Bounds( boxCol.center, boxCol.size );
		}
		if ( sphereCol != null ) {
			originalRadius = sphereCol.radius;
		}
	}
	
	internal override void OnInputDown( InputVO e ) {
        // Other mouse buttons skip the button behaviour but still reach the base handler.
        if (e.IsMouse() && e.inputID != InputVO.InputID.Mouse0)
        {
			base.OnInputDown( e );
			return;
		}

		isDown = true;
		ExpandCollider();
		posClicked = e.position;
		base.OnInputDown( e );
	    Messenger<InputMessage,Button>.postMessage( InputMessage.ButtonPressed, this );
	}
	
	protected override void OnInputUp( InputVO e ) {
        if (e.IsMouse() && e.inputID != InputVO.InputID.Mouse0)
        {
			base.OnInputUp( e );
			return;
		}
		isDown = false;
		ResetCollider();
		base.OnInputUp( e );
    }
	
	protected override void OnInputUpInside( InputVO e ) {
        if (e.IsMouse() && e.inputID != InputVO.InputID.Mouse0)
        {
			base.OnInputUpInside( e );
			return;
		}
        // A release that began elsewhere is dropped here, and the base handler is not called.
        if (!isDown)
        {
			return;
		}
		Messenger<InputMessage, Button>.postMessage( InputMessage.ButtonReleasedInsideClickedButton, this );
        base.OnInputUpInside(e);
    }

	virtual protected void ExpandCollider() {
		if ( boxCol != null ) {
			boxCol.size = originalSize.size * expandOnPressModifier;
		}
		if ( sphereCol != null ) {
			// Example: with a modifier of 1.2, a radius of 0.5 becomes 0.6 and returns to 0.5 in
			// ResetCollider.
			sphereCol.radius = originalRadius * expandOnPressModifier;
		}
	}

	virtual protected void ResetCollider() {
		if ( boxCol != null ) {
			boxCol.size = originalSize.size;
		}
		if ( sphereCol != null ) {
			sphereCol.radius = originalRadius;
		}
	}

}
