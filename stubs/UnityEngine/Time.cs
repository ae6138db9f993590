// Stand-in for UnityEngine.Time (Unity engine): frame time from the real clock.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static Stopwatch clock = Stopwatch.StartNew();
		static double lastFrameStart;

		/// <summary>Largest deltaTime handed to the game after a long frame.</summary>
		const float maximumDeltaTime = 0.1f;

		/// <summary>Real seconds since start (or since Player.Reset), now.</summary>
		public static float realtimeSinceStartup
		{
			get { return (float)clock.Elapsed.TotalSeconds; }
		}

		internal static double Now
		{
			get { return clock.Elapsed.TotalSeconds; }
		}

		/// <summary>Real seconds since start at the beginning of this frame.</summary>
		public static float time { get; private set; }

		/// <summary>Seconds since the previous frame, at most maximumDeltaTime.</summary>
		public static float deltaTime { get; private set; }

		/// <summary>Seconds since the previous frame, not capped.</summary>
		public static float unscaledDeltaTime { get; private set; }

		/// <summary>Frames completed so far.</summary>
		public static int frameCount { get; private set; }

		internal static void BeginFrame()
		{
			double now = Now;
			unscaledDeltaTime = (float)(now - lastFrameStart);
			deltaTime = Math.Min(unscaledDeltaTime, maximumDeltaTime);
			time = (float)now;
			lastFrameStart = now;
		}

		internal static void EndFrame()
		{
			frameCount++;
		}

		internal static void Reset()
		{
			clock = Stopwatch.StartNew();
			lastFrameStart = 0;
			time = deltaTime = unscaledDeltaTime = 0f;
			frameCount = 0;
		}
	}
}
