using UnityEngine;

/// <summary>
/// The Mahjong game's settings. The board only needs a high frame rate while something moves, so the
/// game drops to an eco rate when idle to save battery.
/// </summary>
public class MahjongSettings : CoreEngine.Settings
{
	public const int PerformanceFrameRate = 60;
	public const int EcoFrameRate = 30;

	public MahjongSettings()
	{
		productName = "Mahjong";
		windowShowHideTime = 0.3f;
		blockOrientation = false;
		// 4:3 screens get landscape-only layouts ("…43" windows); other screens follow rotation.
		blockOrientationOn43 = true;
		useWebStorage = false;
		useSharedWebStorage = false;
		performanceFrameRate = PerformanceFrameRate;
		ecoFrameRate = EcoFrameRate;
	}

	public static void SetPerformanceFrameRate()
	{
		Application.targetFrameRate = PerformanceFrameRate;
	}

	/// <summary>
	/// Ignored while the battery manager holds resources for a running animation (camera inertia).
	/// </summary>
	public static void SetEcoFrameRate()
	{
		if (BatteryManager.ResourcesAcquired)
		{
			return;
		}
		Application.targetFrameRate = EcoFrameRate;
	}

	public override void OnFullInit()
	{
		base.OnFullInit();
		// Everything is loaded: the idle board runs at the eco rate until something moves.
		SetEcoFrameRate();
	}
}
