/*
 * Moves a bar's local y between barMin and barMax to show a fraction from 0 to 1. TweenBarToValue
 * clamps the target and runs an iTween value from 0 to 1. OnTweenUpdate maps that progress onto
 * the span from the old fraction to the new one. A clear-gameplay message stops any running tween.
 */
using UnityEngine;

public class TweenBar : MonoBehaviour 
{
	public Transform bar;
	public float barMin, barMax;

	protected float barValue;
	protected float tweenFromPercent;
	protected float tweenDistance;

	protected virtual void Start()
	{
		iTween.Init(bar.gameObject);

		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);
	}

	protected virtual void OnReset()
	{
		iTween.Stop(bar.gameObject);
	}

	protected virtual void TweenBarToValue(float newBarValuePercent)
	{
		TweenBarToValue(newBarValuePercent, 0.2f);
	}

	protected virtual void TweenBarToValue(float newBarFraction, float time)
	{
		newBarFraction = Mathf.Clamp01(newBarFraction);

		if(barValue != newBarFraction)
		{
			tweenFromPercent = barValue;
			tweenDistance = newBarFraction - barValue;
			iTween.Stop(bar.gameObject);
			iTween.ValueTo(bar.gameObject, iTween.Hash("from", 0, "to", 1, "time", time, "onupdatetarget", gameObject, "onupdate", "OnTweenUpdate", "easeType", iTween.EaseType.easeInOutCubic.ToString()));
		}
	}

	protected virtual void UpdateBarValue()
	{
		bar.localPosition = new Vector3(bar.localPosition.x, barMin + barValue * (barMax - barMin), bar.localPosition.z);
	}

	protected virtual void OnTweenUpdate(float currTweenPercent)
	{
		// From 0.2 to 0.8 the distance is 0.6, so progress 0.5 puts the bar at 0.5.
		barValue = tweenFromPercent + currTweenPercent * tweenDistance;
		UpdateBarValue();
	}
}
