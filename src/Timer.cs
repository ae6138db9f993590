using Newtonsoft.Json;
using System;
using UnityEngine;

// Томер может иметь как вторичную прогрессию ( подседание до нуля), так и первичную(прибавление к количеству).
[JsonObject(MemberSerialization.OptIn)]
public class Timer
{
	// запущен ли таймер
	[JsonProperty] protected bool started;

	// пауза
	[JsonProperty] protected bool paused;

	// продолжительность
	[JsonProperty] protected long durationTime;

	// осталось
	[JsonProperty] protected long remainingTime;

	// интервал срабатывания
	[JsonProperty] protected long tickInterval;

	// Не учитывать для сохранения в базу данных
	protected bool dontSave;

	// Предыдущее время по системе, чтобы корректно считать проходящие интервалы.
	[JsonProperty] protected long prevTime;

	// Данные, которые помогают интерполировать время, чтобы отображение было максимально ближе к реальности, когда интервалы железно тиканья таймера не позволяют
	// его корректно выдить. Потому что если, оставлять как есть, то при каждом обновлении таймера будут вноситься новые расчеты, для оптимизации возможности вычисления
	// по отдельным интервалам и интерполяции была добавлена и другая логика.
	protected long prevInterval;

	protected long correctedTickInterval = -1;

	protected bool correctionIsActive = false;

	// Flag of destroyed
	protected bool destroyed;

	/// <summary>
	/// Cached clock for the current frame; -1 until OnTimersUpdate has run, and Advance relies on
	/// it being current.
	/// </summary>
	protected static long curSystemTicks = -1;
	protected static long curSystemTime = -1;
	protected static double curSystemTimeSec = -1;

	// Действия, которые надо выполнить после завершения таймера
	public event Action<Timer> OnTimerFinished;

	// События, связанные с тиками таймера
	public event Action<Timer> OnTick;


	public static long CurSystemTime
	{
		get
		{
			return curSystemTime;
		}
	}

	public static double CurSystemTimeSec
	{
		get
		{
			return curSystemTimeSec;
		}
	}

	// Обновить системные данные о времени, они сохраняются на весь апдейт кадра
	public static void OnTimersUpdate()
	{
		curSystemTicks = System.DateTime.Now.ToUniversalTime().Ticks;
		// DateTime ticks are 100 ns: dividing by 10000 gives milliseconds and by 10,000,000 gives
		// seconds.
		curSystemTime = curSystemTicks / 10000;
		curSystemTimeSec = curSystemTicks / 10000000.0;
	}

	[JsonProperty] protected string name = string.Empty;

	#region Constructors
	public Timer()
	{

	}

	public Timer(string timerName, long duration)
	{
		name = timerName;
		
		remainingTime = duration;
		durationTime = duration;
	}

	public Timer(string timerName, float duration)
	{
		name = timerName;

		// Seconds are stored as whole milliseconds, e.g. 1.5f becomes 1500; the long constructor
		// takes milliseconds directly.
		remainingTime = (long) (duration * 1000);
		durationTime = (long) (duration * 1000);
	}
	#endregion Constructors

	#region TimeProperties
	// Имя таймера, в дальнейшем это будет кодовое имя для связанных моделей
	public string Name
	{
		get
		{
			return this.name;
		}

		set
		{
			name = value;
		}
	}

	public bool Started
	{
		get
		{
			return started;
		}
	}

	public bool Paused
	{
		get
		{
			return paused;
		}
	}

	// Длительность таймера
	public long DurationMs
	{
		get
		{
			return durationTime;
		}
	}

	public float DurationSec
	{
		get
		{
			return (float)durationTime / 1000;
		}
	}

	public long RemainingTimeMs
	{
		get
		{
			return remainingTime;
		}
	}

	// Количество оставшихся секунд до окончания
	public float RemainingTimeSec
	{
		get
		{
			return (float)RemainingTimeMs / 1000;
		}
	}

	// Частота 'ударов' то бишь свойство, которое говорит когда 'бой часов'таймера должен срабатывать
	public long TickInterval
	{
		get
		{
			return tickInterval;
		}

		set
		{
			tickInterval = value;
		}
	}

