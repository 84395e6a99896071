/*
 * Shorthand tweens on a GameObject, each handing an iTween.Hash of its arguments to the iTween
 * call of the same name: time and delay in seconds, ease and loop types, and for FadeTo whether
 * child renderers fade too. RotateBy amounts are in whole turns, as in iTween.
 */
using UnityEngine;

/// <summary>
/// Each overload hands its arguments to the iTween method of the same name. Any key left out of the
/// hash, such as delay, easetype or looptype, takes iTween's own default and not a value chosen
/// here.
/// </summary>
public static class iTweenExtensions
{
	public static void MoveTo(this GameObject go, Vector3 position, float time)
	{
		// Only position and time are set, so the move starts at once with iTween's default easing.
		iTween.MoveTo(go, iTween.Hash("position", position, "time", time));
	}

	public static void MoveTo(this GameObject go, Vector3 position, float time, float delay, EaseType easeType)
	{
		iTween.MoveTo(go, iTween.Hash("position", position, "time", time, "delay", delay, "easetype", easeType));
	}

	/// <summary>
	/// Takes the same keys as the single-point overload, except that "path" replaces "position".
	/// iTween then moves the object through each point of the array in turn instead of to one
	/// target.
	/// </summary>
	public static void MoveTo(this GameObject go, Vector3[] path, float time, float delay, EaseType easeType)
	{
		iTween.MoveTo(go, iTween.Hash("path", path, "time", time, "delay", delay, "easetype", easeType));
	}

	/// <summary>
	/// Runs the other way from MoveTo: iTween places the object at the given position and tweens it
	/// back to where it stood when called.
	/// </summary>
	public static void MoveFrom(this GameObject go, Vector3 position, float time, float delay, EaseType easeType)
	{
		iTween.MoveFrom(go, iTween.Hash("position", position, "time", time, "delay", delay, "easetype", easeType));
	}

	public static void MoveBy(this GameObject go, Vector3 amount, float time, float delay, EaseType easeType)
	{
		iTween.MoveBy(go, iTween.Hash("amount", amount, "time", time, "delay", delay, "easetype", easeType));
	}

	/// <summary>
	/// The looptype key lets the move repeat, for example as a loop or a ping-pong, instead of
	/// running once.
	/// </summary>
	public static void MoveBy(this GameObject go, Vector3 amount, float time, float delay, EaseType easeType, LoopType loopType)
	{
		iTween.MoveBy(go, iTween.Hash("amount", amount, "time", time, "delay", delay, "easetype", easeType, "looptype", loopType));
	}

	/// <summary>
	/// Works like the five-argument MoveBy plus "ignoretimescale". With true, the tween keeps
	/// running while Time.timeScale is 0, as in a paused game.
	/// </summary>
	public static void MoveByIgnoreTimeScale(this GameObject go, Vector3 amount, float time, float delay, EaseType easeType, bool ignoreTimeScale)
	{
		iTween.MoveBy(go, iTween.Hash("amount", amount, "time", time, "delay", delay, "easetype", easeType, "ignoretimescale", ignoreTimeScale));
	}

	/// <summary>
	/// iTween's Update methods take plain arguments, not a hash, and step toward the target on each
	/// call. This is meant to be called every frame, in Update, with the latest target.
	/// </summary>
	public static void MoveUpdate(this GameObject go, Vector3 position, float time)
	{
		iTween.MoveUpdate(go, position, time);
	}

	public static void RotateTo(this GameObject go, Vector3 rotation, float time)
	{
		iTween.RotateTo(go, iTween.Hash("rotation", rotation, "time", time));
	}

	public static void RotateTo(this GameObject go, Vector3 rotation, float time, float delay, EaseType easeType)
	{
		iTween.RotateTo(go, iTween.Hash("rotation", rotation, "time", time, "delay", delay, "easetype", easeType));
	}

	public static void RotateTo(this GameObject go, Vector3 rotation, float time, float delay, EaseType easeType, LoopType loopType)
	{
		iTween.RotateTo(go, iTween.Hash("rotation", rotation, "time", time, "delay", delay, "easetype", easeType, "looptype", loopType));
	}

