/*
 * Wraps several iTween calls as GameObject extension methods, so callers pass typed arguments
 * instead of building an argument table by hand. Every overload funnels into Args. Args turns the
 * tween's own key/value pairs into a Hashtable and adds time, delay and any ease, loop and
 * completion entries. The overloads differ only in which of those optional entries they fill, and
 * a null slot leaves that key out of the table.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shorthands for the iTween tweens the scripts run on a GameObject. Where no ease or loop type is
/// given, iTween's own defaults apply; onComplete runs once the tween has ended.
/// </summary>
public static class iTweenExtensions
{
	public static void MoveToLocal(this GameObject go, Vector3 position, float time, float delay)
	{
		// "islocal" makes iTween read the position in the parent's space, so the object ends at
		// that localPosition rather than at a world point.
		iTween.MoveTo(go, Args(time, delay, null, null, null, "position", position, "islocal", true));
	}

	public static void MoveToLocal(this GameObject go, Vector3 position, float time, float delay, EaseType easeType, Action<object> onComplete)
	{
		iTween.MoveTo(go, Args(time, delay, easeType, null, onComplete, "position", position, "islocal", true));
	}

	public static void MoveByLocal(this GameObject go, Vector3 amount, float time, float delay, EaseType easeType, Action<object> onComplete)
	{
		iTween.MoveBy(go, Args(time, delay, easeType, null, onComplete, "amount", amount, "islocal", true));
	}

	public static void MoveBy(this GameObject go, Vector3 amount, float time, float delay)
	{
		iTween.MoveBy(go, Args(time, delay, null, null, null, "amount", amount));
	}

	public static void MoveBy(this GameObject go, Vector3 amount, float time, float delay, EaseType easeType)
	{
		iTween.MoveBy(go, Args(time, delay, easeType, null, null, "amount", amount));
	}

	public static void RotateBy(this GameObject go, Vector3 amount, float time, float delay)
	{
		iTween.RotateBy(go, Args(time, delay, null, null, null, "amount", amount));
	}

	public static void RotateBy(this GameObject go, Vector3 amount, float time, float delay, EaseType easeType)
	{
		iTween.RotateBy(go, Args(time, delay, easeType, null, null, "amount", amount));
	}

	public static void ScaleTo(this GameObject go, Vector3 scale, float time, float delay)
	{
		iTween.ScaleTo(go, Args(time, delay, null, null, null, "scale", scale));
	}

	public static void ScaleTo(this GameObject go, Vector3 scale, float time, float delay, EaseType easeType)
	{
		iTween.ScaleTo(go, Args(time, delay, easeType, null, null, "scale", scale));
	}

	public static void ScaleTo(this GameObject go, Vector3 scale, float time, float delay, EaseType easeType, Action<object> onComplete)
	{
		iTween.ScaleTo(go, Args(time, delay, easeType, null, onComplete, "scale", scale));
	}

	public static void ScaleTo(this GameObject go, Vector3 scale, float time, float delay, EaseType easeType, LoopType loopType)
	{
		iTween.ScaleTo(go, Args(time, delay, easeType, loopType, null, "scale", scale));
	}

	public static void ScaleBy(this GameObject go, Vector3 amount, float time, float delay, EaseType easeType, LoopType loopType)
	{
		iTween.ScaleBy(go, Args(time, delay, easeType, loopType, null, "amount", amount));
	}

	public static void ScaleFrom(this GameObject go, Vector3 scale, float time, float delay, EaseType easeType)
	{
		iTween.ScaleFrom(go, Args(time, delay, easeType, null, null, "scale", scale));
	}

	public static void ShakeRotation(this GameObject go, Vector3 amount, float time, float delay)
	{
		iTween.ShakeRotation(go, Args(time, delay, null, null, null, "amount", amount));
	}

	/// <summary>
	/// The message is sent to go itself when the shake ends.
	/// </summary>
	public static void ShakeRotation(this GameObject go, Vector3 amount, float time, float delay, string onCompleteMessage)
	{
		// The message name goes under the same oncomplete key that carries the delegates in other
		// overloads. Args stores whatever object it is given.
		iTween.ShakeRotation(go, Args(time, delay, null, null, onCompleteMessage, "amount", amount));
	}

	/// <summary>
	/// args must hold alternating keys and values, as iTween.Hash expects, such as "amount",
	/// amount. Time and delay are written after the table is built, so they override any pair in
	/// args with the same name. Ease and loop types go in as the enum's name string from ToString.
	/// Example: ScaleTo(go, Vector3.one, 0.3f, 0.1f) yields scale (1,1,1), time 0.3 and delay 0.1,
	/// with no easetype, looptype or oncomplete key.
	/// </summary>
	static Hashtable Args(float time, float delay, EaseType? easeType, LoopType? loopType, object onComplete, params object[] args)
	{
		Hashtable hash = iTween.Hash(args);
		hash["time"] = time;
		hash["delay"] = delay;

		if (easeType != null)
			hash["easetype"] = easeType.ToString();

		if (loopType != null)
			hash["looptype"] = loopType.ToString();

		if (onComplete != null)
			hash["oncomplete"] = onComplete;

		return hash;
	}
}
