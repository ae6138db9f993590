// Stand-in for LeanTween (LeanTween): starts, runs and cancels tweens. They advance every frame from the
// Update of a hidden object ("~LeanTween") made on first use; a tween whose object is destroyed ends
// quietly. delayedCall takes the callback before the delay, as this project's LeanTween does.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeanTween : MonoBehaviour
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static LeanTween runner;
	static int lastId;

	static LTDescr Add(GameObject target, LTDescr.Kind kind, float time)
	{
		if (runner == null)
		{
			GameObject go = new GameObject("~LeanTween");
			runner = go.AddComponent<LeanTween>();
			DontDestroyOnLoad(go);
		}
		LTDescr d = new LTDescr(++lastId, target, kind, time);
		tweens.Add(d);
		return d;
	}

	void Update()
	{
		if (runner != this) return;
		float dt = Time.deltaTime, realDt = Time.unscaledDeltaTime;
		foreach (LTDescr t in tweens.ToArray())
		{
			if (t.cancelled) continue;
			if (t.targetGone)
			{
				Remove(t);
				continue;
			}
			if (!t.Advance(t.useEstimatedTime ? realDt : dt)) continue;
			Remove(t);
			t.Complete();
		}
	}

	/// <summary>The tweens run on this object, so they end with it (as when the player is reset).</summary>
	void OnDestroy()
	{
		if (ReferenceEquals(runner, this)) cancelAll(false);
	}

	static void Remove(LTDescr t)
	{
		t.cancelled = true;
		tweens.Remove(t);
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		LTDescr d = Add(gameObject, LTDescr.Kind.Value, time).setOnUpdate(callOnUpdate);
		d.from = new Vector3(from, 0f, 0f);
		d.to = new Vector3(to, 0f, 0f);
		return d;
	}

	public static LTDescr value(GameObject gameObject, Action<Vector3> callOnUpdate, Vector3 from, Vector3 to, float time)
	{
		LTDescr d = Add(gameObject, LTDescr.Kind.Vector, time).setOnUpdate(callOnUpdate);
		d.from = from;
		d.to = to;
		return d;
	}

	public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
	{
		LTDescr d = Add(gameObject, LTDescr.Kind.Colour, time).setOnUpdate(callOnUpdate);
		d.fromColor = from;
		d.toColor = to;
		return d;
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		LTDescr d = Add(gameObject, LTDescr.Kind.MoveLocal, time);
		d.to = to;
		return d;
	}

	/// <summary>Moves the object's local position along the path.</summary>
	public static LTDescr moveLocal(GameObject gameObject, LTBezierPath to, float time)
	{
		LTDescr d = Add(gameObject, LTDescr.Kind.Path, time);
		d.path = to;
		return d;
	}

	/// <summary>Calls back after delayTime seconds; not tied to an object, so cancel(GameObject) does not stop it.</summary>
	public static LTDescr delayedCall(Action callback, float delayTime)
	{
		return Add(null, LTDescr.Kind.Delay, delayTime).setOnComplete(callback);
	}

	public static LTDescr delayedCall(GameObject gameObject, Action callback, float delayTime)
	{
		return Add(gameObject, LTDescr.Kind.Delay, delayTime).setOnComplete(callback);
	}

	/// <summary>As delayedCall; with useEstimatedTime the delay runs on real time, ignoring the time scale.</summary>
	public static LTDescr delayedCall(GameObject gameObject, Action callback, float delayTime, bool useEstimatedTime)
	{
		return delayedCall(gameObject, callback, delayTime).setUseEstimatedTime(useEstimatedTime);
	}

	/// <summary>Stops every tween of the object, without their completion callbacks.</summary>
	public static void cancel(GameObject gameObject)
	{
		foreach (LTDescr t in tweens.ToArray())
			if (ReferenceEquals(t.target, gameObject)) Remove(t);
	}

	public static void cancel(int uniqueId)
	{
		foreach (LTDescr t in tweens.ToArray())
			if (t.uniqueId == uniqueId) Remove(t);
	}

	/// <summary>Stops the object's tween with that id; callOnComplete runs its completion callbacks.</summary>
	public static void cancel(GameObject gameObject, int uniqueId, bool callOnComplete)
	{
		foreach (LTDescr t in tweens.ToArray())
		{
			if (t.uniqueId != uniqueId || !ReferenceEquals(t.target, gameObject)) continue;
			Remove(t);
			if (callOnComplete) t.Complete();
		}
	}

	public static void cancelAll(bool callComplete)
	{
		LTDescr[] all = tweens.ToArray();
		foreach (LTDescr t in all) Remove(t);
		if (callComplete)
			foreach (LTDescr t in all) t.Complete();
	}
}
