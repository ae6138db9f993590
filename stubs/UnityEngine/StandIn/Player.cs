// Stand-in for the Unity player loop: the host (and tests) run frames through this class.
//
//   Player.RegisterScene(string name, Action build)  a scene for SceneManager.LoadScene; its buildIndex is the
//                                                    registration order. Objects the builder creates get
//                                                    Awake/OnEnable together after it returns, then sceneLoaded.
//   Player.Frame()                   one frame: BeforeFrame, queued scene loads, pending Starts, Update,
//                                    coroutines (null / WaitForSeconds / nested / AsyncOperation / isDone),
//                                    LateUpdate, WaitForEndOfFrame coroutines, due Destroys, AfterFrame, then
//                                    Time.frameCount advances. While paused only BeforeFrame/AfterFrame run.
//   Player.RunFor(float seconds)     frames at Application.targetFrameRate (60 when unset) until that much real
//                                    time passed or QuitRequested.
//   Player.BeforeFrame/AfterFrame    events at the start/end of each frame (the device feeds input there).
//   Player.Pause(bool paused)        OnApplicationPause(paused) to every live behaviour.
//   Player.Quit()                    OnApplicationQuit to every live behaviour, then QuitRequested (during a
//                                    frame: at its end). Application.Quit calls it. Frame() does nothing after.
//   Player.Reset()                   destroys every live object (OnDisable/OnDestroy), forgets coroutines, scenes,
//                                    quit/pause, log and sceneLoaded handlers; resets Time, Screen, reachability,
//                                    targetFrameRate and the PlayerPrefs cache. Not inside a frame.
//   Player.AssetScope()              using (Player.AssetScope()) { ... }: GameObjects created inside are assets
//                                    (prefabs): no lifecycle, not found, not unloaded, only copied by Instantiate.
//   Player.InternetReachability      what Application.internetReachability answers.
//   Player.LogWriter                 where Debug writes (standard output; null for silence).
// Exceptions thrown by game code inside a frame are logged with Debug.LogException and the frame goes on.
using System;
using System.IO;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
	public static class Player
	{
		static bool quitPending;

		public static event Action BeforeFrame;

		public static event Action AfterFrame;

		public static bool QuitRequested { get; private set; }

		public static bool Paused { get; private set; }

		public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static TextWriter LogWriter { get; set; } = Console.Out;

		public static void RegisterScene(string name, Action build)
		{
			Runtime.RegisterScene(name, build);
		}

		public static IDisposable AssetScope()
		{
			Runtime.assetDepth++;
			return new Runtime.Scope(() => Runtime.assetDepth--);
		}

		public static void Frame()
		{
			if (Runtime.inFrame || QuitRequested)
				return;
			Runtime.inFrame = true;
			try
			{
				Runtime.BeginFrame();
				Raise(BeforeFrame);
				if (!Paused)
				{
					Runtime.RunLoads();
					Runtime.RunStarts();
					Runtime.RunUpdates(false);
					Runtime.RunCoroutines(false);
					Runtime.RunUpdates(true);
					Runtime.RunCoroutines(true);
				}
				Runtime.RunDestroys();
				Raise(AfterFrame);
			}
			finally
			{
				Runtime.inFrame = false;
				Time.EndFrame();
			}
			if (quitPending)
				Quit();
		}

		static void Raise(Action frameEvent)
		{
			try
			{
				frameEvent?.Invoke();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		public static void RunFor(float seconds)
		{
			double end = Time.Now + seconds;
			double frameLength = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
			do
			{
				double frameStart = Time.Now;
				Frame();
				double rest = Math.Min(frameStart + frameLength, end) - Time.Now;
				if (rest > 0)
					Thread.Sleep(TimeSpan.FromSeconds(rest));
			}
			while (Time.Now < end && !QuitRequested);
		}

		public static void Pause(bool paused)
		{
			Paused = paused;
			Runtime.SendPause(paused);
		}

		public static void Quit()
		{
			if (QuitRequested)
				return;
			if (Runtime.inFrame)
			{
				quitPending = true;
				return;
			}
			quitPending = false;
			Runtime.SendQuit();
			QuitRequested = true;
		}

		public static void Reset()
		{
			if (Runtime.inFrame)
				throw new InvalidOperationException("Player.Reset can't run inside a frame.");
			Runtime.Reset();
			quitPending = QuitRequested = Paused = false;
			InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Application.targetFrameRate = -1;
			Application.ClearLogHandlers();
			SceneManager.ClearHandlers();
			Time.Reset();
			Screen.Reset();
			PlayerPrefs.ResetCache();
		}
	}
}
