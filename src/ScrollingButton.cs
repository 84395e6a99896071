using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ScrollingButton : Button
{
	
	private float MaxPos = 0.95f;
	private float MinPos = -0.95f;
	private Vector3 oldMousePos = Vector3.zero;
	public float buttonFrictionAccel = 2.0f;
	
	HelpSubPage[] subPages;
	private float _trueDeltaTime;
	private float _lastTrueTime;
	private float _speed;
	private float _averageSpeed;
	private float _lastYPos;
	
	private bool _dragAround;
	private InputVO.InputID currentDragFingerID;
	
	protected override void Awake () {
		base.Awake();
		
		//fix the collider because there seems to be a bug on spawning it
		Bounds bounds = boxCol.bounds;
		foreach(Renderer r in GetComponentsInChildren<Renderer>()) {
			bounds.Encapsulate(r.bounds);
		}
		boxCol.center = bounds.center - transform.position;
		boxCol.size = bounds.size;
		originalSize = new Bounds(boxCol.center, boxCol.size);
		
		_lastYPos = transform.position.y;
		
		subPages = GetComponentsInChildren<HelpSubPage>();
		
		_trueDeltaTime = Time.deltaTime;
		_lastTrueTime = Time.realtimeSinceStartup;
		
	}
	
	void OnShowStart (bool animate) {
		_dragAround = false;
	}
	
	void OnHideStart (bool animate) {
		_dragAround = false;
	}
	
	internal override void OnInputDown (InputVO e) {
		if(currentDragFingerID == InputVO.InputID.None) {
			if(e.IsMouse()) {
				if(e.inputID == InputVO.InputID.Mouse0) {
					currentDragFingerID = e.inputID;
					oldMousePos = Input.mousePosition;
				}
			} else {
					currentDragFingerID = e.inputID;
			}
			
			if(currentDragFingerID != InputVO.InputID.None) {
				StartDragging(e);
			}
		}
		base.OnInputDown (e);
	}
	
	void StartDragging(InputVO e) {
		iTween.Stop(gameObject);
		_dragAround = true;
	}
	
	protected override void OnInputUpOutside (InputVO e) {
		InputUp(e);
		base.OnInputUpOutside (e);
	}
	
	protected override void OnInputUpInside (InputVO e) {
		InputUp(e);
		base.OnInputUpInside (e);
	}
	
	protected void InputUp (InputVO e) {
		if(e.inputID == currentDragFingerID) {
			_dragAround = false;
			currentDragFingerID = InputVO.InputID.None;
			
			float deltaTop = DeltaToTopBoarder(GetBoxTopHeightLocal());
			if(deltaTop < 0) {
				JumpToTop(0.25f);
				return;
			}
			
			float deltaBottom = DeltaToBottomBoarder(GetBoxBottomHeightLocal());
			if(deltaBottom > 0) {
				JumpToBottom(0.25f);
				return;
			}
			
			//gradually decelerate
			MoveWithSpeed(_averageSpeed);
		}
	}
	
	void DragAround() {
		float deltaPosition = 0;
		
		//mouse
		if(InputVO.IsMouseID(currentDragFingerID)) {
			deltaPosition = (Input.mousePosition - oldMousePos).y / Screen.height * 2;
			oldMousePos = Input.mousePosition;
		} else {
			//find the touch that fits
			for(int i = 0; i < Input.touches.Length; i++ ) {
				Touch t = Input.touches[i];
				if(InputVO.TouchIDToInputID(t.fingerId)==currentDragFingerID) {
					deltaPosition = t.deltaPosition.y / Screen.height *2;
					break;
				}
			}
		}
		
		MoveByDeltaY(deltaPosition);
	}		
	
	internal void MoveByDeltaY(float currentDragPosY) {
		Vector3 prev = transform.localPosition;
		
		Vector3 result = transform.localPosition + Vector3.up * currentDragPosY;
		transform.localPosition = result;
		
		//top boarder
		float deltaTop = DeltaToTopBoarder(GetBoxTopHeightLocal());
		if(deltaTop < 0) {
			float force = Mathf.Pow(0.5f, Mathf.Abs(deltaTop * 10));
			//hardly start to push back
			result = prev + Vector3.up * currentDragPosY * force;
		}
		
		//bottom boarder
		float deltaBottom = DeltaToBottomBoarder(GetBoxBottomHeightLocal());
		if(deltaBottom > 0) {
			float force = Mathf.Pow(0.5f, Mathf.Abs(deltaBottom * 10));
			//hardly start to push back
			result = prev + Vector3.up * currentDragPosY * force;
		}
		
		transform.localPosition = result;
	}
	
	internal void MoveWithSpeed(float speed) {
		float accel = buttonFrictionAccel;

		//t = v/a
		float time = Mathf.Abs(speed) / Mathf.Abs(accel);
		//projected movement with 100% friction at the same time
		float maxRes = Mathf.Abs(speed) * time;
		//the projected movement with constant deceleration
		float friction =  0.5f * -accel * Mathf.Pow(time,2);
		//the speed of movement should be the sum
		float moveDelta = Mathf.Sign(speed) * ( maxRes + friction);
		
		//now we have to check,
		//will we bump into the inner corner during this projection
		float deltaTop = DeltaToTopBoarder(moveDelta + GetBoxTopHeightLocal());
		//first of all, the top
		if(deltaTop < 0) {
			//hop to top
			JumpToTop(Mathf.Abs(deltaTop / moveDelta * time));
			return;
		}
		
		//same happens bottom
		float deltaBottom = DeltaToBottomBoarder(moveDelta + GetBoxBottomHeightLocal());
		if(deltaBottom > 0) {
			JumpToBottom(Mathf.Abs(deltaBottom / moveDelta * time));
			return;
		}
		
		iTween.Stop(gameObject);
		StopAllCoroutines();
		StartCoroutine(MoveAfterFrame(Vector3.up*moveDelta, Mathf.Abs(time), 0f, EaseType.linear));
	}
	
	void MoveToHeight(float height, float duration) {
		float delta = height - transform.localPosition.y;
		
		iTween.Stop(gameObject);
		StartCoroutine(MoveAfterFrame(Vector3.up*delta, Mathf.Abs(duration), 0f, EaseType.linear));
	}
	
	//we have to wait for a frame, because active collider state is not yet set
	//(coll.enabled = false; Move etc)
	IEnumerator MoveAfterFrame(Vector3 delta, float duration, float delay, EaseType easeType) {
		yield return new WaitForEndOfFrame();
		gameObject.MoveByIgnoreTimeScale(delta, duration, delay, easeType, true);
	}
	
	public void JumpTo(HelpPageType hyperScrollLink) {
		
		HelpSubPage firstHyperScrollLink = (from n in subPages
										where n.helpPageType == hyperScrollLink
										orderby n.transform.position.y descending
										select n).FirstOrDefault();
		
		//get the visual top
		float trueTop = float.MinValue;
		foreach(Renderer r in firstHyperScrollLink.GetComponentsInChildren<Renderer>()) {
			if( r.bounds.max.y > trueTop ) trueTop = r.bounds.max.y;	
		}
			
		float deltaTop = DeltaToTopBoarder(trueTop - transform.position.y);
		MoveToHeight(-deltaTop, 0.25f);
	}
	
	public void JumpToTop(float duration) {
		float deltaTop = DeltaToTopBoarder(boxCol.bounds.max.y - transform.position.y);
		MoveToHeight( -deltaTop, duration );
	}
	
	public void JumpToBottom(float duration) {
		float deltaBottom = DeltaToBottomBoarder(boxCol.bounds.min.y - transform.position.y);
		MoveToHeight( -deltaBottom, duration );
	}
	
	public override void LateUpdate () {
		if(_dragAround) {
			DragAround();
		}
		base.LateUpdate ();
	}
	
	float GetBoxTopHeightLocal() {
		return boxCol.bounds.max.y - transform.parent.transform.position.y;
	}
	
	float GetBoxBottomHeightLocal() {
		return boxCol.bounds.min.y - transform.parent.transform.position.y;
	}
	
	//how much y units are we away from the boundaries?
	float DeltaToTopBoarder(float localHeight) {
		return localHeight - MaxPos;
	}
	
	float DeltaToBottomBoarder(float localHeight) {
		return localHeight - MinPos;
	}
	
	void Update () {
		
		//determine speed
		//unity gives me really wrong values for Time.deltaTime that's why I calculate whats right
		_trueDeltaTime = Time.realtimeSinceStartup - _lastTrueTime;
		_lastTrueTime = Time.realtimeSinceStartup;
		
		_speed = (transform.position.y - _lastYPos) / _trueDeltaTime;
		_lastYPos = transform.position.y;
		
		//calculate averaging
		if(Mathf.Abs(_averageSpeed) < Mathf.Abs(_speed)) {
			_averageSpeed = _speed;
		} else {
			_averageSpeed = (_averageSpeed + _averageSpeed + _speed) / 3;
		}
		
	}

	//uses unitys mouse wheel
	private void OnGUI () {
		Event e = Event.current;
		if(e.type == EventType.ScrollWheel) {
			MoveWithSpeed(Mathf.Clamp(Mathf.Sign(e.delta.y)+e.delta.y*0.125f+_speed,-2,2));
		}
	}
}
