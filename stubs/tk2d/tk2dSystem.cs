// Stand-in for tk2dSystem (2D Toolkit): loads 2D Toolkit assets by name from Resources, preferring the
// variant of the current platform ("NAME@PLATFORM").
using UnityEngine;

public class tk2dSystem
{
	/// <summary>Asset platform, such as "1x" or "2x"; empty for none.</summary>
	public static string CurrentPlatform { get; set; } = "";

	/// <summary>The asset at Resources path name (for a component type: that component of the prefab there).</summary>
	public static T LoadResourceByName<T>(string name) where T : UnityEngine.Object
	{
		if (!string.IsNullOrEmpty(CurrentPlatform))
		{
			T variant = Load<T>(name + "@" + CurrentPlatform);
			if (variant != null) return variant;
		}
		return Load<T>(name);
	}

	static T Load<T>(string path) where T : UnityEngine.Object
	{
		if (!typeof(Component).IsAssignableFrom(typeof(T))) return Resources.Load<T>(path);
		GameObject go = Resources.Load<GameObject>(path);
		return go != null ? go.GetComponent(typeof(T)) as T : null;
	}
}
