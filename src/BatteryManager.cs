using UnityEngine;

/// <summary>
/// Counts the holders that need the full frame rate (for example the camera's inertia glide). While
/// any hold is taken the game runs at the performance rate; when the last one is released it drops
/// back to the eco rate.
/// </summary>
public class BatteryManager
{
	protected static int acquiredCount = 0;

	public static bool ResourcesAcquired
	{
		get { return acquiredCount > 0; }
	}

	public int AcquiredCount
	{
		get { return acquiredCount; }
	}

	public void Init()
	{
		acquiredCount = 0;
	}

	public void AcquireResources()
	{
		acquiredCount++;
		if (acquiredCount == 1)
		{
			Application.targetFrameRate = InstancesManager.Settings.performanceFrameRate;
		}
	}

	/// <summary>
	/// A release without a matching acquire is ignored.
	/// </summary>
	public void ReleaseResources()
	{
		if (acquiredCount == 0)
		{
			return;
		}
		acquiredCount--;
		if (acquiredCount == 0)
		{
			Application.targetFrameRate = InstancesManager.Settings.ecoFrameRate;
		}
	}
}
