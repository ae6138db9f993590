using System;
using UnityEngine;

/// <summary>
/// Timing and memory probes written to the log. An instance measures the time from its creation
/// to EndProfile; TakeSnapshot and DiffSnapshot report how much managed memory a stretch of work
/// (for example a level load) added.
/// </summary>
public class Profiling
{
	private static long snapshotMemory = -1;

	private readonly System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();

	public void EndProfile(string name)
	{
		stopwatch.Stop();
		Debug.Log(name + ": " + stopwatch.Elapsed.TotalMilliseconds.ToString("0.0") + " ms");
	}

	public static void TakeSnapshot()
	{
		snapshotMemory = GC.GetTotalMemory(false);
	}

	public static void DiffSnapshot()
	{
		if (snapshotMemory < 0)
		{
			Debug.LogWarning("Profiling.DiffSnapshot without a snapshot");
			return;
		}
		long now = GC.GetTotalMemory(false);
		Debug.Log("Managed memory: " + (now / 1024) + " KB, " + ((now - snapshotMemory) / 1024) + " KB since snapshot");
	}
}
