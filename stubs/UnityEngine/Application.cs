// Stand-in for UnityEngine.Application (Unity engine): paths, player flags, reachability, quit, URLs and the log event.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Raised by every Debug.Log/LogWarning/LogError/LogException.</summary>
		public static event LogCallback logMessageReceived;

		internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}

		internal static void ClearLogHandlers()
		{
			logMessageReceived = null;
		}

		/// <summary>The folder named by the PERSISTENT_DATA_PATH environment variable, else one under the temp folder; created on use.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>The program's folder (the Resources folder is copied there).</summary>
		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isWebPlayer
		{
			get { return false; }
		}

		public static string identifier { get; } = "com.standin.mahjong";

		/// <summary>Player.InternetReachability (tests may change it).</summary>
		public static NetworkReachability internetReachability
		{
			get { return Player.InternetReachability; }
		}

		/// <summary>Frames per second for Player.RunFor; -1 means 60.</summary>
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>Sends OnApplicationQuit to every live behaviour and ends the player loop (see Player.Quit).</summary>
		public static void Quit()
		{
			Player.Quit();
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
		}

		/// <summary>A call into the web page of a web player; only logged here.</summary>
		public static void ExternalCall(string functionName, params object[] args)
		{
			Debug.Log("ExternalCall " + functionName + "(" + string.Join(", ", args ?? Array.Empty<object>()) + ")");
		}
	}
}
