// Stand-in for iTween: tweens position, scale, rotation and volume over the engine's simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind { Move, Scale, Rotate, Shake, Audio }

	enum Loop { None, Loop, PingPong }

	static readonly List<iTween> tweens = new List<iTween>();

	/// <summary>
	/// Ease names missing from this table, such as easeInQuad or spring, fall back to linear in
	/// this stub (see EaseFor), while iTween has its own curve for each of them.
	/// </summary>
	static readonly Dictionary<string, Func<float, float>> eases = new Dictionary<string, Func<float, float>>
	{
		{ "linear", t => t },
		{ "easeoutquad", t => Out(t, 2) },
		{ "easeinoutquad", t => InOut(t, 2) },
		{ "easeoutcubic", t => Out(t, 3) },
		{ "easeoutquint", t => Out(t, 5) },
		{ "easeoutexpo", t => t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t) },
		{ "easeinoutexpo", EaseInOutExpo },
		{ "easeoutback", EaseOutBack },
		{ "easeinoutback", EaseInOutBack },
		{ "easeinoutbounce", t => t < 0.5f ? (1f - EaseOutBounce(1f - 2f * t)) / 2f : (1f + EaseOutBounce(2f * t - 1f)) / 2f },
	};

	const float Overshoot = 1.70158f;

	Kind kind;
	string method;
	Hashtable args;
	bool local;
	bool relative;
	bool running;
	bool finished;
	bool reverse;
	float delay;
	float duration;
	float clock;
	Func<float, float> ease;
	Loop loop;
	Vector3 from;
	Vector3 to;
	Vector3 lastSet;
	Vector3 shake;
	System.Random shakeRandom;

	/// <summary>
	/// An odd trailing argument is dropped without notice here, while iTween's Hash logs an error
	/// and returns null.
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Move, "to");
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Move, "by");
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Scale, "to");
	}

	public static void ScaleBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Scale, "by");
	}

	// The given scale is applied at once; the tween then goes back to the scale the object had.
	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Scale, "from");
	}

	// amount is in full turns per axis: (0, 0, 1) turns once around z.
	public static void RotateBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Rotate, "by");
	}

	// amount is in degrees; the shake fades out and ends at the starting rotation.
	public static void ShakeRotation(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Shake, "shake");
	}

	public static void AudioTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Audio, "to");
	}

	public static void Stop(GameObject target)
	{
		foreach (var tween in tweens.ToArray())
		{
			if (tween == null)
				tweens.Remove(tween);
			else if (tween.gameObject == target)
				tween.Remove();
		}
	}

	/// <summary>
	/// Only the keys read here and in Begin are used, so iTween arguments such as speed, onstart
	/// and onupdate have no effect in this stub.
	/// </summary>
	static void Launch(GameObject target, Hashtable hash, Kind kind, string method)
	{
		var args = new Hashtable();
		foreach (DictionaryEntry entry in hash)
			args[entry.Key.ToString().ToLowerInvariant()] = entry.Value;

		var tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.method = method;
		tween.args = args;
		tween.relative = method == "by";
		tween.local = args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]);
		tween.duration = Number(args, "time", 1f);
		tween.delay = Number(args, "delay", 0f);
		tween.ease = EaseFor(args.ContainsKey("easetype") ? args["easetype"] : "easeOutExpo");
		tween.loop = LoopFor(args["looptype"]);
		if (kind == Kind.Shake || tween.duration <= 0f)
			tween.loop = Loop.None;
		tweens.Add(tween);

		if (method == "from")
		{
			tween.to = target.transform.localScale;
			tween.from = Components(args, Target(args, "scale", tween.to));
			target.transform.localScale = tween.from;
		}
	}

	void Update()
	{
		if (finished)
			return;
		clock += Time.deltaTime;
		if (!running)
		{
			if (clock < delay)
				return;
			clock -= delay;
			Begin();
		}
		Advance();
	}

	void OnDestroy()
	{
		tweens.Remove(this);
	}

	void Begin()
	{
		running = true;
		// A newer tween of the same kind and method on the object replaces a running one.
		foreach (var other in tweens.ToArray())
		{
			if (other != null && other != this && other.running && other.kind == kind && other.method == method && other.gameObject == gameObject)
				other.Remove();
		}

		if (method != "from")
			from = Read();
		switch (kind)
		{
		case Kind.Move:
			if (relative)
				to = MoveTarget();
			else
				to = Components(args, Target(args, "position", from));
			break;
		case Kind.Scale:
			if (relative)
				to = Vector3.Scale(from, Components(args, Target(args, "amount", Vector3.one)));
			else if (method == "to")
				to = Components(args, Target(args, "scale", from));
			break;
		case Kind.Rotate:
			to = from + Components(args, Target(args, "amount", Vector3.zero)) * 360f;
			break;
		case Kind.Shake:
			to = from;
			shake = Components(args, Target(args, "amount", Vector3.zero));
			// The jitter comes from a generator seeded with 0 at every start, so each shake
			// repeats the same sequence, unlike iTween, which draws from Unity's random generator.
			shakeRandom = new System.Random(0);
			break;
		case Kind.Audio:
			// Only volume is tweened, and a pitch argument is ignored, while iTween's AudioTo
			// animates pitch as well.
			to = new Vector3(Number(args, "volume", from.x), 0f, 0f);
			break;
		}
		lastSet = from;
	}

	// MoveBy works on the local position: a world-space amount (turned by the object's rotation unless
	// space is "world") is converted to the local end point once, at the start.
	Vector3 MoveTarget()
	{
		var amount = Components(args, Target(args, "amount", Vector3.zero));
		if (local)
			return from + amount;
		bool world = args.ContainsKey("space") && args["space"].ToString().ToLowerInvariant() == "world";
		if (!world)
			amount = transform.rotation * amount;
		var start = transform.localPosition;
		transform.position = from + amount;
		var end = transform.localPosition;
		transform.localPosition = start;
		local = true;
		from = start;
		return end;
	}

	void Advance()
	{
		if (relative && kind != Kind.Rotate)
		{
			// Something else moved or scaled the object: the tween carries on from there.
			var now = Read();
			if (!now.Equals(lastSet))
			{
				from += now - lastSet;
				to += now - lastSet;
			}
		}

		if (clock < duration)
		{
			Write(ValueAt(clock / duration));
			return;
		}
		switch (loop)
		{
		case Loop.Loop:
			clock %= duration;
			Write(ValueAt(clock / duration));
			break;
		case Loop.PingPong:
			clock %= duration;
			reverse = !reverse;
			Write(ValueAt(clock / duration));
			break;
		default:
			Write(to);
			Remove();
			Complete();
			break;
		}
	}

	Vector3 ValueAt(float progress)
	{
		if (kind == Kind.Shake)
		{
			float fade = 1f - progress;
			return from + new Vector3(Jitter() * shake.x, Jitter() * shake.y, Jitter() * shake.z) * fade;
		}
		float e = ease(reverse ? 1f - progress : progress);
		return from + (to - from) * e;
	}

	float Jitter()
	{
		return (float)(shakeRandom.NextDouble() * 2 - 1);
	}

	Vector3 Read()
	{
		switch (kind)
		{
		case Kind.Move:
			return local ? transform.localPosition : transform.position;
		case Kind.Scale:
			return transform.localScale;
		case Kind.Audio:
			return new Vector3(GetComponent<AudioSource>().volume, 0f, 0f);
		default:
			return transform.localEulerAngles;
		}
	}

	void Write(Vector3 value)
	{
		lastSet = value;
		switch (kind)
		{
		case Kind.Move:
			if (local)
				transform.localPosition = value;
			else
				transform.position = value;
			break;
		case Kind.Scale:
			transform.localScale = value;
			break;
		case Kind.Audio:
			GetComponent<AudioSource>().volume = value.x;
			break;
		default:
			transform.localEulerAngles = value;
			break;
		}
	}

	void Remove()
	{
		finished = true;
		tweens.Remove(this);
		Destroy(this);
	}

	// oncomplete is a method name sent to oncompletetarget (default: the tweened object), or a delegate
	// (Action<object> gets oncompleteparams, Action nothing).
	void Complete()
	{
		object callback = args["oncomplete"];
		if (callback == null)
			return;
		object parameter = args["oncompleteparams"];
		var withParameter = callback as Action<object>;
		var withoutParameter = callback as Action;
		if (withParameter != null)
		{
			withParameter(parameter);
			return;
		}
		if (withoutParameter != null)
		{
			withoutParameter();
			return;
		}
		var receiver = args["oncompletetarget"] as GameObject;
		if (receiver == null)
			receiver = gameObject;
		if (args.ContainsKey("oncompleteparams"))
			receiver.SendMessage(callback.ToString(), parameter, SendMessageOptions.DontRequireReceiver);
		else
			receiver.SendMessage(callback.ToString(), SendMessageOptions.DontRequireReceiver);
	}

	static float Number(Hashtable args, string key, float fallback)
	{
		return args[key] == null ? fallback : Convert.ToSingle(args[key]);
	}

	static Vector3 Target(Hashtable args, string key, Vector3 fallback)
	{
		object value = args[key];
		if (value is Vector3)
			return (Vector3)value;
		if (value is Vector2)
			return (Vector2)value;
		var t = value as Transform;
		if (t != null)
			return key == "scale" ? t.localScale : t.position;
		return fallback;
	}

	// The x, y and z keys replace single components of a vector.
	static Vector3 Components(Hashtable args, Vector3 v)
	{
		return new Vector3(Number(args, "x", v.x), Number(args, "y", v.y), Number(args, "z", v.z));
	}

	static Func<float, float> EaseFor(object easeType)
	{
		Func<float, float> f;
		return eases.TryGetValue(easeType.ToString().ToLowerInvariant(), out f) ? f : eases["linear"];
	}

	static Loop LoopFor(object loopType)
	{
		switch (loopType == null ? "none" : loopType.ToString().ToLowerInvariant())
		{
		case "loop":
			return Loop.Loop;
		case "pingpong":
			return Loop.PingPong;
		default:
			return Loop.None;
		}
	}

	static float Out(float t, int power)
	{
		return 1f - (float)Math.Pow(1 - t, power);
	}

	static float InOut(float t, int power)
	{
		float half = (float)Math.Pow(2, power - 1);
		return t < 0.5f ? half * (float)Math.Pow(t, power) : 1f - half * (float)Math.Pow(1 - t, power);
	}

	static float EaseInOutExpo(float t)
	{
		if (t <= 0f)
			return 0f;
		if (t >= 1f)
			return 1f;
		return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : 1f - (float)Math.Pow(2, 10 - 20 * t) / 2f;
	}

	static float EaseOutBack(float t)
	{
		float u = t - 1f;
		return 1f + (Overshoot + 1f) * u * u * u + Overshoot * u * u;
	}

	static float EaseInOutBack(float t)
	{
		float s = Overshoot * 1.525f;
		if (t < 0.5f)
			return (2f * t) * (2f * t) * ((s + 1f) * 2f * t - s) / 2f;
		float u = 2f * t - 2f;
		return (u * u * ((s + 1f) * u + s) + 2f) / 2f;
	}

	static float EaseOutBounce(float t)
	{
		const float n = 7.5625f;
		const float d = 2.75f;
		if (t < 1f / d)
			return n * t * t;
		if (t < 2f / d)
		{
			t -= 1.5f / d;
			return n * t * t + 0.75f;
		}
		if (t < 2.5f / d)
		{
			t -= 2.25f / d;
			return n * t * t + 0.9375f;
		}
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}
}
