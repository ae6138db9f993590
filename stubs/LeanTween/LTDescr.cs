// Stand-in for LTDescr (LeanTween): one running tween – what it changes, its timing, easing, looping
// and callbacks; the set… methods configure it and return it for chaining.
using System;
using UnityEngine;

public class LTDescr
{
	internal enum Kind { Value, Vector, Colour, MoveLocal, Path, Delay }

	public readonly int id;
	internal readonly GameObject target;
	internal readonly Kind kind;
	internal Vector3 from, to;
	internal Color fromColor, toColor;
	internal LTBezierPath path;
	internal bool useEstimatedTime;
	internal bool cancelled;

	float time, passed;
	int direction = 1;
	LeanTweenType ease = LeanTweenType.linear;
	bool looping, pingPong, started;
	int loopsLeft;
	Action<float> onUpdateFloat;
	Action<Vector3> onUpdateVector;
	Action<Color> onUpdateColor;
	Action onComplete;
	Action<object> onCompleteObject;
	object onCompleteParam;

	internal LTDescr(int id, GameObject target, Kind kind, float time)
	{
		this.id = id;
		this.target = target;
		this.kind = kind;
		this.time = time;
	}

	public int uniqueId
	{
		// In this stub the unique id is just the running id, while in LeanTween it also packs a
		// reuse counter into the upper bits, so ids here never repeat and carry no counter.
		get { return id; }
	}

	/// <summary>True when the tween had an object and that object has been destroyed.</summary>
	internal bool targetGone
	{
		get { return !ReferenceEquals(target, null) && target == null; }
	}

	public LTDescr setEase(LeanTweenType easeType)
	{
		ease = easeType;
		return this;
	}

	/// <summary>Plays forth and back loops times (one loop = there and back); -1 for ever.</summary>
	public LTDescr setLoopPingPong(int loops)
	{
		looping = loops != 0;
		pingPong = true;
		loopsLeft = loops < 0 ? -1 : loops * 2;
		return this;
	}

	/// <summary>Plays repeat times from the start; -1 for ever.</summary>
	public LTDescr setRepeat(int repeat)
	{
		looping = repeat != 0;
		pingPong = false;
		loopsLeft = repeat;
		return this;
	}

	public LTDescr setUseEstimatedTime(bool useEstimatedTime)
	{
		this.useEstimatedTime = useEstimatedTime;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	public LTDescr setOnComplete(Action<object> onComplete)
	{
		onCompleteObject = onComplete;
		return this;
	}

	public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam)
	{
		onCompleteObject = onComplete;
		this.onCompleteParam = onCompleteParam;
		return this;
	}

	public LTDescr setOnUpdate(Action<float> onUpdate)
	{
		onUpdateFloat = onUpdate;
		return this;
	}

	public LTDescr setOnUpdate(Action<Vector3> onUpdate)
	{
		onUpdateVector = onUpdate;
		return this;
	}

	public LTDescr setOnUpdate(Action<Color> onUpdate)
	{
		onUpdateColor = onUpdate;
		return this;
	}

	/// <summary>Moves the tween on by dt seconds; true when it has finished.</summary>
	internal bool Advance(float dt)
	{
		if (!started)
		{
			started = true;
			// Transform tweens start from where the object is when the tween begins.
			if (kind == Kind.MoveLocal) from = target.transform.localPosition;
		}
		passed += dt * direction;
		bool legEnd = direction > 0 ? passed >= time : passed <= 0f;
		if (legEnd) passed = direction > 0 ? time : 0f;
		float ratio = time > 0f ? passed / time : (direction > 0 ? 1f : 0f);
		Apply(Ease(ratio));
		if (!legEnd) return false;
		if (!looping) return true;
		if (loopsLeft > 0 && --loopsLeft == 0) return true;
		if (pingPong) direction = -direction;
		else passed = 0f;
		return false;
	}

	internal void Complete()
	{
		if (onComplete != null) onComplete();
		if (onCompleteObject != null) onCompleteObject(onCompleteParam);
	}

	void Apply(float r)
	{
		Vector3 v = from + (to - from) * r;
		switch (kind)
		{
			case Kind.Value:
				if (onUpdateFloat != null) onUpdateFloat(v.x);
				break;
			case Kind.Vector:
				if (onUpdateVector != null) onUpdateVector(v);
				break;
			case Kind.Colour:
				if (onUpdateColor != null)
					onUpdateColor(new Color(fromColor.r + (toColor.r - fromColor.r) * r, fromColor.g + (toColor.g - fromColor.g) * r,
						fromColor.b + (toColor.b - fromColor.b) * r, fromColor.a + (toColor.a - fromColor.a) * r));
				break;
			case Kind.MoveLocal:
				target.transform.localPosition = v;
				break;
			case Kind.Path:
				target.transform.localPosition = path.point(r);
				break;
		}
	}

	float Ease(float t)
	{
		switch (ease)
		{
			case LeanTweenType.easeOutQuad:
				return -t * (t - 2f);
			case LeanTweenType.easeInCubic:
				return t * t * t;
			case LeanTweenType.easeOutQuint:
				t -= 1f;
				return t * t * t * t * t + 1f;
			case LeanTweenType.easeInOutSine:
				return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
			case LeanTweenType.easeOutBack:
				const float s = 1.70158f;
				t -= 1f;
				return t * t * ((s + 1f) * t + s) + 1f;
			default:
				return t;
		}
	}
}
