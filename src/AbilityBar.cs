/*
 * An ability button's charge bar. The fill shows a fraction from 0 to 1 by sliding MaskObject's
 * local y from barMin (empty) to barMax (full). SetPositionByFraction sets the shown fraction and
 * SetTargetPositionByFraction the fraction it heads for; TweenTo heads for a fraction at the speed
 * that gets there from the current one in the given time, and each Update moves the shown
 * fraction on in game time. GetCurrentFrac is the fraction shown now.
 */
using UnityEngine;

public class AbilityBar : MonoBehaviour
{
	public GameObject MaskObject;
	public float barMin, barMax;

	private float _fraction;
	private float _targetFraction;
	private float _speed;

	public void SetPositionByFraction(float fraction)
	{
		_fraction = Mathf.Clamp01(fraction);
		UpdateBar();
	}

	public void SetTargetPositionByFraction(float fraction)
	{
		_targetFraction = Mathf.Clamp01(fraction);
	}

	// From 0.25 to 1 in 3 seconds moves at 0.25 a second.
	public void TweenTo(float fraction, float time)
	{
		SetTargetPositionByFraction(fraction);
		if (time > 0f)
		{
			_speed = Mathf.Abs(_targetFraction - _fraction) / time;
		}
		else
		{
			SetPositionByFraction(_targetFraction);
		}
	}

	public float GetCurrentFrac()
	{
		return _fraction;
	}

	void Update()
	{
		if (_fraction != _targetFraction)
		{
			float step = _speed * Time.deltaTime;
			_fraction = Mathf.Abs(_targetFraction - _fraction) <= step ? _targetFraction : _fraction + Mathf.Sign(_targetFraction - _fraction) * step;
			UpdateBar();
		}
	}

	private void UpdateBar()
	{
		Transform mask = MaskObject.transform;
		mask.localPosition = new Vector3(mask.localPosition.x, barMin + _fraction * (barMax - barMin), mask.localPosition.z);
	}
}