	public static void RotateFrom(this GameObject go, Vector3 rotation, float time, float delay, EaseType easeType)
	{
		iTween.RotateFrom(go, iTween.Hash("rotation", rotation, "time", time, "delay", delay, "easetype", easeType));
	}

	public static void RotateBy(this GameObject go, Vector3 amount, float time, float delay, EaseType easeType)
	{
		iTween.RotateBy(go, iTween.Hash("amount", amount, "time", time, "delay", delay, "easetype", easeType));
	}

	public static void RotateBy(this GameObject go, Vector3 amount, float time, float delay, EaseType easeType, LoopType loopType)
	{
		iTween.RotateBy(go, iTween.Hash("amount", amount, "time", time, "delay", delay, "easetype", easeType, "looptype", loopType));
	}

	/// <summary>
	/// This is the per-frame counterpart of RotateTo, to be called every frame with the latest
	/// rotation, like MoveUpdate.
	/// </summary>
	public static void RotateUpdate(this GameObject go, Vector3 rotation, float time)
	{
		iTween.RotateUpdate(go, rotation, time);
	}

	public static void ScaleTo(this GameObject go, Vector3 scale, float time, float delay, EaseType easeType)
	{
		iTween.ScaleTo(go, iTween.Hash("scale", scale, "time", time, "delay", delay, "easetype", easeType));
	}

	/// <summary>
	/// With no easetype key, iTween's default easing applies; the next overload adds one.
	/// </summary>
	public static void ScaleFrom(this GameObject go, Vector3 scale, float time, float delay)
	{
		iTween.ScaleFrom(go, iTween.Hash("scale", scale, "time", time, "delay", delay));
	}

	public static void ScaleFrom(this GameObject go, Vector3 scale, float time, float delay, EaseType easeType)
	{
		iTween.ScaleFrom(go, iTween.Hash("scale", scale, "time", time, "delay", delay, "easetype", easeType));
	}

	/// <summary>
	/// The scale is jolted by amount and wobbles back to its starting value over time. No delay is
	/// set, so it begins at once.
	/// </summary>
	public static void PunchScale(this GameObject go, Vector3 amount, float time)
	{
		iTween.PunchScale(go, iTween.Hash("amount", amount, "time", time));
	}

	public static void PunchScale(this GameObject go, Vector3 amount, float time, float delay)
	{
		iTween.PunchScale(go, iTween.Hash("amount", amount, "time", time, "delay", delay));
	}

	public static void PunchRotation(this GameObject go, Vector3 amount, float time)
	{
		iTween.PunchRotation(go, iTween.Hash("amount", amount, "time", time));
	}

	public static void PunchRotation(this GameObject go, Vector3 amount, float time, float delay)
	{
		iTween.PunchRotation(go, iTween.Hash("amount", amount, "time", time, "delay", delay));
	}

	/// <summary>
	/// Shakes the position randomly by an amount that shrinks over time, ending where it started.
	/// </summary>
	public static void ShakePosition(this GameObject go, Vector3 amount, float time)
	{
		iTween.ShakePosition(go, iTween.Hash("amount", amount, "time", time));
	}

	public static void ShakePosition(this GameObject go, Vector3 amount, float time, float delay)
	{
		iTween.ShakePosition(go, iTween.Hash("amount", amount, "time", time, "delay", delay));
	}

	public static void ShakeRotation(this GameObject go, Vector3 amount, float time, float delay)
	{
		iTween.ShakeRotation(go, iTween.Hash("amount", amount, "time", time, "delay", delay));
	}

	/// <summary>
	/// alpha is the target opacity, from 0 (transparent) to 1 (opaque).
	/// </summary>
	public static void FadeTo(this GameObject go, float alpha, float time, float delay)
	{
		iTween.FadeTo(go, iTween.Hash("alpha", alpha, "time", time, "delay", delay));
	}

	public static void FadeTo(this GameObject go, float alpha, float time, float delay, bool includeChildren)
	{
		iTween.FadeTo(go, iTween.Hash("alpha", alpha, "time", time, "delay", delay, "includechildren", includeChildren));
	}
}
