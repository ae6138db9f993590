using UnityEngine;

/// <summary>
/// What the game runs on: the build platform (a folder name for platform-specific windows and a
/// key of platform-specific localization), the device class, and the retina level of the screen
/// that picks the tk2d asset variant ("1x", "2x", "4x") and scales touch and font sizes.
/// </summary>
public static class Platformer
{
	// Short screen sides from which the 2x and 4x assets are used.
	private const int Retina2xShortSide = 600;
	private const int Retina4xShortSide = 1200;

	// Screens with at least this diagonal count as tablets.
	private const float TabletDiagonalInches = 6.5f;

	public static string CurBuildPlatform
	{
		get
		{
#if UNITY_IOS
			return "iOS";
#elif UNITY_WEBGL
			return "WebGL";
#elif UNITY_STANDALONE
			return "Standalone";
#else
			return "Android";
#endif
		}
	}

	public static bool IsPC
	{
		get
		{
#if UNITY_STANDALONE
			return true;
#else
			return false;
#endif
		}
	}

	public static bool IsWeb
	{
		get
		{
			return Application.isWebPlayer;
		}
	}

	/// <summary>
	/// By physical diagonal when the screen reports its dpi; otherwise a 4:3 screen counts as a
	/// tablet.
	/// </summary>
	public static bool IsTablet
	{
		get
		{
			if (IsPC || IsWeb)
			{
				return false;
			}
			float dpi = Screen.dpi;
			if (dpi > 0f)
			{
				float diagonal = Mathf.Sqrt((float)Screen.width * Screen.width + (float)Screen.height * Screen.height) / dpi;
				return diagonal >= TabletDiagonalInches;
			}
			return Extensions.IsScreen43();
		}
	}

	public static float CurRetinaScale
	{
		get
		{
			int shortSide = Mathf.Min(Screen.width, Screen.height);
			if (shortSide >= Retina4xShortSide)
			{
				return 4f;
			}
			if (shortSide >= Retina2xShortSide)
			{
				return 2f;
			}
			return 1f;
		}
	}

	// The tk2d platform name of the current scale.
	public static string CurRetinaType
	{
		get
		{
			return (int)CurRetinaScale + "x";
		}
	}
}