	// Прошедшее время таймера
	public long CurTimeMs
	{
		get
		{
			return DurationMs - RemainingTimeMs;
		}
	}

	public float CurTimeSec
	{
		get
		{
			return DurationSec - RemainingTimeSec;
		}
	}

	public bool DontSave
	{
		get
		{
			return dontSave;
		}

		set
		{
			dontSave = value;
		}
	}

	public bool IsFinished
	{
		get
		{
			// Unstarted timers never count as finished, even with zero time left.
			return started && remainingTime <= 0;
		}
	}

	public static long RealCurSystemTime
	{
		get
		{
			return DateTime.Now.ToUniversalTime().Ticks / 10000;
		}
	}

	public static double RealCurSystemTimeSec
	{
		get
		{
			return DateTime.Now.ToUniversalTime().Ticks / 10000000.0;
		}
	}


	#endregion TimeProperties

	/// <summary>
	/// Returns a link only when a new registration succeeds. If a timer with the same name already
	/// runs, this one is stopped without firing its finish event and null is returned.
	/// </summary>
	public TimerLinkData Start()
	{
		started = true;
		destroyed = false;

		correctedTickInterval = -1;
		correctionIsActive = false;

		var exTimer = BaseGameController.Instance.GetTimer(this.Name);

		if (exTimer == null)
		{
			if (BaseGameController.Instance.AddTimer(this))
			{
				return new TimerLinkData(this.Name);
			}
			else
			{
				Stop();
			}
		}
		else
		{
			Stop(false);
		}

		return null;
	}

	public override bool Equals(object obj)
	{
		var timerToCompare = obj as Timer;

		if (timerToCompare == null)
			return false;
		else
		{
			return this.name == timerToCompare.name &&
			this.remainingTime == timerToCompare.remainingTime &&
			this.durationTime == timerToCompare.durationTime &&
			this.started == timerToCompare.started &&
			this.paused == timerToCompare.paused &&
			this.dontSave == timerToCompare.dontSave &&
			this.prevTime == timerToCompare.prevTime &&
			this.destroyed == timerToCompare.destroyed;
		}
	}

	public override int GetHashCode()
	{
		// It hashes prevInterval and correction fields that Equals ignores, so equal timers can
		// hash differently.
		return name.GetHashCode() ^ remainingTime.GetHashCode() ^ durationTime.GetHashCode() ^ started.GetHashCode() ^ paused.GetHashCode() ^ dontSave.GetHashCode() ^ prevInterval.GetHashCode() ^ correctedTickInterval.GetHashCode() ^ correctionIsActive.GetHashCode() ^ destroyed.GetHashCode();
	}

	public void Stop(bool fireCompleteEvent = true)
	{
		if (!destroyed)
		{
			BaseGameController.Instance.RemoveTimer(this);

			if (fireCompleteEvent && OnTimerFinished != null)
			{
				OnTimerFinished(this);
			}
		}

		started = false;
		destroyed = true;

		correctedTickInterval = -1;
		correctionIsActive = false;

		// All subscribers are cleared, so they must link again after a restart.
		OnTimerFinished = null;
		OnTick = null;
	}

	public void Pause()
	{
		paused = true;
	}

	public void UnPause()
	{
		paused = false;

		// Resetting prevTime keeps the paused span from being subtracted on the next Advance.
		prevTime = CurSystemTime;
	}

