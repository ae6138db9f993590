/*
 * Holds the Resources-relative paths of GUI prefabs, the static world data asset and plugin setup
 * assets. It also wraps Unity's Resources.Load so callers can load assets by these paths.
 */
using UnityEngine;

public static class CoreEngineLoadableResources
{
	public static string GUI_WndBackground = "GUI/WindowBackground";

	public static string GUI_InputBlocker = "GUI/InputBlocker";

	public static string GUI_UIRoot = "GUI/UI Root";

	public static string GUI_EffectsLayer = "GUI/TopMost";

	public static string CGS_StaticData = "CGS/StaticWorldData";

	public static string AnalyticsOld = "Plugins/GA_SystemTracker";

	public static string Analytics = "Plugins/GameAnalytics";

	public static string Parse = "Plugins/ParseInitializer";

	public static string Vungle = "Plugins/VungleInitializer";

	public static string AdMob = "Plugins/AdMobSettings";

	public static string AppLovin = "Plugins/AppLovinSettings";

	public static string AchievementsList = "Plugins/AchievementsList";

	public static Object Load(string path)
	{
		return Resources.Load(path);
	}

	/// <summary>
	/// Returns null when nothing of type T exists at the path, as Resources.Load&lt;T&gt; does.
	/// </summary>
	public static T Load<T>(string path) where T : Object
	{
		return Resources.Load<T>(path);
	}
}
