/*
 * Slides a menu overlay's child transforms between stored local positions when it is shown or
 * hidden. Subclasses fill showPositions and hidePositions, and each transform is either tweened
 * with iTween or snapped into place. With animation, the base completion callback is scheduled
 * after the last move ends; without it, control passes straight to the base class.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbstractMenuOverlay : AbstractOverlay {

	public iTween.EaseType showEaseType = iTween.EaseType.easeOutQuad;
	public iTween.EaseType hideEaseType;
	public bool ignoreTimeScale;
	public bool staggerShowAnimation;
	public bool staggerHideAnimation;
	
	public float showAnimationDelay = 0.5f;
	public float showAnimationLength = 0.5f;
	public float hideAnimationLength = 0.5f;
	public float hideAnimationDelay = 0;
	
	/// <summary>
	/// Target local positions per transform; the key set decides which objects move and, when
	/// staggering, in what order.
	/// </summary>
	protected Dictionary<Transform,Vector3> showPositions = new Dictionary<Transform, Vector3>();
	protected Dictionary<Transform,Vector3> hidePositions = new Dictionary<Transform, Vector3>();
	
	protected override void OnShowStart(bool animate){
		float animateTime = showAnimationLength;
		float delay = showAnimationDelay;
		foreach(Transform go in showPositions.Keys){
			if (animate && staggerShowAnimation){
				// Staggering adds 0.1s before each object, so a base delay of 0.5 with three
				// objects gives start delays of 0.6, 0.7 and 0.8.
				delay += 0.1f;
			}
			ChangePosition(go.gameObject, animate, animateTime, delay, showPositions[go], showEaseType);
			
		}
		if (animate){
			SetCamerasEnabled(true);
			// Completion fires once the last staggered move has finished: a 0.5 length plus a
			// final delay of 0.8 gives 1.3s.
			InvokeManager.Add(OnShowComplete, animateTime + delay, true);
		} else {
			base.OnShowStart(false);
		}
	}
	
	protected override void OnHideStart(bool animate){
		float animateTime = hideAnimationLength;
		float delay = hideAnimationDelay;
		foreach(Transform go in hidePositions.Keys){
			if (animate && staggerHideAnimation){
				delay += 0.1f;
			}
			ChangePosition(go.gameObject, animate, animateTime, delay, hidePositions[go], hideEaseType);
		}
		
		if (animate){
			InvokeManager.Add(OnHideComplete, animateTime + delay, true);
		} else {
			base.OnHideStart(false);
		}
	}
	
	private void ChangePosition(GameObject obj, bool animate, float time, float delay, Vector3 pos, iTween.EaseType ease){
		if (animate){
			iTween.MoveTo(obj, iTween.Hash(
				"time", time, 
				"delay", delay,
				"isLocal", true,
				"position", pos,
				"ignoretimescale", ignoreTimeScale,
				"easeType", ease
			));
		} else {
			obj.transform.localPosition = pos;
		}
	}
	
}
