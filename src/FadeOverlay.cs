/*
 * Full-screen fill that fades to opaque on show and back to transparent on hide, covering screen
 * changes. It begins shown, because Awake calls Show(false), and it closes itself when the
 * GamePlay, CutScene or MenuWorld screen is entered. Show and hide completion come from Invoke
 * timers set to the fade lengths, not from the tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FadeOverlay : AbstractOverlay {
	
	public static float showTimeLength = 0.5f;
	public static float hideTimeLength = 1.25f;

	public tk2dSprite fill;
	
	public override void Awake()
	{
		base.Awake();
		// Opaque straight away, before the first screen appears.
		Show(false);
		
		Messenger<ScreenMessage, ScreenName>.addListener(ScreenMessage.Enter, OnScreenEntered);
	}
	
	/// <summary>
	/// Empty override, so the base Start does not run for this overlay.
	/// </summary>
	public override void Start()
	{
	}
	
	void OnScreenEntered(ScreenName n)
	{
		switch(n)
		{
			case ScreenName.GamePlay:
			case ScreenName.CutScene:
			case ScreenName.MenuWorld:
				CloseThisOverlay();
				break;
		}
	}
	
	protected override void OnShowStart(bool animate)
	{
		if (animate)
		{
			SetCamerasEnabled(true);
			
			// The fade starts from the fill's current alpha, so reversing halfway through
			// continues from where it is instead of jumping.
			TweenFillValue(showTimeLength, 0f, fill.color.a, 1f);
			
			// Both pending completions are cancelled, so a quick show then hide cannot fire a
			// stale OnShowComplete.
			CancelInvoke("OnShowComplete");
			CancelInvoke("OnHideComplete");
			
			Invoke("OnShowComplete", showTimeLength);	// this is a quick fix to get around coroutines not finishing because iTweenTimer disables itself.
		}
		else
		{
			fill.color = Color.white.Transparency(1f);	
			base.OnShowStart(animate);
		}
	}
	
	protected override void OnHideStart(bool animate)
	{
		if (animate)
		{
			TweenFillValue(hideTimeLength, 0f, fill.color.a, 0f);
			
			CancelInvoke("OnShowComplete");
			CancelInvoke("OnHideComplete");
			Invoke("OnHideComplete", hideTimeLength);	// this is a quick fix to get around coroutines not finishing because iTweenTimer disables itself.
		}
		else
		{
			fill.color = Color.white.Transparency(0f);	
			base.OnHideStart(animate);
		}
	}
	

	void TweenFillValue(float time, float delay, float fromValue, float toValue)
	{
		// Stops any running tween on this object before queuing the new one.
		iTween.Stop(gameObject);
		StartCoroutine(DelayedTween(time, delay, fromValue, toValue));
	}
	
	IEnumerator DelayedTween(float time, float delay, float fromValue, float toValue)
	{
		yield return null;
		
		// The onupdate value is the fill alpha itself, from fromValue to toValue; halfway through
		// a hide from 1 it is 0.5.
		iTween.ValueTo(gameObject, iTween.Hash("from", fromValue,
											"to", toValue,
											"time", time,
											"delay", delay,
											"onupdate", "OnTweenUpdate"
											));	
	}
	
	void OnTweenUpdate(float currTweenPercent)
	{
		fill.color = Color.white.Transparency(currTweenPercent);
	}
	
}
