using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

// Это рут модель для таймеров, которыми управляет контроллер таймеров
public class TimerModel : DataNode
{
	#region Fields
	// Список таймеров, которыми управляет контроллер таймеров.
	[JsonProperty]
	protected List<Timer> timers = new List<Timer>();
	#endregion

	#region Constructors
	/// <summary>
	/// All timers live in one list under the node name "TimersList".
	/// </summary>
	public TimerModel() : base("TimersList")
	{
	}
	#endregion

	#region Properties
	public List<Timer> Timers
	{
		get
		{
			return timers;
		}
	}
	#endregion

	#region Methods
	// Сравнение таймеров в модели бессмысленное, поэтому это метод всегда возвращает true
	public override bool Compare(DataNode obj)
	{
		return true;
	}

	// Делает себя
	public override object Clone()
	{
		return this;
	}
	#endregion
}
