using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the running timers by name and advances them once per frame. It is a plain object driven by
/// the persistent InstancesManager's OnUpdate event, so timers keep running across scene loads.
/// </summary>
public class BaseGameController
{
	protected static BaseGameController instance = null;

	/// <summary>
	/// Running timers. The model lives only in memory: timers are recreated by their owners after a
	/// restart, so a stale saved timer can never block a new one with the same name.
	/// </summary>
	protected TimerModel timersModel = new TimerModel();

	/// <summary>
	/// Reused every frame so timers may start or stop others from their events.
	/// </summary>
	private readonly List<Timer> frameTimers = new List<Timer>();

	public static BaseGameController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new BaseGameController();
			}
			return instance;
		}
	}

	public List<Timer> Timers
	{
		get { return timersModel.Timers; }
	}

	protected BaseGameController()
	{
		// The shared clock must be valid before the first frame, since UnPause and Advance read it.
		Timer.OnTimersUpdate();
		InstancesManager.OnUpdate += OnUpdate;
	}

	public Timer GetTimer(string name)
	{
		List<Timer> timers = timersModel.Timers;
		for (int i = 0; i < timers.Count; i++)
		{
			if (timers[i].Name == name)
			{
				return timers[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Refuses unnamed timers and names already in use.
	/// </summary>
	public bool AddTimer(Timer timer)
	{
		if (timer == null || string.IsNullOrEmpty(timer.Name) || GetTimer(timer.Name) != null)
		{
			return false;
		}
		timersModel.Timers.Add(timer);
		return true;
	}

	/// <summary>
	/// By reference: Timer.Equals compares values, so a refused duplicate that stops itself must not
	/// remove the running timer it looks like.
	/// </summary>
	public void RemoveTimer(Timer timer)
	{
		List<Timer> timers = timersModel.Timers;
		for (int i = 0; i < timers.Count; i++)
		{
			if (ReferenceEquals(timers[i], timer))
			{
				timers.RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// Reads the clock once for the frame, then advances every timer; a timer that reaches its end is
	/// stopped, which removes it and raises its finish event.
	/// </summary>
	protected void OnUpdate()
	{
		Timer.OnTimersUpdate();
		frameTimers.Clear();
		frameTimers.AddRange(timersModel.Timers);
		for (int i = 0; i < frameTimers.Count; i++)
		{
			Timer timer = frameTimers[i];
			// A timer stopped by an earlier one's event this frame is skipped.
			if (!timersModel.Timers.Contains(timer))
			{
				continue;
			}
			if (timer.Advance())
			{
				timer.Stop(true);
			}
		}
	}
}
