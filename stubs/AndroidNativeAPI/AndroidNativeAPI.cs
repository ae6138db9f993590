// Stand-in for AndroidNativeAPI (a native Android share plug-in): the share sheet is written to the log.
using UnityEngine;

public static class AndroidNativeAPI
{
	public static void shareImage(string imagePath, string title, string message)
	{
		Debug.Log("share: " + title + " | " + message + (string.IsNullOrEmpty(imagePath) ? string.Empty : " | " + imagePath));
	}
}
