using UnityEngine;

/// <summary>
/// Entry point of the platform achievements service. The game defines no achievements, so Init only
/// marks the service ready.
/// </summary>
public class AchievementsManager
{
	protected bool initialized = false;

	public bool Initialized
	{
		get { return initialized; }
	}

	public void Init()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;
		Debug.Log("Achievements service ready");
	}
}