	public bool Advance()
	{
		if (!started)
		{
			return false;
		}

		// A zero prevTime, as on a fresh start, makes the first Advance subtract nothing.
		if (prevTime == 0)
		{
			prevTime = CurSystemTime;
		}

		long curSysTime = CurSystemTime;

		if (!paused)
		{
			remainingTime -= (curSysTime - prevTime);
		}

		// prevTime moves on even while paused, so paused time is never charged.
		prevTime = curSysTime;

		if (paused)
		{
			return false;
		}

		if (!IsFinished && tickInterval != 0)
		{
			// Это блок вычисления тиков по интервалам.
			if (correctedTickInterval == -1)
			{
				correctedTickInterval = tickInterval;
				correctionIsActive = false;
			}

			// Это блок интерполяции интервалов, чтобы срабатывали они максимально корректно, иногда происходит задержка/перескок в отработке интервалов, чтобы корректировать их димамичей этот алгоритм нужен.
			if (prevInterval == 0)
			{
				prevInterval = RemainingTimeMs;

				if (OnTick != null)
				{
					OnTick(this);
				}
			}

			long actualInterval = prevInterval - RemainingTimeMs;
			if (actualInterval >= correctedTickInterval)
			{
				if (!correctionIsActive)
				{
					// Every other tick shortens the interval to the remainder so ticks land on
					// multiples of tickInterval. With tickInterval 1000 and 2300 ms left, the next
					// tick comes after 300 ms and the following ones after 1000 ms.
					correctedTickInterval = RemainingTimeMs % tickInterval;
				}
				else
				{
					correctedTickInterval = tickInterval;
				}

				correctionIsActive = !correctionIsActive;

				if (OnTick != null)
				{
					OnTick(this);
				}

				prevInterval = RemainingTimeMs;
			}
		}
		return IsFinished;
	}

	public string GetRemainingTimeString(bool hours = false, bool minutes = true)
	{
		return GetTimeString(RemainingTimeMs, hours, minutes);
	}

	public string GetRemainingTimeStringUseFormat(string format)
	{
		return GetTimeStringUseFormat(RemainingTimeSec, format);
	}

	public string GetCurTimeString(bool hours = false)
	{
		return GetTimeString(CurTimeMs, hours);
	}

	public string GetCurTimeStringUseFormat(string format)
	{
		return GetTimeStringUseFormat(CurTimeSec, format);
	}

	protected string GetTimeStringUseFormat(float seconds, string format)
	{
		DateTime minValue = new DateTime();
		// An Advance past zero leaves a slightly negative remaining time, shown as zero.
		DateTime dateTime = minValue.AddSeconds(Mathf.Max(0f, seconds));
		return dateTime.ToString(format);
	}

	protected string GetTimeString(long timeMs, bool hours = false, bool minutes = true)
	{
		TimeSpan timeSpan = TimeSpan.FromMilliseconds(timeMs);
		string time = string.Empty;

		if (minutes)
		{
			// Rounding milliseconds can give 60 seconds; the format below then shows the unrounded
			// seconds, so 59.6 s shows as 00:59 and not 00:60.
			int sec = timeSpan.Seconds + Mathf.RoundToInt(timeSpan.Milliseconds / 1000f);

			// Without hours all minutes are shown, e.g. 90 minutes shows as 90:00; with hours,
			// days are folded into the hour part.
			time =  string.Format("{0:d2}:{1:d2}", (hours ? timeSpan.Minutes : (int)timeSpan.TotalMinutes) , (sec == 60) ? timeSpan.Seconds : sec);

			if (hours)
			{
				return string.Format("{0:d2}:", timeSpan.Days * 24 + timeSpan.Hours) + time;
			}
		}
		else
		{
			time = String.Format("{0:d2}", (int)timeSpan.TotalSeconds + Mathf.RoundToInt(timeSpan.Milliseconds / 1000f));
		}

		return time;
	}
}

// Сериализуемые данные, по которым слушатели будут узнавать и найдут когда у них завершится их таймер
[JsonObject(MemberSerialization.OptIn)]
public class TimerLinkData
{
	[JsonProperty] protected string timerName = string.Empty;

	#region Constructors
	public TimerLinkData()
	{
	}

	public TimerLinkData(string tName)
	{
		timerName = tName;
	}
	#endregion

	// Имя таймера 
	public string TimerName
	{
		get
		{
			return timerName;
		}

		set
		{
			timerName = value;
		}
	}

	public static string DataTypeName = "TimerLink";

	// Добавление динамических подписок на таймер
	public bool Link(Action<Timer> onFinished, Action<Timer> onTick)
	{
		var exTimer = BaseGameController.Instance.GetTimer(timerName);
		if (exTimer != null)
		{
			if (onFinished != null)
			{
				exTimer.OnTimerFinished += onFinished;
			}

			if (onTick != null)
			{
				exTimer.OnTick += onTick;
			}
			return true;
		}
		else
		{
			// If no timer with this name exists, the name is cleared and the link stays dead.
			timerName = string.Empty;
		}
		return false;
	}
}
