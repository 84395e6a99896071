/*
 * Score screen for endless mode. On show it plays every child Animation, closes the fade overlay
 * and starts a looping rotation of rotationHandle around the up axis; once hidden it stops both.
 */
using UnityEngine;

public class EndlessModeScoreScreen : AbstractScreen
{
	public GameObject rotationHandle;
	private Animation[] animations;

	public override void Awake()
	{
		// The child Animation components are collected once here and reused on each show and hide.
		animations = GetComponentsInChildren<Animation>();
		base.Awake();
	}
	
	protected override void OnShowStart(bool animate)
	{
		base.OnShowStart(animate);
		
		foreach(Animation animation in animations)
		{
			animation.Play();
		}
		
		Messenger<OverlayMessage, OverlayName>.postMessage(OverlayMessage.RequestClose, OverlayName.Fade);
		
		rotationHandle.RotateBy(Vector3.up, 18.0f, 0.0f, EaseType.linear, LoopType.loop);
	}
	
	protected override void OnHideComplete()
	{
		base.OnHideComplete();
		
		foreach(Animation animation in animations)
		{
			animation.Stop();
		}
		
		iTween.Stop(rotationHandle);
	}
}
