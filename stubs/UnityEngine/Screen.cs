// Stand-in for UnityEngine.Screen (Unity engine): size, dpi and orientation of the screen, set by the host.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 1280;

		public static int height { get; private set; } = 720;

		/// <summary>A common phone density.</summary>
		public static float dpi
		{
			get { return 160f; }
		}

		public static bool fullScreen { get; set; } = true;

		public static bool autorotateToPortrait { get; set; } = true;

		public static bool autorotateToPortraitUpsideDown { get; set; } = true;

		public static bool autorotateToLandscapeLeft { get; set; } = true;

		public static bool autorotateToLandscapeRight { get; set; } = true;

		/// <summary>Set by the host (and by the device's rotate).</summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		/// <summary>
		/// Reads the orientation from the size (landscape when wider than high). Setting a portrait or
		/// landscape value turns the screen to it; AutoRotation leaves it as it is.
		/// </summary>
		public static ScreenOrientation orientation
		{
			get { return width > height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait; }
			set
			{
				bool landscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
				bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
				if ((landscape && width < height) || (portrait && width > height))
					SetResolution(height, width, fullScreen);
			}
		}

		internal static void Reset()
		{
			SetResolution(1280, 720, true);
			autorotateToPortrait = autorotateToPortraitUpsideDown = true;
			autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
		}
	}
}
